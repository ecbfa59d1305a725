/// <summary>
/// Checks if CRC32 checksums of all files are up-to-date
/// </summary>
public class CCCBalancingDataCheckRequest : CPluginMessage
{
	public CCCBalancingDataCheckRequest()
	{
		m_Type = CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RQ_FileCheck;
		m_eTargetPlugin = ETargetPlugin.CommunicationPlugin;
		m_PluginId = (int)CConnectionPlugin.PluginIds.ExchangeShapeTeaser;
	}

	protected override void DeSerializeData()
	{
	}

	/// <summary>
	/// Writes the file count, then the filename, CRC and length of each entry; m_Files must be set
	/// before sending, since its Length is read here.
	/// </summary>
	protected override void SerializeData()
	{
		Write(m_Files.Length);
		for (int i = 0; i < m_Files.Length; i++)
		{
			Write(m_Files[i].Filename);
			Write(m_Files[i].Crc);
			Write(m_Files[i].Length);
		}
	}

	public CCCBalancingNetworkFile[] m_Files;
}
