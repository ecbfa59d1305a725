public enum FieldStatus
{
	Locked=0,
	Unlocked=1,
	Played=2,
	Conquered=3
};
