/// <summary>
/// Single-member enum giving SocialGaming the value 101.
/// </summary>
public enum CCCEPluginId
{
	SocialGaming = 101
}
