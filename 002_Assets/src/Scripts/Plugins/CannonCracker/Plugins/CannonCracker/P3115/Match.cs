global using PRGP3115;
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
