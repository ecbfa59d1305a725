/// <summary>
/// data content from server
/// </summary>
public class CCCBalancingDataContentReply : CLargePluginMessage
{
	public CCCBalancingDataContentReply()
	{
		m_Type = CCCMessageTypes.C2STransport_ExchangeShapeTeaser_RE_FileContents;
		m_eTargetPlugin = ETargetPlugin.CommunicationPlugin;
		m_PluginId = (int)CConnectionPlugin.PluginIds.ExchangeShapeTeaser;
	}

	protected override void SerializeData()
	{
	}

	/// <summary>
	/// Runs on the complete large message; per file it reads a filename, a byte length and then
	/// exactly that many content bytes.
	/// </summary>
	protected override void DeSerializeCompleteData()
	{
		m_Files = new CCCBalancingNetworkFile[ReadInt()];
		for (int i = 0; i < m_Files.Length; i++)
		{
			m_Files[i] = new CCCBalancingNetworkFile();
			m_Files[i].Filename = ReadString();
			int length = ReadInt();
			m_Files[i].Content = new byte[length];
			// A short read only logs an error, and the loop goes on with the next entry.
			if (ReadBytes(m_Files[i].Content, 0, length) != length)
			{
				CDralaviaDebug.LogError("Error reading m_Files.Content!");
			}
		}
	}

	public CCCBalancingNetworkFile[] m_Files;
}
