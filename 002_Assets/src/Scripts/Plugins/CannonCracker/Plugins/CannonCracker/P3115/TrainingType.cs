/*
 * Training setups numbered from 0, where NONE is an alias equal to None.
 */
namespace PRGP3115
{
	public enum TrainingType
	{
		None,
		Wookas,
		WookasWithWalls,
		FortressDeactivatedAI,
		FortressAddBuff,
		NONE = None,
	}
}
