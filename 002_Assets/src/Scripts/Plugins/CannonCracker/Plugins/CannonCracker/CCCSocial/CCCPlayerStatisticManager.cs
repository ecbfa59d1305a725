/*
 * Declares a callback interface that receives a changed player statistics object.
 */
namespace CCC
{
	public interface IPlayerStatisticCallback
	{
		void PlayerStatisticChanged(CCCPlayerStatistics _PlayerStatistics);
	}
}
