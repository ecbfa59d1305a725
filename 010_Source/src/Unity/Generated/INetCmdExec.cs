/*
 * Declares one callback per packet type that this side receives. Each packet's Exec override calls
 * the matching method with itself, so the dispatch code never needs a switch on the command id.
 * For example, NetCmdUserOnline.Exec calls OnNetCmdUserOnline and NetCmdUserStatReply.Exec calls
 * OnNetCmdUserStatReply. Packets with an empty Exec, such as NetCmdUserOnlineRequest or
 * NetCmdUserPropSet, have no entry here. To make a new packet type receivable, add a method here,
 * implement it in every implementer, and call it from that packet's Exec.
 */
using MinoMex.Server;

namespace MinoMex.Server
{
	/// <summary>
	/// Every implementer must supply all of these members, including both OnNetCmdPluginReply
	/// overloads.
	/// </summary>
	public interface INetCmdExec
	{
		/// <summary>
		/// Game session handlers come first, followed by global values, mail, friends, clan, user,
		/// inventory, chat, plugin and game listing handlers.
		/// </summary>
		void OnNetCmdGameJoinReply(NetCmdGameJoinReply msg);
		void OnNetCmdGameStateRequest(NetCmdGameStateRequest msg);
		void OnNetCmdGameStateProgress(NetCmdGameStateProgress msg);
		void OnNetCmdGameState(NetCmdGameState msg);
		void OnNetCmdGameFrame(NetCmdGameFrame msg);
		void OnNetCmdGameMsg(NetCmdGameMsg msg);
		void OnNetCmdStatRankingsReply(NetCmdStatRankingsReply msg);
		void OnNetCmdGameLeaveReply(NetCmdGameLeaveReply msg);
		void OnNetCmdGameKick(NetCmdGameKick msg);
		void OnNetCmdGameUserInfo(NetCmdGameUserInfo msg);
		void OnNetCmdGameSpeedReply(NetCmdGameSpeedReply msg);
		void OnNetCmdGameDebugPauseReply(NetCmdGameDebugPauseReply msg);
		void OnNetCmdGlobalGetReply(NetCmdGlobalGetReply msg);
		void OnNetCmdGlobalSetReply(NetCmdGlobalSetReply msg);
		void OnNetCmdGlobalIntChangeReply(NetCmdGlobalIntChangeReply msg);
		void OnNetCmdPingPongReply(NetCmdPingPongReply msg);
		void OnNetCmdMailInfo(NetCmdMailInfo msg);
		void OnNetCmdMailTextReply(NetCmdMailTextReply msg);
		void OnNetCmdFriendFindReply(NetCmdFriendFindReply msg);
		void OnNetCmdFriendReply(NetCmdFriendReply msg);
		void OnNetCmdVoucherRedeemReply(NetCmdVoucherRedeemReply msg);
		void OnNetCmdClanCreateReply(NetCmdClanCreateReply msg);
		void OnNetCmdClanLeaveReply(NetCmdClanLeaveReply msg);
		void OnNetCmdClanJoinReply(NetCmdClanJoinReply msg);
		void OnNetCmdClanKickReply(NetCmdClanKickReply msg);
		void OnNetCmdUserOnline(NetCmdUserOnline msg);
		void OnNetCmdClanRankReply(NetCmdClanRankReply msg);
		void OnNetCmdClanInventory(NetCmdClanInventory msg);
		void OnNetCmdClanInventoryChangeReply(NetCmdClanInventoryChangeReply msg);
		void OnNetCmdClanLockReply(NetCmdClanLockReply msg);
		void OnNetCmdClanPropReply(NetCmdClanPropReply msg);
		void OnNetCmdClanPropSetReply(NetCmdClanPropSetReply msg);
		void OnNetCmdClanIntChangeReply(NetCmdClanIntChangeReply msg);
		void OnNetCmdClanMoneyChangeReply(NetCmdClanMoneyChangeReply msg);
		void OnNetCmdClanBlobReply(NetCmdClanBlobReply msg);
		void OnNetCmdClanBlobSetReply(NetCmdClanBlobSetReply msg);
		void OnNetCmdUserStatReply(NetCmdUserStatReply msg);
		void OnNetCmdClanLogQueryReply(NetCmdClanLogQueryReply msg);
		void OnNetCmdClanRankingsReply(NetCmdClanRankingsReply msg);
		void OnNetCmdClanQueryReply(NetCmdClanQueryReply msg);
		void OnNetCmdLoginReply(NetCmdLoginReply msg);
		void OnNetCmdQueryUserReply(NetCmdQueryUserReply msg);
		void OnNetCmdUserPropReply(NetCmdUserPropReply msg);
		void OnNetCmdUserMoney(NetCmdUserMoney msg);
		void OnNetCmdUserBlobReply(NetCmdUserBlobReply msg);
		void OnNetCmdServerMessage(NetCmdServerMessage msg);
		void OnNetCmdUserLockReply(NetCmdUserLockReply msg);
		void OnNetCmdInventoryReply(NetCmdInventoryReply msg);
		void OnNetCmdInventoryQueryReply(NetCmdInventoryQueryReply msg);
		void OnNetCmdChatRoomInfo(NetCmdChatRoomInfo msg);
		void OnNetCmdChatRoomInfoDeleted(NetCmdChatRoomInfoDeleted msg);
		void OnNetCmdChatRoomJoinReply(NetCmdChatRoomJoinReply msg);
		void OnNetCmdServerTimeReply(NetCmdServerTimeReply msg);
		void OnNetCmdChatRoomLeaveReply(NetCmdChatRoomLeaveReply msg);
		void OnNetCmdChatUserInfo(NetCmdChatUserInfo msg);
		void OnNetCmdChatMessageInfo(NetCmdChatMessageInfo msg);
		void OnNetCmdChatAutoMatchAbortReply(NetCmdChatAutoMatchAbortReply msg);
		void OnNetCmdChatAutoMatchProgress(NetCmdChatAutoMatchProgress msg);
		/// <summary>
		/// The two OnNetCmdPluginReply overloads share a name, and the compiler picks one by the
		/// argument's static type at the call site.
		/// </summary>
		void OnNetCmdPluginReply(NetCmdPluginReply msg);
		/// <summary>
		/// This overload takes a CPluginMessage rather than a NetCmd packet, so packet Exec
		/// dispatch does not decide which overload runs here.
		/// </summary>
		void OnNetCmdPluginReply(CPluginMessage msg);
		void OnNetCmdGameInfo(NetCmdGameInfo msg);
		void OnNetCmdGameInfoDeleted(NetCmdGameInfoDeleted msg);
		
	}
}
