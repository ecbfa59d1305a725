/*
 * Shield kinds, where Global, Normal and SingleProtection all alias GlobalDefense's value 0.
 */
namespace PRGP3115
{
	public enum ShieldType
	{
		GlobalDefense,
		GlobalOffense,
		Global = GlobalDefense,
		Normal = GlobalDefense,
		SingleProtection = GlobalDefense,
	}
}
