/// <summary>
/// Enum holding one plugin id, CLIENT, with the value 103.
/// </summary>
public enum CCCPluginIds
{
	CLIENT = 103
}
