/*
 * Targets for sharing, with Facebook as 0 and Line as 1.
 */
namespace PRGP3115
{
	public enum ShareType
	{
		Facebook,
		Line
	}
}
