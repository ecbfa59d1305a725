/*
 * Uploads the client's blocks to the server as a large message. The layout is player id, date,
 * count, then per block: id, version, checksum, compression type, raw length and compressed bytes.
 * It is only serialized.
 */
using System.Collections.Generic;
using System;

public class CCCPMSyncServerRequest_V3 : CLargePluginMessage
{
	public int m_PlayerId;
	public DateTime m_Date;
	public Dictionary<int, BlockPacket> m_Data;

	public CCCPMSyncServerRequest_V3()
	{
		m_Type = -17;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeCompleteData()
	{

		
	}
		
	protected override void SerializeData()
	{
		Write(m_PlayerId);
		Write(m_Date);

		Write(m_Data.Count);

		foreach (KeyValuePair<int, BlockPacket> pair in m_Data)
		{
			Write(pair.Key);
			Write(pair.Value.Version);
			Write(pair.Value.Checksum);
			Write(pair.Value.CompressionType);
			Write(pair.Value.RawLength);
			// A block with null data is sent with a length of zero and no bytes.
			if (pair.Value.Data == null)
			{
				Write(0);
			}
			else
			{
				Write(pair.Value.CompressedLength);
				Write(pair.Value.Data, 0, pair.Value.CompressedLength);
			}
		}
	}
}
