/// <summary>
/// Enum whose only member, NEXT, takes the default value 0.
/// </summary>
public enum SwitchType
{
	NEXT,
}
