/*
 * Decodes the large block-content reply with a request id in front. The id is followed by a count
 * and, per block: id, version, checksum, one compression-type byte, raw length, compressed size
 * and that many data bytes. Blocks are stored by block id, and nothing is written.
 */
using System.Collections.Generic;
using System;

public class CCCPMSyncLocalReply_V4 : CLargePluginMessage
{
	public int m_RequestId;
	public Dictionary<int, BlockPacket> m_Data;
	
	public CCCPMSyncLocalReply_V4()
	{
		m_Type = 	-70;
		m_PluginId = 	101;
		m_eTargetPlugin = ETargetPlugin.SERVER;
	}
	
	protected override void DeSerializeCompleteData()
	{
		m_RequestId = ReadInt();
		int Count = ReadInt();
		m_Data = new Dictionary<int,BlockPacket>();
		int BlockId, Version,Checksum,RawLength,CompressedSize; 
		byte CompressionType;
	
		for (int i = 0; i < Count; i++)
		{
			BlockPacket Packet = new BlockPacket();
			BlockId 			= ReadInt();
			Version 			= ReadInt();
			Checksum 			= ReadInt();
			CompressionType 	= ReadByte();
			RawLength			= ReadInt();
			CompressedSize		= ReadInt();

			Packet.RawLength 		= RawLength;
			Packet.Checksum 		= Checksum;
			Packet.Version 			= Version;
			Packet.CompressionType 	= CompressionType;
			Packet.CompressedLength 	= CompressedSize;
			// The buffer is sized from the compressed size, so a size of zero gives an empty array
			// and reads no bytes.
			Packet.Data 			= new byte[CompressedSize];
			// A short read is only logged, and the packet is still added to the dictionary.
			if (ReadBytes(Packet.Data, 0, CompressedSize) != CompressedSize)
			{
				CDralaviaDebug.LogError("Error reading block.Data");
			}
			
			m_Data.Add(BlockId, Packet);
		}
	}
	
	protected override void SerializeData()
	{
		
	}
}
