public enum BuffStatus
{
	Unused,
	Used
};
