/**
 * \file CConnectionManager.cs
 *
 * CConnectionManager is the main interface to the server API
 * for a Unity3D client. With this manager class data can be sent
 * and received from an iOS/Android device to the cloud server.
 */

using System;
using System.Net.Sockets;
using System.IO;
using MinoMex.Server;
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

/**
 * Implements the CoreX manager for an Unity iOS/Android client\n
 * Sends login and connect message to CoreX master server.
 */
public class CConnectionManager : CDralaviaManagerBase
{
    /// <summary>
    /// Static singleton reference: OnAddManager stores the added manager here and OnRemoveManager
    /// clears it, so Instance is null outside that window.
    /// </summary>
    static private CConnectionManager m_Instance = null  ; 

    /// <summary>
    /// Factory given through RegisterFactory, which also hands it to the net object if one already
    /// exists.
    /// </summary>
    private CPluginMessageFactory   m_MessageFactory ;

    /// the m_ServerAddress is the name of the coreX master server
    private string      m_ServerAddress ;

    /// the m_Username to identify user on CoreX master server
    private string      m_Username;

    /// the m_Password to identify user on CoreX master server
    private string      m_Password;

    /// the m_RegisterNewUser to identify user on CoreX master server
    private bool        m_RegisterNewUser;

    /// <summary>
    /// Seconds added up since the last successful write in SendRawNetCmd. OnUpdateManager sends a
    /// ping once it exceeds 25, and every sent command resets it, so it measures silence on the
    /// outgoing side, not the incoming one.
    /// </summary>
    private float       m_TimeSinceLastMsg   = 0.0f ;

    /// <summary>
    /// Nesting depth of the NetCmdProcessor.Update calls made from OnUpdateManager; UpdateAndWait
    /// reads it to notice updates started from inside a running update.
    /// </summary>
    private int         m_iInUpdate             = 0 ;

    /// <summary>
    /// Holds the connection state, the handlers and the server-side lists. It is created in
    /// OnAddManager, so any method here that uses it without a null check needs the manager to have
    /// been added first.
    /// </summary>
    private CNetObject                 m_NetObject          = null ;
    private NetCmdProcessor            m_NetProcessor       = null ;
    /// <summary>
    /// TLS stream over the socket's network stream; all reads and writes go through it. It is
    /// created to leave the inner stream open, which is why Disconnect closes that stream on its
    /// own.
    /// </summary>
    private SslStream                  m_SslStream         = null ;
    private TcpClient                  m_TcpClient          = null ;
    /// <summary>
    /// Exception from the last failed send or read. It stays until ClearLastException is called;
    /// Disconnect does not clear it.
    /// </summary>
    private Exception                 m_LastException      = null ;
    /// <summary>
    /// Set when a send or read fails. While it is set, SendRawNetCmd refuses to write, and the next
    /// OnUpdateManager pass calls the connection-lost handlers and disconnects, which clears it
    /// again.
    /// </summary>
    private bool                       m_TraceConnectionLost = false ;
    /// <summary>
    /// Stays -1 until set; Connect asserts that it is positive, so the default value trips that
    /// assertion.
    /// </summary>
    private int                         m_ServerPort = -1 ;
    private byte[]                     m_TempBuffer = new byte[1] ;
    

    public	CConnectionManager()
        : base()
    {

    }

    static public CConnectionManager Instance
    {
        get { return m_Instance ; }
        set { m_Instance = value ;
        }
    }

    /// <summary>
    /// Forwards only to a net object that already exists. OnAddManager creates a fresh net object
    /// without assigning the factory to it.
    /// </summary>
    public void RegisterFactory(CPluginMessageFactory _Factory)
    {
        m_MessageFactory = _Factory ;
        if (m_NetObject != null)
            m_NetObject.PluginMessageFactory = _Factory ;
    }

    public CNetObject NetObject
    {
        get { return m_NetObject ; }
    }

    public string Username
    {
        get { return m_Username; }
        set { m_Username = value; }
    }

    public string Password
    {
        get { return m_Password; }
        set { m_Password = value; }
    }

    public bool RegisterNewUser
    {
        get { return m_RegisterNewUser; }
        set { m_RegisterNewUser = value; }
    }

    public string ServerAddress
    {
        get { return m_ServerAddress  ; }
        set { m_ServerAddress  = value ; }
    }
    public int ServerPort
    {
        get { return m_ServerPort ; }
        set { m_ServerPort = value ; }
    }

    public Exception GetLastException()     
    {
        return m_LastException ;
    }
    public void ClearLastException()     
    {
        m_LastException = null ;
    }

    /** 
     * Tries to connect (through TCP) with CoreX Server.\n
     * After a succesfull connect it tries to login (perform authentication).\n
     * It logs a message if there is somewhere an error.\n
     * 
     * @return : true or false (in case there was or not an error)
     */
    
    public bool Connect(CNetObject.LoginHandler _LoginCB, System.Net.Security.RemoteCertificateValidationCallback _CertValidateCallkback)
    {
        // Same as the three-argument overload with password reset off, so the login mode comes
        // only from RegisterNewUser.
        return Connect(_LoginCB, _CertValidateCallkback, false) ;
    }

    /// <summary>
    /// The flow is: open TCP, wrap the socket in TLS, authenticate, create the command processor,
    /// then write the login command. Every failure before the login logs the error, calls
    /// Disconnect and returns false. m_NetObject must exist, so the manager has to have been added
    /// before this is called.
    /// </summary>
    public bool Connect(CNetObject.LoginHandler _LoginCB, System.Net.Security.RemoteCertificateValidationCallback _CertValidateCallkback, bool _bResetPassword)
    {
        CDralaviaDebug.Assert(m_ServerAddress != null, "Invalid Server Address") ;
        CDralaviaDebug.Assert(m_ServerPort > 0, "Invalid Server Address") ;
        try
        {
            // Cleared first so that a loss flagged on an earlier connection does not make
            // SendRawNetCmd refuse the login below.
            m_TraceConnectionLost   = false ;
            m_NetObject.ConnectionState = CNetObject.EConnectionState.TRY_CONNECTION ;
            m_TcpClient = new TcpClient() ;
            m_TcpClient.Connect(m_ServerAddress, m_ServerPort) ;
            // Without a callback from the caller, TrustAllCertificatesCallback is used. Despite
            // its name, it accepts only a non-null certificate that has no policy errors.
            if (_CertValidateCallkback != null)
                m_SslStream = new SslStream(m_TcpClient.GetStream(), true, _CertValidateCallkback) ;
            else
                m_SslStream = new SslStream(m_TcpClient.GetStream(), true, new RemoteCertificateValidationCallback(TrustAllCertificatesCallback)) ;
            // Authentication in blocking mode
            bool bSslAuthenticationSuccessfull = false;
            // Only an AuthenticationException is retried; an IOException or any other exception
            // disconnects at once. The log counts down, so the first failure reports 4 tries left.
            // After the fifth failure the loop ends with the success flag still false.
            const int MAX_TRIES = 5;
            for (int i = 0; i < MAX_TRIES; ++i)
            {
                try
                {
                    m_SslStream.AuthenticateAsClient(m_ServerAddress);
                    bSslAuthenticationSuccessfull = true;
                    break;
                }
                catch (IOException e)
                {
                    CDralaviaDebug.LogError("Connection lost - " + e.ToString());
                    Disconnect();
                    return false;
                }
                catch (AuthenticationException e)
                {
                    CDralaviaDebug.LogError("AuthenticationException (trying again ... " + (MAX_TRIES - 1 - i) + " tries left) - " + e.ToString());
                }
                catch (Exception e)
                {
                    CDralaviaDebug.LogError("Connection lost - " + e.ToString());
                    Disconnect();
                    return false;
                }

            }
            if(!bSslAuthenticationSuccessfull)
            {
                CDralaviaDebug.LogError("Connection lost - " + "Can not authenticate with server.");
                Disconnect();
                return false;
            }
        }
        catch (System.Net.Sockets.SocketException e)
        {
            // Failures of TcpClient.Connect land here. The client has already been constructed, so
            // Disconnect closes it and resets the state to NOT_CONNECTED.
            CDralaviaDebug.LogError("Connection lost - " + e.ToString());
            Disconnect();
            return false ;
        }

        // Setup netcmd processor
        m_NetProcessor = new NetCmdProcessor() ;

        // Send login message
        if (_LoginCB != null)
            m_NetObject.AddLoginEventHandler(_LoginCB) ;

        // The mode is 3 when a password reset is asked for, else 2 when RegisterNewUser is set,
        // else 0. Reset wins over register: for example, reset false and register true gives 2,
        // while reset true gives 3 whatever register is.
        NetCmdLogin loginCmd = new NetCmdLogin() ;
        loginCmd.m_usernameOrId = m_Username ;
        loginCmd.m_passwordOrId = m_Password ;
        loginCmd.m_mode         = _bResetPassword ? 
            (byte)3 : 
            m_RegisterNewUser ? 
            (byte)2 : (byte)0;
        // True only means the login command was written to the TLS stream; the server's answer is
        // not awaited here. On failure the login handler is removed again, so it does not stay
        // registered.
        bool bResult = SendRawNetCmd(loginCmd) ;
        if(bResult == false )
        {  
            if(_LoginCB != null )
                m_NetObject.RemoveLoginEventHandler(_LoginCB) ;
            return bResult ;
        }

        return bResult ;
    }


    /// <summary>
    /// Logs the certificate's public key, the chain and the policy errors as a warning. It then
    /// returns true only when the errors equal None. A null certificate is rejected with an error
    /// log before anything else.
    /// </summary>
    public static bool TrustAllCertificatesCallback(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        if (certificate == null)
        {
            CDralaviaDebug.LogError("TrustAllCertificatesCallback - certificate is null");
            return false ;
        }

        CDralaviaDebug.LogWarning(certificate.GetPublicKeyString() + "\n" +
            "Chain: " + chain + "\n" +
            "Errors: " + sslPolicyErrors);

        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None ;
    }

    /**
     * This methods disconnects the Client/Device from the CoreX master server.\n
     * As of version 01.00.00 of the API, the TCPClient will be closed hard
     * and not in a clean socket shutdown mode.
     */
    public void Disconnect()
    {
        // Returns without effect when there is no client, so repeated calls change nothing. The
        // SslStream was opened with leaveInnerStreamOpen, so the network stream is closed
        // explicitly afterwards. GetStream throws once the socket is no longer connected, hence
        // the empty catch. Connection-lost handlers are not called here, and m_NetProcessor is not
        // reset.
        if (m_TcpClient != null) 
        {
            if(m_SslStream != null ) 
                m_SslStream.Close() ;

            try
            {
                NetworkStream ns = m_TcpClient.GetStream() ;
                if (ns != null)
                    ns.Close() ;
            }
            catch (System.Exception)  {}

            m_TcpClient.Close() ;
            m_TcpClient            = null ;
            m_TraceConnectionLost  = false ;
            m_SslStream           = null ;
            m_TcpClient            = null ;
            m_NetObject.ConnectionState = CNetObject.EConnectionState.NOT_CONNECTED ;
        }
    }

    /// <summary>
    /// Registers the singleton and creates a new net object. Any earlier net object, with its
    /// handlers, is replaced, and the factory from RegisterFactory is not applied to the new one.
    /// </summary>
    protected override void OnAddManager()
    {
        Instance = this ;
        m_NetObject = new CNetObject() ;
    }

    /// <summary>
    /// Only clears the singleton; an open connection is not closed here.
    /// </summary>
    protected override void OnRemoveManager()
    {
        Instance = null ;
    }

    /// <summary>
    /// Blocks the calling thread for the elapsed time, then runs one update. For example, 0.05
    /// sleeps 50 ms. The cast truncates, so 0.0005 sleeps 0 ms.
    /// </summary>
    public void UpdateAndWait(float _fTimeElapsed)
    {
        System.Threading.Thread.Sleep((int)(_fTimeElapsed * 1000.0f)) ;

        // m_iInUpdate reaches 2 or more only when at least two processor updates are already
        // running further up the call stack.
        if (m_iInUpdate > 1)
            CDralaviaDebug.LogWarning("Better not call multiple nested NetProcessor.Update(..)!!! This is untested right now! See NetCmdProcessor.cs Update(...)!");

        OnUpdateManager(_fTimeElapsed) ;
    }

    /// <summary>
    /// One pass: send a keepalive if one is due, detect a lost connection, read incoming data when
    /// the socket has some, then run loss handling again for failures raised by that read. Nothing
    /// happens before Connect or after Disconnect, because m_TcpClient is null then.
    /// </summary>
    override protected void OnUpdateManager(float _fTimeElapsed)
    {
        if (m_TcpClient != null && m_NetObject != null)
        {
            // The check runs before the elapsed time is added, and only while logged in and not
            // already failing. For example, at 0.1 s per pass with nothing sent, the ping goes out
            // on the first pass after the counter exceeds 25; SendRawNetCmd has already zeroed it
            // when the ping was written.
            if (m_TimeSinceLastMsg > 25.0f && !m_TraceConnectionLost
                && m_TcpClient.Connected && m_NetObject.ConnectionState == CNetObject.EConnectionState.CONNECTED)
            {
                SendRawNetCmd(new NetCmdPing()) ;
                CDralaviaDebug.Log("Sending ping because there has been no message for 25 seconds") ;
                m_TimeSinceLastMsg   = 0.0f ;
            }
            
            m_TimeSinceLastMsg          += _fTimeElapsed ;

            bool    bCallConnectionLost       = false ;
            // Catches a socket that the runtime reports as closed while the net object still
            // counts as logged in.
            if(m_TraceConnectionLost == false && m_TcpClient.Connected == false && m_NetObject.ConnectionState == CNetObject.EConnectionState.CONNECTED)
            {
                CDralaviaDebug.LogError("Connection lost - TCPClient not connected but logged in") ;
                bCallConnectionLost = true ;
            } 

            // The handlers run before Disconnect, so they still see the connection state before it
            // is reset to NOT_CONNECTED. Disconnect nulls m_TcpClient, which skips the read below.
            if (bCallConnectionLost || m_TraceConnectionLost)
            {
                CDralaviaDebug.LogError("Connection lost - Calling connection lost handler") ;
                m_NetObject.OnConnectionLost() ;
                Disconnect() ;
                bCallConnectionLost = false ;
            }
            
            // Every object the read needs is checked again, because the block above may just have
            // disconnected.
            if(m_TcpClient != null && m_TcpClient.Connected && m_NetProcessor != null && m_NetObject != null && m_SslStream != null && m_TcpClient.Client != null )
            {
                // Poll with a zero timeout does not block. It is true both when data is waiting
                // and when the peer has closed, and Available tells these apart, so a closed
                // socket with no bytes is not read here.
                if(false == m_TcpClient.Client.Poll(0, SelectMode.SelectRead) || m_TcpClient.Client.Available == 0)
                {
                    // nothing to read, no request from server... but even when we don't have something to read, we still send data ...
                }
                else
                {
                    // The depth counter brackets the processor call, so UpdateAndWait can notice
                    // re-entry from handlers that run during it.
                    ++(m_iInUpdate) ;
                    try
                        {
                            // Read failures are not handled on the spot; they only set the loss
                            // flag for the check below.
                            m_NetProcessor.Update(m_SslStream, m_NetObject) ;
                        }
                    catch(IOException e)
                    {
                        CDralaviaDebug.LogError("Connection lost - " + e.ToString()) ;
                            m_LastException       = e ;
                            m_TraceConnectionLost = true ;
                    }
                    catch(AuthenticationException e)
                    {
                        CDralaviaDebug.LogError("Connection lost - " + e.ToString()) ;
                            m_LastException       = e ;
                            m_TraceConnectionLost = true ;
                        }
                    --(m_iInUpdate) ;
                }
            }

            // This fires only for a failure raised by the read in this same pass. The earlier
            // block either did not run, or its Disconnect cleared the loss flag and nulled the
            // client, which skipped the read.
            if (bCallConnectionLost || m_TraceConnectionLost)
            {
                CDralaviaDebug.LogError("Connection lost - Calling connection lost handler 2") ;
                m_NetObject.OnConnectionLost() ;
                Disconnect() ;
            }
        }
    }

    /// <summary>
    /// A second pass with zero elapsed time, so waiting data is read again without advancing the
    /// idle counter.
    /// </summary>
    override protected void OnLateUpdateManager()
    {
        OnUpdateManager(0.0f) ;
    }

    /// SendUserOnlineRequest send a request to the master server "CoreX"

    public bool SendUserOnlineRequest(bool _bEnable)
    {
        // The flag goes out as byte 1 or 0; the game-info and chat-room-info requests below use
        // the same encoding.
        NetCmdUserOnlineRequest msg = new NetCmdUserOnlineRequest() ;
        if(_bEnable == true)
            msg.m_enabled = (byte)0x1 ;
        else
            msg.m_enabled = (byte)0x0 ;

        return SendRawNetCmd(msg) ;
    }

    public bool SendGameInfoRequest(bool _bEnable)
    {
        NetCmdGameInfoRequest msg = new NetCmdGameInfoRequest();
        if(_bEnable == true)
            msg.m_enabled = (byte)0x1 ;
        else
            msg.m_enabled = (byte)0x0 ;
        return SendRawNetCmd(msg) ;
    }

    public bool SendChatRoomInfoRequest(bool _bEnable)
    {
        NetCmdChatRoomInfoRequest msg = new NetCmdChatRoomInfoRequest();
        if(_bEnable == true)
            msg.m_enabled = (byte)0x1 ;
        else
            msg.m_enabled = (byte)0x0 ;
        return SendRawNetCmd(msg) ;
    }
    
    /// <summary>
    /// Unlike the other request methods, the pending query and the handler are recorded only after
    /// the write succeeds, so a failed send leaves nothing registered. IsUserQuerySend reads that
    /// pending record.
    /// </summary>
    public bool SendQueryUserDataRequest(int _iUserId, CNetObject.QueryUserHandler _QueryUserCB)
    {
        NetCmdQueryUser msg = new NetCmdQueryUser();
        msg.m_userId = _iUserId;

        bool bResult = SendRawNetCmd(msg);
        
        if (bResult == true) 
        {
            m_NetObject.AddPendingUserQuery(msg) ;
            if (_QueryUserCB != null)
                m_NetObject.AddQueryUserHandler(_QueryUserCB);
        }

        return bResult;
    }

    /// <summary>
    /// A null name becomes the username followed by "s Room", for example "abcs Room" for user abc.
    /// The room size is fixed at 128. Handlers are registered before the write and removed again if
    /// it fails, so a failed request leaves none behind.
    /// </summary>
    public bool SendChatRoomCreateRequest(String _RoomName, CNetObject.ChatJoinedHandler _JoinCB, CNetObject.ChatLeavedHandler _LeaveCB)
    {
        NetCmdChatRoomCreate msg = new NetCmdChatRoomCreate() ;

        if (_RoomName == null)
            msg.m_roomname = m_Username + "s Room";
        else
            msg.m_roomname = _RoomName;

        msg.m_maxUsers = 128;
        if (_JoinCB != null)
            m_NetObject.AddChatJoinHandler(_JoinCB);

        if (_LeaveCB != null)
            m_NetObject.AddChatLeaveHandler(_LeaveCB);

        bool bResult = SendRawNetCmd(msg);

        if(bResult == false )
        {
            if (_JoinCB != null)
                m_NetObject.RemoveChatJoinHandler(_JoinCB);

            if (_LeaveCB != null)
                m_NetObject.RemoveChatLeaveHandler(_LeaveCB);
        }


        return bResult;

    }

    /// <summary>
    /// Same register-then-roll-back pattern as room creation, for the leave handler only.
    /// </summary>
    public bool SendChatRoomLeaveRequest(int _RoomId, CNetObject.ChatLeavedHandler _LeaveCB)
    {
        NetCmdChatRoomLeave msg = new NetCmdChatRoomLeave() ;
        msg.m_roomId = _RoomId ;

        if(_LeaveCB != null )
            m_NetObject.AddChatLeaveHandler(_LeaveCB) ;

        bool bResult = SendRawNetCmd(msg) ;

        if(bResult == false )
        {
            if(_LeaveCB != null )
                m_NetObject.RemoveChatLeaveHandler(_LeaveCB) ;
        }
        return bResult ;
    }

    /// <summary>
    /// Sets only the room id, while SendChatMessage sets only the receiving user; each leaves the
    /// other field at its default.
    /// </summary>
    public bool SendChatRoomMessage(int _ChatRoomId, String _Message)
    {
        NetCmdChatMessage msg = new NetCmdChatMessage();

        msg.m_roomId = _ChatRoomId;
        msg.m_msg = _Message;

        return SendRawNetCmd(msg);
    }

    public bool SendChatMessage(int _Receiver, String _Message)
    {
        NetCmdChatMessage msg = new NetCmdChatMessage()                ;
        msg.m_toUser = _Receiver                                    ;
        msg.m_msg = _Message                                        ;
        return SendRawNetCmd(msg)                                    ;
    }

    /// <summary>
    /// These chat wrappers ignore a null handler, and also do nothing before the manager has been
    /// added.
    /// </summary>
    public void AddChatJoinHandler(CNetObject.ChatJoinedHandler _JoinCB)
    {
        if (_JoinCB != null && m_NetObject != null)
            m_NetObject.AddChatJoinHandler(_JoinCB);
    }

    public void RemoveChatJoinHandler(CNetObject.ChatJoinedHandler _JoinCB)
    {
        if (_JoinCB != null && m_NetObject != null)
            m_NetObject.RemoveChatJoinHandler(_JoinCB);
    }

    public void AddChatLeaveHandler(CNetObject.ChatLeavedHandler _LeavedCB)
    {
        if (_LeavedCB != null && m_NetObject != null)
            m_NetObject.AddChatLeaveHandler(_LeavedCB);
    }

    public void RemoveChatLeaveHandler(CNetObject.ChatLeavedHandler _LeavedCB)
    {
        if (_LeavedCB != null && m_NetObject != null)
            m_NetObject.RemoveChatLeaveHandler(_LeavedCB);
    }

    /// <summary>
    /// A null name becomes the username followed by "sGame". _MaxUsers is cast to a byte and wraps
    /// above 255, so 300 is sent as 44. Handlers are added before the write and removed if it
    /// fails.
    /// </summary>
    public bool SendCreateGameRequest(int _iGameId, String _GameName, int _MaxUsers, CNetObject.GameJoinHandler _JoinCB, CNetObject.GameLeaveHandler _LeaveCB)
    {
        NetCmdGameCreate msg = new NetCmdGameCreate() ;

        if (_GameName == null)
            msg.m_gamename = m_Username + "sGame";
        else
            msg.m_gamename = _GameName;

        if (_JoinCB != null)
            m_NetObject.AddGameJoinHandler(_JoinCB);
        if (_LeaveCB != null)
            m_NetObject.AddGameLeaveHandler(_LeaveCB);

        msg.m_ownTeam   = 0 ;
        msg.m_gameId    = _iGameId ;
        msg.m_maxUsers  = (byte)_MaxUsers ;
        msg.m_mode      = 0x1 ;
        bool bResult = SendRawNetCmd(msg) ;
        if(bResult == false )
        {
            if(_JoinCB != null )
                m_NetObject.RemoveGameJoinHandler(_JoinCB) ;
            if(_LeaveCB != null )
                m_NetObject.RemoveGameLeaveHandler(_LeaveCB) ;
        }

        return bResult ;
    }

    /// <summary>
    /// No handlers are registered here; answers reach whatever game leave handlers were added
    /// earlier.
    /// </summary>
    public bool SendLeaveGameRequest()
    {
        NetCmdGameLeave msg = new NetCmdGameLeave() ;
        return SendRawNetCmd(msg) ;
    }

    /// <summary>
    /// The blob handler is added before the write and removed only when the write fails.
    /// </summary>
    public bool SendUserBlobRequest(int _UserId, int _BlobKey, CNetObject.UserBlobHandler _UserBlobCB)
    {
        NetCmdUserBlob msg = new NetCmdUserBlob()         ;
        msg.m_userId = _UserId                            ;
        msg.m_blobKey = _BlobKey                        ;

        if(_UserBlobCB != null )
            m_NetObject.AddUserBlobHandler(_UserBlobCB) ;

        bool bResult = SendRawNetCmd(msg);

        if(_UserBlobCB != null && bResult == false )
            m_NetObject.RemoveUserBlobHandler(_UserBlobCB) ;
        return bResult ;
    }

    public bool SendUserBlobSet(int _BlobKey, byte[] _Data)
    {
        NetCmdUserBlobSet msg = new NetCmdUserBlobSet() ;
        msg.m_blobKey = _BlobKey ;
        msg.m_data    = _Data ;
        return SendRawNetCmd(msg) ;
    }

    /// <summary>
    /// The routing byte, plugin id and payload are passed through unchanged. The three wrappers
    /// below differ only in the fixed routing byte they supply.
    /// </summary>
    public bool SendPluginMsg(byte _Routing, byte _PluginId, byte[] _Data)
    {
        NetCmdPlugin msg = new NetCmdPlugin() ;
        msg.m_routing   = _Routing ;
        msg.m_plugin    = _PluginId ;
        msg.m_data      = _Data ;
        return SendRawNetCmd(msg) ;
    }

    public bool SendGatewayPluginMsg(byte _PluginId, byte[] _Data)
    {
        return SendPluginMsg((byte)0x01, _PluginId, _Data) ;
    }

    public bool SendGamePluginMsg(byte _PluginId, byte[] _Data)
    {
        return SendPluginMsg((byte)0x12, _PluginId, _Data) ;
    }

    public bool SendChatPluginMsg(byte _PluginId, byte[] _Data)
    {
        return SendPluginMsg((byte)0x20, _PluginId, _Data) ;
    }

    /// <summary>
    /// A default request with one stage slot holding a default time and a null query, two users and
    /// empty match data. To send other values, build a NetCmdChatAutoMatch and use the overload.
    /// </summary>
    public bool SendAutoMatchRequest()
    {
        NetCmdChatAutoMatch msg = new NetCmdChatAutoMatch() ;
        msg.m_stageTime = new short[1] ;
        msg.m_stageQuery = new String[1] ;
        msg.m_maxMatchUsers = 2 ;
        msg.m_matchData = string.Empty ;
        return SendAutoMatchRequest(msg);

    }

    public bool SendAutoMatchRequest(NetCmdChatAutoMatch _msg)
    {
        return SendRawNetCmd(_msg);
    }

    public bool SendServerTimeRequest()
    {
    	NetCmdServerTime msg = new NetCmdServerTime() ;
        return SendRawNetCmd(msg) ;
    }


    /// <summary>
    /// Builds a new list on each call from the net object's open games, skipping null entries and
    /// full games. For example, 3 of 4 users is included and 4 of 4 is not; a game with UsersMax 0
    /// never is.
    /// </summary>
    public List<CGameInfo> GetJoinableGames()
    {
        List<CGameInfo> Games = new List<CGameInfo>();

        foreach (KeyValuePair<int, CGameInfo> entry in m_NetObject.OpenGames)
        {
            if (entry.Value != null && entry.Value.UsersNum < entry.Value.UsersMax)
                Games.Add(entry.Value);
        }

        return Games;
    }
    
    /// <summary>
    /// Same filter as GetJoinableGames, applied to the net object's online chat rooms.
    /// </summary>
    public List<CChatRoomInfo> GetJoinableChatRooms()
    {
        List<CChatRoomInfo> ChatRooms = new List<CChatRoomInfo>();

        foreach (KeyValuePair<int, CChatRoomInfo> entry in m_NetObject.OnlineChatRooms)
        {
            if (entry.Value != null && entry.Value.UsersNum < entry.Value.UsersMax)
                ChatRooms.Add(entry.Value);
        }

        return ChatRooms;
    }

    /// <summary>
    /// Unlike the join and leave wrappers, this and the game and plugin handler methods below pass
    /// the handler on without a null check.
    /// </summary>
    public void AddChatMessageHandler(int _iChatRoomId, CChatRoomInfo.ChatHandler _ChatHandler)
    {
        m_NetObject.AddChatMessageHandler(_iChatRoomId, _ChatHandler);
    }

    public void RemoveChatMessageHandler(int _iChatRoomId, CChatRoomInfo.ChatHandler _ChatHandler)
    {
        m_NetObject.RemoveChatMessageHandler(_iChatRoomId, _ChatHandler);
    }

    public void AddGameMessageHandler(CNetObject.GameMessageHandler _GameMsgHandler)
    {
        m_NetObject.AddGameMessageHandler(_GameMsgHandler);
    }

    public void RemoveGameMessageHandler(CNetObject.GameMessageHandler _GameMsgHandler)
    {
        m_NetObject.RemoveGameMessageHandler(_GameMsgHandler);
    }

    public void AddPluginMessageHandler(CNetObject.PluginMessageHandler _PluginMsgHandler)
    {
        m_NetObject.AddPluginMessageHandler(_PluginMsgHandler);
    }

    public void RemovePluginMessageHandler(CNetObject.PluginMessageHandler _PluginMsgHandler)
    {
        m_NetObject.RemovePluginMessageHandler(_PluginMsgHandler);
    }

    public void AddGameJoinHandler(CNetObject.GameJoinHandler _JoinCB)
    {
        if (_JoinCB != null)
            m_NetObject.AddGameJoinHandler(_JoinCB);
    }

    public void RemoveGameJoinHandler(CNetObject.GameJoinHandler _JoinCB)
    {
        if (_JoinCB != null)
            m_NetObject.RemoveGameJoinHandler(_JoinCB);
    }

    public void AddGameLeaveHandler(CNetObject.GameLeaveHandler _LeaveCB)
    {
        if (_LeaveCB != null)
            m_NetObject.AddGameLeaveHandler(_LeaveCB);
    }

    public void RemoveGameLeaveHandler(CNetObject.GameLeaveHandler _LeaveCB)
    {
        if (_LeaveCB != null)
            m_NetObject.RemoveGameLeaveHandler(_LeaveCB);
    }

    public void AddMailInfoHandler(CNetObject.MailInfoHandler _MailCB)
    {
        if (_MailCB != null)
            m_NetObject.AddMailInfoHandler(_MailCB);
    }

    public void RemoveMailInfoHandler(CNetObject.MailInfoHandler _MailCB)
    {
        if (_MailCB != null)
            m_NetObject.RemoveMailInfoHandler(_MailCB);
    }

    public void AddMailTextHandler(CNetObject.MailTextHandler _MailCB)
    {
        if (_MailCB != null)
            m_NetObject.AddMailTextHandler(_MailCB);
    }

    public void RemoveMailTextHandler(CNetObject.MailTextHandler _MailCB)
    {
        if (_MailCB != null)
            m_NetObject.RemoveMailTextHandler(_MailCB);
    }

    public void AddServerTimeHandler(CNetObject.ServerTimeHandler _TimeCB)
    {
        if (_TimeCB != null)
            m_NetObject.AddServerTimeHandler(_TimeCB);
    }

    public void RemoveServerTimeHandler(CNetObject.ServerTimeHandler _TimeCB)
    {
        if (_TimeCB != null)
            m_NetObject.RemoveServerTimeHandler(_TimeCB);
    }

    public void AddConnectionLostHandler(CNetObject.ConnectionLostHandler _ConLostCB)
    {
        if (_ConLostCB != null)
            m_NetObject.AddConnectionLostHandler(_ConLostCB);
    }

    public void RemoveConnectionLostHandler(CNetObject.ConnectionLostHandler _ConLostCB)
    {
        if (_ConLostCB != null)
            m_NetObject.RemoveConnectionLostHandler(_ConLostCB);
    }    

    /**
     * \brief
     * returns if the client is connected or not
     *  
     * @return true : it is connected, we are successfully logged in at CoreX master server.
     * @return false : it is not connected  
     */

    public bool IsConnected()
    {

        // Both must hold: the socket is open and the net object reports itself logged in. Either
        // one alone gives false.
        if (m_NetObject != null && m_TcpClient != null 
            && m_TcpClient.Connected && m_NetObject.IsConnected())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0 until connected and a login reply has been stored.
    /// </summary>
    public int OwnUserId()
    {
        if (m_NetObject != null && m_TcpClient != null && m_TcpClient.Connected
            && m_NetObject.IsConnected() && m_NetObject.LoginReply != null)
        {
            return m_NetObject.LoginReply.m_userId;
        }
        return 0;
    }

    /// <summary>
    /// Returns an empty string under the same conditions in which OwnUserId returns 0.
    /// </summary>
    public String OwnUserName()
    {
        if (m_NetObject != null && m_TcpClient != null && m_TcpClient.Connected
            && m_NetObject.IsConnected() && m_NetObject.LoginReply != null)
        {
            return m_NetObject.LoginReply.m_username;
        }
        return string.Empty;
    }

    public void RemoveAllHandlers(Object _Object)
    {
        if (m_NetObject != null )
            m_NetObject.RemoveAllHandlers(_Object) ;

    }

    public override string ToString()
    {
        String sReturn;
        sReturn = "Server\nAddress: " + ServerAddress + "\nPort: " + ServerPort;
        return sReturn;
    }


    /// <summary>
    /// True for ids recorded by a successful SendQueryUserDataRequest, as tracked by the net
    /// object; false before the manager has been added.
    /// </summary>
    public bool IsUserQuerySend(int _UserID)
    {
        if (m_NetObject != null)
        {
            return m_NetObject.IsPendingUserQuery(_UserID);
        }
        return false;
    }

    /// <summary>
    /// Empties the net object's online user list; there is no server request involved.
    /// </summary>
    public void ClearUserList()
    {
        if (m_NetObject != null)
        {
            m_NetObject.OnlineUsers.Clear();
        }
    }

    /// SendRawNetCmd is the function which really sends a message to the CoreX master server.
    public bool SendRawNetCmd(DataPacket msg)
    {
        // Returns false without logging when there is no client or a loss is already flagged, so
        // nothing is written into a failing stream. Any write exception is stored and flags the
        // loss, and the next update then runs the connection-lost handlers and disconnects. A
        // successful write resets the idle counter, which postpones the keepalive ping.
        if (m_TcpClient != null && m_TraceConnectionLost == false )
        {
            // A client without a TLS stream also ends in false.
            Stream Networkstream = m_SslStream ;
            if (Networkstream != null )
            {
                try
                {
                    msg.Write(Networkstream); // THIS IS SENDING THE MESSAGE to Server
                }
                catch (System.Exception e)
                {
                    CDralaviaDebug.LogError("Connection lost - " + e.ToString());
                    m_LastException             = e ;
                    m_TraceConnectionLost       = true ;
                    return false ;
                }
                m_TimeSinceLastMsg      = 0.0f;
                return true ;
            }
        }
      return false ;
    }

}
