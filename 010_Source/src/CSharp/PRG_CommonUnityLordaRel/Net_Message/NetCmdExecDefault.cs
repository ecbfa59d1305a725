/*
 * Gives a do-nothing implementation of INetCmdExec in which every handler is an empty virtual
 * method. A packet's Exec calls one of these; for instance, NetCmdClanQueryReply.Exec calls
 * OnNetCmdClanQueryReply. A subclass overrides only the handlers it needs, and every other
 * received packet is ignored. The class holds no state, so the handlers can be called in any
 * order.
 */
using System.Diagnostics.CodeAnalysis;

namespace MinoMex
{
namespace Server
{
/// <summary>
/// Request types in this document whose Exec is empty, such as NetCmdClanQuery, NetCmdClanRank and
/// NetCmdFriend, have no method here.
/// </summary>
public class NetCmdExecDefault : INetCmdExec
{
	/// <summary>
	/// Nothing to set up, since the class has no fields.
	/// </summary>
	public NetCmdExecDefault() // Default constructor
	{
	}

	/// <summary>
	/// An override must keep the exact parameter type. A method with a different signature would be
	/// a new overload, and the packet's Exec would still reach this empty one.
	/// </summary>
	public virtual void OnNetCmdGameJoinReply(NetCmdGameJoinReply msg) { }
	public virtual void OnNetCmdGameStateRequest(NetCmdGameStateRequest msg) { }
	public virtual void OnNetCmdGameStateProgress(NetCmdGameStateProgress msg) { }
	public virtual void OnNetCmdGameState(NetCmdGameState msg) { }
	public virtual void OnNetCmdGameFrame(NetCmdGameFrame msg) { }
	public virtual void OnNetCmdGameMsg(NetCmdGameMsg msg) { }
	public virtual void OnNetCmdStatRankingsReply(NetCmdStatRankingsReply msg) { }
	public virtual void OnNetCmdGameLeaveReply(NetCmdGameLeaveReply msg) { }
	public virtual void OnNetCmdGameKick(NetCmdGameKick msg) { }
	public virtual void OnNetCmdGameUserInfo(NetCmdGameUserInfo msg) { }
	public virtual void OnNetCmdGameSpeedReply(NetCmdGameSpeedReply msg) { }
	public virtual void OnNetCmdGameDebugPauseReply(NetCmdGameDebugPauseReply msg) { }
	public virtual void OnNetCmdGlobalGetReply(NetCmdGlobalGetReply msg) { }
	public virtual void OnNetCmdGlobalSetReply(NetCmdGlobalSetReply msg) { }
	public virtual void OnNetCmdGlobalIntChangeReply(NetCmdGlobalIntChangeReply msg) { }
	/// <summary>
	/// Empty here as well, so without an override a received ping reply has no effect at this
	/// level.
	/// </summary>
	public virtual void OnNetCmdPingPongReply(NetCmdPingPongReply msg) { }
	public virtual void OnNetCmdMailInfo(NetCmdMailInfo msg) { }
	public virtual void OnNetCmdMailTextReply(NetCmdMailTextReply msg) { }
	public virtual void OnNetCmdFriendFindReply(NetCmdFriendFindReply msg) { }
	public virtual void OnNetCmdFriendReply(NetCmdFriendReply msg) { }
	public virtual void OnNetCmdVoucherRedeemReply(NetCmdVoucherRedeemReply msg) { }
	public virtual void OnNetCmdClanCreateReply(NetCmdClanCreateReply msg) { }
	public virtual void OnNetCmdClanLeaveReply(NetCmdClanLeaveReply msg) { }
	public virtual void OnNetCmdClanJoinReply(NetCmdClanJoinReply msg) { }
	public virtual void OnNetCmdClanKickReply(NetCmdClanKickReply msg) { }
	public virtual void OnNetCmdUserOnline(NetCmdUserOnline msg) { }
	/// <summary>
	/// Called by NetCmdClanRankReply.Exec with the decoded user id and clan rank.
	/// </summary>
	public virtual void OnNetCmdClanRankReply(NetCmdClanRankReply msg) { }
	public virtual void OnNetCmdClanInventory(NetCmdClanInventory msg) { }
	public virtual void OnNetCmdClanInventoryChangeReply(NetCmdClanInventoryChangeReply msg) { }
	public virtual void OnNetCmdClanLockReply(NetCmdClanLockReply msg) { }
	public virtual void OnNetCmdClanPropReply(NetCmdClanPropReply msg) { }
	/// <summary>
	/// Called by NetCmdClanPropSetReply.Exec; msg carries both keys, the resulting value and
	/// m_success.
	/// </summary>
	public virtual void OnNetCmdClanPropSetReply(NetCmdClanPropSetReply msg) { }
	public virtual void OnNetCmdClanIntChangeReply(NetCmdClanIntChangeReply msg) { }
	public virtual void OnNetCmdClanMoneyChangeReply(NetCmdClanMoneyChangeReply msg) { }
	public virtual void OnNetCmdClanBlobReply(NetCmdClanBlobReply msg) { }
	public virtual void OnNetCmdClanBlobSetReply(NetCmdClanBlobSetReply msg) { }
	public virtual void OnNetCmdUserStatReply(NetCmdUserStatReply msg) { }
	public virtual void OnNetCmdClanLogQueryReply(NetCmdClanLogQueryReply msg) { }
	/// <summary>
	/// Called by NetCmdClanRankingsReply.Exec. Its arrays are never null after Deserialize, though
	/// they may be empty.
	/// </summary>
	public virtual void OnNetCmdClanRankingsReply(NetCmdClanRankingsReply msg) { }
	/// <summary>
	/// Called by NetCmdClanQueryReply.Exec. m_userId and m_money are likewise non-null after
	/// decoding, but their lengths can differ.
	/// </summary>
	public virtual void OnNetCmdClanQueryReply(NetCmdClanQueryReply msg) { }
	public virtual void OnNetCmdLoginReply(NetCmdLoginReply msg) { }
	public virtual void OnNetCmdQueryUserReply(NetCmdQueryUserReply msg) { }
	public virtual void OnNetCmdUserPropReply(NetCmdUserPropReply msg) { }
	public virtual void OnNetCmdUserMoney(NetCmdUserMoney msg) { }
	public virtual void OnNetCmdUserBlobReply(NetCmdUserBlobReply msg) { }
	public virtual void OnNetCmdServerMessage(NetCmdServerMessage msg) { }
	public virtual void OnNetCmdUserLockReply(NetCmdUserLockReply msg) { }
	public virtual void OnNetCmdInventoryReply(NetCmdInventoryReply msg) { }
	public virtual void OnNetCmdInventoryQueryReply(NetCmdInventoryQueryReply msg) { }
	public virtual void OnNetCmdChatRoomInfo(NetCmdChatRoomInfo msg) { }
	public virtual void OnNetCmdChatRoomInfoDeleted(NetCmdChatRoomInfoDeleted msg) { }
	public virtual void OnNetCmdChatRoomJoinReply(NetCmdChatRoomJoinReply msg) { }
	public virtual void OnNetCmdServerTimeReply(NetCmdServerTimeReply msg) { }
	public virtual void OnNetCmdChatRoomLeaveReply(NetCmdChatRoomLeaveReply msg) { }
	public virtual void OnNetCmdChatUserInfo(NetCmdChatUserInfo msg) { }
	public virtual void OnNetCmdChatMessageInfo(NetCmdChatMessageInfo msg) { }
	public virtual void OnNetCmdChatAutoMatchAbortReply(NetCmdChatAutoMatchAbortReply msg) { }
	public virtual void OnNetCmdChatAutoMatchProgress(NetCmdChatAutoMatchProgress msg) { }
	/// <summary>
	/// Two overloads share this name, one taking NetCmdPluginReply and one taking CPluginMessage;
	/// overriding one does not replace the other.
	/// </summary>
	public virtual void OnNetCmdPluginReply(NetCmdPluginReply msg) { }
	public virtual void OnNetCmdPluginReply(CPluginMessage msg) { }
	public virtual void OnNetCmdGameInfo(NetCmdGameInfo msg) { }
	public virtual void OnNetCmdGameInfoDeleted(NetCmdGameInfoDeleted msg) { }

}; // class NetCmdExecDefault

} // namespace Server
} // namespace MinoMex
