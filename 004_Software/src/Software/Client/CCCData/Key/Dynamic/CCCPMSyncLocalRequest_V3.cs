/*
 * Sends the client's own block checksums to the server as a count followed by id, checksum and raw
 * length per entry. The list starts with room for 32 entries but can grow. No reply data is read
 * here.
 */
using System.Collections.Generic;

public class CCCPMSyncLocalRequest_V3 : CPluginMessage
{
	public List<BlockChecksum> m_BlocksChecksums = new List<BlockChecksum>(32);
	
	public CCCPMSyncLocalRequest_V3()
	{
		m_Type = -15;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeData()
	{
	}
	
	protected override void SerializeData()
	{	
		Write(m_BlocksChecksums.Count);
		for(int i = 0; i < m_BlocksChecksums.Count; ++i)
		{
			Write(m_BlocksChecksums[i].m_BlockId);
			Write(m_BlocksChecksums[i].m_CheckSum);
			Write(m_BlocksChecksums[i].m_RawLength);
		}
	}
	
	public struct BlockChecksum
	{
		public int m_BlockId;
		public int m_CheckSum;
		public int m_RawLength;
	}
}
