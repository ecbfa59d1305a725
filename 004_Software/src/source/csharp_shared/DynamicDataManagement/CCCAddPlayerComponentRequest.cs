/// <summary>
/// Request to add a component to a player; after the request ID it writes player ID, component ID,
/// current HP and slot, in that order.
/// </summary>
public class CCCAddPlayerComponentRequest : CCCDynamicDataPluginMessage
{
	public int m_PlayerId;
	public int m_ComponentId;
	public int m_CurrentHp;
	public int m_Slot;

	public CCCAddPlayerComponentRequest()
	{
		m_Type = CCCMessageTypes.C2CDynamicData_RQ_AddPlayerComponent;
	}

	protected override void SerializeData()
	{
		base.SerializeData();
		Write(m_PlayerId);
		Write(m_ComponentId);
		Write(m_CurrentHp);
		Write(m_Slot);
	}
}
