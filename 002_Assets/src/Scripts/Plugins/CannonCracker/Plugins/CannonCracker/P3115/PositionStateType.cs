/*
 * A two-valued state that marks a position as allowed (0) or disallowed (1).
 */
namespace PRGP3115
{
	public enum PositionStateType
	{
		allowed,
		disallowed
	}
}
