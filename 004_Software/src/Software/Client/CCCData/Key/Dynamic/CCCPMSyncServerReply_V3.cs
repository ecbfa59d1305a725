/// <summary>
/// Carries a success flag and a written flag. Both are read and written in that same order, so the
/// two methods must change together.
/// </summary>
public class CCCPMSyncServerReply_V3 : CPluginMessage
{
	public bool m_Success;
	public bool m_Written;

	public CCCPMSyncServerReply_V3()
	{
		m_Type = -16;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeData()
	{
		m_Success = ReadBool();
		m_Written = ReadBool();			
	}
	
	protected override void SerializeData()
	{
		Write(m_Success);	
		Write(m_Written);
	}
}
