// Stand-in for Prime31's Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager events, GooglePurchase,
// GoogleSkuInfo): billing is there, the player owns nothing, and every purchase answers cancelled, unpaid.
// Only a test's own call to GoogleIAB.SetPaidForTests lets a purchase go through. Answers come at once, inside the call.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string packageName;
	public string orderId;
	public string productId;
	public string purchaseToken;
	public string signature;
	public string originalJson;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
	public string productId;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void OnBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void OnQueryInventorySucceeded(List<GooglePurchase> _Owned, List<GoogleSkuInfo> _Skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(_Owned, _Skus); }
	internal static void OnPurchaseSucceeded(GooglePurchase _Purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(_Purchase); }
	internal static void OnPurchaseFailed(string _Error) { if (purchaseFailedEvent != null) purchaseFailedEvent(_Error); }
	internal static void OnConsumePurchaseSucceeded(GooglePurchase _Purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(_Purchase); }
	internal static void OnConsumePurchaseFailed(string _Error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(_Error); }
}

public static class GoogleIAB
{
	static bool s_Paid;
	static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();

	// For tests only: whether the next purchases are paid.
	public static void SetPaidForTests(bool _Paid) { s_Paid = _Paid; }

	public static void init(string _PublicKey) { GoogleIABManager.OnBillingSupported(); }

	public static void queryInventory(string[] _Skus)
	{
		List<GoogleSkuInfo> skus = new List<GoogleSkuInfo>();
		foreach (string s in _Skus) skus.Add(new GoogleSkuInfo { productId = s });
		GoogleIABManager.OnQueryInventorySucceeded(new List<GooglePurchase>(s_Owned), skus);
	}

	public static void purchaseProduct(string _Sku)
	{
		if (!s_Paid) { GoogleIABManager.OnPurchaseFailed("{\"response\":-1005,\"message\":\"User canceled.\"}"); return; }
		string token = Guid.NewGuid().ToString("N");
		// The signature is empty and packageName stays null, where a Google Play purchase carries
		// both.
		GooglePurchase p = new GooglePurchase { productId = _Sku, orderId = "order." + token, purchaseToken = token, signature = "", purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		p.originalJson = "{\"orderId\":\"" + p.orderId + "\",\"productId\":\"" + _Sku + "\",\"purchaseState\":0,\"purchaseToken\":\"" + token + "\"}";
		// Buying a product again before consuming it succeeds here and adds a second owned entry,
		// where Google Play refuses an item already owned.
		s_Owned.Add(p);
		GoogleIABManager.OnPurchaseSucceeded(p);
	}

	public static void consumeProduct(string _Sku)
	{
		GooglePurchase p = s_Owned.Find(x => x.productId == _Sku);
		if (p == null) { GoogleIABManager.OnConsumePurchaseFailed("item not owned: " + _Sku); return; }
		s_Owned.Remove(p);
		GoogleIABManager.OnConsumePurchaseSucceeded(p);
	}
}
