/// <summary>
/// Request for data content from server
/// </summary>
public class CCCBalancingDataContentRequest : CPluginMessage
{
	public CCCBalancingDataContentRequest()
	{
		m_Type = CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RQ_FileContents;
		m_eTargetPlugin = ETargetPlugin.CommunicationPlugin;
		m_PluginId = (int)CConnectionPlugin.PluginIds.ExchangeShapeTeaser;
	}

	protected override void DeSerializeData()
	{
	}

	/// <summary>
	/// Writes the count and then only each filename; CRC, length and content of the entries are not
	/// sent.
	/// </summary>
	protected override void SerializeData()
	{
		Write(m_Files.Length);
		for (int i = 0; i < m_Files.Length; i++)
		{
			Write(m_Files[i].Filename);
		}
	}

	/// <summary>
	/// CCCFileManager fills this with the entries that the check reply flagged as not up to date.
	/// </summary>
	public CCCBalancingNetworkFile[] m_Files;
}
