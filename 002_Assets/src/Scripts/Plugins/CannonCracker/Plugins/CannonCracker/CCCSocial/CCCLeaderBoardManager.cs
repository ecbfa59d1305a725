/*
 * Makes CCC visible project-wide and declares a callback that receives a changed leaderboard.
 */
global using CCC;
namespace CCC
{
	public interface ILeaderBoardCallback
	{
		void LeaderBoardChanged(CCCLeaderBoardBase _LeaderBoard);
	}
}
