/*
 * Retry states where Disabled is -1, which makes Enabled 0 and the default value.
 */
namespace PRGP3115
{
	public enum RetryPurchaseStatus
	{
		Disabled = -1,
		Enabled,
		Active
	}
}
