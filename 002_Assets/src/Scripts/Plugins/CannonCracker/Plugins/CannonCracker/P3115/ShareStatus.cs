/*
 * Sharing progress, from None (0, the default) through Active to Done.
 */
namespace PRGP3115
{
	public enum ShareStatus
	{
		None,
		Active,
		Done
	}
}
