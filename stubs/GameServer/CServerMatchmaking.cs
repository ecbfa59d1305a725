// Stand-in for the game server's live matchmaking: the auto-match queue (NetCmdChatAutoMatch: each player's stage queries
// over the other's match data, wider as its stage times pass, progress sent per stage), the chat room two matched players
// meet in (type 2: random matching) until one of them "$launch"es the game, the game (info, join, leave) and the match
// plugin inside it (102, routed to the current game): the game start once every player asked for it, every other match
// message relayed to the players of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MinoMex.Server;

public static class CServerMatchmaking
{
	private const byte RANDOM_MATCHING = 2;
	private const byte MATCH_PLUGIN = (byte)CCCPluginMessage.eType.MatchMakingPlugin;

	// the messages a player sends about itself go to the others only: ping and reply, cancel, weapon angle, fortress exchange
	private static int[] s_ToOthers = { -2, -3, -70, -80, -93, -94 };

	private class CWaiting
	{
		public CServerConnection m_Connection;
		public NetCmdChatAutoMatch m_Request;
		public DateTime m_Since = DateTime.UtcNow;
		public int m_Stage;
	}

	private class CGroup
	{
		public int m_Id;
		public List<CServerConnection> m_Members = new List<CServerConnection>();
		public HashSet<CServerConnection> m_StartRequests = new HashSet<CServerConnection>();
	}

	private static List<CWaiting> s_Waiting = new List<CWaiting>();
	private static List<CGroup> s_Rooms = new List<CGroup>();
	private static List<CGroup> s_Games = new List<CGroup>();
	private static int s_NextId = 1;
	private static Timer s_Timer;

	// The NetCmds of matchmaking and games; false for any other.
	public static bool Handle(CServerConnection _Connection, DataPacket _Packet)
	{
		if (_Packet is NetCmdChatAutoMatch autoMatch)
		{
			Leave(_Connection);
			s_Waiting.Add(new CWaiting { m_Connection = _Connection, m_Request = autoMatch });
			if (s_Timer == null)
				s_Timer = new Timer(_ => { lock (CGameServer.Users) Update(); }, null, 500, 500);
			Update();
		}
		else if (_Packet is NetCmdChatAutoMatchAbort)
		{
			s_Waiting.RemoveAll(w => w.m_Connection == _Connection);
			_Connection.Send(new NetCmdChatAutoMatchAbortReply());
		}
		else if (_Packet is NetCmdChatMessage message)
		{
			CGroup room = s_Rooms.FirstOrDefault(r => r.m_Id == message.m_roomId && r.m_Members.Contains(_Connection));
			if (room != null)
			{
				NetCmdChatMessageInfo info = new NetCmdChatMessageInfo();
				info.m_roomId = room.m_Id;
				info.m_fromUser = _Connection.m_User.m_Name ?? string.Empty;
				info.m_fromUserId = _Connection.m_User.m_Id;
				info.m_msg = message.m_msg;
				room.m_Members.ForEach(m => m.Send(info));
			}
		}
		else if (_Packet is NetCmdChatAdminCommand command)
		{
			CGroup room = s_Rooms.FirstOrDefault(r => r.m_Id == command.m_roomId && r.m_Members.Contains(_Connection));
			if (room != null && command.m_command == "$launch")
				Launch(room);
		}
		else if (_Packet is NetCmdGameLeave)
		{
			LeaveGame(_Connection);
			_Connection.Send(new NetCmdGameLeaveReply());
		}
		else
		{
			return false;
		}
		return true;
	}

	// A match plugin message routed to the player's current game; false when it is another or the player is in no game.
	public static bool GamePlugin(CServerConnection _Connection, byte[] _Data)
	{
		CGroup game = s_Games.FirstOrDefault(g => g.m_Members.Contains(_Connection));
		if (game == null || _Data[0] != MATCH_PLUGIN)
			return false;
		int type = (sbyte)_Data[1];
		if (type == 1)
		{
			// CCCPMGameStartRequest -> CCCPMGameStart (2): the players' ids, to all once all asked
			game.m_StartRequests.Add(_Connection);
			if (game.m_StartRequests.Count == game.m_Members.Count)
			{
				System.IO.MemoryStream ids = new System.IO.MemoryStream();
				game.m_Members.ForEach(m => CUtils.WriteToStream(ids, m.m_User.m_Id));
				game.m_Members.ForEach(m => m.SendPlugin(_Data[0], 2, ids));
			}
			return true;
		}
		NetCmdPluginReply relay = new NetCmdPluginReply();
		relay.m_data = _Data;
		foreach (CServerConnection member in game.m_Members)
			if (member != _Connection || !s_ToOthers.Contains(type))
				member.Send(relay);
		return true;
	}

	// The player leaves queue, rooms and game (its connection closes).
	public static void Leave(CServerConnection _Connection)
	{
		s_Waiting.RemoveAll(w => w.m_Connection == _Connection);
		s_Rooms.ForEach(r => r.m_Members.Remove(_Connection));
		LeaveGame(_Connection);
	}

	private static void LeaveGame(CServerConnection _Connection)
	{
		CGroup game = s_Games.FirstOrDefault(g => g.m_Members.Remove(_Connection));
		if (game == null)
			return;
		NetCmdGameMsg left = new NetCmdGameMsg();
		left.m_type = NetCmdGameMsg.Msg_PlayerLeft;
		left.m_msg = new byte[0];
		game.m_Members.ForEach(m => m.Send(left));
		if (game.m_Members.Count == 0)
			s_Games.Remove(game);
	}

	// Each waiting player's stage follows its wait; two players whose current queries both take the other's data meet in a room.
	private static void Update()
	{
		foreach (CWaiting waiting in s_Waiting)
		{
			double seconds = (DateTime.UtcNow - waiting.m_Since).TotalSeconds;
			int stage = Math.Max(0, Array.FindLastIndex(waiting.m_Request.m_stageTime, t => t <= seconds));
			if (stage != waiting.m_Stage)
			{
				waiting.m_Stage = stage;
				NetCmdChatAutoMatchProgress progress = new NetCmdChatAutoMatchProgress();
				progress.m_stage = (short)stage;
				progress.m_duration = (int)seconds;
				waiting.m_Connection.Send(progress);
			}
		}
		for (int i = 0; i < s_Waiting.Count; i++)
		{
			CWaiting a = s_Waiting[i];
			CWaiting b = s_Waiting.Skip(i + 1).FirstOrDefault(w => Takes(a, w) && Takes(w, a));
			if (b == null)
				continue;
			s_Waiting.Remove(a);
			s_Waiting.Remove(b);
			CGroup room = new CGroup { m_Id = s_NextId++ };
			room.m_Members.Add(a.m_Connection);
			room.m_Members.Add(b.m_Connection);
			s_Rooms.Add(room);
			for (short slot = 0; slot < 2; slot++)
			{
				NetCmdChatRoomJoinReply joined = new NetCmdChatRoomJoinReply();
				joined.m_newRoomId = room.m_Id;
				joined.m_type = RANDOM_MATCHING;
				joined.m_slot = slot;
				room.m_Members[slot].Send(joined);
			}
			i--;
		}
	}

	// _A's current stage query, e.g. {d.name:"CannonCracker",d.lvl:{$gte:1, $lte:3},}, holds for _B's match data {ap:.., lvl:.., name:".."}
	private static bool Takes(CWaiting _A, CWaiting _B)
	{
		if (_A.m_Request.m_stageQuery.Length == 0)
			return true;
		Dictionary<string, string> data = Regex.Matches(_B.m_Request.m_matchData ?? string.Empty, "(\\w+):\"?([^\",}]*)")
			.ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim());
		foreach (Match condition in Regex.Matches(_A.m_Request.m_stageQuery[_A.m_Stage], "d\\.(\\w+):(?:\"([^\"]*)\"|\\{\\$gte:([^,]+), \\$lte:([^}]+)\\})"))
		{
			string value;
			if (!data.TryGetValue(condition.Groups[1].Value, out value))
				return false;
			if (condition.Groups[2].Success ? value != condition.Groups[2].Value
				: Number(value) < Number(condition.Groups[3].Value) || Number(value) > Number(condition.Groups[4].Value))
				return false;
		}
		return true;
	}

	private static double Number(string _Text)
	{
		return double.Parse(_Text.Trim().Replace(',', '.'), CultureInfo.InvariantCulture);
	}

	// "$launch": the room's players leave it and join a new game of their own
	private static void Launch(CGroup _Room)
	{
		s_Rooms.Remove(_Room);
		CGroup game = new CGroup { m_Id = s_NextId++ };
		game.m_Members.AddRange(_Room.m_Members);
		s_Games.Add(game);
		foreach (CServerConnection member in game.m_Members)
		{
			NetCmdChatRoomLeaveReply left = new NetCmdChatRoomLeaveReply();
			left.m_roomId = _Room.m_Id;
			left.m_type = RANDOM_MATCHING;
			member.Send(left);

			NetCmdGameInfo info = new NetCmdGameInfo();
			info.m_gameId = game.m_Id;
			info.m_gamename = "Game" + game.m_Id;
			info.m_options = string.Empty;
			info.m_numUsers = (byte)game.m_Members.Count;
			info.m_maxUsers = (byte)game.m_Members.Count;
			info.m_mode = NetCmdGameInfo.Mode_Sync;
			member.Send(info);

			NetCmdGameJoinReply join = new NetCmdGameJoinReply();
			join.m_gameId = game.m_Id;
			join.m_sessionId = game.m_Id;
			join.m_failureMsg = string.Empty;
			join.m_options = string.Empty;
			join.m_ownTeam = (byte)game.m_Members.IndexOf(member);
			member.Send(join);
		}
	}
}
