/*
 * Keeps one chat room's client-side state and passes its incoming chat messages on to subscribers.
 * The two argument constructors fill the fields through FromGameInfo or FromJoinReply, and either
 * method can be called again later to update the same object. OnChatMessage logs each message and
 * raises the event through ChatMessage. Adding and removing handlers are synchronized on the
 * instance.
 */
using System.Runtime.CompilerServices;


public class CChatRoomInfo
{
    public delegate void ChatHandler(CChatRoomInfo aNetObj, MinoMex.Server.NetCmdChatMessageInfo msg);

    private int m_Id;
    private string m_Name;
    private byte m_Type;
    private byte m_HasPassword;
    private short m_UsersNum;
    private short m_UsersMax;
    private string m_Options;

    private event ChatHandler m_Chat;

    public int Id { get { return m_Id; } set { m_Id = value; } }
    public string Name { get { return m_Name; } set { m_Name = value; } }
    public byte RoomType { get { return m_Type; } set { m_Type = value; } }
    public byte HasPassword { get { return m_HasPassword; } set { m_HasPassword = value; } }
    public short UsersNum { get { return m_UsersNum; } set { m_UsersNum = value; } }
    public short UsersMax { get { return m_UsersMax; } set { m_UsersMax = value; } }
    public string Options { get { return m_Options; } set { m_Options = value; } }

    public CChatRoomInfo()
    {
        m_Id = 0;
    }

    public CChatRoomInfo(MinoMex.Server.NetCmdChatRoomInfo aRoomInfo)
    {
        FromGameInfo(aRoomInfo);
    }

    public CChatRoomInfo(MinoMex.Server.NetCmdChatRoomJoinReply _JoinReply)
    {
        FromJoinReply(_JoinReply);
    }

    ~CChatRoomInfo()
    {
        m_Chat = null;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddChatMessageHandler(ChatHandler aHandler)
    {
        // Removing first makes registration idempotent: adding the same handler twice leaves one
        // subscription, so each message reaches it once.
        m_Chat -= aHandler;
        m_Chat += aHandler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveChatMessageHandler(ChatHandler aHandler)
    {
        m_Chat -= aHandler;
    }

    public void FromJoinReply(MinoMex.Server.NetCmdChatRoomJoinReply _JoinReply)
    {
        Id = _JoinReply.m_newRoomId;
        RoomType = _JoinReply.m_type;
        // A join reply carries no user counts, so both are reset to zero, while Name, Options and
        // the password flag keep whatever they held before.
        m_UsersNum = 0;
        m_UsersMax = 0;
    }

    public void FromGameInfo(MinoMex.Server.NetCmdChatRoomInfo aRoomInfo)
    {
        Id = aRoomInfo.m_roomId;
        // A null or empty name or options string leaves the earlier value in place instead of
        // blanking it.
        if (aRoomInfo.m_roomname != null && aRoomInfo.m_roomname.Length > 0)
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

    public void OnChatMessage(MinoMex.Server.NetCmdChatMessageInfo msg)
    {
        CDralaviaDebug.LogWarning("OnChatMessage" + msg);
        // The event's delegate is passed as an argument, so ChatMessage checks and invokes the
        // same handler list even if a handler is removed in between.
        ChatMessage(m_Chat, msg);
    }

    private void ChatMessage(ChatHandler _Chat, MinoMex.Server.NetCmdChatMessageInfo _Msg)
    { 
        if (_Chat != null)
        {
            _Chat(this, _Msg);
        }
    }
}
