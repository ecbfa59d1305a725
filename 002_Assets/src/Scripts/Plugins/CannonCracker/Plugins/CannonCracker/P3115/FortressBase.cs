/*
 * Tells the local player's fortress (0) apart from an enemy player's (1).
 */
namespace PRGP3115
{
	public enum FortressType
	{
		LocalPlayer,
		EnemyPlayer
	}
}
