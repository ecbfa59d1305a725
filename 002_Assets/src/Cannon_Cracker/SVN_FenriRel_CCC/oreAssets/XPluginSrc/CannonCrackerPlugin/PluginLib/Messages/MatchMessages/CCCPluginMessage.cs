/// <summary>
/// Static holder of match message type and subtype enums with fixed values.
/// </summary>
public static class CCCPluginMessage
{
	public enum eType
	{
		MatchMakingPlugin = 102
	}

	public enum eSubType
	{
		GameStart = 2,
		MatchBuffInitRequest = -86,
		MatchStartCountdownRequest = -89,
		MatchStartRequest = -90,
		MatchLevelScenario = -113
	}
}
