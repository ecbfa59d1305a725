/*
 * Interaction kinds numbered from 0, where Default is an alias equal to None.
 */
namespace PRGP3115
{
	public enum EnvironmentInteractiveType
	{
		None,
		ObjectFallsDown,
		ObjectFliesAway,
		BonusAppears,
		ExplosionIsTriggered,
		Default = None,
	}
}
