/// <summary>
/// Pricing marks: None is 0, followed by New and Discount.
/// </summary>
public enum CCEPricingSpecial
{
	None = 0,
    New,
    Discount,
}
