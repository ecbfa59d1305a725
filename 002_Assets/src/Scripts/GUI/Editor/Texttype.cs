/// <summary>
/// Numeric identifiers from 1003018 to 1003021, used as editor text keys.
/// </summary>
public enum Texttype
{
	BaseComponentReloadTime = 1003018,
	TreasureBonusResourcesInPercent = 1003019,
	Instant = 1003020,
	RequiredLevel = 1003021
}
