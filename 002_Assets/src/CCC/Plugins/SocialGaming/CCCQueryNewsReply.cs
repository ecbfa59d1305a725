/// <summary>
/// Plugin reply carrying one news string; it only reads that string and writes no payload.
/// </summary>
internal class CCCQueryNewsReply : CPluginMessage
{
	public string						m_ReplyContent;

	public CCCQueryNewsReply()
	{
		m_eTargetPlugin = ETargetPlugin.ePrimaryILoop;
		m_Type = (int)EType.CCCQueryNewsReply;
		m_PluginId = (int)CCCEPluginId.SocialGaming;
	}

	protected override void SerializeData()
	{
	}
	protected override void DeSerializeData()
	{
		m_ReplyContent = ReadString();
	}
}
