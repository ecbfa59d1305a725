/*
 * Exposes PRGP3115 and MatchType project-wide; LocalMultiplayerport (3) and Friendlymatch (4)
 * continue the implicit numbering.
 */
global using PRGP3115;
global using MatchType = PRGP3115.MatchType;
namespace PRGP3115
{
	public enum MatchType
	{
		Campaign,
		AsyncMultiplayer,
		SyncOnlineMultiplayer,
		LocalMultiplayerport = 3,
		Friendlymatch = 4,
	}
}
