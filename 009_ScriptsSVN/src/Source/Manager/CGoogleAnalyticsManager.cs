/// <summary>
/// Hands screens, events and payments on to the analytics tracker (GoogleAnalyticsV3) when the scene has one.
/// </summary>
public static class CGoogleAnalyticsManager
{
	public static void LogScreen(string _Screen)
	{
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogScreen(_Screen);
		}
	}

	public static void LogEvent(string _Category, string _Action, string _Label, long _Value)
	{
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogEvent(_Category, _Action, _Label, _Value);
		}
	}

	public static void LogTransaction(string _TransactionId, string _Affiliation, double _Revenue, double _Tax, double _Shipping, string _CurrencyCode)
	{
		if (GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogTransaction(_TransactionId, _Affiliation, _Revenue, _Tax, _Shipping, _CurrencyCode);
		}
	}
}
