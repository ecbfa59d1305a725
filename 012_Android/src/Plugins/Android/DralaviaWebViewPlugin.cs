/*
 * Drives a native Android web view through Unity's Java bridge, keeping all state in static fields
 * shared by every call. Init must run first: it creates the Java object and a scene-persistent
 * GameObject named "WebViewCallback" carrying CWebViewCallback, then passes that name to the
 * native Init. The other methods forward directly to the Java object. Native button presses reach
 * BtnPressed, which fires the callbacks registered in Init. DeInit resets the state so Init can
 * run again.
 */
using System;
using System.Reflection;
using UnityEngine;

public class CDralaviaWebView
{
	static CDralaviaGenericDelegate<Action<string>> m_ButtonCallbacks;
	public static CDralaviaGenericDelegate<Action<string>> ButtonCallbacks
	{
		get { return m_ButtonCallbacks; }
	}

	static bool IsInitialized = false;
	static AndroidJavaObject m_WebView;
	static GameObject m_CallbackObject;

	static CDralaviaWebView ()
	{
	}

	public static void Init(Action<string> _OnNativeButton, string _CloseButtonText, bool _OpenLinksInternal, bool _Transparent)
	{
		// Repeated calls return here, so a later callback or changed settings are ignored until
		// DeInit.
		if (IsInitialized)
			return;

		if (_OnNativeButton != null)
			m_ButtonCallbacks += _OnNativeButton;	

		m_WebView = new AndroidJavaObject("com.dralavia.DralaviaWebViewPlugin");
		// The existing callback object is reused; its name must match the string passed to the
		// native Init.
		if (!m_CallbackObject)
		{
			m_CallbackObject = new GameObject("WebViewCallback");
			GameObject.DontDestroyOnLoad (m_CallbackObject);
			m_CallbackObject.AddComponent<CWebViewCallback>();
		}

		//start
		m_WebView.Call ("Init","WebViewCallback",_CloseButtonText, _OpenLinksInternal, _Transparent);
		IsInitialized = true;
	}

	public static void OpenUrl(string _Url, bool _ClearCache)
	{
		CDralaviaDebug.Log ("OpenUrl: "+_Url + " ClearCache: "+_ClearCache);
		//check "file:///android_asset"
		const string ASSET_HEAD = "file://";
		if (_Url.StartsWith(ASSET_HEAD)) {
			_Url = "file:///android_asset" + _Url.Substring(ASSET_HEAD.Length);
			CDralaviaDebug.Log ("OpenUrl => "+_Url);
		}
		CDralaviaDebug.Assert(m_WebView != null, "WebView is not initialized!");
		m_WebView.Call ("LoadURL", _Url);
	}

	public static void Show(bool _Show)
	{
		CDralaviaDebug.Assert(m_WebView != null, "WebView is not initialized!");

		m_WebView.Call ("SetVisibility", _Show);
	}

	public static void DeInit()
	{
		// Destroy is sent only while the callback object exists, but the fields are reset either
		// way.
		if (m_CallbackObject)
		{
			m_WebView.Call ("Destroy");
		}

		m_WebView = null;
		m_CallbackObject = null;
		m_ButtonCallbacks = null;
		IsInitialized = false;
	}

	public static void SetMargin(int _Left, int _Top, int _Right, int _Bottom)
	{
		CDralaviaDebug.Assert(m_WebView != null, "WebView is not initialized!");
		
		m_WebView.Call ("SetMargins", _Left, _Top, _Right, _Bottom);
	}

	/// <summary>
	/// The floats are passed to the Java SetMargins, so the native side needs a matching float
	/// overload.
	/// </summary>
	public static void SetMargin(float _Left, float _Top, float _Right, float _Bottom)
	{
		CDralaviaDebug.Assert(m_WebView != null, "WebView is not initialized!");
		
		m_WebView.Call ("SetMargins", _Left, _Top, _Right, _Bottom);
	}

	public static void UpdateVisibilty()
	{
		CDralaviaDebug.Assert(m_WebView != null, "WebView is not initialized!");
		
		m_WebView.Call ("UpdateVisibility");
	}

	public static void OnBackButton(bool _CloseOnLast)
	{
		CDralaviaDebug.Assert(m_WebView != null, "WebView is not initialized!");
		
		m_WebView.Call ("OnBackButton", _CloseOnLast);
	}

	public static void SetCookie(string _OriginUrl, string _Name, string _Value, string _Domain, string _Path, string _Secure)
	{
		CDralaviaDebug.Assert(m_WebView != null, "WebView is not initialized!");
		
		// Only the exact string "true" yields true; "True" or null yield false.
		m_WebView.Call ("SetCookie", _OriginUrl, _Name, _Value, _Domain, _Path, (_Secure == "true"));
	}
}

[Obfuscation(Exclude = true)]
class CWebViewCallback : MonoBehaviour
{
	public const string m_Name = "WebViewCallback";
	void CallFromJS (string _Message) {
		CDralaviaDebug.LogWarning ("CallFromJS:" + _Message);
	}

	void BtnPressed (string _Btn) {
		CDralaviaDebug.LogWarning ("BtnPressed:" + _Btn);
		// Callbacks are null when Init got none or after DeInit.
		if (CDralaviaWebView.ButtonCallbacks != null)
			CDralaviaWebView.ButtonCallbacks.fire (_Btn);
	}
}
