/*
 * Two meteor variants, with Meteor1 as 0 and Meteor2 as 1.
 */
namespace PRGP3115
{
	public enum MeteorType
	{
		Meteor1,
		Meteor2
	}
}
