/*
 * Reads a server reply that lists, per block id, a version, a checksum and a raw length. On the
 * wire this is a count followed by four ints per block. Sending writes no payload.
 */
using System.Collections.Generic;

public class CCCPMSyncChecksumReply_V3 : CPluginMessage
{
	public Dictionary<int, BlockInfo> m_Checksums; 
		
	public CCCPMSyncChecksumReply_V3()
	{
		m_Type = -18;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeData()
	{
		m_Checksums = new Dictionary<int, BlockInfo>();		
		int size = ReadInt();
		for (int i = 0; i < size; ++i)
		{
			BlockInfo localInfo = new BlockInfo();
			int blockId = ReadInt();
			localInfo.m_Version 	= ReadInt();
			localInfo.m_Checksum 	= ReadInt();
			localInfo.m_RawLength	= ReadInt();
			// Dictionary.Add throws if the same block id arrives twice.
			m_Checksums.Add(blockId, localInfo);
		}
	}
	
	protected override void SerializeData()
	{
		
	}
	
	public class BlockInfo
	{
		public int m_Version;
		public int m_Checksum;
		public int m_RawLength;
	}
}
