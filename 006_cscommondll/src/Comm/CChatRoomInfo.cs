/*
 * Holds client-side state for one chat room and relays chat messages to subscribers. The state is
 * filled either from a room-list entry or from a join reply. Subscribers register through
 * synchronized add and remove methods, and OnChatMessage forwards each incoming message to every
 * current subscriber with this room as the sender.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using MinoMex.Server;

public class CChatRoomInfo {
	#region event
	public delegate void ChatHandler(CChatRoomInfo aNetObj,NetCmdChatMessageInfo msg);
	private event ChatHandler m_Chat;
	#endregion event

	#region Fields
	int					m_Id;
	string				m_Name;
	byte              	m_Type;
	byte				m_HasPassword;
	short 				m_UsersNum;
    short 				m_UsersMax;
    string              m_Options;
	#endregion

	#region Constructor
	public CChatRoomInfo()
	{
		m_Id = 0;
	}
	
	public CChatRoomInfo(NetCmdChatRoomInfo aRoomInfo)
	{
		FromGameInfo(aRoomInfo);
	}
	
	public CChatRoomInfo(NetCmdChatRoomJoinReply _JoinReply)
	{
		FromJoinReply(_JoinReply);
	}
	
	~CChatRoomInfo()
	{
		m_Chat = null;	
	}
    #endregion

	#region AddHandler and RemoveHandler
	public void RemoveAllHandlers(object _Object)
	{
		CUtils.RemoveAllHandlers(this, _Object);
	}
	
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddChatMessageHandler(ChatHandler aHandler)
    {
        // Removing first means registering the same handler twice leaves a single subscription, so
        // it is not called twice per message.
        m_Chat -= aHandler;
        m_Chat += aHandler;
    }
    
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveChatMessageHandler(ChatHandler aHandler)
    {
        m_Chat -= aHandler;
    }
    #endregion

    #region Propeties
	public int Id
	{
		get {return m_Id;}
		set {m_Id = value;}
	}
	
	public string Name
	{
		get {return m_Name;}
		set {m_Name = value;}
	}
	public byte RoomType
	{
		get {return m_Type;}
		set {m_Type = value;}
	}
	
	public byte HasPassword
	{
		get {return m_HasPassword;}
		set {m_HasPassword = value;}
	}
	public short UsersNum
	{
		get {return m_UsersNum;}
		set {m_UsersNum = value;}
	}
    public short UsersMax
    {
        get { return m_UsersMax; }
        set { m_UsersMax = value; }
    }
    public string Options
    {
        get { return m_Options; }
        set { m_Options = value; }
    }
    #endregion

    #region Public Method
	//创建房间返回
	public void FromJoinReply(NetCmdChatRoomJoinReply _JoinReply)
	{
		// Only Id and RoomType come from the reply. User counts are reset to zero, and Name,
		// Options and HasPassword keep their previous values.
		Id = _JoinReply.m_newRoomId;
        RoomType = _JoinReply.m_type;
        m_UsersNum = 0;
        m_UsersMax = 0;
	}
	
	//房间列表
	public void FromGameInfo(NetCmdChatRoomInfo aRoomInfo)
	{
		Id = aRoomInfo.m_roomId;
		
		// A null or empty name in the entry leaves the earlier Name in place rather than blanking
		// it; Options below follows the same rule.
		if(aRoomInfo.m_roomname != null && aRoomInfo.m_roomname.Length > 0)
		{
			Name = aRoomInfo.m_roomname;
		}

        if (aRoomInfo.m_roomOptions != null && aRoomInfo.m_roomOptions.Length > 0)
        {
            Options = aRoomInfo.m_roomOptions;
        }

		UsersNum = aRoomInfo.m_numUsers;
		UsersMax = aRoomInfo.m_maxUsers;
		RoomType = aRoomInfo.m_type;
        m_HasPassword = aRoomInfo.m_hasPassword;
	}

    public void OnChatMessage(NetCmdChatMessageInfo msg)
    {
        CDralaviaDebug.LogWarning("OnChatMessage"+msg);
        // The current delegate is passed by value, so handlers added or removed while it runs do
        // not affect this dispatch.
        ChatMessage(m_Chat,msg);
    }
    #endregion

	#region event handler
    void ChatMessage(ChatHandler _Chat,NetCmdChatMessageInfo _Msg)
    {
        // A null delegate means no subscribers, so the message is only logged.
        if (_Chat != null)
            _Chat(this, _Msg);
    }
    #endregion
}
