/*
 * Collision types, where EnvironmentDestructible is an alias that shares EnvironmentWithHP's value
 * 0.
 */
namespace PRGP3115
{
	public enum EnvironmentCollisionType
	{
		EnvironmentWithHP,
		EnvironmentInteractive,
		EnvironmentDestructible = EnvironmentWithHP,
	}
}
