/*
 * Keeps the server's copy of the local data blocks in step through requests and replies.
 * SendToServer and LoadFromServer send a request and park their callback under its request id;
 * PluginMessageHandler, registered by Init, takes the callback back when the matching reply
 * arrives. Sending compares each local block with s_ServerBlocks, the cached server checksums,
 * which a checksum reply refills and which is dropped whenever it may be stale. Callbacks get
 * false when not connected or a send fails, and may be null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the server's copy of the local data blocks alike: blocks whose checksum differs are sent to or fetched from the server.
/// </summary>
public static class CCCLocalDataStorageSync
{
	/// <summary>
	/// Blocks travel uncompressed: sent packets carry this type with compressed length equal to raw
	/// length, and received packets of any other type are rejected.
	/// </summary>
	private const byte COMPRESSION_NONE = 0;

	// the server's blocks as last known, null until the server is asked
	private static Dictionary<int, CCCPMSyncChecksumReply_V4.BlockInfo> s_ServerBlocks;

	/// <summary>
	/// Pending callbacks per request id, one table per request kind. An entry lives from a
	/// successful Send until its reply is handled.
	/// </summary>
	private static Dictionary<int, Action<bool>> s_ChecksumRequests = new Dictionary<int, Action<bool>>();
	private static Dictionary<int, Action<bool>> s_SendRequests = new Dictionary<int, Action<bool>>();
	private static Dictionary<int, Action<bool>> s_LoadRequests = new Dictionary<int, Action<bool>>();

	public static void Init()
	{
		if (CConnectionManager.Instance != null)
		{
			CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
		}
	}

	public static void SendToServer(bool _Force)
	{
		SendToServer(null, _Force);
	}

	/// <summary>
	/// Sends the blocks the server lacks or holds otherwise. _Force asks the server for its checksums first.
	/// </summary>
	public static void SendToServer(Action<bool> _Callback, bool _Force)
	{
		if (!IsConnected())
		{
			Finish(_Callback, false);
			return;
		}

		// A cached checksum table is used directly unless _Force is set. Otherwise a checksum
		// request is sent, and its reply supplies a fresh table before SendChangedBlocks runs.
		if (s_ServerBlocks != null && !_Force)
		{
			SendChangedBlocks(_Callback);
			return;
		}

		CCCPMSyncChecksumRequest_V4 request = new CCCPMSyncChecksumRequest_V4();
		request.m_PlayerId = CConnectionManager.Instance.OwnUserId();
		if (!request.Send())
		{
			Finish(_Callback, false);
			return;
		}
		s_ChecksumRequests[request.m_RequestId] = _Callback;
	}

	/// <summary>
	/// Fetches the blocks the server holds otherwise than the local storage and stores them locally.
	/// </summary>
	public static void LoadFromServer(Action<bool> _Callback)
	{
		if (!IsConnected())
		{
			Finish(_Callback, false);
			return;
		}

		CCCPMSyncLocalRequest_V4 request = new CCCPMSyncLocalRequest_V4();
		// Only blocks with a version above zero are reported, each with its checksum and raw
		// length, so the server can compare them with its copies.
		for (byte blockId = 0; blockId < (byte)CCCLocalDataStorageBlocks.EOL; blockId++)
		{
			if (CCCLocalDataStorage.Instance.GetDataBlockVersion(blockId) > 0)
			{
				byte[] data = GetBlockData(blockId);
				CCCPMSyncLocalRequest_V4.BlockChecksum blockChecksum;
				blockChecksum.m_BlockId = blockId;
				blockChecksum.m_CheckSum = Checksum(data);
				blockChecksum.m_RawLength = data.Length;
				request.m_BlocksChecksums.Add(blockChecksum);
			}
		}

		if (!request.Send())
		{
			Finish(_Callback, false);
			return;
		}
		s_LoadRequests[request.m_RequestId] = _Callback;
	}

	private static void SendChangedBlocks(Action<bool> _Callback)
	{
		Dictionary<int, BlockPacket> blocks = new Dictionary<int, BlockPacket>();
		for (byte blockId = 0; blockId < (byte)CCCLocalDataStorageBlocks.EOL; blockId++)
		{
			int version = CCCLocalDataStorage.Instance.GetDataBlockVersion(blockId);
			if (version <= 0)
			{
				continue;
			}

			byte[] data = GetBlockData(blockId);
			int checksum = Checksum(data);
			CCCPMSyncChecksumReply_V4.BlockInfo serverBlock;
			// A block is skipped only when the server copy has the same version, checksum and raw
			// length. For example, local version 2 with checksum 77 against server version 2 with
			// checksum 81 is sent, as is any block missing from s_ServerBlocks.
			if (s_ServerBlocks.TryGetValue(blockId, out serverBlock) && serverBlock.m_Version == version
				&& serverBlock.m_Checksum == checksum && serverBlock.m_RawLength == data.Length)
			{
				continue;
			}

			BlockPacket packet = new BlockPacket();
			packet.Version = version;
			packet.Checksum = checksum;
			packet.CompressionType = COMPRESSION_NONE;
			packet.RawLength = data.Length;
			packet.CompressedLength = data.Length;
			packet.Data = data;
			blocks.Add(blockId, packet);
		}

		if (blocks.Count == 0)
		{
			Finish(_Callback, true);
			return;
		}

		CCCPMSyncServerRequest_V4 request = new CCCPMSyncServerRequest_V4();
		request.m_PlayerId = CConnectionManager.Instance.OwnUserId();
		request.m_Date = DateTime.UtcNow;
		request.m_Data = blocks;
		if (!request.Send())
		{
			Finish(_Callback, false);
			return;
		}

		// taken as the server's until its reply says otherwise
		foreach (KeyValuePair<int, BlockPacket> pair in blocks)
		{
			CCCPMSyncChecksumReply_V4.BlockInfo info = new CCCPMSyncChecksumReply_V4.BlockInfo();
			info.m_Version = pair.Value.Version;
			info.m_Checksum = pair.Value.Checksum;
			info.m_RawLength = pair.Value.RawLength;
			s_ServerBlocks[pair.Key] = info;
		}
		s_SendRequests[request.m_RequestId] = _Callback;
	}

	private static void PluginMessageHandler(CPluginMessage _Msg)
	{
		Action<bool> callback;

		CCCPMSyncChecksumReply_V4 checksumReply = _Msg as CCCPMSyncChecksumReply_V4;
		// Remove with an out argument returns the pending callback and deletes the entry in one
		// step, so a repeated or unknown request id is ignored. Each reply kind is tested
		// separately against its own table.
		if (checksumReply != null && s_ChecksumRequests.Remove(checksumReply.m_RequestId, out callback))
		{
			// The server's table replaces the cache, and the send continues with the same
			// callback, which then waits in s_SendRequests.
			s_ServerBlocks = checksumReply.m_Checksums;
			SendChangedBlocks(callback);
		}

		CCCPMSyncServerReply_V4 serverReply = _Msg as CCCPMSyncServerReply_V4;
		if (serverReply != null && s_SendRequests.Remove(serverReply.m_RequestId, out callback))
		{
			// On failure, or when nothing was written, the entries stored while sending no longer
			// hold. The cache is dropped so the next SendToServer asks for checksums again, and
			// the callback gets only m_Success.
			if (!serverReply.m_Success || !serverReply.m_Written)
			{
				s_ServerBlocks = null;
			}
			Finish(callback, serverReply.m_Success);
		}

		CCCPMSyncLocalReply_V4 localReply = _Msg as CCCPMSyncLocalReply_V4;
		// Replies not marked m_Completed are left alone, and their callback stays pending until a
		// completed reply with the same id arrives.
		if (localReply != null && localReply.m_Completed && s_LoadRequests.Remove(localReply.m_RequestId, out callback))
		{
			bool success = true;
			foreach (KeyValuePair<int, BlockPacket> pair in localReply.m_Data)
			{
				BlockPacket packet = pair.Value;
				// A packet is written only if it is uncompressed, has its stated raw length and
				// matches its checksum. A bad block is logged and skipped while the others are
				// still written, and the callback then gets false.
				if (packet.CompressionType != COMPRESSION_NONE || packet.Data.Length != packet.RawLength || Checksum(packet.Data) != packet.Checksum)
				{
					CDralaviaDebug.LogError("Data block " + pair.Key + " from server is not readable", CDralaviaLogType.LocalDataStorage);
					success = false;
					continue;
				}
				CCCLocalDataStorage.Instance.WriteDataBlock((byte)pair.Key, packet.Data, packet.RawLength, packet.Version);
			}
			// Local blocks changed, so the server checksum cache is dropped. Blocks received in an
			// older version are converted to the current one before the callback runs.
			s_ServerBlocks = null;
			BlockConverter.Instance.Load();
			Finish(callback, success);
		}
	}

	private static bool IsConnected()
	{
		return CConnectionManager.Instance != null && CConnectionManager.Instance.IsConnected();
	}

	private static byte[] GetBlockData(byte _BlockId)
	{
		byte[] data = CCCLocalDataStorage.Instance.GetDataBlock(_BlockId, false);
		return data != null ? data : new byte[0];
	}

	private static int Checksum(byte[] _Data)
	{
		return (int)CChecksumCalculator.Instance.ComputeChecksum(_Data);
	}

	private static void Finish(Action<bool> _Callback, bool _Success)
	{
		if (_Callback != null)
		{
			_Callback(_Success);
		}
	}
}
