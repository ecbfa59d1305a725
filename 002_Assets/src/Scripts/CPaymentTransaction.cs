/// <summary>
/// Holds a transaction's identifier and the identifier of its product.
/// </summary>
public class CPaymentTransaction
{
	public string Identifier;
	public string ProductIdentifier;
}
