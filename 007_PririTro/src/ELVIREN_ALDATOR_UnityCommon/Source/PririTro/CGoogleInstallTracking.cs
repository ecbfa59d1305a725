/*
 * Sends an install-conversion ping as one HTTP GET, keyed by an MD5 hash of the Android device ID.
 * Init must run first on Android; it reads and hashes the ID and marks the tracker ready.
 * SendConversion then builds the request and stores it in one shared WWW field, refusing a new one
 * while that is in flight. Callers poll getSendProgress and getError on that same field.
 */
using UnityEngine;

public static class CGoogleInstallTracking
{



	/// <summary>
	/// Set only when Init obtained a non-empty device ID; no code here clears it again.
	/// </summary>
	static bool m_isReady = false; 
	static WWW m_www = null;
	static string m_conversionID = string.Empty;
	static string m_md5_MUID = string.Empty;
	static string m_bundleID = string.Empty;
	static string m_idtype = string.Empty;




	public static bool isPossible()
	{
		if( Application.platform == RuntimePlatform.Android )
			return true; 
		CDralaviaDebug.LogError( "GoogleInstallTracking: UNITY_ANDROID set, but RuntimePlatform != Android" );
		return false; 
	}

	public static bool isReady()
	{
		return m_isReady; 
	}

	public static void Init( string conversionID, string bundleID )
	{	
		if( isPossible() == false )
			return; 

		m_conversionID = conversionID; 	
		m_bundleID = bundleID; 

		AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject context = activity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
		// Reads the ANDROID_ID setting through JNI, via the current activity's content resolver.
		m_md5_MUID = settingsSecure.CallStatic<string>("getString", context, "android_id");
		m_idtype = "ssaid";
		if( string.IsNullOrEmpty( m_md5_MUID ) == false )
		{
			m_md5_MUID = CUtils.MD5Sum(m_md5_MUID);  
			m_isReady = true;
		}
	}
	
	public static void SendConversion( string label )
	{
		SendConversion( label, string.Empty ); 
	}
	
	public static void SendConversion( string label, string value )
	{
		if( isReady() == false )
		{
			CDralaviaDebug.LogError( "GoogleInstallTracking: Need to use Init() before" ); 
			return;
		}

		if( m_www != null && m_www.isDone == false )
		{
			CDralaviaDebug.LogError( "GoogleInstallTracking: Already sending, wait for finished or reset conversion." ); 
			return;
		}

		string url = "http://www.googleadservices.com/pagead/conversion/" + m_conversionID;
		url += "/?label=" + label; 
		url += "&muid=" + m_md5_MUID; 
		url += "&bundleid=" + m_bundleID; 
		url += "&idtype=" + m_idtype;
		// The value parameter is added only when non-empty, so the one-argument overload never
		// sends it.
		if( string.IsNullOrEmpty(value) == false )
		{
			url += "&value=" + value;
		}
		
		CDralaviaDebug.Log( "GoogleInstallTracking: Get [" + url + "]" ); 
		m_www = new WWW( url );
	}

	/// <summary>
	/// Returns -1 with no request and 0 to 1 while loading. Once the request is done it returns 2
	/// and also clears the request, so read getError before that call.
	/// </summary>
	public static float getSendProgress()
	{
		if( m_www == null )
		{
			return -1; 
		}
		if( m_www.isDone == false )
		{
			return m_www.progress;
		}
		Reset();
		return 2.0f; 
	}

	public static string getError()
	{
		if( m_www == null || string.IsNullOrEmpty( m_www.error ) )
		{
			return string.Empty; 
		}
		return m_www.error; 
	}


	public static void Reset()
	{
		m_www = null;
	}

}
