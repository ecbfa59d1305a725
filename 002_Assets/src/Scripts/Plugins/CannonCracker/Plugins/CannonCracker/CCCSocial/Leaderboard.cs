/*
 * Three leaderboard entry modes, with explicit values 0, 1 and 2.
 */
namespace CCC
{
	public enum ELeaderBoardEntryMode
	{
		Normal = 0,
		You = 1,
		SearchResult = 2
	}
}
