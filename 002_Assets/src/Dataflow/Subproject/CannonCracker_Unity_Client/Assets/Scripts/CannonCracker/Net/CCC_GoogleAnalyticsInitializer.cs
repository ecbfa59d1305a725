/*
 * Configures the Google Analytics tracker by filling in app identity and tracking codes, then
 * running the base tracker setup, and defines the event category names used elsewhere.
 */
using UnityEngine;

public class CCCGoogleAnalyticsInitializer : GoogleAnalyticsV3 
{
    public const string CategoryClient = "Client";
    public const string CategoryFunnel = "Funnel";
    public const string CategoryUniversal = "Restock";
    public const string CategoryRewards = "Rewards";
    public const string CategoryCampaign = "Campaign";
    public const string CategoryPayment = "Payment";

    protected override void InitializeTracker()
    {
        bundleVersion = CCCAppInfo.BuildNumber;
        bundleIdentifier = CCCAppInfo.BundleIdentifier; 
        androidTrackingCode = "YOUR_ANDROID_TRACKING_CODE";
        IOSTrackingCode = "YOUR_IOS_TRACKING_CODE";
		AmazonTrackingCode = "YOUR_AMAZON_TRACKING_CODE";
        otherTrackingCode = string.Empty; 
        productName = "Martial Towers";
        // Every field above is assigned before this call, so the base setup reads the values set
        // here.
        base.InitializeTracker();
    }
}
