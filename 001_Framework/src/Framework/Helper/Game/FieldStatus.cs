/// <summary>
/// Four field progress states from Locked to Conquered, plus aliases mapping onto them.
/// </summary>
public enum FieldStatus
{
	Locked=0,
	Unlocked=1,
	Played=2,
	Conquered=3,
	LOCKED = Locked,
	locked = Locked,
	unlocked = Unlocked,
	Available = Unlocked,
	FIGHTED = Unlocked,
	attacked = Played,
	FAILED = Played,
	completed = Conquered,
	BOSSED = Conquered,
};
