using System;
using UnityEngine;


/// <summary>
/// Liegt in genau eine Kopie in der IPhoneProject und in den AndroidProject!
/// Stellt einige wichtigen Eckdaten (des Builds) bereit. 
/// Muss beim jedem Installer-Build (Nightly oder Release) ausgetauscht werden 
/// was per Build-Script erfolgt.
/// </summary>
public class CDralaviaAppInfo
{
	/// <summary>
	/// Indikator ob, diese Datei vom BuildMachine kommt (wird in der BuildMachine überschrieben)
	/// keine instanz der CDralaviaAppInfo ist!
	/// </summary>
	public static bool GeneratedByBuildScript = true;
	/// <summary>
	/// Tick count with DateTimeKind.Utc, so reading it gives the same instant on every machine.
	/// Call ToLocalTime before showing it in local time.
	/// </summary>
	public static System.DateTime BuildDate = new DateTime(636269198690000000, DateTimeKind.Utc);
	public static string BuildMachineNode    ="BuildServerWin8";
	public static string BuildMachineSystem  ="Windows";
	public static string BuildMachineRelease = "8";
	public static string BuildMachineVersion = "6.2.9200";
	public static string BuildNumber         = "140";
	public static bool UseApkExtension       = false;
	
	/// <summary>
	/// True only in the macOS and Windows editors. Every player build returns false, including
	/// standalone desktop builds.
	/// </summary>
	public static bool IsInEditor()
	{
		return Application.platform == RuntimePlatform.OSXEditor 
			|| Application.platform == RuntimePlatform.WindowsEditor;
	}
}
