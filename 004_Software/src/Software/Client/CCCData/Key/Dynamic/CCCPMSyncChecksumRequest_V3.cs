/// <summary>
/// Asks the server for block checksums by sending only the player id, and reads nothing back into
/// this object.
/// </summary>
public class CCCPMSyncChecksumRequest_V3 : CPluginMessage
{
	public int m_PlayerId;
	public CCCPMSyncChecksumRequest_V3()
	{
		m_Type = -19;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeData()
	{
		
	}
	
	protected override void SerializeData()
	{	
		Write(m_PlayerId);
	}

}
