// Stand-in for the adjust SDK for Unity (com.adjust.sdk: Adjust, Util): it records the launch and the tracked events
// and revenue, and sends nothing.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class Util
	{
		public enum Environment { Sandbox, Production }
		public enum LogLevel { Info }
	}

	public static class Adjust
	{
		public static string AppToken;
		public static Util.Environment Environment;
		public static readonly List<string> Tracked = new List<string>();

		public static void appDidLaunch(string _AppToken, Util.Environment _Environment, Util.LogLevel _LogLevel, bool _EventBuffering) { AppToken = _AppToken; Environment = _Environment; }
		public static void trackEvent(string _EventToken) { Tracked.Add("event " + _EventToken); }
		public static void trackRevenue(double _AmountInCents) { Tracked.Add("revenue " + _AmountInCents); }
	}
}
