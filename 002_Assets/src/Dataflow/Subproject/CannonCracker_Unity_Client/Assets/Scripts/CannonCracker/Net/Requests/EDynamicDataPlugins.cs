/// <summary>
/// Enum with one member, DDM_18_Social, set to 101.
/// </summary>
public enum EDynamicDataPlugins
{
	DDM_18_Social = 101
}
