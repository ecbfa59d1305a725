/// <summary>
/// Holds the plugin's numeric ID as a compile-time byte constant.
/// </summary>
public static class CCCPluginInformation
{
	public const byte ms_PluginID = 101;
}
