/*
 * Movement models, where Parabel is an alias that shares CCIntern's value 0.
 */
namespace PRGP3115
{
	public enum MovableObjectType
	{
		CCIntern,
		UnityPhysics,
		Parabel = CCIntern,
	}
}
