/// <summary>
/// Requests a progress reset; it carries no payload, only the target, plugin id and message type.
/// </summary>
public class CCCResetCompleteProgressRequest : CPluginMessage 
{
	public CCCResetCompleteProgressRequest()
	{
		m_eTargetPlugin		= ETargetPlugin.eCCC;
		m_PluginId			= (int)CCCEPluginId.SocialGaming;
		m_Type				= (int)EType.CCCResetCompleteProgressRequest;
	}	
	
	protected override void DeSerializeData()
	{
	}

	protected override void SerializeData()
	{
	}
}
