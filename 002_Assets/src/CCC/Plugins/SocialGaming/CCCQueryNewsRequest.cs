/// <summary>
/// News query request that writes its bytes after an int length; null is sent as length 0, like an
/// empty array. It reads nothing back.
/// </summary>
internal class CCCQueryNewsRequest : CPluginMessage
{
	internal byte[]						m_RequestContent;

	public CCCQueryNewsRequest()
	{
		m_eTargetPlugin = ETargetPlugin.ePrimaryILoop;
		m_Type = (int)EType.CCCQueryNewsRequest;
		m_PluginId = (int)CCCEPluginId.SocialGaming;
	}

	protected override void SerializeData()
	{
		if (m_RequestContent != null)
		{
			Write(m_RequestContent.Length);
			Write(m_RequestContent, 0, m_RequestContent.Length);
		}
		else
		{
			Write(0);
		}
	}
	protected override void DeSerializeData()
	{
	}
}
