/// <summary>
/// Maps two popup text names to numeric text ids.
/// </summary>
public enum ShareTextIdMapping
{
	POPUP_INFO_HEADLINE = 6214,
	POPUP_INFO_BLOCKED = 6219
}
