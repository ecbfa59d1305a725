/*
 * Turns a command id and a raw byte range into a populated packet object. The switch maps each
 * listed NetCmdId value to a new, empty instance of the matching packet class; an id with no case
 * leaves the result null. For a known id, the payload is either decrypted into the processor's
 * shared m_DecBuffer or taken without a cipher call, wrapped in a MemoryStream, and read by the
 * packet's own Deserialize. The packet is fully read before the method returns, which matters
 * because the next decryption writes into the same buffer from index 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MinoMex
{
namespace Server
{
public class NetCmdDeserializer 
{
	/// <summary>
	/// dataOfs and dataLen mark the payload inside data. _Processor supplies DecryptCipher,
	/// m_DecBuffer and the DecryptedBytes counter, and _SkipDecryption chooses the branch below.
	/// Exceptions from decryption or from a packet's Deserialize are not caught here and reach the
	/// caller.
	/// </summary>
	static public DataPacket Deserialize(byte cmdId, byte[] data, int dataOfs, int dataLen, bool _SkipDecryption, NetCmdProcessorRemote _Processor)
	{
		// Stays null when cmdId has no case below; then nothing is read from data and null is
		// returned.
		DataPacket packet = null;
		// Case order carries no meaning. Each case only constructs the class and breaks, and every
		// field is filled later by Deserialize. A packet type is decoded only if its NetCmdId
		// value has a case here.
		switch (cmdId)
		{
			case (byte)NetCmdId.Plugin:
			{
				packet = new NetCmdPlugin();
				break;
			}
			case (byte)NetCmdId.PingPong:
			{
				packet = new NetCmdPingPong();
				break;
			}
			case (byte)NetCmdId.PingPongReply:
			{
				packet = new NetCmdPingPongReply();
				break;
			}
			case (byte)NetCmdId.SetPingTimeout:
			{
				packet = new NetCmdSetPingTimeout();
				break;
			}
			case (byte)NetCmdId.UserLock:
			{
				packet = new NetCmdUserLock();
				break;
			}
			case (byte)NetCmdId.UserLockReply:
			{
				packet = new NetCmdUserLockReply();
				break;
			}
			case (byte)NetCmdId.GameInventory:
			{
				packet = new NetCmdGameInventory();
				break;
			}
			case (byte)NetCmdId.ChatRoomLeaveReply:
			{
				packet = new NetCmdChatRoomLeaveReply();
				break;
			}
			case (byte)NetCmdId.GameJoinReply:
			{
				packet = new NetCmdGameJoinReply();
				break;
			}
			case (byte)NetCmdId.UserStat:
			{
				packet = new NetCmdUserStat();
				break;
			}
			case (byte)NetCmdId.GamePlugin:
			{
				packet = new NetCmdGamePlugin();
				break;
			}
			case (byte)NetCmdId.UserOnlineRequest:
			{
				packet = new NetCmdUserOnlineRequest();
				break;
			}
			case (byte)NetCmdId.UserMoney:
			{
				packet = new NetCmdUserMoney();
				break;
			}
			case (byte)NetCmdId.ClanLogQueryReply:
			{
				packet = new NetCmdClanLogQueryReply();
				break;
			}
			case (byte)NetCmdId.ClanCreateReply:
			{
				packet = new NetCmdClanCreateReply();
				break;
			}
			// NetCmdClanQueryReply checks its array counts against the stream length. In the
			// decrypted branch that length is decLen, so counts are checked against this payload,
			// not the whole buffer.
			case (byte)NetCmdId.ClanQueryReply:
			{
				packet = new NetCmdClanQueryReply();
				break;
			}
			case (byte)NetCmdId.QueryUser:
			{
				packet = new NetCmdQueryUser();
				break;
			}
			case (byte)NetCmdId.ClanLeaveReply:
			{
				packet = new NetCmdClanLeaveReply();
				break;
			}
			case (byte)NetCmdId.GameMsg:
			{
				packet = new NetCmdGameMsg();
				break;
			}
			case (byte)NetCmdId.ClanLockReply:
			{
				packet = new NetCmdClanLockReply();
				break;
			}
			case (byte)NetCmdId.MailStatus:
			{
				packet = new NetCmdMailStatus();
				break;
			}
			case (byte)NetCmdId.UserPropSetOther:
			{
				packet = new NetCmdUserPropSetOther();
				break;
			}
			case (byte)NetCmdId.StatRankingsReply:
			{
				packet = new NetCmdStatRankingsReply();
				break;
			}
			case (byte)NetCmdId.ChatAdminCommand:
			{
				packet = new NetCmdChatAdminCommand();
				break;
			}
			case (byte)NetCmdId.GameState:
			{
				packet = new NetCmdGameState();
				break;
			}
			case (byte)NetCmdId.ChatRoomInfo:
			{
				packet = new NetCmdChatRoomInfo();
				break;
			}
			case (byte)NetCmdId.UserBlobReply:
			{
				packet = new NetCmdUserBlobReply();
				break;
			}
			case (byte)NetCmdId.GameUserInfo:
			{
				packet = new NetCmdGameUserInfo();
				break;
			}
			case (byte)NetCmdId.FriendFindReply:
			{
				packet = new NetCmdFriendFindReply();
				break;
			}
			case (byte)NetCmdId.ChatAutoMatchAbort:
			{
				packet = new NetCmdChatAutoMatchAbort();
				break;
			}
			case (byte)NetCmdId.GameJoin:
			{
				packet = new NetCmdGameJoin();
				break;
			}
			case (byte)NetCmdId.ChatMessage:
			{
				packet = new NetCmdChatMessage();
				break;
			}
			case (byte)NetCmdId.ChatOptionsChange:
			{
				packet = new NetCmdChatOptionsChange();
				break;
			}
			case (byte)NetCmdId.ChatRoomCreate:
			{
				packet = new NetCmdChatRoomCreate();
				break;
			}
			case (byte)NetCmdId.ClanJoinReply:
			{
				packet = new NetCmdClanJoinReply();
				break;
			}
			case (byte)NetCmdId.GlobalGetReply:
			{
				packet = new NetCmdGlobalGetReply();
				break;
			}
			case (byte)NetCmdId.LoginReply:
			{
				packet = new NetCmdLoginReply();
				break;
			}
			case (byte)NetCmdId.UserOnline:
			{
				packet = new NetCmdUserOnline();
				break;
			}
			case (byte)NetCmdId.ClanBlobSet:
			{
				packet = new NetCmdClanBlobSet();
				break;
			}
			case (byte)NetCmdId.GameLeave:
			{
				packet = new NetCmdGameLeave();
				break;
			}
			case (byte)NetCmdId.ChatAutoMatchAbortReply:
			{
				packet = new NetCmdChatAutoMatchAbortReply();
				break;
			}
			case (byte)NetCmdId.MailTextReply:
			{
				packet = new NetCmdMailTextReply();
				break;
			}
			case (byte)NetCmdId.ClanDelete:
			{
				packet = new NetCmdClanDelete();
				break;
			}
			case (byte)NetCmdId.ClanBlob:
			{
				packet = new NetCmdClanBlob();
				break;
			}
			case (byte)NetCmdId.GameKick:
			{
				packet = new NetCmdGameKick();
				break;
			}
			case (byte)NetCmdId.ChatRoomJoinReply:
			{
				packet = new NetCmdChatRoomJoinReply();
				break;
			}
			// NetCmdClanRankings, like several other request types here, has an empty Exec.
			// Decoding it still succeeds and fills its fields.
			case (byte)NetCmdId.ClanRankings:
			{
				packet = new NetCmdClanRankings();
				break;
			}
			case (byte)NetCmdId.ClanInventoryChange:
			{
				packet = new NetCmdClanInventoryChange();
				break;
			}
			case (byte)NetCmdId.MailSend:
			{
				packet = new NetCmdMailSend();
				break;
			}
			case (byte)NetCmdId.InventoryReply:
			{
				packet = new NetCmdInventoryReply();
				break;
			}
			// NetCmdClanPropSet reads two Int32 keys and two strings; a payload cut short makes
			// those reads throw from the BinaryReader.
			case (byte)NetCmdId.ClanPropSet:
			{
				packet = new NetCmdClanPropSet();
				break;
			}
			case (byte)NetCmdId.UserPropSet:
			{
				packet = new NetCmdUserPropSet();
				break;
			}
			case (byte)NetCmdId.ClanBlobSetReply:
			{
				packet = new NetCmdClanBlobSetReply();
				break;
			}
			case (byte)NetCmdId.GameItemConsume:
			{
				packet = new NetCmdGameItemConsume();
				break;
			}
			case (byte)NetCmdId.GameStateReply:
			{
				packet = new NetCmdGameStateReply();
				break;
			}
			case (byte)NetCmdId.GlobalSetReply:
			{
				packet = new NetCmdGlobalSetReply();
				break;
			}
			case (byte)NetCmdId.ClanIntChangeReply:
			{
				packet = new NetCmdClanIntChangeReply();
				break;
			}
			case (byte)NetCmdId.GameDebugPause:
			{
				packet = new NetCmdGameDebugPause();
				break;
			}
			case (byte)NetCmdId.ChatPlugin:
			{
				packet = new NetCmdChatPlugin();
				break;
			}
			// NetCmdFriend reads an Int32 and a single byte, five bytes in all.
			case (byte)NetCmdId.Friend:
			{
				packet = new NetCmdFriend();
				break;
			}
			case (byte)NetCmdId.UserPropReply:
			{
				packet = new NetCmdUserPropReply();
				break;
			}
			case (byte)NetCmdId.GameInfoRequest:
			{
				packet = new NetCmdGameInfoRequest();
				break;
			}
			case (byte)NetCmdId.VoucherRedeemReply:
			{
				packet = new NetCmdVoucherRedeemReply();
				break;
			}
			case (byte)NetCmdId.ClanCreate:
			{
				packet = new NetCmdClanCreate();
				break;
			}
			case (byte)NetCmdId.ClanProp:
			{
				packet = new NetCmdClanProp();
				break;
			}
			case (byte)NetCmdId.GameInfoDeleted:
			{
				packet = new NetCmdGameInfoDeleted();
				break;
			}
			case (byte)NetCmdId.GameSpeedReply:
			{
				packet = new NetCmdGameSpeedReply();
				break;
			}
			case (byte)NetCmdId.Ping:
			{
				packet = new NetCmdPing();
				break;
			}
			// NetCmdClanRankReply reads exactly eight bytes. With decryption on, dataLen is a
			// multiple of 16, so the bytes after those eight are left unread without error.
			case (byte)NetCmdId.ClanRankReply:
			{
				packet = new NetCmdClanRankReply();
				break;
			}
			case (byte)NetCmdId.QueryUserReply:
			{
				packet = new NetCmdQueryUserReply();
				break;
			}
			case (byte)NetCmdId.ServerTimeReply:
			{
				packet = new NetCmdServerTimeReply();
				break;
			}
			case (byte)NetCmdId.UserMoneyChange:
			{
				packet = new NetCmdUserMoneyChange();
				break;
			}
			case (byte)NetCmdId.ChatAutoMatch:
			{
				packet = new NetCmdChatAutoMatch();
				break;
			}
			// NetCmdClanQuery and NetCmdClanQueryReply each have their own id. The class chosen
			// here decides which Exec runs: an empty one for the query, a handler call for the
			// reply.
			case (byte)NetCmdId.ClanQuery:
			{
				packet = new NetCmdClanQuery();
				break;
			}
			case (byte)NetCmdId.GamePhaseMarker:
			{
				packet = new NetCmdGamePhaseMarker();
				break;
			}
			case (byte)NetCmdId.GameReserve:
			{
				packet = new NetCmdGameReserve();
				break;
			}
			case (byte)NetCmdId.ClanIntChange:
			{
				packet = new NetCmdClanIntChange();
				break;
			}
			case (byte)NetCmdId.ChatUserInfo:
			{
				packet = new NetCmdChatUserInfo();
				break;
			}
			case (byte)NetCmdId.ClanLeave:
			{
				packet = new NetCmdClanLeave();
				break;
			}
			// NetCmdClanPropSetReply's Exec calls OnNetCmdClanPropSetReply, which
			// NetCmdExecDefault leaves empty.
			case (byte)NetCmdId.ClanPropSetReply:
			{
				packet = new NetCmdClanPropSetReply();
				break;
			}
			case (byte)NetCmdId.ChatMessageInfo:
			{
				packet = new NetCmdChatMessageInfo();
				break;
			}
			case (byte)NetCmdId.ClanMoneyChange:
			{
				packet = new NetCmdClanMoneyChange();
				break;
			}
			case (byte)NetCmdId.GameCrc:
			{
				packet = new NetCmdGameCrc();
				break;
			}
			case (byte)NetCmdId.GameUserChangeInfo:
			{
				packet = new NetCmdGameUserChangeInfo();
				break;
			}
			case (byte)NetCmdId.GameStateRequest:
			{
				packet = new NetCmdGameStateRequest();
				break;
			}
			case (byte)NetCmdId.StatRankings:
			{
				packet = new NetCmdStatRankings();
				break;
			}
			case (byte)NetCmdId.GameUserInfoRequest:
			{
				packet = new NetCmdGameUserInfoRequest();
				break;
			}
			// NetCmdFriendFind reads two strings before its two Int32 values, so a malformed first
			// string shifts every later field.
			case (byte)NetCmdId.FriendFind:
			{
				packet = new NetCmdFriendFind();
				break;
			}
			case (byte)NetCmdId.ClanLogQuery:
			{
				packet = new NetCmdClanLogQuery();
				break;
			}
			case (byte)NetCmdId.ClanKickReply:
			{
				packet = new NetCmdClanKickReply();
				break;
			}
			case (byte)NetCmdId.Inventory:
			{
				packet = new NetCmdInventory();
				break;
			}
			case (byte)NetCmdId.GameFrame:
			{
				packet = new NetCmdGameFrame();
				break;
			}
			case (byte)NetCmdId.ChatAdminRoomOptionsChange:
			{
				packet = new NetCmdChatAdminRoomOptionsChange();
				break;
			}
			case (byte)NetCmdId.ClanLock:
			{
				packet = new NetCmdClanLock();
				break;
			}
			case (byte)NetCmdId.GlobalIntChangeReply:
			{
				packet = new NetCmdGlobalIntChangeReply();
				break;
			}
			case (byte)NetCmdId.GameItemDrop:
			{
				packet = new NetCmdGameItemDrop();
				break;
			}
			case (byte)NetCmdId.InventoryChange:
			{
				packet = new NetCmdInventoryChange();
				break;
			}
			case (byte)NetCmdId.ChatRoomInfoRequest:
			{
				packet = new NetCmdChatRoomInfoRequest();
				break;
			}
			case (byte)NetCmdId.GameInfo:
			{
				packet = new NetCmdGameInfo();
				break;
			}
			case (byte)NetCmdId.NpcBuySell:
			{
				packet = new NetCmdNpcBuySell();
				break;
			}
			case (byte)NetCmdId.InventoryQueryReply:
			{
				packet = new NetCmdInventoryQueryReply();
				break;
			}
			case (byte)NetCmdId.ClanInventoryChangeReply:
			{
				packet = new NetCmdClanInventoryChangeReply();
				break;
			}
			case (byte)NetCmdId.ChatRoomInfoDeleted:
			{
				packet = new NetCmdChatRoomInfoDeleted();
				break;
			}
			case (byte)NetCmdId.UserStatReply:
			{
				packet = new NetCmdUserStatReply();
				break;
			}
			case (byte)NetCmdId.ChatRoomLeave:
			{
				packet = new NetCmdChatRoomLeave();
				break;
			}
			case (byte)NetCmdId.ClanLog:
			{
				packet = new NetCmdClanLog();
				break;
			}
			case (byte)NetCmdId.ChatRoomJoin:
			{
				packet = new NetCmdChatRoomJoin();
				break;
			}
			case (byte)NetCmdId.Login:
			{
				packet = new NetCmdLogin();
				break;
			}
			case (byte)NetCmdId.ClanKick:
			{
				packet = new NetCmdClanKick();
				break;
			}
			case (byte)NetCmdId.GameSpeed:
			{
				packet = new NetCmdGameSpeed();
				break;
			}
			case (byte)NetCmdId.UserBlobSet:
			{
				packet = new NetCmdUserBlobSet();
				break;
			}
			case (byte)NetCmdId.MailInfo:
			{
				packet = new NetCmdMailInfo();
				break;
			}
			case (byte)NetCmdId.GameCreate:
			{
				packet = new NetCmdGameCreate();
				break;
			}
			case (byte)NetCmdId.UserStatChange:
			{
				packet = new NetCmdUserStatChange();
				break;
			}
			case (byte)NetCmdId.GlobalGet:
			{
				packet = new NetCmdGlobalGet();
				break;
			}
			case (byte)NetCmdId.UserBlob:
			{
				packet = new NetCmdUserBlob();
				break;
			}
			case (byte)NetCmdId.GameStageVote:
			{
				packet = new NetCmdGameStageVote();
				break;
			}
			case (byte)NetCmdId.ChatAutoMatchProgress:
			{
				packet = new NetCmdChatAutoMatchProgress();
				break;
			}
			case (byte)NetCmdId.ChatSlotChange:
			{
				packet = new NetCmdChatSlotChange();
				break;
			}
			case (byte)NetCmdId.ShopListBuySell:
			{
				packet = new NetCmdShopListBuySell();
				break;
			}
			// NetCmdClanRankingsReply checks three array counts, using one byte per string as the
			// minimum for the name array.
			case (byte)NetCmdId.ClanRankingsReply:
			{
				packet = new NetCmdClanRankingsReply();
				break;
			}
			case (byte)NetCmdId.ClanPropReply:
			{
				packet = new NetCmdClanPropReply();
				break;
			}
			case (byte)NetCmdId.GlobalSet:
			{
				packet = new NetCmdGlobalSet();
				break;
			}
			case (byte)NetCmdId.FriendReply:
			{
				packet = new NetCmdFriendReply();
				break;
			}
			case (byte)NetCmdId.GameDebugPauseReply:
			{
				packet = new NetCmdGameDebugPauseReply();
				break;
			}
			case (byte)NetCmdId.UserProp:
			{
				packet = new NetCmdUserProp();
				break;
			}
			case (byte)NetCmdId.BuySell:
			{
				packet = new NetCmdBuySell();
				break;
			}
			case (byte)NetCmdId.VoucherRedeem:
			{
				packet = new NetCmdVoucherRedeem();
				break;
			}
			case (byte)NetCmdId.GameStateProgress:
			{
				packet = new NetCmdGameStateProgress();
				break;
			}
			case (byte)NetCmdId.ServerTime:
			{
				packet = new NetCmdServerTime();
				break;
			}
			case (byte)NetCmdId.ServerMessage:
			{
				packet = new NetCmdServerMessage();
				break;
			}
			case (byte)NetCmdId.ClanBlobReply:
			{
				packet = new NetCmdClanBlobReply();
				break;
			}
			case (byte)NetCmdId.ClanMoneyChangeReply:
			{
				packet = new NetCmdClanMoneyChangeReply();
				break;
			}
			case (byte)NetCmdId.PluginReply:
			{
				packet = new NetCmdPluginReply();
				break;
			}
			case (byte)NetCmdId.InventoryQuery:
			{
				packet = new NetCmdInventoryQuery();
				break;
			}
			case (byte)NetCmdId.GameLeaveReply:
			{
				packet = new NetCmdGameLeaveReply();
				break;
			}
			case (byte)NetCmdId.MailText:
			{
				packet = new NetCmdMailText();
				break;
			}
			case (byte)NetCmdId.Log:
			{
				packet = new NetCmdLog();
				break;
			}
			case (byte)NetCmdId.GlobalIntChange:
			{
				packet = new NetCmdGlobalIntChange();
				break;
			}
			case (byte)NetCmdId.ClanJoin:
			{
				packet = new NetCmdClanJoin();
				break;
			}
			// NetCmdClanRank and NetCmdClanRankReply share the same eight-byte layout; only the id
			// selects which class, and so which Exec, is used.
			case (byte)NetCmdId.ClanRank:
			{
				packet = new NetCmdClanRank();
				break;
			}
			case (byte)NetCmdId.ClanInventory:
			{
				packet = new NetCmdClanInventory();
				break;
			}
		}
		
		// Only a recognised packet gets its payload read; an unknown id returns null without
		// touching data, the cipher or DecryptedBytes.
		if(packet != null)
		{


			MemoryStream stream = null;
			// A positive length goes through m_DecBuffer; a zero length takes the else branch and
			// gives an empty stream.
			if(dataLen > 0)
			{
				int decLen = dataLen;
				// With decryption on, data is the source and m_DecBuffer the target. With it off,
				// this branch reads m_DecBuffer at dataOfs directly and does not use data.
				if(!(_SkipDecryption))
				{
					// The check expects whole 16-byte blocks: a dataLen of 48 passes, while 40
					// (two and a half blocks) fails.
					CDralaviaDebug.Assert((decLen % 16) == 0, "Data size need to be 16 byte aligned to be decrypted");
					// Decrypts decLen bytes starting at data[dataOfs] into m_DecBuffer from index
					// 0; bytesOut is the count the cipher reports as written.
					int bytesOut = _Processor.DecryptCipher.ProcessBytes(data, dataOfs, decLen, _Processor.m_DecBuffer, 0);
					// Running total across calls on this processor; it adds the cipher's reported
					// count, not decLen.
					_Processor.DecryptedBytes += bytesOut;
					// The stream spans decLen bytes from index 0, so m_DecBuffer must hold at
					// least decLen bytes or the MemoryStream constructor throws. Reads cannot run
					// past this packet's bytes into older buffer contents.
					stream = new MemoryStream(_Processor.m_DecBuffer, 0, decLen);
				}
				else
				{
					// Here the window is m_DecBuffer from dataOfs for decLen bytes, with no cipher
					// call and no DecryptedBytes update.
					stream = new MemoryStream(_Processor.m_DecBuffer, dataOfs, decLen);
				}	
			}
			else
			{
				// A dataLen of 0 gives an empty stream. A packet with no fields decodes fine,
				// while any packet that reads a field gets EndOfStreamException on its first read.
				stream = new MemoryStream(data, dataOfs, dataLen);
			}	
			// Deserialize reads fields from this stream in the packet's own fixed order. It runs
			// before the return, so the bytes are consumed while m_DecBuffer still holds them.
			packet.Deserialize(new BinaryReader(stream));
		}
		// The caller receives either null or a packet with its fields set. Exec is not called
		// here, so dispatch to a handler is left to the caller.
		return packet;
	}	
} // class NetCmdDeserializer


} // namespace Server
} // namespace MinoMex
