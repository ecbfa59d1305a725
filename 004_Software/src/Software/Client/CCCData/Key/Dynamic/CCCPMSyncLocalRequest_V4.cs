/*
 * The same block-checksum upload with a request id written first. Send draws a new id from
 * CRequestId and copies it into a public static field before the base send.
 */
using System.Collections.Generic;

public class CCCPMSyncLocalRequest_V4 : CPluginMessage
{
	static public int s_LastRequestId = 0;
	
	public int m_RequestId;
	public List<BlockChecksum> m_BlocksChecksums = new List<BlockChecksum>(32);
	
	public CCCPMSyncLocalRequest_V4()
	{
		m_Type = -71;
		m_PluginId = 101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeData()
	{
	}
	
	protected override void SerializeData()
	{	
		Write(m_RequestId);
		Write(m_BlocksChecksums.Count);
		for(int i = 0; i < m_BlocksChecksums.Count; ++i)
		{
			Write(m_BlocksChecksums[i].m_BlockId);
			Write(m_BlocksChecksums[i].m_CheckSum);
			Write(m_BlocksChecksums[i].m_RawLength);
		}
	}
	
	public override bool Send()
	{
		// The id is assigned here rather than by the caller, so any value set before Send is
		// overwritten.
		m_RequestId = CRequestId.GetRequestId();
		s_LastRequestId = m_RequestId;
		return base.Send();
	}
	
	public struct BlockChecksum
	{
		public int m_BlockId;
		public int m_CheckSum;
		public int m_RawLength;
	}
}
