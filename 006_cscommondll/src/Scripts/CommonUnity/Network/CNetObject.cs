/*
 * Receives decoded server commands through overrides of its base executor, keeps client-side
 * tables of online users, chat rooms and games, and forwards each reply to subscribed callbacks.
 * Each override logs where it chooses, updates the tables it owns, then hands the current delegate
 * to a private helper that calls it only if someone subscribed. Presence notices add online users
 * as null placeholders, and query replies later fill them in. Room and game info messages create
 * or refresh the entries that join replies and chat dispatch look up, so they must arrive first
 * for callbacks to get a non-null room or game. Login and user blob subscriptions are one-shot and
 * are cleared after their reply is dispatched.
 */
using System;
using System.Collections.Generic;

using MinoMex.Server;


public class CNetObject : NetCmdExecDefault
{
    /// <summary>
    /// Changed by the login reply, by connection loss, by Reset and by the public setter.
    /// IsConnected treats every value except NOT_CONNECTED as connected, so TRY_CONNECTION and EOL
    /// both count.
    /// </summary>
    private CNetObject.EConnectionState m_eConnectionState;
    /// <summary>
    /// Last login reply received, whatever its result, exposed through LoginReply until Reset sets
    /// it back to null.
    /// </summary>
    private NetCmdLoginReply            m_LoginReply;
    public enum EConnectionState
    {
        NOT_CONNECTED = 0,
        TRY_CONNECTION = 1,
        CONNECTED = 2,
        EOL = 3,
    }
    public delegate void ChatJoinedHandler(CChatRoomInfo _ChatroomInfo, NetCmdChatRoomJoinReply _Msg);
    public delegate void ChatLeavedHandler(CChatRoomInfo _ChatroomInfo, NetCmdChatRoomLeaveReply _Msg);
    public delegate void ConnectionLostHandler();
    public delegate void GameJoinHandler(CGameInfo _GameInfo, NetCmdGameJoinReply _Msg);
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
    /// Rooms keyed by room id. Entries are created or refreshed by room info messages and removed
    /// by room deleted messages.
    /// </summary>
    private Dictionary<int, CChatRoomInfo>                      m_OpenChatRooms         = new Dictionary<int, CChatRoomInfo>();
    /// <summary>
    /// A key whose value is null means the user was reported online but its query reply has not
    /// arrived yet.
    /// </summary>
    private Dictionary<int, NetCmdQueryUserReply>               m_OnlineUsers           = new Dictionary<int, NetCmdQueryUserReply>();
    /// <summary>
    /// User ids registered through AddPendingUserQuery. Each query reply removes its own id, so the
    /// set empties as replies come in.
    /// </summary>
    private System.Collections.Generic.HashSet<int>             m_PendingUserQueries    = new System.Collections.Generic.HashSet<int>();
    private CPluginMessageFactory                               m_PluginMessageFactory;
    /// <summary>
    /// Games keyed by game id, maintained by game info and game deleted messages and read by the
    /// join reply dispatch.
    /// </summary>
    private Dictionary<int, CGameInfo>                          m_OpenGames             = new Dictionary<int, CGameInfo>();
    /// <summary>
    /// Catch-all room. It receives chat messages and handler registrations for any room id that is
    /// not in m_OpenChatRooms.
    /// </summary>
    private CChatRoomInfo                                       m_UnknownChatroom       = new CChatRoomInfo();

    #region All EventHandlers
    /// <summary>
    /// Subscribers reach these private events only through the Add and Remove methods further down.
    /// </summary>
    private event CNetObject.ChatJoinedHandler m_ChatJoinEvent;
    private event CNetObject.ChatLeavedHandler m_ChatLeaveEvent;
    private event CNetObject.GameJoinHandler m_GameJoinEvent;
    private event CNetObject.GameLeaveHandler m_GameLeaveEvent;
    private event CNetObject.LoginHandler m_LoginEvent;
    private event CNetObject.UserBlobHandler m_UserBlobEvent;
    private event CNetObject.GameMessageHandler m_GameMsgHandler;
    private event CNetObject.PluginMessageHandler m_PluginMsgHandler;
    private event CNetObject.QueryUserHandler m_QueryUserHandler;
    private event CNetObject.ConnectionLostHandler m_ConnectionLostHandler;
    private event CNetObject.MailInfoHandler m_MailInfoHandler;
    private event CNetObject.MailTextHandler m_MailTextHandler;        
    private event CNetObject.ServerTimeHandler m_ServerTimeHandler;
    #endregion

    public override void OnNetCmdLoginReply(NetCmdLoginReply _Msg)
    {
        CDralaviaDebug.Log("*** " + _Msg, CDralaviaLogType.COMMON);

        m_LoginReply = _Msg;
        
        // A result of 0 or 7 sets CONNECTED and any other value sets NOT_CONNECTED. For example, a
        // result of 3 leaves IsConnected returning false, but the reply is still stored and still
        // dispatched.
        if ((_Msg.m_result == 0) || (_Msg.m_result == 7))
        {
            m_eConnectionState = CNetObject.EConnectionState.CONNECTED;
        }
        else
        {
            m_eConnectionState = CNetObject.EConnectionState.NOT_CONNECTED;
        }

        // Handlers run before the list is cleared. A handler that registers again from inside its
        // own call is wiped by the clearing line, so it has to register again later, before the
        // next login.
        this.OnLogin(m_LoginEvent, _Msg);
        // This login was an one time response
        m_LoginEvent = null;
    }

    /// <summary>
    /// The delegate comes in as a parameter, so the null check and the call use the same value even
    /// if the field is reassigned meanwhile. The other private dispatch helpers follow the same
    /// pattern.
    /// </summary>
    private void OnLogin(LoginHandler _Login, NetCmdLoginReply _Msg)
    {
        if (_Login != null)
        {
            _Login(_Msg);
        }
    }
    
    public override void OnNetCmdUserOnline(NetCmdUserOnline _Msg)
    {
        CDralaviaDebug.Log("UserOnline: " + _Msg, CDralaviaLogType.COMMON);

        // When both lists are null or empty the whole map is dropped, and the next notices rebuild
        // it from scratch.
        if (((_Msg.m_online == null) || (_Msg.m_online.Length == 0)) && ((_Msg.m_offline == null) || (_Msg.m_offline.Length == 0)))
        {
            // Re-send online
            m_OnlineUsers.Clear();
        }

        // Example: the map holds {5: reply}, and a message arrives with online [5, 9] and offline
        // [3]. Id 5 is skipped, id 9 is added as null and queried, and removing 3 does nothing.
        if ((_Msg.m_online != null) && (_Msg.m_online.Length > 0))
        {
            foreach (int UserId in _Msg.m_online)
            {
                if (!m_OnlineUsers.ContainsKey(UserId))
                {
                    // The null placeholder is written before the query is sent, so a repeated
                    // online notice for the same id does not send a second query.
                    m_OnlineUsers[UserId] = null;
                    CConnectionManager.Instance.SendQueryUserDataRequest(UserId, null);
                }
            }
            
        }

        if ((_Msg.m_offline != null) && (_Msg.m_offline.Length > 0))
        {
            foreach (int UserId in _Msg.m_offline)
            {
                m_OnlineUsers.Remove(UserId);
            }
        }
    }

    public override void OnNetCmdUserBlobReply(NetCmdUserBlobReply _Msg)
    {
        CDralaviaDebug.Log("OnNetCmdUserBlobReply: " + _Msg, CDralaviaLogType.COMMON);
        // Same one-shot rule as login: every registered blob handler is called once, then the list
        // is cleared.
        this.OnUserBlob(m_UserBlobEvent, _Msg);
        m_UserBlobEvent = null;
    }

    private void OnUserBlob(UserBlobHandler _Handler, NetCmdUserBlobReply _Msg)
    {
        if (_Handler != null)
        {
            _Handler(_Msg);
        }
    }

    /// <summary>
    /// Money updates are only logged. No state changes and no callback fires.
    /// </summary>
    public override void OnNetCmdUserMoney(NetCmdUserMoney _Msg)
    {
        CDralaviaDebug.Log("Money: " + _Msg, CDralaviaLogType.COMMON);
    }

    public override void OnNetCmdQueryUserReply(NetCmdQueryUserReply _Msg)
    {
        CDralaviaDebug.Log("UserInfo: " + _Msg, CDralaviaLogType.COMMON);

        // The indexer adds the id if it is absent, so a reply that arrives after the user went
        // offline puts that user back in the map.
        m_OnlineUsers[_Msg.m_userId] = _Msg;
        m_PendingUserQueries.Remove(_Msg.m_userId);
        // Unlike login, query handlers stay registered after each reply.
        this.OnQueryUserReply(m_QueryUserHandler, _Msg);
    }

    private void OnQueryUserReply(QueryUserHandler _QueryUserHandler, NetCmdQueryUserReply _Msg)
    {
        if (_QueryUserHandler != null)
        {
            _QueryUserHandler(_Msg);
        }
    }

    public void OnConnectionLost()
    {
        // The state check makes the callback fire once per drop. Repeated loss reports while
        // already NOT_CONNECTED stay silent until a successful login sets the state again.
        if (m_eConnectionState != CNetObject.EConnectionState.NOT_CONNECTED)
        {
            m_eConnectionState = CNetObject.EConnectionState.NOT_CONNECTED;

            this.OnConnectionLostHandler(m_ConnectionLostHandler);
        }                
    }

    private void OnConnectionLostHandler(ConnectionLostHandler _ConnectionLostHandler)
    {
        if (_ConnectionLostHandler != null)
        {
            _ConnectionLostHandler();
        }
    }

    public override void OnNetCmdGameJoinReply(NetCmdGameJoinReply _Msg)
    {
        CDralaviaDebug.Log("JoinReply: " + _Msg, CDralaviaLogType.COMMON);
        this.OnGameJoinHandler(m_GameJoinEvent, _Msg);
    }

    /// <summary>
    /// The game lookup happens only when a handler exists. A game id that no game info message has
    /// announced yields a null game argument.
    /// </summary>
    private void OnGameJoinHandler(GameJoinHandler _Handler, NetCmdGameJoinReply _Msg)
    {
        if (_Handler != null)
        {
            CGameInfo NewChatRoom = null;

            if (m_OpenGames.TryGetValue(_Msg.m_gameId, out NewChatRoom))
            {
                _Handler(NewChatRoom, _Msg);
            }
            else
            {
                _Handler(null, _Msg);
            }
        }
    }
    
    public override void OnNetCmdGameLeaveReply(NetCmdGameLeaveReply _Msg)
    {
        CDralaviaDebug.Log("LeaveReply: " + _Msg, CDralaviaLogType.COMMON);
        // Leave replies and kicks share one handler list. A leave passes a null kick, a kick
        // passes a null leave reply, and the game argument is null in both cases.
        this.OnGameLeaveHandler(m_GameLeaveEvent, _Msg, null);
    }

    public override void OnNetCmdGameKick(NetCmdGameKick _KickMsg)
    {
        CDralaviaDebug.Log("GameKICK: " + _KickMsg, CDralaviaLogType.COMMON);
        this.OnGameLeaveHandler(m_GameLeaveEvent, null, _KickMsg);
    }

    private void OnGameLeaveHandler(GameLeaveHandler _Handler, NetCmdGameLeaveReply _LeaveMsg, NetCmdGameKick _KickMsg)
    {
        if (_Handler != null)
        {
            _Handler(null, _LeaveMsg, _KickMsg);
        }
    }

    #region Chat Callbacks

    public override void OnNetCmdChatRoomInfo(NetCmdChatRoomInfo _Msg)
    {
        CDralaviaDebug.Log("ChatroomInfo: " + _Msg, CDralaviaLogType.COMMON);

        // Room id 0 is ignored here.
        if (_Msg.m_roomId != 0)
        {
            // Update room
            CChatRoomInfo OpenChat;
            bool bHasChat = m_OpenChatRooms.TryGetValue(_Msg.m_roomId, out OpenChat);

            // A known room is refreshed in place, so the map keeps the same object and the
            // handlers attached to it. An unseen id gets a new object.
            if (bHasChat)
            {
                OpenChat.FromGameInfo(_Msg);
            }
            else
            {
                OpenChat = new CChatRoomInfo();
                OpenChat.FromGameInfo(_Msg);
                m_OpenChatRooms[_Msg.m_roomId] = OpenChat;
            }
        }
    }

    public override void OnNetCmdChatRoomInfoDeleted(NetCmdChatRoomInfoDeleted _Msg)
    {
        CDralaviaDebug.Log("ChatroomInfo: " + _Msg, CDralaviaLogType.COMMON);

        // A nonzero id removes one room, and removing an absent id does nothing. Id 0 empties the
        // whole table.
        if (_Msg.m_roomId != 0)
        {
            m_OpenChatRooms.Remove(_Msg.m_roomId);
        }
        else
        {
            // Client disconnected?
            m_OpenChatRooms.Clear();
        }
    }

    public override void OnNetCmdChatMessageInfo(NetCmdChatMessageInfo _Msg)
    {
        // Messages with room id 0 and an empty sender are dropped before any dispatch.
        if ((_Msg.m_roomId == 0) && (_Msg.m_fromUser.Length == 0))
        {            
            return;
        }

        // Any nonzero system flag drops the message as well.
        if (_Msg.m_sysMsg != 0)
        {
            return;
        }

        CChatRoomInfo ChatRoomInfo = null;

        // Messages for rooms missing from the table go to the catch-all room, so handlers
        // registered there still receive them.
        if (m_OpenChatRooms.TryGetValue(_Msg.m_roomId, out ChatRoomInfo))
        {
            ChatRoomInfo.OnChatMessage(_Msg);
        }
        else
        {
            m_UnknownChatroom.OnChatMessage(_Msg);
        }
    }

    public override void OnNetCmdChatRoomJoinReply(NetCmdChatRoomJoinReply _Msg)
    {
        // The lookup uses the new room id carried by the reply. The handler gets null for the room
        // when no room info message for that id came first.
        CChatRoomInfo NewChatRoom = null;
        if (m_OpenChatRooms.TryGetValue(_Msg.m_newRoomId, out NewChatRoom))
        {
            this.OnChatJoin(m_ChatJoinEvent, NewChatRoom, _Msg);
        }
        else
        {
            this.OnChatJoin(m_ChatJoinEvent, null, _Msg);
        }
    }

    private void OnChatJoin(ChatJoinedHandler _ChatJoin, CChatRoomInfo chatRoomInfo, NetCmdChatRoomJoinReply _Msg)
    {
        if (_ChatJoin != null)
        {
            _ChatJoin(chatRoomInfo, _Msg);
        }
    }

    public override void OnNetCmdChatRoomLeaveReply(NetCmdChatRoomLeaveReply _Msg)
    {
        CDralaviaDebug.Log("OnNetCmdChatRoomLeaveReply:" + _Msg, CDralaviaLogType.COMMON);
        CChatRoomInfo chatRoomInfo = null;
        // The room is looked up but not removed, so the table entry stays until a room deleted
        // message arrives.
        if (m_OpenChatRooms.TryGetValue(_Msg.m_roomId, out chatRoomInfo))
        {
            this.OnChatLeave(m_ChatLeaveEvent, chatRoomInfo, _Msg);
        }
        else
        {
            this.OnChatLeave(m_ChatLeaveEvent, null, _Msg);
        }
    }

    #endregion

    public override void OnNetCmdPluginReply(NetCmdPluginReply _Msg)
    {
        // The raw payload is decoded with the configured factory. A null decode result is dropped
        // silently and no handler is called.
        CPluginMessage Msg = CPluginMessage.Create(_Msg.m_data, m_PluginMessageFactory);        
        if (Msg != null)
        {
            this.OnPluginMsgHandler(m_PluginMsgHandler, Msg);
        }
    }

    private void OnPluginMsgHandler(PluginMessageHandler _Handler, CPluginMessage _Msg)
    {
        if (_Handler != null)
        {
            _Handler(_Msg);
        }
    }
    
    public override void OnNetCmdMailInfo(NetCmdMailInfo _Msg)
    {
        // Mail, mail text and server time replies are plain pass-throughs, and their handlers stay
        // registered.
        this.OnMailInfoHandler(m_MailInfoHandler, _Msg);
    }

    private void OnMailInfoHandler(MailInfoHandler _Handler, NetCmdMailInfo _Msg)
    {
        if (_Handler != null)
        {
            _Handler(_Msg);
        }
    }

    public override void OnNetCmdMailTextReply(NetCmdMailTextReply _Msg)
    {
        this.OnNetCmdMailTextReplyHandler(m_MailTextHandler, _Msg);
    }

    private void OnNetCmdMailTextReplyHandler(MailTextHandler _Handler, NetCmdMailTextReply _Msg)
    {
        if (_Handler != null)
        {
            _Handler(_Msg);
        }
    }

    public override void OnNetCmdServerTimeReply(NetCmdServerTimeReply msg)
    {
        this.OnNetCmdServerTimeHandler(m_ServerTimeHandler, msg);
    }

    private void OnNetCmdServerTimeHandler(ServerTimeHandler _Handler, NetCmdServerTimeReply _Msg)
    {
        if (_Handler != null)
        {
            _Handler(_Msg);
        }
    }

    private void OnChatLeave(ChatLeavedHandler _ChatLeave, CChatRoomInfo chatRoomInfo, NetCmdChatRoomLeaveReply _Msg)
    {
        if (_ChatLeave != null)
        {
            _ChatLeave(chatRoomInfo, _Msg);
        }
    }
          
    #region Event Handling
    /// <summary>
    /// Synchronized locks the instance for the add and remove methods only. The dispatch overrides
    /// do not take that lock. Removing first keeps at most one copy of a handler: adding A twice
    /// leaves the list as [A], and removing a handler that is absent is a no-op.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddGameMessageHandler(GameMessageHandler _GameMsgHandler)
    {
        m_GameMsgHandler -= _GameMsgHandler;
        m_GameMsgHandler += _GameMsgHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveGameMessageHandler(GameMessageHandler _GameMsgHandler)
    {
        m_GameMsgHandler -= _GameMsgHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddPluginMessageHandler(PluginMessageHandler _PluginMsgHandler)
    {
        m_PluginMsgHandler -= _PluginMsgHandler;
        m_PluginMsgHandler += _PluginMsgHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemovePluginMessageHandler(PluginMessageHandler _PluginMsgHandler)
    {
        m_PluginMsgHandler -= _PluginMsgHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddUserBlobHandler(UserBlobHandler _BlobMsgHandler)
    {
        m_UserBlobEvent -= _BlobMsgHandler;
        m_UserBlobEvent += _BlobMsgHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveUserBlobHandler(UserBlobHandler _BlobMsgHandler)
    {
        m_UserBlobEvent -= _BlobMsgHandler;
    }
            
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddQueryUserHandler(QueryUserHandler _QueryUserHandler)
    {
        m_QueryUserHandler += _QueryUserHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveQueryUserHandler(QueryUserHandler _QueryUserHandler)
    {
        m_QueryUserHandler -= _QueryUserHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddConnectionLostHandler(ConnectionLostHandler _ConnectionLostHandler)
    {
        m_ConnectionLostHandler -= _ConnectionLostHandler;
        m_ConnectionLostHandler += _ConnectionLostHandler;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveConnectionLostHandler(ConnectionLostHandler _ConnectionLostHandler)
    {
        m_ConnectionLostHandler -= _ConnectionLostHandler;
    }

    /// <summary>
    /// The room is chosen when the handler is added. A room id not yet in the table attaches the
    /// handler to the catch-all room, where it hears every message for any unknown room.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddChatMessageHandler(int aChatRoomId, CChatRoomInfo.ChatHandler chatHandler)
    {
        CChatRoomInfo ChatRoomInfo = null;

        if (m_OpenChatRooms.TryGetValue(aChatRoomId, out ChatRoomInfo))
        {
            ChatRoomInfo.AddChatMessageHandler(chatHandler);
        }
        else
        {
            m_UnknownChatroom.AddChatMessageHandler(chatHandler);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveChatMessageHandler(int aChatRoomId, CChatRoomInfo.ChatHandler chatHandler)
    {
        // The room lookup is repeated at removal time. If the room appeared after the add, removal
        // targets the room object and not the catch-all that actually holds the handler.
        CChatRoomInfo ChatRoomInfo = null;

        if (m_OpenChatRooms.TryGetValue(aChatRoomId, out ChatRoomInfo))
        {
            ChatRoomInfo.RemoveChatMessageHandler(chatHandler);
        }
        else
        {
            m_UnknownChatroom.RemoveChatMessageHandler(chatHandler);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddGameLeaveHandler(GameLeaveHandler _LeaveCB)
    {
        m_GameLeaveEvent -= _LeaveCB;
        m_GameLeaveEvent += _LeaveCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveGameLeaveHandler(GameLeaveHandler _LeaveCB)
    {
        m_GameLeaveEvent -= _LeaveCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddGameJoinHandler(GameJoinHandler _JoinCB)
    {
        m_GameJoinEvent -= _JoinCB;
        m_GameJoinEvent += _JoinCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveGameJoinHandler(GameJoinHandler _JoinCB)
    {
        m_GameJoinEvent -= _JoinCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddChatLeaveHandler(ChatLeavedHandler _LeaveCB)
    {
        m_ChatLeaveEvent -= _LeaveCB;
        m_ChatLeaveEvent += _LeaveCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddChatJoinHandler(ChatJoinedHandler _JoinCB)
    {
        m_ChatJoinEvent -= _JoinCB;
        m_ChatJoinEvent += _JoinCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveChatJoinHandler(ChatJoinedHandler _JoinCB)
    {
        m_ChatJoinEvent -= _JoinCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveChatLeaveHandler(ChatLeavedHandler _LeaveCB)
    {
        m_ChatLeaveEvent -= _LeaveCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddLoginEventHandler(LoginHandler _LoginCB)
    {
        m_LoginEvent -= _LoginCB;
        m_LoginEvent += _LoginCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveLoginEventHandler(LoginHandler _LoginCB)
    {
        m_LoginEvent -= _LoginCB;
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddMailInfoHandler(MailInfoHandler _MailCB)
    {
        m_MailInfoHandler -= _MailCB;
        m_MailInfoHandler += _MailCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveMailInfoHandler(MailInfoHandler _MailCB)
    {
        m_MailInfoHandler -= _MailCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddMailTextHandler(MailTextHandler _MailCB)
    {
        m_MailTextHandler -= _MailCB;
        m_MailTextHandler += _MailCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveMailTextHandler(MailTextHandler _MailCB)
    {
        m_MailTextHandler -= _MailCB;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddServerTimeHandler(ServerTimeHandler _TimeCB)
    {
        m_ServerTimeHandler -= _TimeCB;
        m_ServerTimeHandler += _TimeCB;
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveServerTimeHandler(ServerTimeHandler _TimeCB)
    {
        m_ServerTimeHandler -= _TimeCB;
    }
    #endregion

    public override void OnNetCmdGameMsg(NetCmdGameMsg _Msg)
    {
        CDralaviaDebug.Log("GameMsg: " + _Msg, CDralaviaLogType.COMMON);
        this.OnGameMessageHandler(m_GameMsgHandler, _Msg);
    }

    private void OnGameMessageHandler(GameMessageHandler handler, NetCmdGameMsg _Msg)
    {
        if (handler != null)
        {
            handler(_Msg);
        }
    }
    
    /// <summary>
    /// Same rule as room deletion: a nonzero id removes one game, and id 0 empties the game table.
    /// </summary>
    public override void OnNetCmdGameInfoDeleted(NetCmdGameInfoDeleted _Msg)
    {
        CDralaviaDebug.Log("GameDeleted: " + _Msg, CDralaviaLogType.COMMON);

        CDralaviaDebug.Log("GameInfo: " + _Msg, CDralaviaLogType.COMMON);

        if (_Msg.m_gameId != 0)
        {
            m_OpenGames.Remove(_Msg.m_gameId);
        }
        else
        {
            // Client disconnected?
            m_OpenGames.Clear();
        }
    }

    public override void OnNetCmdGameInfo(NetCmdGameInfo _Msg)
    {
        CDralaviaDebug.Log("GameInfo: " + _Msg, CDralaviaLogType.COMMON);

        // Game id 0 is ignored. Known games are refreshed in place, and new ids get a fresh
        // CGameInfo built from the message.
        if (_Msg.m_gameId != 0)
        {
            // Existing game?
            CGameInfo gameInfo;
            if (m_OpenGames.TryGetValue(_Msg.m_gameId, out gameInfo))
            {
                // Update game
                gameInfo.FromGameInfo(_Msg);
            }
            else
            {
                // Create new game                
                m_OpenGames[_Msg.m_gameId] = new CGameInfo(_Msg);
            }
        }
    }

    #region Singleton
    /// <summary>
    /// Clears the state kept between sessions. Of the event lists, only chat join and chat leave
    /// are dropped; the others stay registered.
    /// </summary>
    public void Reset()
    {
        this.m_ChatJoinEvent = null;
        this.m_ChatLeaveEvent = null;
        this.m_eConnectionState = CNetObject.EConnectionState.NOT_CONNECTED;
        this.m_OpenChatRooms.Clear();
        this.m_OnlineUsers.Clear();
        this.m_OpenGames.Clear();
        // Replacing the catch-all room discards every chat handler that was attached to the old
        // one.
        m_UnknownChatroom = new CChatRoomInfo();
        m_LoginReply = null;
    }

    /// <summary>
    /// Detaches the handlers of _Object from this object's own events, then from the catch-all room
    /// and from every room in the table. Null room entries are skipped.
    /// </summary>
    public void RemoveAllHandlers(object _Object)
    {
        CUtils.RemoveAllHandlers(this, _Object);

        if (m_UnknownChatroom != null)
        {
            m_UnknownChatroom.RemoveAllHandlers(_Object);
        }

        foreach (CChatRoomInfo chatRoom in m_OpenChatRooms.Values)
        {
            if (chatRoom != null)
            {
                chatRoom.RemoveAllHandlers(_Object);
            }
        }
    }
    #endregion Singleton

    #region Properties
    /// <summary>
    /// Factory passed to CPluginMessage.Create for every plugin reply.
    /// </summary>
    public CPluginMessageFactory PluginMessageFactory
    {
        get
        {
            return m_PluginMessageFactory;
        }
        set
        {
            m_PluginMessageFactory = value;
        }
    }

    /// <summary>
    /// Null before the first login reply and after Reset. After that it holds the most recent
    /// reply, successful or not.
    /// </summary>
    public NetCmdLoginReply LoginReply
    {
        get
        {
            return m_LoginReply;
        }
    }

    /// <summary>
    /// The setter changes the state directly and fires no connection-lost callback.
    /// </summary>
    public CNetObject.EConnectionState ConnectionState
    {
        get
        {
            return m_eConnectionState;
        }
        set
        {
            m_eConnectionState = value;
        }
    }

    /// <summary>
    /// The getter returns the live dictionary, not a copy. The setter swaps in another one, which
    /// later presence and query messages then update.
    /// </summary>
    public Dictionary<int, NetCmdQueryUserReply> OnlineUsers
    {
        get
        {
            return m_OnlineUsers;
        }
        set
        {
            m_OnlineUsers = value;
        }
    }

    public Dictionary<int, CChatRoomInfo> OnlineChatRooms
    {
        get
        {
            return m_OpenChatRooms;
        }
        set
        {
            m_OpenChatRooms = value;
        }
    }

    public Dictionary<int, CGameInfo> OpenGames
    {
        get
        {
            return m_OpenGames;
        }
        set
        {
            m_OpenGames = value;
        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Lists online users, showing a placeholder for ids still waiting on their query reply, then
    /// open games with their user count and maximum.
    /// </summary>
    public override string ToString()
    {
        string strTemp = "NetObject Status:\nOnline Users:\n";

        foreach (KeyValuePair<int, NetCmdQueryUserReply> keyValuePairUser in m_OnlineUsers)
        {
            if (keyValuePairUser.Value == null)
            {
                strTemp += "UserId: " + keyValuePairUser.Key + " Username: ***UNKNOWN***\n";
            }
            else
            {
                strTemp += "UserId: " + keyValuePairUser.Key + " Username: \"" + keyValuePairUser.Value.m_username + "\"\n";
            }
        }

        strTemp += "Open Games:\n";

        foreach (KeyValuePair<int, CGameInfo> keyValuePairUser in m_OpenGames)
        {
            if (keyValuePairUser.Value == null)
            {
                strTemp += "UserId: " + keyValuePairUser.Key + " GameName: ***UNKNOWN***\n";
            }
            else
            {
                strTemp += "UserId: " + keyValuePairUser.Key + " GameName: \"" + keyValuePairUser.Value.Name + "\" (" + keyValuePairUser.Value.UsersNum + "/" + keyValuePairUser.Value.UsersMax + ")\n";
            }
        }

        return strTemp;
    }

    public bool IsConnected()
    {
        // TRY_CONNECTION and EOL also return true here.
        return (m_eConnectionState != CNetObject.EConnectionState.NOT_CONNECTED);
    }

    #endregion

    #region Task management
    /// <summary>
    /// Records the user id of an outgoing query request. The matching NetCmdQueryUserReply removes
    /// it again.
    /// </summary>
    public void AddPendingUserQuery(global::MinoMex.Server.NetCmdQueryUser requ)
    {
        this.m_PendingUserQueries.Add(requ.m_userId);
    }

    public bool HasPendingUserQueries()
    {
        // True while at least one recorded query has not received its reply.
        return (this.m_PendingUserQueries.Count > 0);
    }

    public bool IsPendingUserQuery(int _UserId)
    {
        return this.m_PendingUserQueries.Contains(_UserId);
    }
    #endregion
}
