// Stand-in for the Google Analytics V3 Unity plug-in (GoogleAnalyticsV3): the tracker records its hits and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public static GoogleAnalyticsV3 instance;

	public string androidTrackingCode, IOSTrackingCode, AmazonTrackingCode, otherTrackingCode;
	public string productName, bundleIdentifier, bundleVersion;
	public readonly List<string> Hits = new List<string>();

	protected virtual void Awake() { InitializeTracker(); }

	/// <summary>
	/// Only sets instance; the real plug-in also builds its tracker here.
	/// </summary>
	protected virtual void InitializeTracker() { instance = this; }

	public void LogScreen(string _Screen) { Hits.Add("screen " + _Screen); }
	public void LogEvent(string _Category, string _Action, string _Label, long _Value) { Hits.Add("event " + _Category + " " + _Action + " " + _Label + " " + _Value); }
	public void LogTransaction(string _TransactionId, string _Affiliation, double _Revenue, double _Tax, double _Shipping, string _CurrencyCode) { Hits.Add("transaction " + _TransactionId + " " + _Affiliation + " " + _Revenue + " " + _Tax + " " + _Shipping + " " + _CurrencyCode); }
}
