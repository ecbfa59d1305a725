/*
 * Manages the client's single server connection and routes every outgoing command through one of
 * two modes: remote, which opens a TCP socket and writes encrypted packets, or local, which runs
 * commands directly against an in-process processor. SwitchToRemoteMode picks the mode by swapping
 * the connect, update, disconnect, send and is-connected delegates, so the public methods behave
 * differently without branching. A connect sends a login command built with a fresh random key and
 * IV, and later sends use the session cipher of the processor created for that login. Each frame
 * the update delegate sends a ping after 25 idle seconds, checks the read timeout, pumps the
 * processor and, when a failure has been flagged, fires the connection-lost handlers and
 * disconnects. OnAddManager must run first, because it creates the shared CNetObject and installs
 * the delegates that every other method calls.
 */
using MinoMex.Server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

/// <summary>
/// Manager object registered with the manager base; most request and handler methods are thin
/// wrappers that build a command or forward to m_NetObject, which holds login state, handler lists
/// and the lists of open games and rooms.
/// </summary>
public class CConnectionManager : CDralaviaManagerBase
{
    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager, so Instance is null outside the
    /// manager's registered lifetime.
    /// </summary>
    private static CConnectionManager m_Instance = null;

    private CPluginMessageFactory m_MessageFactory = null;

    public static CConnectionManager Instance
    {
        get { return m_Instance; }
        set { m_Instance = value; }
    }

    /// <summary>
    /// Returns the literal text "null" until ConnectRemote_ resolves an address, and again after a
    /// failed resolve, which sets the field back to null.
    /// </summary>
    public string IpAddress
    {
        get
        {
            if (m_IpAddress != null)
                return m_IpAddress.ToString();

            return "null";
        }
    }

    /// <summary>
    /// Incremented at the start of every remote or local update call, including the extra zero-time
    /// update run from OnLateUpdateManager.
    /// </summary>
    public int UpdateCounter = 0;

    public int ServerPort
    {
        get { return m_ServerPort; }
        set { m_ServerPort = value; }
    }

    public string ServerAddress
    {
        get { return m_ServerAddress; }
        set { m_ServerAddress = value; }
    }

    /// <summary>
    /// Starts at -1, so ServerPort must be set to a positive value before a remote connect, where
    /// an assert checks it.
    /// </summary>
    private int m_ServerPort = -1;
    private string m_ServerAddress;

    private string m_Username;
    public string Username
    {
        get { return m_Username; }
        set { m_Username = value; }
    }

    private string m_Password;
    public string Password
    {
        get { return m_Password; }
        set { m_Password = value; }
    }

    /// <summary>
    /// Read when the login command is built; a password reset request takes priority over this
    /// flag.
    /// </summary>
    private bool m_RegisterNewUser = false;
    public bool RegisterNewUser
    {
        get { return m_RegisterNewUser; }
        set { m_RegisterNewUser = value; }
    }

    /// <summary>
    /// Seconds since the last command was written; both send paths reset it to 0, and the update
    /// methods send a ping once it passes m_WriteTimeout.
    /// </summary>
    float m_TimeSinceLastMsg = 0.0f;

    IPAddress m_IpAddress = null;

    /// <summary>
    /// Raised while the processor's Update runs and lowered afterwards, so it is non-zero only
    /// during that call.
    /// </summary>
    int m_iInUpdate = 0;

    CNetObject m_NetObject = null;
    NetCmdProcessor m_NetProcessor = null;
    public CNetObject NetObject
    {
        get { return m_NetObject; }
    }

    bool m_bUseRemote = true;

    const bool m_EnableSsl = false;

    /// <summary>
    /// After a remote connect this holds the TcpClient's own network stream, and all remote writes
    /// and processor reads go through it.
    /// </summary>
    Stream m_SslStream = null;
    TcpClient m_TcpClient = null;

    byte[] m_TempBuffer = new byte[1];
    float m_WriteTimeout = 25.0f;

    /// <summary>
    /// Passed to m_NetObject.CheckTimeout on each update while m_ReadTimeoutActive is true.
    /// </summary>
    int m_ReadTimeout = 40;
    bool m_ReadTimeoutActive = true;
    /// <summary>
    /// Identifiers that currently want timeouts off; being a set, a repeated disable from the same
    /// identifier counts once.
    /// </summary>
    HashSet<string> m_TimeoutDisableRequesters = new HashSet<string>();

    Exception m_LastException;
    /// <summary>
    /// Set whenever a send or processor update fails; the next check in the update method then
    /// fires the connection-lost handlers and disconnects.
    /// </summary>
    bool m_TraceConnectionLost = false;

    /// <summary>
    /// Mode delegates installed by SwitchToRemote or SwitchToLocal; Connect, OnUpdateManager,
    /// Disconnect, SendRawNetCmd and IsConnected all call through them.
    /// </summary>
    Func<CNetObject.LoginHandler, string, RemoteCertificateValidationCallback, bool, bool> m_ConnectFunction = null;
    Action<float> m_UpdateFunction = null;
    Action m_DisconnectFunction = null;
    Func<DataPacket, bool> m_SendRawNetCmdFunction = null;
    Func<bool> m_IsConnectedFunction = null;

    /// <summary>
    /// Base64 public key that SendRawNetCmdRemote hands to CRsaHelper when it encrypts commands
    /// with id 1.
    /// </summary>
    private readonly string m_PubKey = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAszKXujw79MA85bVVWBFt7WBJkiPmYGk13OvQ0uYsDZJE8o0ReP2ZixX9lzHiMbH4KxSauFFbw8lnSfymvgPteA0ro0Rei7uIBOh8MFWpHPIwgftC87rcAgsLjt7AhUg0EGtzw7w11hw38XXz6JUTr2I8baZ63BYo+RNbo4SEh9W/6g+9fTAwJXFvjNXGniwaVE5A1OzzO7xYeZ3FeKlV9KDpUPuT9nwMYg0jrbJEEtHY+PSeNx8Xlr6iLSMZiwA5AE+jpfGkRXGOkyjhxWhUNyzEDBW+gq3mOtlRCh+KMtrYvxcwySRdo344T05QBWjjUrcx/CpoAeiLVzFlGIBAtCuKg2XG2cp41hjKHbMoOvoCsEHZ5rFDEUeLJDfNL0yoQ+DbIlh2lYDdybUVCt0OlpCNZexQ1dl7Fks04gnFdzEJZm0LeieIsqvGuUu64koNY+3px5PPhQctZKoYGvkY6jC7S/fR+EnUuYI4BsbQibU70L7iD5GWOENOjRYakm6LexyBzqQQ7toJeEeLX2FETWyYHp2aRDCzSb6708EcP2lIxadgDfRBLt4z9Gis92YZJBC+PUvmgrN03OgeI0r0D7fXAgl/JMZWEsGPPr1gDxfKSw/mQfBc+l7DK/eWZ6AN2hd9rncUszsQsaP47AOp5FqilOnlWQkPdO6H2Hirj5sCAwEAAQ==";
    /// <summary>
    /// Serialization and cipher output buffers of 256 KiB each, reused for every remote send, so
    /// their contents are only meaningful during one send.
    /// </summary>
    private MemoryStream m_EncryptionBuffer = new MemoryStream(256 * 1024);

    private byte[] m_EncryptedBuffer = new byte[256 * 1024];

    public CConnectionManager()
    {

    }

    /// <summary>
    /// Stores the factory and forwards it to the net object if one already exists.
    /// </summary>
    public void RegisterFactory(CPluginMessageFactory _Factory)
    {
        m_MessageFactory = _Factory;

        if (m_NetObject != null)
        {
            m_NetObject.PluginMessageFactory = _Factory;
        }
    }
    /// <summary>
    /// Enabling first restarts the net object's read-timeout tracking, then turns checking back on;
    /// disabling only clears the flag.
    /// </summary>
    private void EnableReadTimeout(bool _bEnable)
    {
        if (_bEnable)
        {
            ResetReadTimeout();
        }

        m_ReadTimeoutActive = _bEnable;
    }
    private void ResetReadTimeout()
    {
        if (m_NetObject != null)
        {
            m_NetObject.ResetReadTimeout();
        }
    }

    public Exception GetLastException()
    {
        return m_LastException;
    }
    public void ClearLastException()
    {
        this.m_LastException = null;
    }

    /// <summary>
    /// Uses the default of no password reset.
    /// </summary>
    public bool Connect(CNetObject.LoginHandler _LoginCB, string _StartupId, RemoteCertificateValidationCallback _CertValidateCallkback)
    {
        return Connect(_LoginCB, _StartupId, _CertValidateCallkback, false);
    }

    public bool Connect(CNetObject.LoginHandler _LoginCB, string _StartupId, RemoteCertificateValidationCallback _CertValidateCallkback, bool _bResetPassword)
    {
        // Throws if no mode has been installed yet, since the delegate is only set by
        // SwitchToRemoteMode.
        return m_ConnectFunction(_LoginCB, _StartupId, _CertValidateCallkback, _bResetPassword);
    }

    public bool Connect(CNetObject.LoginHandler _LoginCB, RemoteCertificateValidationCallback _CertValidateCallkback, bool _bResetPassword)
    {
        return Connect(_LoginCB, s_StartupId, _CertValidateCallkback, _bResetPassword);
    }

    /// <summary>
    /// Generated once for the type as 32 hex digits without dashes; every Connect call without an
    /// explicit id sends this same value.
    /// </summary>
    private static readonly string s_StartupId = Guid.NewGuid().ToString("N");

    public bool ConnectRemote(CNetObject.LoginHandler _LoginCB, string _StartupId, RemoteCertificateValidationCallback _CertValidateCallkback, bool _bResetPassword)
    {
		// The short-circuit means the IPv4 attempt runs first and IPv6 is tried only when it
		// returns false.
		return (ConnectRemote_(false, _LoginCB, _StartupId, _CertValidateCallkback, _bResetPassword) ||
                ConnectRemote_(true,  _LoginCB, _StartupId, _CertValidateCallkback, _bResetPassword));
    }

    /// <summary>
    /// Returns the first resolved address of the requested family, for example the first IPv4
    /// address when _Ipv6 is false, or null when the host has none of that family.
    /// </summary>
    private IPAddress GetIpAddress(string _Hostname, bool _Ipv6)
    {

        foreach (IPAddress Current in Dns.GetHostAddresses(_Hostname))
        {
            Console.WriteLine(Current.ToString());
            if (_Ipv6 == true && Current.AddressFamily == AddressFamily.InterNetworkV6)
                return Current;

            if (_Ipv6 == false && Current.AddressFamily == AddressFamily.InterNetwork)
                return Current;
        }
        return null;
    }

    public bool ConnectRemote_(bool _Ipv6, CNetObject.LoginHandler _LoginCB, string _StartupId, RemoteCertificateValidationCallback _CertValidateCallkback, bool _bResetPassword)
    {
        // Both checks report as an invalid server address; the port must be above 0.
        CDralaviaDebug.Assert(m_ServerAddress != null, "Invalid Server Address");
        CDralaviaDebug.Assert(m_ServerPort > 0, "Invalid Server Address");

        // Clearing timeout requesters sends a set-ping-timeout command; before a socket exists
        // that send fails and sets m_TraceConnectionLost, which the reset below clears.
        ClearTimeoutChanges();

        try
        {
            m_TraceConnectionLost = false;

            m_IpAddress = null;

            m_NetObject.ConnectionState = CNetObject.EConnectionState.TRY_CONNECTION;

            // Resolution errors thrown as SocketException are handled by the catch below like
            // connect failures.
            m_IpAddress = GetIpAddress(m_ServerAddress, _Ipv6);

            if (m_IpAddress == null)
            {
                CDralaviaDebug.LogError("Error resolving address: " + m_ServerAddress);
                return false;
            }

            CDralaviaDebug.Log("IpAddress: " + m_IpAddress.ToString());

            // An IPv6 address needs a socket created for that family; the default constructor is
            // used for IPv4.
            if (_Ipv6)
                m_TcpClient = new TcpClient(AddressFamily.InterNetworkV6);
            else
                m_TcpClient = new TcpClient();

            m_TcpClient.Connect(m_IpAddress, m_ServerPort);

            m_SslStream = m_TcpClient.GetStream();
        }
        catch (SocketException exc)
        {
            // If a error occure lost the network connection
            CDralaviaDebug.LogError("Connection lost - " + exc.ToString(), CDralaviaLogType.NETWORK);
            // Runs the remote disconnect, closing any partly opened client and clearing timeout
            // requesters.
            Disconnect();
            return false;
        }

        // The handler is added before the login is sent and removed again below if the send fails,
        // so it never stays registered for a login that was not sent.
        if (_LoginCB != null)
        {
            m_NetObject.AddLoginEventHandler(_LoginCB);
        }

        // Stepup the login
        NetCmdLogin netCmd = new NetCmdLogin();

        // Fills the login command's key and IV with cryptographically random bytes for this
        // session.
        RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
        rng.GetBytes(netCmd.m_Key);
        rng.GetBytes(netCmd.m_IV);

        // The processor is built from the login command before it is sent, because
        // SendRawNetCmdRemote refuses to send unless the current processor exposes an
        // EncryptCipher.
        m_NetProcessor = new NetCmdProcessorRemote(netCmd);
        netCmd.m_usernameOrId = m_Username;
        netCmd.m_passwordOrId = m_Password;
        netCmd.m_startupId = _StartupId;
        // Mode byte: 3 when resetting the password, else 2 when registering a new user, else 0;
        // for example a reset with registration also set still sends 3.
        netCmd.m_mode = (_bResetPassword ? (byte)3 : (m_RegisterNewUser ? (byte)2 : (byte)0));

        bool sendResult = SendRawNetCmd(netCmd);

        if (sendResult == false && _LoginCB != null)
        {
            m_NetObject.RemoveLoginEventHandler(_LoginCB);
        }
        return sendResult;
    }

    /// <summary>
    /// Follows the same login steps as the remote path but opens no socket, sets no startup id and
    /// draws no random key or IV; the command runs through a local processor.
    /// </summary>
    public bool ConnectLocal(CNetObject.LoginHandler _LoginCB, string _StartupId, RemoteCertificateValidationCallback _CertValidateCallkback, bool _bResetPassword)
    {
        ClearTimeoutChanges();

        try
        {
            m_TraceConnectionLost = false;

            m_NetObject.ConnectionState = CNetObject.EConnectionState.TRY_CONNECTION;
        }
        catch (SocketException exc)
        {
            // If a error occure lost the network connection
            CDralaviaDebug.LogError("Connection lost - " + exc.ToString(), CDralaviaLogType.NETWORK);
            Disconnect();
            return false;
        }

        if (_LoginCB != null)
        {
            m_NetObject.AddLoginEventHandler(_LoginCB);
        }

        // Stepup the login
        NetCmdLogin netCmd = new NetCmdLogin();

        // The local send path executes commands against this processor, so it must exist before
        // the login is sent.
        m_NetProcessor = new NetCmdProcessorLocal(netCmd);
        netCmd.m_usernameOrId = m_Username;
        netCmd.m_passwordOrId = m_Password;
        netCmd.m_mode = (_bResetPassword ? (byte)3 : (m_RegisterNewUser ? (byte)2 : (byte)0));
        bool sendResult = SendRawNetCmd(netCmd);
        if (sendResult == false && _LoginCB != null)
        {
            m_NetObject.RemoveLoginEventHandler(_LoginCB);
        }
        return sendResult;
    }

    /// <summary>
    /// Logs the certificate key, chain and policy errors, and accepts the certificate only when
    /// there are no policy errors; a null certificate is rejected.
    /// </summary>
    public static bool TrustAllCertificatesCallback(object sender, X509Certificate certificate,
                  X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (certificate != null)
        {
            CDralaviaDebug.LogWarning(certificate.GetPublicKeyString() + "\nChain: " + Convert.ToString(chain) + "\nErrors: " + sslPolicyErrors.ToString());
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        else
        {
            CDralaviaDebug.LogError("TrustAllCertificatesCallback - certificate is null", CDralaviaLogType.NETWORK);
            return false;
        }
    }

    /// <summary>
    /// Dispatches to the mode-specific disconnect installed by the last mode switch.
    /// </summary>
    public void Disconnect()
    {
        m_DisconnectFunction();
    }

    /// <summary>
    /// Aborts and drops the processor and marks the net object not connected; there is no socket to
    /// close in this mode.
    /// </summary>
    private void DisconnectLocal()
    {
        ClearTimeoutChanges();

        if (m_NetProcessor != null)
        {
            m_NetProcessor.Abort();
            m_NetProcessor = null;
        }
        m_NetObject.ConnectionState = CNetObject.EConnectionState.NOT_CONNECTED;
    }

    /// <summary>
    /// Aborts the processor, then closes the stream, the network stream and the client, and marks
    /// the net object not connected; the connection state is left unchanged when no client exists.
    /// </summary>
    private void DisconnectRemote()
    {
        ClearTimeoutChanges();

        if (m_NetProcessor != null)
        {
            m_NetProcessor.Abort();
            m_NetProcessor = null;
        }

        if (m_TcpClient != null)
        {
            if (m_SslStream != null)
            {
                m_SslStream.Close();
            }
            // TcpClient.GetStream throws when the socket is not connected, so failures here are
            // ignored and the client is still closed.
            try
            {
                NetworkStream NetStream = m_TcpClient.GetStream();

                if (NetStream != null)
                {
                    NetStream.Close();
                }
            }
            catch (System.Exception) { }

            m_TcpClient.Close();
            m_TcpClient = null;

            // Clearing the flag stops the next update from firing the connection-lost handlers
            // again for this already closed connection.
            m_TraceConnectionLost = false;

            m_SslStream = null;
            m_TcpClient = null;

            m_NetObject.ConnectionState = CNetObject.EConnectionState.NOT_CONNECTED;
        }
    }


    /// <summary>
    /// Publishes the singleton, creates the net object and installs the delegates for the current
    /// mode, which defaults to remote.
    /// </summary>
    protected override void OnAddManager()
    {
        CConnectionManager.Instance = this;
        m_NetObject = new CNetObject();

        SwitchToRemoteMode(m_bUseRemote);
    }

    public bool IsRemoteMode()
    {
        return m_bUseRemote;
    }
    /// <summary>
    /// Only swaps delegates; an existing connection is not closed, so a switch is best made while
    /// disconnected.
    /// </summary>
    public void SwitchToRemoteMode(bool _RemoteMode)
    {
        m_bUseRemote = _RemoteMode;
        if (_RemoteMode)
        {
            SwitchToRemote();
        }
        else
        {
            SwitchToLocal();
        }
    }

    /// <summary>
    /// Remote mode: connect over TCP, send encrypted packets, and judge connectivity from both the
    /// socket and the net object.
    /// </summary>
    private void SwitchToRemote()
    {
        m_ConnectFunction = ConnectRemote;
        m_UpdateFunction = UpdateManagerRemote;
        m_DisconnectFunction = DisconnectRemote;
        m_SendRawNetCmdFunction = SendRawNetCmdRemote;
        m_IsConnectedFunction = IsConnectedRemote;
    }
    /// <summary>
    /// Local mode: commands execute directly against NetCmdProcessorLocal and connectivity comes
    /// from the net object alone.
    /// </summary>
    private void SwitchToLocal()
    {
        m_ConnectFunction = ConnectLocal;
        m_UpdateFunction = UpdateManagerLocal;
        m_DisconnectFunction = DisconnectLocal;
        m_SendRawNetCmdFunction = SendRawNetCmdLocal;
        m_IsConnectedFunction = IsConnectedLocal;
    }

    /// <summary>
    /// Clears the singleton and aborts the processor; with the update delegate set to null, later
    /// OnUpdateManager calls do nothing.
    /// </summary>
    protected override void OnRemoveManager()
    {
        CConnectionManager.Instance = null;

        if (m_NetProcessor != null)
        {
            m_NetProcessor.Abort();
        }

        m_ConnectFunction = null;
        m_UpdateFunction = null;
        m_DisconnectFunction = null;
    }

    protected override void OnUpdateManager(float _fTimeElapsed)
    {
        if (m_UpdateFunction != null)
        {
            m_UpdateFunction(_fTimeElapsed);
        }
    }

    /// <summary>
    /// Local per-frame step: ping when idle, check the read timeout, then pump the processor with
    /// no streams.
    /// </summary>
    private void UpdateManagerLocal(float _fTimeElapsed)
    {

        // One more update execution
        ++UpdateCounter;


        if (m_NetObject != null && m_NetProcessor != null)
        {
            bool bTimeout = false;
            m_TimeSinceLastMsg += _fTimeElapsed;

            if (m_NetObject.ConnectionState == CNetObject.EConnectionState.CONNECTED || m_NetObject.ConnectionState == CNetObject.EConnectionState.TRY_CONNECTION)
            {
                // The ping resets m_TimeSinceLastMsg through the send path, so it repeats about
                // every 25 seconds of otherwise silent time.
                if (m_TimeSinceLastMsg > m_WriteTimeout && !m_TraceConnectionLost)
                {
                    SendPingPong();
                    CDralaviaDebug.Log("Sending ping because there has been no message for 25 seconds", CDralaviaLogType.NETWORK);
                }

                if (m_ReadTimeoutActive)
                {
                    if (m_NetObject.CheckTimeout(m_ReadTimeout))
                    {
                        bTimeout = true;
                    }
                }
            }

            // A timeout or an earlier send failure ends the connection here and returns before the
            // processor runs.
            if (bTimeout || m_TraceConnectionLost)
            {
                CDralaviaDebug.LogError("Connection lost - Calling connection lost handler", CDralaviaLogType.NETWORK);
                m_NetObject.OnConnectionLost();
                Disconnect();
                return;
            }

            // for updates inside (connection failed/disconnected)
            m_iInUpdate++;
            try
            {
                // Local mode passes null streams; the processor works on the net object only.
                m_NetProcessor.Update(null, null, m_NetObject);
            }
            catch (IOException exc)
            {
                CDralaviaDebug.LogError("Connection lost - " + exc.ToString(), CDralaviaLogType.NETWORK);
                m_LastException = exc;
                m_TraceConnectionLost = true;
            }
            catch (AuthenticationException exc)
            {
                CDralaviaDebug.LogError("Connection lost - " + exc.ToString(), CDralaviaLogType.NETWORK);
                m_LastException = exc;
                m_TraceConnectionLost = true;
            }
            m_iInUpdate--;

            // Catches failures flagged during the processor update in this same frame.
            if (bTimeout || m_TraceConnectionLost)
            {
                CDralaviaDebug.LogError("Connection lost - Calling connection lost handler 2", CDralaviaLogType.NETWORK);
                m_NetObject.OnConnectionLost();
                Disconnect();
            }
        }
    }

    /// <summary>
    /// Remote per-frame step: ping when idle, detect read timeouts and dropped sockets, pump the
    /// processor from the stream, and handle failures flagged before or during that step.
    /// </summary>
    private void UpdateManagerRemote(float _fTimeElapsed)
    {
        // One more update execution
        ++UpdateCounter;

        if (m_TcpClient != null && m_NetObject != null)
        {
            bool bTimeout = false;
            m_TimeSinceLastMsg += _fTimeElapsed;

            if (m_NetObject.ConnectionState == CNetObject.EConnectionState.CONNECTED || m_NetObject.ConnectionState == CNetObject.EConnectionState.TRY_CONNECTION)
            {
                // The ping is skipped when the socket has already dropped, because the send would
                // fail anyway.
                if (m_TimeSinceLastMsg > m_WriteTimeout && !m_TraceConnectionLost && m_TcpClient.Connected)
                {
                    SendPingPong();
                    CDralaviaDebug.Log("Sending ping because there has been no message for 25 seconds", CDralaviaLogType.NETWORK);
                }

                if (m_ReadTimeoutActive)
                {
                    if (m_NetObject.CheckTimeout(m_ReadTimeout))
                    {
                        bTimeout = true;
                    }
                }

                // A socket that reports disconnected while the state is still connected or
                // connecting is treated like a timeout.
                if (m_TraceConnectionLost == false && m_TcpClient.Connected == false)
                {
                    CDralaviaDebug.LogError("Connection lost - TCPClient not connected but logged in", CDralaviaLogType.NETWORK);
                    bTimeout = true;
                }
            }

            // Disconnect sets m_TcpClient to null, so the check below skips the processor update
            // after a disconnect here.
            if (bTimeout || m_TraceConnectionLost)
            {
                CDralaviaDebug.LogError("Connection lost - Calling connection lost handler", CDralaviaLogType.NETWORK);
                m_NetObject.OnConnectionLost();
                Disconnect();
            }

            if (m_TcpClient != null && m_TcpClient.Connected)
            {

                // The processor runs only when all parts exist and the stream is either not an
                // authenticated stream or has finished authentication.
                if (m_NetProcessor != null && m_NetObject != null && m_SslStream != null && m_TcpClient.Client != null && (!(m_SslStream is System.Net.Security.AuthenticatedStream) || (m_SslStream as AuthenticatedStream).IsAuthenticated))
                {
                    m_TcpClient.Client.Poll(10, SelectMode.SelectRead);

                    // for updates inside (connection failed/disconnected)
                    m_iInUpdate++;
                    try
                    {
                        // The processor receives both the working stream and the client's raw
                        // network stream; IO and authentication errors flag the connection as lost
                        // rather than escape.
                        m_NetProcessor.Update(m_SslStream, m_TcpClient.GetStream(), m_NetObject);
                    }
                    catch (IOException exc)
                    {
                        CDralaviaDebug.LogError("Connection lost - " + exc.ToString(), CDralaviaLogType.NETWORK);
                        m_LastException = exc;
                        m_TraceConnectionLost = true;
                    }
                    catch (AuthenticationException exc)
                    {
                        CDralaviaDebug.LogError("Connection lost - " + exc.ToString(), CDralaviaLogType.NETWORK);
                        m_LastException = exc;
                        m_TraceConnectionLost = true;
                    }
                    m_iInUpdate--;
                }
                else
                {
                    // Logs which parts were missing when the processor could not be updated.
                    CDralaviaDebug.Log("m_NetProcessor: " + Convert.ToString(m_NetProcessor) + " m_NetObject " + Convert.ToString(m_NetObject) + " m_SslStream " + Convert.ToString(m_SslStream));
                    if (m_TcpClient != null)
                    {
                        CDralaviaDebug.Log(" Client " + Convert.ToString(m_TcpClient.Client));
                    }
                    if (m_SslStream != null)
                    {
                        CDralaviaDebug.Log(" m_SslStream " + Convert.ToString((m_SslStream as System.Net.Security.SslStream).IsAuthenticated));
                    }
                }
            }

            // Handles failures flagged by the processor update in this same frame.
            if (bTimeout || m_TraceConnectionLost)
            {
                CDralaviaDebug.LogError("Connection lost - Calling connection lost handler 2", CDralaviaLogType.NETWORK);
                m_NetObject.OnConnectionLost();
                Disconnect();
            }
        }
    }

    /// <summary>
    /// Runs the update again with zero elapsed time, so the processor is pumped once more without
    /// advancing the idle timer.
    /// </summary>
    protected override void OnLateUpdateManager()
    {
        OnUpdateManager(0.0f);
    }

    /// <summary>
    /// The boolean is sent as 1 or 0; the game info and chat room info requests below use the same
    /// encoding.
    /// </summary>
    public bool SendUserOnlineRequest(bool _bEnable)
    {
        NetCmdUserOnlineRequest netCmd = new NetCmdUserOnlineRequest();
        if (_bEnable)
            netCmd.m_enabled = 1;
        else
            netCmd.m_enabled = 0;
        return (SendRawNetCmd(netCmd));
    }

    public bool SendGameInfoRequest(bool _bEnable)
    {
        NetCmdGameInfoRequest netCmd = new NetCmdGameInfoRequest();
        if (_bEnable)
            netCmd.m_enabled = 1;
        else
            netCmd.m_enabled = 0;
        return (SendRawNetCmd(netCmd));
    }

    public bool SendChatRoomInfoRequest(bool _bEnable)
    {
        NetCmdChatRoomInfoRequest netCmd = new NetCmdChatRoomInfoRequest();
        if (_bEnable)
            netCmd.m_enabled = 1;
        else
            netCmd.m_enabled = 0;
        return (SendRawNetCmd(netCmd));
    }

    /// <summary>
    /// The query is recorded as pending and the handler added only after a successful send, so
    /// IsUserQuerySend reports only queries that actually went out.
    /// </summary>
    public bool SendQueryUserDataRequest(int _iUserId, CNetObject.QueryUserHandler _QueryUserCB)
    {
        NetCmdQueryUser netCmd = new NetCmdQueryUser();
        netCmd.m_userId = _iUserId;

        bool sendResult = SendRawNetCmd(netCmd);
        if (sendResult == true)
        {
            m_NetObject.AddPendingUserQuery(netCmd);

            if (_QueryUserCB != null)
            {
                m_NetObject.AddQueryUserHandler(_QueryUserCB);
            }
        }
        return sendResult;
    }

    /// <summary>
    /// A null room name falls back to the user name plus "s Room", for example "player" gives
    /// "players Room"; the room is limited to 128 users.
    /// </summary>
    public bool SendChatRoomCreateRequest(string _RoomName, CNetObject.ChatJoinedHandler _JoinCB, CNetObject.ChatLeavedHandler _LeaveCB)
    {
        NetCmdChatRoomCreate netCmd = new NetCmdChatRoomCreate();
        if (_RoomName == null)
        {
            netCmd.m_roomname = m_Username + "s Room";
        }
        else
        {
            netCmd.m_roomname = _RoomName;
        }
        netCmd.m_maxUsers = 128;

        // Handlers are added before the send because in local mode the command runs inside
        // SendRawNetCmd and may answer at once; they are removed again if the send fails.
        if (_JoinCB != null)
        {
            m_NetObject.AddChatJoinHandler(_JoinCB);
        }
        if (_LeaveCB != null)
        {
            m_NetObject.AddChatLeaveHandler(_LeaveCB);
        }


        bool sendResult = SendRawNetCmd(netCmd);
        if (sendResult == false)
        {
            if (_JoinCB != null)
            {
                m_NetObject.RemoveChatJoinHandler(_JoinCB);
            }
            if (_LeaveCB != null)
            {
                m_NetObject.RemoveChatLeaveHandler(_LeaveCB);
            }
        }
        return sendResult;
    }

    /// <summary>
    /// Adds the leave handler before sending and removes it if the send fails.
    /// </summary>
    public bool SendChatRoomLeaveRequest(int _RoomId, CNetObject.ChatLeavedHandler _LeaveCB)
    {
        NetCmdChatRoomLeave netCmd = new NetCmdChatRoomLeave();
        netCmd.m_roomId = _RoomId;
        if (_LeaveCB != null)
        {
            m_NetObject.AddChatLeaveHandler(_LeaveCB);
        }

        bool sendResult = SendRawNetCmd(netCmd);
        if (sendResult == false && _LeaveCB != null)
        {
            m_NetObject.RemoveChatLeaveHandler(_LeaveCB);
        }
        return sendResult;
    }

    /// <summary>
    /// Sets only the room id; SendChatMessage below sets only the receiver user id on the same
    /// command type.
    /// </summary>
    public bool SendChatRoomMessage(int _ChatRoomId, string _Message)
    {
        NetCmdChatMessage netCmd = new NetCmdChatMessage();
        netCmd.m_roomId = _ChatRoomId;
        netCmd.m_msg = _Message;
        return SendRawNetCmd(netCmd);
    }

    public bool SendChatMessage(int _Receiver, string _Message)
    {
        NetCmdChatMessage netCmd = new NetCmdChatMessage();
        netCmd.m_toUser = _Receiver;
        netCmd.m_msg = _Message;
        return SendRawNetCmd(netCmd);
    }

    /// <summary>
    /// These wrappers ignore null handlers and do nothing while no net object exists.
    /// </summary>
    public void AddChatJoinHandler(CNetObject.ChatJoinedHandler _JoinCB)
    {
        if (_JoinCB != null && m_NetObject != null)
        {
            m_NetObject.AddChatJoinHandler(_JoinCB);
        }
    }
    public void RemoveChatJoinHandler(CNetObject.ChatJoinedHandler _JoinCB)
    {
        if (_JoinCB != null && m_NetObject != null)
        {
            m_NetObject.RemoveChatJoinHandler(_JoinCB);
        }
    }

    public void AddChatLeaveHandler(CNetObject.ChatLeavedHandler _LeavedCB)
    {
        if (_LeavedCB != null && m_NetObject != null)
        {
            m_NetObject.AddChatLeaveHandler(_LeavedCB);
        }
    }

    public void RemoveChatLeaveHandler(CNetObject.ChatLeavedHandler _LeavedCB)
    {
        if (_LeavedCB != null && m_NetObject != null)
        {
            m_NetObject.RemoveChatLeaveHandler(_LeavedCB);
        }
    }

    /// <summary>
    /// A null game name falls back to the user name plus "sGame"; join and leave handlers follow
    /// the same add-then-remove-on-failure pattern as chat rooms.
    /// </summary>
    public bool SendCreateGameRequest(int _iGameId, string _GameName, int _MaxUsers, CNetObject.GameJoinHandler _JoinCB, CNetObject.GameLeaveHandler _LeaveCB)
    {
        NetCmdGameCreate netCmd = new NetCmdGameCreate();
        if (_GameName == null)
        {
            netCmd.m_gamename = m_Username + "sGame";
        }
        else
        {
            netCmd.m_gamename = _GameName;
        }

        if (_JoinCB != null)
        {
            m_NetObject.AddGameJoinHandler(_JoinCB);
        }

        if (_LeaveCB != null)
        {
            m_NetObject.AddGameLeaveHandler(_LeaveCB);
        }

        netCmd.m_ownTeam = 0;
        netCmd.m_gameId = _iGameId;
        // Only the low byte is kept, so 300 becomes 44 and values from 0 to 255 pass unchanged.
        netCmd.m_maxUsers = (byte)_MaxUsers;
        netCmd.m_mode = 1;

        bool sendResult = SendRawNetCmd(netCmd);
        if (sendResult == false)
        {
            if (_JoinCB != null)
            {
                m_NetObject.RemoveGameJoinHandler(_JoinCB);
            }
            if (_LeaveCB != null)
            {
                m_NetObject.RemoveGameLeaveHandler(_LeaveCB);
            }
        }
        return sendResult;
    }

    public bool SendLeaveGameRequest()
    {
        NetCmdGameLeave netCmd = new NetCmdGameLeave();
        return SendRawNetCmd(netCmd);
    }

    /// <summary>
    /// The handler is added before sending and removed if the send fails.
    /// </summary>
    public bool SendUserBlobRequest(int _UserId, int _BlobKey, CNetObject.UserBlobHandler _UserBlobCB)
    {
        NetCmdUserBlob netCmd = new NetCmdUserBlob();
        netCmd.m_userId = _UserId;
        netCmd.m_blobKey = _BlobKey;

        if (_UserBlobCB != null)
        {
            m_NetObject.AddUserBlobHandler(_UserBlobCB);
        }

        bool sendResult = SendRawNetCmd(netCmd);
        if (_UserBlobCB != null && sendResult == false)
        {
            m_NetObject.RemoveUserBlobHandler(_UserBlobCB);
        }
        return sendResult;
    }

    public bool SendUserBlobSet(int _BlobKey, byte[] _Data)
    {
        NetCmdUserBlobSet netCmd = new NetCmdUserBlobSet();
        netCmd.m_blobKey = _BlobKey;
        netCmd.m_data = _Data;
        return SendRawNetCmd(netCmd);
    }

    /// <summary>
    /// The plugin message object travels with the command; in local mode it is what actually runs,
    /// through its OnExecLocal.
    /// </summary>
    public bool SendPluginMsg(byte _Routing, byte _PluginId, byte[] _Data, CPluginMessage _PluginMessage)
    {
        NetCmdPlugin NetCmd = new NetCmdPlugin();

        NetCmd.m_routing = _Routing;
        NetCmd.m_plugin = _PluginId;
        NetCmd.m_data = _Data;

        NetCmd.m_PluginMessage = _PluginMessage;

        return SendRawNetCmd(NetCmd);
    }

    /// <summary>
    /// Builds a default auto-match request with one stage slot, two users and empty match data.
    /// </summary>
    public bool SendAutoMatchRequest()
    {
        NetCmdChatAutoMatch cmd = new NetCmdChatAutoMatch();
        cmd.m_stageTime = new short[1];
        cmd.m_stageQuery = new string[1];

        cmd.m_maxMatchUsers = 2;
        cmd.m_matchData = string.Empty;

        return SendAutoMatchRequest(cmd);
    }

    public bool SendAutoMatchRequest(NetCmdChatAutoMatch _msg)
    {
        return SendRawNetCmd(_msg);
    }

    public bool SendServerTimeRequest()
    {
        NetCmdServerTime netCmd = new NetCmdServerTime();
        return SendRawNetCmd(netCmd);
    }

    /// <summary>
    /// CheckTimeoutChangeRequesters sends 3600 to disable timeouts and -1 to restore them.
    /// </summary>
    public bool SendSetPingTimeoutRequest(int timeout)
    {
        NetCmdSetPingTimeout cmd = new NetCmdSetPingTimeout();
        cmd.m_timeout = timeout;
        return SendRawNetCmd(cmd);
    }

    /// <summary>
    /// Any successful send resets the idle timer, so this ping also postpones the next automatic
    /// one.
    /// </summary>
    public bool SendPingPong()
    {
        NetCmdPingPong netCmd = new NetCmdPingPong();
        return SendRawNetCmd(netCmd);
    }

    /// <summary>
    /// Keeps games that are not full, for example one with 3 of 4 users, and skips null entries and
    /// full games.
    /// </summary>
    public List<CGameInfo> GetJoinableGames()
    {
        List<CGameInfo> retList = new List<CGameInfo>();

        foreach (KeyValuePair<int, CGameInfo> game in m_NetObject.OpenGames)
        {
            if (game.Value != null && game.Value.UsersNum < game.Value.UsersMax)
            {
                retList.Add(game.Value);
            }
        }

        return retList;
    }

    /// <summary>
    /// Same filter as for games: rooms with fewer users than their maximum.
    /// </summary>
    public List<CChatRoomInfo> GetJoinableChatRooms()
    {
        List<CChatRoomInfo> retList = new List<CChatRoomInfo>();

        foreach (KeyValuePair<int, CChatRoomInfo> chatRoom in m_NetObject.OnlineChatRooms)
        {
            if (chatRoom.Value != null && chatRoom.Value.UsersNum < chatRoom.Value.UsersMax)
            {
                retList.Add(chatRoom.Value);
            }
        }

        return retList;
    }

    /// <summary>
    /// Unlike the wrappers above, these forward without null checks, so the net object must exist.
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
        {
            m_NetObject.AddGameJoinHandler(_JoinCB);
        }
    }
    public void RemoveGameJoinHandler(CNetObject.GameJoinHandler _JoinCB)
    {
        if (_JoinCB != null)
        {
            m_NetObject.RemoveGameJoinHandler(_JoinCB);
        }
    }

    public void AddGameLeaveHandler(CNetObject.GameLeaveHandler _LeaveCB)
    {
        if (_LeaveCB != null)
        {
            m_NetObject.AddGameLeaveHandler(_LeaveCB);
        }
    }

    public void RemoveGameLeaveHandler(CNetObject.GameLeaveHandler _LeaveCB)
    {
        if (_LeaveCB != null)
        {
            m_NetObject.RemoveGameLeaveHandler(_LeaveCB);
        }
    }

    // Mail
    public void AddMailInfoHandler(CNetObject.MailInfoHandler _MailCB)
    {
        if (_MailCB != null)
        {
            m_NetObject.AddMailInfoHandler(_MailCB);
        }
    }
    public void RemoveMailInfoHandler(CNetObject.MailInfoHandler _MailCB)
    {
        if (_MailCB != null)
        {
            m_NetObject.RemoveMailInfoHandler(_MailCB);
        }
    }
    public void AddMailTextHandler(CNetObject.MailTextHandler _MailCB)
    {
        if (_MailCB != null)
        {
            m_NetObject.AddMailTextHandler(_MailCB);
        }
    }
    public void RemoveMailTextHandler(CNetObject.MailTextHandler _MailCB)
    {
        if (_MailCB != null)
        {
            m_NetObject.RemoveMailTextHandler(_MailCB);
        }
    }

    // Rest
    public void AddServerTimeHandler(CNetObject.ServerTimeHandler _TimeCB)
    {
        if (_TimeCB != null)
        {
            m_NetObject.AddServerTimeHandler(_TimeCB);
        }
    }
    public void RemoveServerTimeHandler(CNetObject.ServerTimeHandler _TimeCB)
    {
        if (_TimeCB != null)
        {
            m_NetObject.RemoveServerTimeHandler(_TimeCB);
        }
    }

    public void AddConnectionLostHandler(CNetObject.ConnectionLostHandler _ConLostCB)
    {
        if (_ConLostCB != null)
        {
            m_NetObject.AddConnectionLostHandler(_ConLostCB);
        }
    }

    public void RemoveConnectionLostHandler(CNetObject.ConnectionLostHandler _ConLostCB)
    {
        if (_ConLostCB != null)
        {
            m_NetObject.RemoveConnectionLostHandler(_ConLostCB);
        }
    }

   
    /// <summary>
    /// Dispatches to the mode-specific check; throws if no mode has been installed.
    /// </summary>
    public bool IsConnected()
    {
        return m_IsConnectedFunction();
    }

    /// <summary>
    /// Remote mode needs both a connected socket and a net object that reports itself connected.
    /// </summary>
    private bool IsConnectedRemote()
    {
        return m_NetObject != null && m_TcpClient != null 
            && m_TcpClient.Connected && m_NetObject.IsConnected();

    }

    private bool IsConnectedLocal()
    {
        return m_NetObject != null && m_NetObject.IsConnected(); ;
    }

    /// <summary>
    /// Returns 0 when not connected or before a login reply has arrived.
    /// </summary>
    public int OwnUserId()
    {
        if (IsConnected() && m_NetObject.LoginReply != null)
        {
            return m_NetObject.LoginReply.m_userId;
        }
        return 0;
    }

    /// <summary>
    /// Requires a connected TCP client as well as a login reply, and returns an empty string
    /// otherwise.
    /// </summary>
    public string OwnUserName()
    {
        if (m_NetObject != null && m_TcpClient != null && m_TcpClient.Connected && m_NetObject.IsConnected() && m_NetObject.LoginReply != null)
        {
            return m_NetObject.LoginReply.m_username;
        }
        else
        {
            return string.Empty;
        }

    }

    public override string ToString()
    {
        return "Server\nAddress: " + ServerAddress + "\nPort: " + ServerPort;
    }

    /// <summary>
    /// True only for queries recorded by SendQueryUserDataRequest after a successful send.
    /// </summary>
    public bool IsUserQuerySend(int _UserID)
    {
        return m_NetObject != null && m_NetObject.IsPendingUserQuery(_UserID);
    }

    public void ClearUserList()
    {
        if (m_NetObject != null)
        {
           m_NetObject.OnlineUsers.Clear();
        }
    }

    // Singleton function for sending reliable data
    public bool SendRawNetCmd(DataPacket msg)
    {
        // Every Send method ends here; the result is false when the remote path could not write.
        return m_SendRawNetCmdFunction(msg);
    }

    /// <summary>
    /// Executes the command directly against the local processor and always reports success.
    /// </summary>
    private bool SendRawNetCmdLocal(DataPacket msg)
    {
        // Command id 8 is dispatched through the plugin message attached to the command instead of
        // the command's own ExecLocal.
        if (msg.GetCommandId() == 8)
        {
            (msg as NetCmdPlugin).m_PluginMessage.OnExecLocal(m_NetProcessor as NetCmdProcessorLocal);
        }
        else
        {
            msg.ExecLocal(m_NetProcessor as NetCmdProcessorLocal);
        }

        m_TimeSinceLastMsg = 0;

        return true;
    }

    /// <summary>
    /// Serializes the command into the shared buffer, writes the length prefix unencrypted, then
    /// writes the body encrypted, using RSA for command id 1 and the session cipher for all others.
    /// </summary>
    private bool SendRawNetCmdRemote(DataPacket msg)
    {
        string Dbg = "null";
        if (msg != null)
        {
            Dbg = msg.ToString();
        }
        var netCmdProc = m_NetProcessor as NetCmdProcessorRemote;

        // Sending requires a client, no pending failure and a connected state; otherwise the
        // method falls through, flags the connection as lost and returns false.
        if (m_TcpClient != null && m_TraceConnectionLost == false && IsConnected())
        {
            // Without a remote processor and its cipher nothing can be encrypted, so the
            // connection is flagged as lost.
            if ((netCmdProc == null) || (netCmdProc.EncryptCipher == null))
            {
                m_TraceConnectionLost = true;
                CDralaviaDebug.Log("Send: " + msg.GetType() + " CONNECTION LOST DETECTED 1");
                return false;
            }

            Stream currSslStream = m_SslStream;

            // Writing restarts at offset 0; GetBuffer may still hold bytes from an earlier longer
            // message, which is why only nLen and nOff are used as lengths.
            m_EncryptionBuffer.Position = 0;

            if (m_EncryptionBuffer != null)
            {
                int nLen = 0;

                try
                {
                    nLen = msg.Write(m_EncryptionBuffer);

                    m_TimeSinceLastMsg = 0;

                    // Prefix length: 2 bytes when the length is below 128, 3 otherwise; for
                    // example 100 gives 2 and 200 gives 3, and the encrypted bytes start right
                    // after the prefix.
                    int nOff = nLen >= 128 ? 3 : 2;
                    if (nLen > 0)
                    {
                        // Command id 1 is encrypted with the RSA public key, all others with the
                        // session cipher created with the login command's key and IV.
                        if (msg.GetCommandId() != 1)
                        {
                            int nEncLen = netCmdProc.EncryptCipher.ProcessBytes(m_EncryptionBuffer.GetBuffer(), nOff, nLen, m_EncryptedBuffer, 0);

                            // The plain prefix goes first, then the ciphertext; the ciphertext
                            // length from the cipher may differ from nLen.
                            currSslStream.Write(m_EncryptionBuffer.GetBuffer(), 0, nOff);
                            currSslStream.Write(m_EncryptedBuffer, 0, nEncLen);
                        }
                        else
                        {
                            byte [] encryptedBytes = CRsaHelper.RsaEncryptWithPublic(m_EncryptionBuffer.GetBuffer(), nOff, nLen, m_PubKey);
                            currSslStream.Write(m_EncryptionBuffer.GetBuffer(), 0, nOff);
                            currSslStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                        }
                        
                    }
                    else
                    {
                        // With nothing after the prefix only the prefix bytes are written.
                        currSslStream.Write(m_EncryptionBuffer.GetBuffer(), 0, nOff);
                    }
                }
                catch (Exception exc)
                {
                    // Any write or encryption error is stored for GetLastException and flags the
                    // connection, so the next update fires the connection-lost handlers.
                    CDralaviaDebug.LogError("Send: " + Dbg + " Connection lost - " + exc.ToString(), CDralaviaLogType.NETWORK);
                    m_LastException = exc;
                    m_TraceConnectionLost = true;
                    return false;
                }

                CDralaviaDebug.Log("Send: " + Dbg);
                
                return true;
            }
        }

        // Reached when the send preconditions failed.
        CDralaviaDebug.Log("Send: " + Dbg + " CONNECTION LOST DETECTED 2");

        m_TraceConnectionLost = true;
        return false;
    }


    /// <summary>
    /// Drops every disable request and re-applies the result, which turns timeouts on and sends the
    /// default ping timeout.
    /// </summary>
    private void ClearTimeoutChanges()
    {
        m_TimeoutDisableRequesters.Clear();
        CheckTimeoutChangeRequesters();
    }

    /// <summary>
    /// Timeouts stay off while any identifier has asked to disable them; for example if "A" and "B"
    /// disable and "A" enables again, they remain off until "B" also enables.
    /// </summary>
    public void EnableTimeouts(bool _bEnable, string _Identifier)
    {

        CDralaviaDebug.LogWarning("EnableTimeouts: " + _Identifier + " requested timeout state: " + _bEnable);

        if (_bEnable == false)
        {
            m_TimeoutDisableRequesters.Add(_Identifier);
        }
        else
        {
            m_TimeoutDisableRequesters.Remove(_Identifier);
        }

        CheckTimeoutChangeRequesters();
    }

    /// <summary>
    /// Applies the current requester set on both sides: local read-timeout checking and the ping
    /// timeout requested from the server.
    /// </summary>
    private void CheckTimeoutChangeRequesters()
    {
        if (m_TimeoutDisableRequesters.Count > 0)
        {
            CDralaviaDebug.LogWarning("EnableTimeouts: disabling timeouts");
            EnableReadTimeout(false);
            // 60 * 60 = 3600 is sent as the ping timeout while timeouts are disabled.
            SendSetPingTimeoutRequest(60 * 60);
        }
        else
        {
            CDralaviaDebug.LogWarning("EnableTimeouts: enabling timeouts");
            EnableReadTimeout(true);
            SendSetPingTimeoutRequest(-1); // Set back to default
        }
    }
}
