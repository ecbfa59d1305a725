/*
 * Static build and version information for the app, plus helpers that parse the dotted Version
 * string. Each Get method splits Version on '.' itself and asserts exactly three parts, so Version
 * must stay in major.minor.revision form. GetCurrentClientVersion wraps a fixed EVersionType in
 * VersionType, which converts implicitly to int, EVersionType or ClientVersion.
 */
using System;

public class CCCAppInfo
{
	public struct VersionType
	{
		private EVersionType m_Type;

		public VersionType( EVersionType _Type )
		{
			m_Type = _Type;
		}

		public static implicit operator int(CCCAppInfo.VersionType d)
        {
            return (int)d.m_Type;
        }
		
		public static implicit operator EVersionType(CCCAppInfo.VersionType d)
        {
            return d.m_Type;
        }

		/// <summary>
		/// A plain numeric cast, so it succeeds even when the value matches no named ClientVersion
		/// member.
		/// </summary>
		public static implicit operator ClientVersion(CCCAppInfo.VersionType d)
		{
			return (ClientVersion)d.m_Type;
		}
	}

	public enum ClientVersion
	{
		DEV = 100,
		QA = 101,
		PRE = 102
	}

	public static bool GeneratedByBuildScript  				= true;
	
	public static DateTime BuildDate						        = new DateTime(636269198870000000, DateTimeKind.Utc);
	public static string BuildMachineNode					      = "BuildServerWin8";
	public static string BuildMachineSystem					    = "Windows";
	public static string BuildMachineRelease				    = "8";
	public static string BuildMachineVersion				    = "6.2.9200";
	public static string BuildNumber						        = "140";
	
	public static string BundleIdentifier					      = "com.example.shootergame";
	
	public static string ServerName							        = "http://localhost:10080/serverlist";
	public static int ServerPort							          = 10001;
	
  public static string Version                      = "1.0.1";

	public static int[] GetVersionNumbers() 
	{
		string[] splitversion = Version.Split( new Char[]{'.'} );
		int[] version = new int[3];
		
		CDralaviaDebug.Assert( splitversion.Length == 3 );
		
		// With Version "1.0.1" the parts "1", "0", "1" become [1, 0, 1]; an empty or non-numeric
		// part makes Convert.ToInt32 throw FormatException, and if the assert lets execution go
		// on, fewer than three parts index past the array.
		for( int i=0; i<3; ++i )
		{
			version[i] = Convert.ToInt32( splitversion[i] );
		}
		
		return version;
	}
	
	public static int GetVersionMajor() 
	{
		string[] splitversion = Version.Split( new Char[]{'.'} );
		
		CDralaviaDebug.Assert( splitversion.Length == 3 );	
		
		return Convert.ToInt32( splitversion[0] );
	}
	
	public static int GetVersionMinor() 
	{
		string[] splitversion = Version.Split( new Char[]{'.'} );
		
		CDralaviaDebug.Assert( splitversion.Length == 3 );	
		
		return Convert.ToInt32( splitversion[1] );
	}
	
	public static int GetVersionRevision() 
	{
		string[] splitversion = Version.Split( new Char[]{'.'} );
		
		CDralaviaDebug.Assert( splitversion.Length == 3 );
		
		return Convert.ToInt32( splitversion[2] );
	}
	
	/// <summary>
	/// Returns the same wrapped value on every call; none of the build fields above are consulted.
	/// </summary>
	public static CCCAppInfo.VersionType GetCurrentClientVersion() 
	{		
		return new CCCAppInfo.VersionType( EVersionType.DRALAVIA );
	}
}
