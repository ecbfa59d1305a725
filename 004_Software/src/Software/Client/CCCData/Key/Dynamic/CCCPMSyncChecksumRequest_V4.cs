/// <summary>
/// A checksum request that stamps itself with a fresh request id at send time and records that id
/// in a static field before sending. The id is written ahead of the player id.
/// </summary>
public class CCCPMSyncChecksumRequest_V4 : CPluginMessage
{
	static public int s_LastRequestId = 0;
	public int m_PlayerId;
	public int m_RequestId;
	
	public CCCPMSyncChecksumRequest_V4()
	{
		m_Type = -75;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeData()
	{
		
	}
	
	protected override void SerializeData()
	{	
		Write(m_RequestId);
		Write(m_PlayerId);
	}
	
	public override bool Send()
	{
		m_RequestId = CRequestId.GetRequestId();
		s_LastRequestId = m_RequestId;
		
		return base.Send();
	}

}
