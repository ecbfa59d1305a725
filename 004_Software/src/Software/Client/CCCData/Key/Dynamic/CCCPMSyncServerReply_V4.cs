/// <summary>
/// A server reply with a request id ahead of the success and written flags. Reading and writing
/// both use the order id, success, written.
/// </summary>
public class CCCPMSyncServerReply_V4 : CPluginMessage
{
	public int	m_RequestId;
	public bool m_Success;
	public bool m_Written;

	public CCCPMSyncServerReply_V4()
	{
		m_Type = -72;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeData()
	{
		m_RequestId =  ReadInt();
		m_Success = ReadBool();
		m_Written = ReadBool();			
	}
	
	protected override void SerializeData()
	{
		Write(m_RequestId);
		Write(m_Success);	
		Write(m_Written);
	}
}
