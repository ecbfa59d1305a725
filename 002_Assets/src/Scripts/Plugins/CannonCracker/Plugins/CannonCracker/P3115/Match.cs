namespace PRGP3115
{
	public enum MatchType
	{
		Campaign,
		AsyncMultiplayer,
		SyncOnlineMultiplayer
	}
}
