/// <summary>
/// Reply to adding a player component; after the base request ID it reads the new ID.
/// </summary>
public class CCCAddPlayerComponentReply : CCCDynamicDataPluginMessage
{
	public int m_NewId;

	public CCCAddPlayerComponentReply()
	{
		m_Type = CCCMessageTypes.C2CDynamicData_RE_AddPlayerComponent;
	}

	protected override void DeSerializeData()
	{
		base.DeSerializeData();
		m_NewId = ReadInt();
	}
}
