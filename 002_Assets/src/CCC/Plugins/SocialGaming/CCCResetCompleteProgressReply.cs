/// <summary>
/// Reply to a progress reset with no payload; only its plugin id and message type identify it.
/// </summary>
public class CCCResetCompleteProgressReply : CPluginMessage 
{

	public CCCResetCompleteProgressReply()
	{
		m_eTargetPlugin		= ETargetPlugin.eCCC;
		m_PluginId			= (int)CCCEPluginId.SocialGaming;
		m_Type				= (int)EType.CCCResetCompleteProgressReply;
	}	
	
	protected override void DeSerializeData()
	{
	}

	protected override void SerializeData()
	{
	}
}
