/// <summary>
/// Store product entry: identifier and display price string.
/// </summary>
public class CPaymentProduct
{
	public string Identifier;
	public string FormattedPrice;
}
