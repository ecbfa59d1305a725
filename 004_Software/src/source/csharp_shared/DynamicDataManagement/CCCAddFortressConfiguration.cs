/// <summary>
/// Reply to adding a fortress configuration; it reads the new fortress ID after the base request
/// ID.
/// </summary>
public class CCCAddFortressConfiguration : CCCDynamicDataPluginMessage
{
	public int m_FortressId;

	public CCCAddFortressConfiguration()
	{
		m_Type = CCCMessageTypes.C2CDynamicData_RE_AddFortressConfiguration;
	}

	protected override void DeSerializeData()
	{
		base.DeSerializeData();
		m_FortressId = ReadInt();
	}
}
