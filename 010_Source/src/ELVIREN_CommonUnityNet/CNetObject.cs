/*
 * Receives the server's network commands through the NetCmdExecDefault overrides and keeps
 * client-side caches of online users, chat rooms and open games, each keyed by its integer id.
 * Most handlers first stamp m_LastMessageReceived, which CheckTimeout compares against the clock,
 * then update a cache and pass the message to the subscribed delegate, if any. Subscriptions go
 * through synchronized Add/Remove pairs, which lock on the instance. Login and user-blob
 * subscribers are cleared after one reply. Chat messages are routed to a per-room CChatRoomInfo,
 * or to a catch-all object when the room id is not cached.
 */
using System;
using System.Collections.Generic;
using MinoMex.Server;

public class CNetObject : NetCmdExecDefault
{	
	
	/// <summary>
	/// Callback signatures for subscribers. Several pass a cache entry that is null when the id in
	/// the reply is not in the matching dictionary.
	/// </summary>
	public delegate void ChatJoinedHandler(CChatRoomInfo _ChatroomInfo, NetCmdChatRoomJoinReply _Msg);
	public delegate void ChatLeavedHandler(CChatRoomInfo _ChatroomInfo, NetCmdChatRoomLeaveReply _Msg);
	public delegate void ConnectionLostHandler();
	public delegate void GameJoinHandler(CGameInfo _GameInfo, NetCmdGameJoinReply _Msg);
	/// <summary>
	/// As invoked in this class, the game info argument is always null, and exactly one of the
	/// leave reply and the kick message is non-null.
	/// </summary>
	public delegate void GameLeaveHandler(CGameInfo _GameInfo, NetCmdGameLeaveReply _Msg, NetCmdGameKick _KickMsg);
	public delegate void GameMessageHandler(NetCmdGameMsg _Msg);
	public delegate void LoginHandler(NetCmdLoginReply _Msg);
	public delegate void MailInfoHandler(NetCmdMailInfo _Msg);
	public delegate void MailTextHandler(NetCmdMailTextReply _Msg);
	public delegate void PluginMessageHandler(CPluginMessage _Msg);
	public delegate void QueryUserHandler(NetCmdQueryUserReply _Msg);
	public delegate void ServerTimeHandler(NetCmdServerTimeReply _Msg);
	public delegate void UserBlobHandler(NetCmdUserBlobReply _Msg);
	/// <summary>
	/// Only NOT_CONNECTED, CONNECTED and TIMEOUT are assigned inside this class. Any other value
	/// comes in through the ConnectionState setter.
	/// </summary>
	public enum EConnectionState
    {
        NOT_CONNECTED,
        TRY_CONNECTION,
        CONNECTED,
        TIMEOUT,
        EOL
    }

    public CPluginMessageFactory PluginMessageFactory
    {
        get { return m_PluginMessageFactory; }
        set { m_PluginMessageFactory = value; }
    }

    public NetCmdLoginReply LoginReply
    {
        get { return m_LoginReply; }
    }

    public EConnectionState ConnectionState
    {
        get { return m_eConnectionState; }
        set { m_eConnectionState = value; }
    }
    /// <summary>
    /// Returns the live dictionary, not a copy, so callers see later updates. The setter replaces
    /// the reference that every handler below writes to.
    /// </summary>
    public Dictionary<int, NetCmdQueryUserReply> OnlineUsers
    {
        get { return m_OnlineUsers; }
        set { m_OnlineUsers = value; }
    }
    public Dictionary<int, CChatRoomInfo> OnlineChatRooms
    {
        get { return m_OpenChatRooms; }
        set { m_OpenChatRooms = value; }
    }
    public Dictionary<int, CGameInfo> OpenGames
    {
        get { return m_OpenGames; }
        set { m_OpenGames = value; }
    }

	/// <summary>
	/// Initialised at construction, so a fresh object counts as having just received a message
	/// until CheckTimeout compares against it.
	/// </summary>
	private DateTime	m_LastMessageReceived = DateTime.UtcNow;

    private Dictionary<int, CChatRoomInfo> m_OpenChatRooms = new Dictionary<int, CChatRoomInfo>();

    /// <summary>
    /// Maps user id to the query reply. A null value is a placeholder for a user reported online
    /// whose data has not arrived yet.
    /// </summary>
    private Dictionary<int, NetCmdQueryUserReply> m_OnlineUsers = new Dictionary<int, NetCmdQueryUserReply>();

    /// <summary>
    /// Ids added by AddPendingUserQuery and removed when the matching NetCmdQueryUserReply arrives.
    /// </summary>
    private HashSet<int> m_PendingUserQueries = new HashSet<int>();

    private Dictionary<int, CGameInfo> m_OpenGames = new Dictionary<int, CGameInfo>();

    /// <summary>
    /// Receives chat messages and handler registrations for room ids that are not in
    /// m_OpenChatRooms at the time.
    /// </summary>
    private CChatRoomInfo m_UnknownChatroom = new CChatRoomInfo();

    private event ChatJoinedHandler m_ChatJoinEvent;
    
    private event ChatLeavedHandler m_ChatLeaveEvent;

    private event GameJoinHandler m_GameJoinEvent;
    
    private event GameLeaveHandler m_GameLeaveEvent;

    private event LoginHandler m_LoginEvent;

    private event UserBlobHandler m_UserBlobEvent;

    private event GameMessageHandler m_GameMsgHandler;

    private event PluginMessageHandler m_PluginMsgHandler;

    private event QueryUserHandler m_QueryUserHandler;

    private event ConnectionLostHandler m_ConnectionLostHandler;

    private event MailInfoHandler m_MailInfoHandler;

    private event MailTextHandler m_MailTextHandler;

    private event ServerTimeHandler m_ServerTimeHandler;

    private CPluginMessageFactory m_PluginMessageFactory;

    private EConnectionState m_eConnectionState;

    private NetCmdLoginReply m_LoginReply;

	public CNetObject()
	{
	}

	/// <summary>
	/// Result codes 0 and 7 both count as a successful login. Any other code leaves the state
	/// NOT_CONNECTED. The reply is kept in LoginReply.
	/// </summary>
	public override void OnNetCmdLoginReply(NetCmdLoginReply _Msg)
	{
	    CDralaviaDebug.Log("*** " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
        m_LoginReply = _Msg;
        if (_Msg.m_result == 0 || _Msg.m_result == 7)
        {
            m_eConnectionState = EConnectionState.CONNECTED;
        }
        else
        {
            m_eConnectionState = EConnectionState.NOT_CONNECTED;
        }
        OnLogin(m_LoginEvent, _Msg);
        // Login subscribers are one-shot: the whole list is dropped after this reply, so each
        // login attempt needs a new AddLoginEventHandler call.
        m_LoginEvent = null;
	}

	private void OnLogin(LoginHandler _Login, NetCmdLoginReply _Msg)
	{
        if (null != _Login)
        {
            _Login(_Msg);
        }
	}

    public override void OnNetCmdUserOnline(NetCmdUserOnline _Msg)
    {
        CDralaviaDebug.Log("UserOnline: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
        // A message with neither list populated (null or empty) is taken as a full reset, and the
        // user cache is emptied before the lists are applied.
        if ((null == _Msg.m_online || _Msg.m_online.Length == 0) && (null == _Msg.m_offline || _Msg.m_offline.Length == 0))
        {
            m_OnlineUsers.Clear();
        }

        if (null != _Msg.m_online && _Msg.m_online.Length > 0)
        {
            foreach (int userId in _Msg.m_online)
            {
                // Only ids not yet cached get a null placeholder and a data query, so a repeated
                // online notice for a known user sends no second request.
                if (!m_OnlineUsers.ContainsKey(userId))
                {
                    m_OnlineUsers[userId] = null;
                    CConnectionManager.Instance.SendQueryUserDataRequest(userId, null);
                }
            }
        }
        if (null != _Msg.m_offline && _Msg.m_offline.Length > 0)
        {
            foreach (int userId in _Msg.m_offline)
            {
                // Remove on a missing id is a no-op, so offline notices for unknown users are
                // harmless.
                m_OnlineUsers.Remove(userId);
            }
        }
    }

    public override void OnNetCmdUserBlobReply(NetCmdUserBlobReply _Msg)
    {
        CDralaviaDebug.Log("OnNetCmdUserBlobReply: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
        OnUserBlob(m_UserBlobEvent, _Msg);
        // Like login, blob subscribers are cleared after the first reply.
        m_UserBlobEvent = null;
    }

    private void OnUserBlob(UserBlobHandler _Handler, NetCmdUserBlobReply _Msg)
    {
        if (null != _Handler)
        {
            _Handler(_Msg);
        }
    }


    public override void OnNetCmdUserMoney(NetCmdUserMoney _Msg)
    {
        // Carries nothing this class uses. It only refreshes the timeout stamp.
        CDralaviaDebug.Log("Money: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
    }

    public override void OnNetCmdQueryUserReply(NetCmdQueryUserReply _Msg)
    {
        CDralaviaDebug.Log("UserInfo: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
        // Overwrites the null placeholder, or adds an entry even if the user was never announced
        // online.
        m_OnlineUsers[_Msg.m_userId] = _Msg;
        m_PendingUserQueries.Remove(_Msg.m_userId);
        OnQueryUserReply(m_QueryUserHandler, _Msg);
    }

    private void OnQueryUserReply(QueryUserHandler _QueryUserHandler, NetCmdQueryUserReply _Msg)
    {
        if (null != _QueryUserHandler)
        {
            _QueryUserHandler(_Msg);
        }
    }

    /// <summary>
    /// Fires the lost-connection callbacks only on a transition away from a state other than
    /// NOT_CONNECTED (including TIMEOUT), so repeated calls notify once.
    /// </summary>
    public void OnConnectionLost()
    {
        if (EConnectionState.NOT_CONNECTED != m_eConnectionState)
        {
            m_eConnectionState = EConnectionState.NOT_CONNECTED;
            OnConnectionLostHandler(m_ConnectionLostHandler);
        }
    }

    private void OnConnectionLostHandler(ConnectionLostHandler _ConnectionLostHandler)
    {
        if (null != _ConnectionLostHandler)
        {
            _ConnectionLostHandler();
        }
    }

	/// <summary>
	/// Keep-alive: the only effect is pushing the CheckTimeout deadline forward.
	/// </summary>
	public override void OnNetCmdPingPongReply(NetCmdPingPongReply msg)
	{
		m_LastMessageReceived = DateTime.UtcNow;
	}

    public override void OnNetCmdGameJoinReply(NetCmdGameJoinReply _Msg)
    {        
        CDralaviaDebug.Log("JoinReply: " + _Msg, CDralaviaLogType.Network);        
        m_LastMessageReceived = DateTime.UtcNow;
		OnGameJoinHandler(m_GameJoinEvent, _Msg);
    }

    /// <summary>
    /// The cache lookup happens only when a subscriber exists. A join reply for a game id not in
    /// m_OpenGames reaches subscribers with a null game info.
    /// </summary>
    private void OnGameJoinHandler(GameJoinHandler _Handler, NetCmdGameJoinReply _Msg)
    {
        if (null != _Handler)
        {
            CGameInfo gameInfo = null;
            bool found = m_OpenGames.TryGetValue(_Msg.m_gameId, out gameInfo);
            if (found)
            {
                _Handler(gameInfo, _Msg);
            }
            else
            {
                _Handler(null, _Msg);
            }
        }
    }

    public override void OnNetCmdGameLeaveReply(NetCmdGameLeaveReply _Msg)
    {
        CDralaviaDebug.Log("LeaveReply: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
		OnGameLeaveHandler(m_GameLeaveEvent, _Msg, null);
    }

    /// <summary>
    /// A kick uses the same leave subscribers as a voluntary leave, with the leave reply set to
    /// null, so subscribers tell the two apart by which argument is non-null.
    /// </summary>
    public override void OnNetCmdGameKick(NetCmdGameKick _KickMsg)
    {
        CDralaviaDebug.Log("GameKICK: " + _KickMsg, CDralaviaLogType.Network);        
        m_LastMessageReceived = DateTime.UtcNow;
        OnGameLeaveHandler(m_GameLeaveEvent, null, _KickMsg);
    }

    private void OnGameLeaveHandler(GameLeaveHandler _Handler, NetCmdGameLeaveReply _LeaveMsg, NetCmdGameKick _KickMsg)
	{
		m_LastMessageReceived = DateTime.UtcNow;

        if (null != _Handler)
        {
            _Handler(null, _LeaveMsg, _KickMsg);            
        }
    }

    public override void OnNetCmdChatRoomInfo(NetCmdChatRoomInfo _Msg)
    {
        CDralaviaDebug.Log("ChatroomInfo: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
        // Room id 0 carries no room and is ignored. Otherwise an existing entry is updated in
        // place, so objects that hold handlers stay the same.
        if (_Msg.m_roomId != 0)
        {
            CChatRoomInfo chatRoomInfo;
            bool found = m_OpenChatRooms.TryGetValue(_Msg.m_roomId, out chatRoomInfo);
            if (found)
            {
                chatRoomInfo.FromGameInfo(_Msg);
            }
            else
            {
                chatRoomInfo = new CChatRoomInfo();
                chatRoomInfo.FromGameInfo(_Msg);
                m_OpenChatRooms[_Msg.m_roomId] = chatRoomInfo;
            }
        }
    }
    public override void OnNetCmdChatRoomInfoDeleted(NetCmdChatRoomInfoDeleted _Msg)
    {
        CDralaviaDebug.Log("ChatroomInfo: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
        // Room id 0 works as a wildcard here and drops every cached room, together with the chat
        // handlers attached to those objects.
        if (_Msg.m_roomId != 0)
        {
            m_OpenChatRooms.Remove(_Msg.m_roomId);
        }
        else
            m_OpenChatRooms.Clear();
    }
    public override void OnNetCmdChatMessageInfo(NetCmdChatMessageInfo _Msg)
    {
        m_LastMessageReceived = DateTime.UtcNow;
        // Messages with room id 0 and no sender are dropped, as are all system messages (any
        // non-zero m_sysMsg).
        if (_Msg.m_roomId == 0 && _Msg.m_fromUser.Length == 0)
        {
            return;
        }
        if (_Msg.m_sysMsg != 0)
        {
            return;
        }

        CChatRoomInfo chatRoomInfo = null;
        // Messages for rooms not yet announced go to m_UnknownChatroom, so handlers registered
        // before the room info arrived still receive them.
        bool found = m_OpenChatRooms.TryGetValue(_Msg.m_roomId, out chatRoomInfo);
        if (found)
        {
            chatRoomInfo.OnChatMessage(_Msg);
        }
        else
        {
            m_UnknownChatroom.OnChatMessage(_Msg);
        }
    }

	public override void OnNetCmdChatRoomJoinReply(NetCmdChatRoomJoinReply _Msg)
	{        
		CChatRoomInfo chatRoomInfo = null;
        m_LastMessageReceived = DateTime.UtcNow;
        // The lookup uses the reply's new room id. If that room's info has not arrived yet,
        // subscribers get null.
        bool found = m_OpenChatRooms.TryGetValue(_Msg.m_newRoomId, out chatRoomInfo);
        if (found)
        {
            OnChatJoin(m_ChatJoinEvent, chatRoomInfo, _Msg);
        }
        else
        {
            OnChatJoin(m_ChatJoinEvent, null, _Msg);
        }
	}

    private void OnChatJoin(ChatJoinedHandler _ChatJoin, CChatRoomInfo chatRoomInfo, NetCmdChatRoomJoinReply _Msg)
    {
        if (null != _ChatJoin)
        {            
            _ChatJoin(chatRoomInfo, _Msg);            
        }
    }

    public override void OnNetCmdChatRoomLeaveReply(NetCmdChatRoomLeaveReply _Msg)
    {
        CDralaviaDebug.Log("OnNetCmdChatRoomLeaveReply:" + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
		CChatRoomInfo chatRoomInfo = null;
		// Subscribers get null for a room id that is not cached, for example after a delete notice
		// has already removed it.
		bool found = m_OpenChatRooms.TryGetValue(_Msg.m_roomId, out chatRoomInfo);
        if (found)
        {
            OnChatLeave(m_ChatLeaveEvent, chatRoomInfo, _Msg);
        }
        else
        {
            OnChatLeave(m_ChatLeaveEvent, null, _Msg);
        }
    }
	
    public override void OnNetCmdPluginReply(NetCmdPluginReply _Msg)
    {
        m_LastMessageReceived = DateTime.UtcNow;
        // The raw payload is turned into a message object through the configured factory. A null
        // result is dropped without notifying anyone.
        CPluginMessage pluginMsg = CPluginMessage.Create(_Msg.m_data, m_PluginMessageFactory);
        if (null != pluginMsg)
        {
            OnPluginMsgHandler(m_PluginMsgHandler, pluginMsg);
        }
    }

    /// <summary>
    /// Overload for a message that is already built: it skips the factory and only stamps the time
    /// before dispatch.
    /// </summary>
    public override void OnNetCmdPluginReply(CPluginMessage msg)
    {
        m_LastMessageReceived = DateTime.UtcNow;        
        OnPluginMsgHandler(m_PluginMsgHandler, msg);
    }

    /// <summary>
    /// Lets other code inject a plugin message into the same subscriber list without touching the
    /// timeout stamp.
    /// </summary>
    public void OnPluginMsgHandler(CPluginMessage _Msg)
    {
        OnPluginMsgHandler(m_PluginMsgHandler, _Msg);
    }

    private void OnPluginMsgHandler(PluginMessageHandler _Handler, CPluginMessage _Msg)
    {
        if (null != _Handler)
        {
            _Handler(_Msg);
        }
    }

    public override void OnNetCmdMailInfo(NetCmdMailInfo _Msg)
    {
        m_LastMessageReceived = DateTime.UtcNow;
        OnMailInfoHandler(m_MailInfoHandler, _Msg);         
    }

    private void OnMailInfoHandler(MailInfoHandler _Handler, NetCmdMailInfo _Msg)
    {
        if (null != _Handler)
        {
            _Handler(_Msg);
        }
    }

    public override void OnNetCmdMailTextReply(NetCmdMailTextReply _Msg)
    {
        m_LastMessageReceived = DateTime.UtcNow;
        OnNetCmdMailTextReplyHandler(m_MailTextHandler, _Msg);      
    }

    private void OnNetCmdMailTextReplyHandler(MailTextHandler _Handler, NetCmdMailTextReply _Msg)
    {
        if (null != _Handler)
        {
            _Handler(_Msg);
        }
    }

    public override void OnNetCmdServerTimeReply(NetCmdServerTimeReply msg)
    {
        m_LastMessageReceived = DateTime.UtcNow;
        OnNetCmdServerTimeHandler(m_ServerTimeHandler, msg);
    }

    private void OnNetCmdServerTimeHandler(ServerTimeHandler _Handler, NetCmdServerTimeReply _Msg)
    {
        if (null != _Handler)
        {
            _Handler(_Msg);
        }
    }

    private void OnChatLeave(ChatLeavedHandler _ChatLeave, CChatRoomInfo chatRoomInfo, NetCmdChatRoomLeaveReply _Msg)
    {
        if (null != _ChatLeave)
        {
            _ChatLeave(chatRoomInfo, _Msg);
        }
    }
	
	/// <summary>
	/// Removing before adding makes registration idempotent: adding the same delegate twice still
	/// calls it once per message. Synchronized locks on this instance for each Add/Remove method
	/// below.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddGameMessageHandler(GameMessageHandler _GameMsgHandler)
    {
        m_GameMsgHandler -= _GameMsgHandler;
        m_GameMsgHandler += _GameMsgHandler;
    }
	
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveGameMessageHandler(GameMessageHandler _GameMsgHandler)
    {
        m_GameMsgHandler -= _GameMsgHandler;
    }

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddPluginMessageHandler(PluginMessageHandler _PluginMsgHandler)
	{
		m_PluginMsgHandler -= _PluginMsgHandler;
		m_PluginMsgHandler += _PluginMsgHandler;
	}
	
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemovePluginMessageHandler(PluginMessageHandler _PluginMsgHandler)
	{
		m_PluginMsgHandler -= _PluginMsgHandler;
	}
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddUserBlobHandler(UserBlobHandler _BlobMsgHandler)
    {
        m_UserBlobEvent -= _BlobMsgHandler;
        m_UserBlobEvent += _BlobMsgHandler;
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveUserBlobHandler(UserBlobHandler _BlobMsgHandler)
    {
        m_UserBlobEvent -= _BlobMsgHandler;
    }

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddQueryUserHandler(QueryUserHandler _QueryUserHandler)
	{
		// Unlike the other Add methods, this one does not remove first, so registering the same
		// delegate twice makes it run twice per reply.
		m_QueryUserHandler += _QueryUserHandler;
	}

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveQueryUserHandler(QueryUserHandler _QueryUserHandler)
	{
		m_QueryUserHandler -= _QueryUserHandler;
	}

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddConnectionLostHandler(ConnectionLostHandler _ConnectionLostHandler)
	{
		m_ConnectionLostHandler -= _ConnectionLostHandler;
		m_ConnectionLostHandler += _ConnectionLostHandler;
	}

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveConnectionLostHandler(ConnectionLostHandler _ConnectionLostHandler)
	{
		m_ConnectionLostHandler -= _ConnectionLostHandler;
	}

	/// <summary>
	/// The handler attaches to whichever object the room id resolves to at call time. If the room
	/// is not cached yet, it goes to m_UnknownChatroom and stays there after the room appears.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddChatMessageHandler(int aChatRoomId, CChatRoomInfo.ChatHandler chatHandler)
	{
		CChatRoomInfo chatRoomInfo = null;
		bool found = m_OpenChatRooms.TryGetValue(aChatRoomId, out chatRoomInfo);
		if (found)
		{
			chatRoomInfo.AddChatMessageHandler(chatHandler);
		}
        else
        {
            m_UnknownChatroom.AddChatMessageHandler(chatHandler);
        }
	}

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveChatMessageHandler(int aChatRoomId, CChatRoomInfo.ChatHandler chatHandler)
	{
		// Resolves the room the same way as AddChatMessageHandler, so removal reaches the handler
		// only if the id resolves to the same object as when it was added.
		CChatRoomInfo chatRoomInfo = null;
		bool found = m_OpenChatRooms.TryGetValue(aChatRoomId, out chatRoomInfo);
		if (found)
		{
			chatRoomInfo.RemoveChatMessageHandler(chatHandler);
		}
        else
        {
            m_UnknownChatroom.RemoveChatMessageHandler(chatHandler);
        }
	}

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddGameLeaveHandler(GameLeaveHandler _LeaveCB)
    {
        m_GameLeaveEvent -= _LeaveCB;
        m_GameLeaveEvent += _LeaveCB;
    }
	
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveGameLeaveHandler(GameLeaveHandler _LeaveCB)
    {
        m_GameLeaveEvent -= _LeaveCB;
    }
	
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddGameJoinHandler(GameJoinHandler _JoinCB)
    {
        m_GameJoinEvent -= _JoinCB;
        m_GameJoinEvent += _JoinCB;
    }
	
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveGameJoinHandler(GameJoinHandler _JoinCB)
    {
        m_GameJoinEvent -= _JoinCB;
    }

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddChatLeaveHandler(ChatLeavedHandler _LeaveCB)
    {
        m_ChatLeaveEvent -= _LeaveCB;
        m_ChatLeaveEvent += _LeaveCB;
    }

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddChatJoinHandler(ChatJoinedHandler _JoinCB)
    {
        m_ChatJoinEvent -= _JoinCB;
        m_ChatJoinEvent += _JoinCB;
    }
	
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveChatJoinHandler(ChatJoinedHandler _JoinCB)
    {
        m_ChatJoinEvent -= _JoinCB;
    }

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveChatLeaveHandler(ChatLeavedHandler _LeaveCB)
    {
        m_ChatLeaveEvent -= _LeaveCB;
    }

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddLoginEventHandler(LoginHandler _LoginCB)
    {
        m_LoginEvent -= _LoginCB;
        m_LoginEvent += _LoginCB;
    }

	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveLoginEventHandler(LoginHandler _LoginCB)
    {
        m_LoginEvent -= _LoginCB;
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddMailInfoHandler(MailInfoHandler _MailCB)
    {
        m_MailInfoHandler -= _MailCB;
        m_MailInfoHandler += _MailCB;

    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveMailInfoHandler(MailInfoHandler _MailCB)
    {
        m_MailInfoHandler -= _MailCB;
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddMailTextHandler(MailTextHandler _MailCB)
    {
        m_MailTextHandler -= _MailCB;
        m_MailTextHandler += _MailCB;
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveMailTextHandler(MailTextHandler _MailCB)
    {
        m_MailTextHandler -= _MailCB;
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddServerTimeHandler(ServerTimeHandler _TimeCB)
    {
        m_ServerTimeHandler -= _TimeCB;
        m_ServerTimeHandler += _TimeCB;

    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveServerTimeHandler(ServerTimeHandler _TimeCB)
    {
        m_ServerTimeHandler -= _TimeCB;
    }

	public override void OnNetCmdGameMsg(NetCmdGameMsg _Msg)
	{		
		m_LastMessageReceived = DateTime.UtcNow;
		CDralaviaDebug.Log("GameMsg: " + _Msg, CDralaviaLogType.Network);
		OnGameMessageHandler(m_GameMsgHandler, _Msg);
	}

	private void OnGameMessageHandler(GameMessageHandler handler, NetCmdGameMsg _Msg)
	{
		if (handler != null)
		{
			handler(_Msg);
		}
	}

    /// <summary>
    /// Game id 0 is a wildcard that empties the whole game cache. Otherwise only that entry is
    /// removed.
    /// </summary>
    public override void OnNetCmdGameInfoDeleted(NetCmdGameInfoDeleted _Msg)
    {
        CDralaviaDebug.Log("GameDeleted: " + _Msg, CDralaviaLogType.Network);
		CDralaviaDebug.Log("GameInfo: " + _Msg, CDralaviaLogType.Network);
		m_LastMessageReceived = DateTime.UtcNow;
        if (_Msg.m_gameId != 0)
        {
            m_OpenGames.Remove(_Msg.m_gameId);
        }
        else
            m_OpenGames.Clear();
    }

    public override void OnNetCmdGameInfo(NetCmdGameInfo _Msg)
    {
        CDralaviaDebug.Log("GameInfo: " + _Msg, CDralaviaLogType.Network);
        m_LastMessageReceived = DateTime.UtcNow;
        // Id 0 is ignored. A known game is updated in place, so references held by subscribers
        // stay valid. A new id gets a CGameInfo built from the message.
        if (_Msg.m_gameId != 0)
        {
            CGameInfo gameInfo;
            bool found = m_OpenGames.TryGetValue(_Msg.m_gameId, out gameInfo);
            if (found)
            {
                gameInfo.FromGameInfo(_Msg);
            }
            else
            {
                m_OpenGames[_Msg.m_gameId] = new CGameInfo(_Msg);
            }
        }
    }

	/// <summary>
	/// Clears the caches, the login reply and the chat join/leave subscribers, and replaces the
	/// catch-all chat room, which drops handlers registered on it. Subscribers for games, plugins,
	/// mail, login and the other callbacks remain, as do m_PendingUserQueries and the timeout
	/// stamp.
	/// </summary>
	public void Reset()
	{
		m_ChatJoinEvent = null;
		m_ChatLeaveEvent = null;
		m_eConnectionState = EConnectionState.NOT_CONNECTED;
		m_OpenChatRooms.Clear();
        m_OnlineUsers.Clear();
        m_OpenGames.Clear();
        m_UnknownChatroom = new CChatRoomInfo();
        m_LoginReply = null;
	}

    public override string ToString()
    {
        string res = "NetObject Status:\nOnline Users:\n";
        foreach (KeyValuePair<int, NetCmdQueryUserReply> userInfo in m_OnlineUsers)
        {
            // Null marks a user whose query reply has not arrived yet.
            if (null == userInfo.Value)
            {
                res += "UserId: " + userInfo.Key + " Username: ***UNKNOWN***\n";
            }
            else
            {
                res += "UserId: " + userInfo.Key + " Username: \"" + userInfo.Value.m_username + "\"\n";                
            }            
        }

        res += "Open Games:\n";
        foreach (KeyValuePair<int, CGameInfo> gameInfo in m_OpenGames)
        {
            if (null == gameInfo.Value)
            {
                res += "UserId: " + gameInfo.Key + " GameName: ***UNKNOWN***\n";
            }
            else
            {
                res += "UserId: " + gameInfo.Key + " GameName: \"" + gameInfo.Value.Name + "\" (" + gameInfo.Value.UsersNum + "/" + gameInfo.Value.UsersMax + ")\n";
            }
        }

        return res;
    }

    /// <summary>
    /// Any state except NOT_CONNECTED counts as connected, including TRY_CONNECTION and TIMEOUT.
    /// </summary>
    public bool IsConnected()
    {
        return (EConnectionState.NOT_CONNECTED != m_eConnectionState);
    }

    /// <summary>
    /// Only the request's user id is recorded. The matching NetCmdQueryUserReply removes it.
    /// </summary>
    public void AddPendingUserQuery(NetCmdQueryUser requ)
    {
        m_PendingUserQueries.Add(requ.m_userId);
    }

    public bool HasPendingUserQueries()
    {
        return m_PendingUserQueries.Count > 0;
    }

    public bool IsPendingUserQuery(int _UserId)
    {
        return m_PendingUserQueries.Contains(_UserId);
    }

    /// <summary>
    /// Example: with _TimeoutInSeconds 30 and the last message 40 s ago, the stamp is earlier than
    /// now minus 30 s, so this returns true and sets TIMEOUT. At 20 s ago it returns false. The
    /// stamp is not reset, so every call keeps returning true until a message arrives or
    /// ResetReadTimeout runs.
    /// </summary>
    public bool CheckTimeout(int _TimeoutInSeconds)
    {        
        bool retValue = (m_LastMessageReceived < DateTime.UtcNow.AddSeconds(-_TimeoutInSeconds));
        if (retValue)
        {
            m_eConnectionState = EConnectionState.TIMEOUT;
            CDralaviaDebug.LogError("CNetObject timeout! LastMsg: " + m_LastMessageReceived + " Now: " + DateTime.UtcNow, CDralaviaLogType.Network);
        }
        return retValue;
    }

    /// <summary>
    /// Restarts the timeout window without a server message, so a stale stamp does not trip
    /// CheckTimeout straight away.
    /// </summary>
    public void ResetReadTimeout()
    {
        m_LastMessageReceived = DateTime.UtcNow;
    }

}
