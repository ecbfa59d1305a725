/// <summary>
/// Payment transaction built from one Google Play purchase. Order ID and product ID fill the base
/// identifiers, and the other purchase fields are kept as given.
/// </summary>
public class CPaymentAndroidTransaction : CPaymentTransaction
{
	public GooglePurchase.GooglePurchaseState State;
	public string PackageName;
	public string Token;
	public string Signature;
	public string OriginalJson;

	public CPaymentAndroidTransaction(GooglePurchase _Purchase)
	{
		Identifier = _Purchase.orderId;
		ProductIdentifier = _Purchase.productId;
		State = _Purchase.purchaseState;
		PackageName = _Purchase.packageName;
		Token = _Purchase.purchaseToken;
		Signature = _Purchase.signature;
		OriginalJson = _Purchase.originalJson;
	}
}
