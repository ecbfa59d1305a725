/// <summary>
/// Result
/// </summary>
public class CCCBalancingDataCheckReply : CPluginMessage
{
	public CCCBalancingDataCheckReply()
	{
		m_Type = CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RE_FileCheck;
		m_eTargetPlugin = ETargetPlugin.CommunicationPlugin;
		m_PluginId = (int)CConnectionPlugin.PluginIds.ExchangeShapeTeaser;
	}

	protected override void SerializeData()
	{
	}

	/// <summary>
	/// Reads a count, then that many entries, each as a filename followed by an up-to-date flag;
	/// this order has to match what the sender writes.
	/// </summary>
	protected override void DeSerializeData()
	{
		m_Files = new CCCBalancingNetworkFile[ReadInt()];
		for (int i = 0; i < m_Files.Length; i++)
		{
			m_Files[i] = new CCCBalancingNetworkFile();
			m_Files[i].Filename = ReadString();
			m_Files[i].UpToDate = ReadBool();
		}
	}

	/// <summary>
	/// Filled only by DeSerializeData, so only Filename and UpToDate are set on each entry.
	/// </summary>
	public CCCBalancingNetworkFile[] m_Files;
}
