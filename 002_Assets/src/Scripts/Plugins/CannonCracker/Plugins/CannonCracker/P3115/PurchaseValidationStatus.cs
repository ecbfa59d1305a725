/*
 * Outcomes of validating a purchase: purchased, canceled or refunded, numbered 0 to 2.
 */
namespace PRGP3115
{
	public enum PurchaseValidationStatus
	{
		Purchased,
		Canceled,
		Refunded
	}
}
