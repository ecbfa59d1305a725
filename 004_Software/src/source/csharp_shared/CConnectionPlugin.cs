/// <summary>
/// Numeric ids of the DynamicData (104) and ExchangeShapeTeaser (105) connection plugins.
/// </summary>
public class CConnectionPlugin
{
	public enum PluginIds
	{
		DynamicData = 104,
		ExchangeShapeTeaser = 105,
	}
}
