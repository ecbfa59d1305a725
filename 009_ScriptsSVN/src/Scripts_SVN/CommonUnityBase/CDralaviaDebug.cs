using System;
using System.Runtime.CompilerServices;
using UnityEngine;

using System.Collections.Generic;

/// <summary >
/// Logs to Unity-Console and to IDE if one is attached.
/// </summary>
public class CDralaviaDebug
{
	// Unity3d can only deal with compiler-constants
	// Use CDralaviaLogLevel to specify the current application level
	
	public static Dictionary < CDralaviaLogLevel , CDralaviaLogType > LogFilter = new Dictionary<CDralaviaLogLevel , CDralaviaLogType>() 
	{
		{ CDralaviaLogLevel.Debug  , CDralaviaLogType.Default | CDralaviaLogType.Editor | CDralaviaLogType.GUI | CDralaviaLogType.Communication | CDralaviaLogType.Sound | CDralaviaLogType.Match | CDralaviaLogType.AI | CDralaviaLogType.Facebook | CDralaviaLogType.IO | CDralaviaLogType.Logic | CDralaviaLogType.Mail | CDralaviaLogType.AssetProcessor | CDralaviaLogType.Memory | CDralaviaLogType.Tk2d },
		{ CDralaviaLogLevel.Warning, CDralaviaLogType.Default | CDralaviaLogType.Editor | CDralaviaLogType.GUI | CDralaviaLogType.Communication | CDralaviaLogType.Sound | CDralaviaLogType.Match | CDralaviaLogType.AI | CDralaviaLogType.Facebook | CDralaviaLogType.IO | CDralaviaLogType.Logic | CDralaviaLogType.Mail | CDralaviaLogType.AssetProcessor | CDralaviaLogType.Memory | CDralaviaLogType.Tk2d },
		{ CDralaviaLogLevel.Error  , CDralaviaLogType.Default | CDralaviaLogType.Editor | CDralaviaLogType.GUI | CDralaviaLogType.Communication | CDralaviaLogType.Sound | CDralaviaLogType.Match | CDralaviaLogType.AI | CDralaviaLogType.Facebook | CDralaviaLogType.IO | CDralaviaLogType.Logic | CDralaviaLogType.Mail | CDralaviaLogType.AssetProcessor | CDralaviaLogType.Memory | CDralaviaLogType.Tk2d }
	};

	public delegate void OnLogDelegate( object obj, CDralaviaLogType logType, CDralaviaLogLevel logLevel );

	/// <summary>
	/// Private, so handlers can only be added or removed through AddLogEvent and RemoveLogEvent.
	/// </summary>
	private static event OnLogDelegate OnLogEvent = null;

	/// <summary>
	/// Logs the given object.
	/// </summary>
	/// <param name='_Obj'>
	/// The object
	/// </param>
	/// <param name='type'>
	/// The Log Type
	/// </param>
	/// <param name='level'>
	/// The LogLevel
	/// </param>
	public static void Log( object _Obj, CDralaviaLogType type, CDralaviaLogLevel level )
	{
		// Only Debug, Warning and Error are keys of LogFilter, so any other level throws
		// KeyNotFoundException. A message is dropped unless its type shares a bit with that
		// level's mask.
		if( ( LogFilter[ level ] & type ) == 0  )
		{
			return;
		}

		// Handlers run before any output. They also get messages whose level neither branch below
		// prints.
		if( OnLogEvent != null )
		{
			OnLogEvent( _Obj, type, level );
		}

        // _Obj must not be null. The type is left-aligned in a 15-character column: type IO with
        // text "x" gives "[IO" plus 13 spaces, then "] x".
        string lMsg = string.Format("[{0,-15}] {1}", type, _Obj.ToString());;
        
        // Levels are tested as bit flags. A level that holds the Error bits takes the error branch
        // even if it also holds Warning.
        if( ( level & CDralaviaLogLevel.Error ) != CDralaviaLogLevel.Error && ( level & CDralaviaLogLevel.Warning ) == CDralaviaLogLevel.Warning )
		{
			// Wenn wir im Editor Modus sind ODER am Iphone verbunden sind...  
			if( CDralaviaAppInfo.IsInEditor() || Application.platform == RuntimePlatform.IPhonePlayer )
			{
				Debug.LogWarning( lMsg );
			}
			// ...ansonsten against console
			else
			{
				// Outside the editor and iOS, output goes to standard output with a text prefix
				// instead of the Unity console.
				System.Console.Out.WriteLine( "WARNING: " + lMsg );
			}
		}
		
		// Error (hat "+ Warning")
		else if( ( level & CDralaviaLogLevel.Error ) == CDralaviaLogLevel.Error )
		{
			// Wenn wir im Editor Modus sind ODER am Iphone verbunden sind...  
			if( CDralaviaAppInfo.IsInEditor() || Application.platform == RuntimePlatform.IPhonePlayer )
			{
				Debug.LogError( lMsg );
			}
			// ...ansonsten against console
			else
			{
				System.Console.Out.WriteLine( "ERROR: " + lMsg );
			}
		}
    }
	
	/// <summary>
	/// This overload and the other empty ones below drop the message. Only the three-argument Log
	/// and the two LogError overloads print anything or raise OnLogEvent.
	/// </summary>
	public static void Log( object _Obj, CDralaviaLogType type  )
	{
	}
	
	public static void Log( object _Obj )
	{
	}
	
	/// <summary>
	/// Logs with the given CDralaviaLogType and CDralaviaLogLevel.Error
	/// </summary>
	/// <param name='_Obj'>
	/// The Object
	/// </param>
	public static void LogError( object _Obj, CDralaviaLogType type  )
	{
		Log( _Obj, type, CDralaviaLogLevel.Error );
	}
	
	/// <summary>
	/// Logs with default CDralaviaLogType and CDralaviaLogLevel.Error
	/// </summary>
	/// <param name='_Obj'>
	/// The Object
	/// </param>
	public static void LogError( object _Obj  )
	{
		Log( _Obj, CDralaviaLogType.Default, CDralaviaLogLevel.Error );
	}
	
	public static void LogWarning( object _Obj, CDralaviaLogType type  )
	{
	}
	
	public static void LogWarning( object _Obj  )
	{
	}
	
	public static void LogInfo( object _Obj, CDralaviaLogType type  )
	{
	}
	
	public static void LogInfo( object _Obj  )
	{
	}
	
	public static void LogFatal( object _Obj, CDralaviaLogType type  )
	{
	}
	
	public static void LogFatal( object _Obj  )
	{
	}
	
	public static void Assert( bool condition, string message )
	{
	}
	
	public static void Assert( bool condition )
	{
	}

	/// <summary>
	/// Adds an event-handler that executes when a new log message has been send
	/// </summary>
	/// <param name="_LogDelegate">logging event-handler</param>
	[MethodImpl( MethodImplOptions.Synchronized )]
	public static void AddLogEvent( OnLogDelegate _LogDelegate )
	{
		// Removing a handler that was never added has no effect, so the first call still
		// subscribes exactly once. Synchronized on a static method locks the type, so Add and
		// Remove never interleave.
		OnLogEvent -= _LogDelegate; // Avoid multiple subscriptions
		OnLogEvent += _LogDelegate;
	}

	/// <summary>
	/// Removes an event-handler from the logging-events-handlers
	/// </summary>
	/// <param name="_LogDelegate">logging event-handler to remove</param>
	[MethodImpl( MethodImplOptions.Synchronized )]
	public static void RemoveLogEvent( OnLogDelegate _LogDelegate  )
	{
		OnLogEvent -= _LogDelegate;
	}
}
