/// <summary>
/// Two buff states, Unused and Used, each with one alias.
/// </summary>
public enum BuffStatus
{
	Unused,
	Used,
	eIdle = Unused,
	eActive = Used,
};
