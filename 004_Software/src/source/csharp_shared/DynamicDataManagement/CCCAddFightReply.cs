/// <summary>
/// Reply to adding a fight; after the base request ID it reads one int, the new ID.
/// </summary>
public class CCCAddFightReply : CCCDynamicDataPluginMessage
{
	public int m_NewId;

	public CCCAddFightReply()
	{
		m_Type = CCCMessageTypes.C2CDynamicData_RE_AddFight;
	}

	protected override void DeSerializeData()
	{
		base.DeSerializeData();
		m_NewId = ReadInt();
	}
}
