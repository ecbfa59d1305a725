/// <summary>
/// Bit flags for matchmaking criteria, all powers of two, combinable with bitwise OR.
/// </summary>
[System.Flags]
public enum eSyncMatchMakingFlags
{
	MATCH_ANYTHING = 1,
	MATCH_AP = 2,
	MATCH_HP = 4,
	MATCH_LEVEL = 8
}
