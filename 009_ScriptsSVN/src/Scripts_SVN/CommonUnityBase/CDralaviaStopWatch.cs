using Dralavia;

using System.Threading;       
/// <summary>
/// Wird benutzt um Performancetests/Benchmarks vorzunehmen. Unterstützt den Context einer Runde/Timeout.
/// Also einfach einen Stopwatch starten das nach 30 sekunden die Gesamtlaufzeit abgefragt werden soll
/// -> TimeOut-Stopwatch starten.)
/// </summary>
public class CDralaviaStopWatch
{
	/// <summary>
	/// Every member is empty and StopTimeout always returns false, so nothing is measured and
	/// callers never see a timeout.
	/// </summary>
	public static void Init()
	{
	}
	
	public static void DeInit()
	{
	}
	
	public static void Start( string _StopWatchName )
	{
	}
	
	public static void Stop( string _StopWatchName )
	{
	}
	
	public static void StopAndRemove( string _StopWatchName )
	{
	}
	
	public static bool StopTimeout( string _StopWatchName, int _TimeOutMillis )
	{		
		return false;
	}
	
	public static void StopNoResetNoOutput( string _StopWatchName )
	{
	}
	
	public static void Reset( string _StopWatchName )
	{
	}
	
	public static void ResetAndStart( string _StopWatchName )
	{
	}
	
	public static void ShowAll()
	{
	}
	
	public static void RemoveAll()
	{
	}
}
