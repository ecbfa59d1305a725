/*
 * Runs the client login flow as a manager. A public login call stores credentials in a staging
 * player and a pending pre-login request. It optionally fetches a server list over HTTP, then
 * connects through CConnectionManager and follows a chain of server replies: version check, file
 * update, time request, first-login, user info and savegame sync. At the end it loads the game
 * managers and copies the staged data into CGameManager.LocalPlayer. One login state field tracks
 * progress; each step moves it forward and failures move it back to LOGGED_OUT or NOT_RECOGNIZED.
 * A lost connection starts a timed reconnect loop that reuses the last stored credentials, while
 * an armed fatal flag instead unloads the game and returns to the start screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoMex.Server;
using Dralavia.Xml;

public class CCCLoginManager : CDralaviaManagerBase, IGuiButtonFilter
{
	/// <summary>
	/// The three login-type callbacks get true on success and false on failure. Each is held in one
	/// of the fields below and cleared after it is invoked.
	/// </summary>
	public delegate void OnEmailLoginDoneDelegate(bool loginSucceeded);
	public delegate void OnLoginCredentialsChangedDelegate(CCCChangeLoginCredentialsReply.ErrorCode errorCode);
	public delegate void OnPasswordForgottonDoneDelegate(bool emailSend);
	public delegate void OnTempAccountCreatedDelegate(bool creationSucceeded);
	public delegate void OnTempAccountLoginDoneDelegate(bool loginSucceeded);
	public delegate void OnUsernameChangedDelegate(CCCCheckUsernameReply.ResultCode result);

	private OnEmailLoginDoneDelegate m_loginCallback;
	private OnTempAccountCreatedDelegate m_tempCreateCallback;
	private OnTempAccountLoginDoneDelegate m_tempLoginCallback;
	private OnLoginCredentialsChangedDelegate m_credentialsCallback;
	private OnUsernameChangedDelegate m_usernameChangedCallback;
	private CCELoginState m_LoginState;
	/// <summary>
	/// Staging player that collects credentials when a login starts and data from the first-login
	/// and user-info replies. OnSuccessfulLogin copies its fields into CGameManager.LocalPlayer.
	/// </summary>
	private CCCBasePlayer m_tmpLocalPlayer;
	/// <summary>
	/// The login reply is kept across the asynchronous version, first-login and user-info steps, so
	/// HandleSynchronization and OnSuccessfulLogin can read the user id from it later.
	/// </summary>
	private MinoMex.Server.NetCmdLoginReply m_tmpReply;
	private string m_tmpNewUsername;
	private string m_tmpNewPassword;

	/// <summary>
	/// Counts attempts made by TryReconnect. It is reset to 0 on login result 0 or 7 and when a
	/// temp or email login callback reports success. The server-full branch stops retrying once it
	/// exceeds 3.
	/// </summary>
	private int m_ReconnectTries = 0;
	public CCCLoginManager()
	{
		m_loginCallback = null;
		m_tempCreateCallback = null;
		m_tempLoginCallback = null;
		m_credentialsCallback = null;
		m_usernameChangedCallback = null;
		m_ReconnectTries = 0;

		// A ping of death only arms the fatal flag here. The disconnect that follows is then
		// handled as fatal in _ConnectionLostHandler.
		MinoMex.Server.NetCmdPingPongReply.OnPingOfDeath = OnPingOfDeath;
		m_tmpLocalPlayer = new CCCBasePlayer();
		// Reads the last stored player's name, so CCCMemoryDB.LastPlayer must already be loaded
		// when this manager is constructed.
		m_tmpLocalPlayer.Name = CCCMemoryDB.LastPlayer.Name;

		// The starting state depends on whether this device has registered before: LOGGED_OUT if
		// it has, NOT_RECOGNIZED otherwise. The same rule is reused by every fallback path below.
		if (CCCMemoryDB.IsRegistered)
		{
			ChangeLoginState(CCELoginState.LOGGED_OUT);
		}
		else
		{
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
		}

		CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
		CConnectionManager.Instance.AddConnectionLostHandler(_ConnectionLostHandler);
		// Registers this instance as a button filter with priority 100; the filtering itself is in
		// ButtonAllowed.
		CGuiButton.AddButtonFilter(this, 100);
	}

	//OLD LIVE PUBLIC KEY
	static byte[] m_PubKeyKOC = new byte[0];
	//IXTANO 2013 PUBLIC KEY
	static byte[] m_PubKeyIxtano = new byte[0];
	//STATIC DRALAVIA PUB KEY
	static byte[] m_PubKeyDRALAVIA = new byte[0];
	// The one and only CCCLoginManager Instance
	public static CCCLoginManager Instance
	{
		// Resolved through the master manager on each access; nothing is cached here.
		get
		{ return CDralaviaMasterManager.Instance.Get<CCCLoginManager>(); }
	}
	/// <summary>
	/// Called with the server status during a pre-login pass in OnUpdateManager.
	/// ResetLoginStateAndPreLoginData clears it after a failed pass.
	/// </summary>
	public Action<EServersStatus> PreLoginCallback
	{
		get
		{ return m_PreLoginCallback; }
		set
		{ m_PreLoginCallback = value; }
	}
	/// <summary>
	/// Set when the server answers a login with result 7; nothing in this class clears it.
	/// </summary>
	public bool TempPasswordUsed
	{
		get
		{ return m_TempPasswordUsed; }
		set
		{ m_TempPasswordUsed = value; }
	}
	/// <summary>
	/// Read in LoadManagers together with SkipTutorial to mark tutorial progress as done. The base
	/// flag is checked first, so it wins when both are set.
	/// </summary>
	public bool SkipBaseTutorial
	{
		get
		{ return m_bSkipBaseTutorial; }
		set
		{ m_bSkipBaseTutorial = value; }
	}
	public bool SkipTutorial
	{
		get
		{ return m_bSkipTutorial; }
		set
		{ m_bSkipTutorial = value; }
	}
	/// <summary>
	/// ParseServerListRequest returns NOT_SET when the first line names no known status, and ERROR
	/// when parsing throws.
	/// </summary>
	public enum EServersStatus{ONLINE, OFFLINE, MAINTENANCE, ERROR, MESSAGE, NOT_SET}
	/// <summary>
	/// Pending login request built by DoPreLogin and consumed by DoLogin once the server list step
	/// is done. The wanted state is applied when Connect starts; the failed state is applied when
	/// pre-login or connect fails.
	/// </summary>
	class CPreLoginData
	{
		public string m_Username;
		public string m_Password;
		public bool m_RegisterNewUser;
		public bool m_ResetPassword;
		public CCELoginState m_eWantedState;
		public CCELoginState m_eFailedState;

		public CPreLoginData(string _Username, string _Password, bool _RegisterNewUser, bool _ResetPassword, CCELoginState _eWantedState, CCELoginState _eFailedState)
		{
			m_Username = _Username;
			m_Password = _Password;
			m_RegisterNewUser = _RegisterNewUser;
			m_ResetPassword = _ResetPassword;
			m_eWantedState = _eWantedState;
			m_eFailedState = _eFailedState;
		}
	}

	class CServerInfo
	{
		public string m_ServerAddress = null;
		public int m_ServerPort = -1;

		/// <summary>
		/// Expects exactly two parts, address and port; any other count throws. A non-numeric port
		/// makes Convert.ToInt32 throw. ParseServerListRequest catches both cases and reports
		/// ERROR.
		/// </summary>
		public CServerInfo(string[] _Data)
		{
			if(_Data.Length == 2)
			{
				m_ServerAddress = _Data[0];
				m_ServerPort = Convert.ToInt32(_Data[1]);
				CDralaviaDebug.Log("ServerName: " + m_ServerAddress + " ServerPort: " + m_ServerPort);
			}
			else
				throw new System.Exception("Invalid ServerInfo!");
		}
	}

	/// <summary>
	/// Servers parsed from the list response, one per line after the status line. SetCurrentServer
	/// picks from this list by m_ServerIdx.
	/// </summary>
	private List<CServerInfo> m_ServerList = new List<CServerInfo>(16);
	/// <summary>
	/// Address and port of the last server that accepted a login. SetCurrentServer prefers this
	/// pair whenever the index is 0.
	/// </summary>
	private string m_PreferedServer = string.Empty;
	private CCELoginMethod m_tmpNewMethod;
	/// <summary>
	/// HTTP request for the server list. It stays null when CCCAppInfo.ServerName holds no http
	/// URL, which selects the direct login path in OnUpdateManager.
	/// </summary>
	private WWW m_ServerListRequest = null;
	/// <summary>
	/// Index into m_ServerList. It advances when a server reports full, and SetCurrentServer wraps
	/// it back to 0.
	/// </summary>
	private int m_ServerIdx = 0;
	private CPreLoginData m_PreLoginData = null;
	private int m_PreferedPort = 0;
	private CCCPMVersionCheckReply_V2 m_LastVersionCheckReply = null;
	/// <summary>
	/// Title and text of a server message, split from the status line on ';;'.
	/// </summary>
	private string[] m_ServerMessage = null;
	private Action<EServersStatus> m_PreLoginCallback = null;
	private string m_tmpNewCommonName;
	private bool m_TempPasswordUsed = false;
	private bool m_bSkipBaseTutorial = false;
	private bool m_bSkipTutorial = false;
	/// <summary>
	/// While true, ButtonAllowed blocks every button except those on error popups.
	/// ConnectionLostHandler sets it; any login reply and a successful login clear it.
	/// </summary>
	private bool m_bNetworkProblems = false;
	public bool NetworkProblems
	{
		get{return m_bNetworkProblems;}
		set{m_bNetworkProblems = value;}
	}
	/// <summary>
	/// Drives the reconnect countdown in OnUpdateManager. ConnectionLostHandler sets it; any login
	/// reply, a successful reconnect, a blocked user and the return to the start screen clear it.
	/// </summary>
	private bool m_bTryReconnect = false;
	public bool IsReconnecting
	{
		get{ return m_bTryReconnect; }
	}

	/// <summary>
	/// Seconds left before the next automatic reconnect attempt; TryReconnect resets it to 3 after
	/// each attempt.
	/// </summary>
	private float m_fReconnectTimer = 3.0f;
	private List<CProduct> m_staticProducts = null;

	/// <summary>
	/// Startup time reported by the server. The first version reply after 0 records it, and a later
	/// reply with a different value triggers a fatal disconnect. BackToStartscreen resets it to 0.
	/// </summary>
	private long m_ServerStartupTime = 0;
	/// <summary>
	/// When true, the next connection loss handled in _ConnectionLostHandler goes to
	/// FatalDisconnect instead of the game's normal handler, and the flag is cleared there.
	/// </summary>
	private bool m_WaitForFatalDisconnect = false;
	public bool WaitForFatalDisconnect
	{
		get { return m_WaitForFatalDisconnect; }
		set { m_WaitForFatalDisconnect = value; }
	}

	/// <summary>
	/// The parameter is ignored; only the fatal flag is armed.
	/// </summary>
	void OnPingOfDeath(bool _DontUsed)
	{
		m_WaitForFatalDisconnect = true;
	}

	/// <summary>
	/// Set when a first-login reply says the account was not registered yet, so OnSuccessfulLogin
	/// forces an initial save.
	/// </summary>
	private bool m_bIsNewAccount = false;

	static System.Net.Security.RemoteCertificateValidationCallback ai;

	/// <summary>
	/// Uses the country stored on the staging player and falls back to the locale manager's country
	/// code. The result becomes the lng parameter of the server list query.
	/// </summary>
	private string GetLanguage()
	{
		if (m_tmpLocalPlayer != null && !string.IsNullOrEmpty(m_tmpLocalPlayer.Country))
		{
			return m_tmpLocalPlayer.Country;
		}
		else
		{
			return CDralaviaLocaManager.GetCountryCode();
		}
	}

	/// <summary>
	/// Starts the server list request when the configured server name contains "http" in any case;
	/// otherwise the request stays null. Either way the state becomes PRE_LOGIN, and
	/// OnUpdateManager continues from there on later frames. The stopwatch label stopped here was
	/// started by the public login methods.
	/// </summary>
	public void BeginCreateServerlist()
	{
		CDralaviaStopWatch.Stop("StartLogin");
		CDralaviaStopWatch.Start("BeginCreateServerlist");

		if (CCCAppInfo.ServerName.ToLowerInvariant().Contains("http"))
		{
			// Builds a GET query from app version, build number, bundle identifier, language and
			// device platform, joined exactly as they are.
			string get = CCCAppInfo.ServerName
					+ "?" + "ver=" + CCCAppInfo.Version
					+ "&" + "build=" + CCCAppInfo.BuildNumber
					+ "&" + "bi=" + CCCAppInfo.BundleIdentifier
					+ "&" + "lng=" + GetLanguage()
					+ "&" + "pltf=" + CGameManager.GetDevicePlatform();
			m_ServerListRequest = new WWW(get);
		}
		ChangeLoginState(CCELoginState.PRE_LOGIN);
	}
	
	/// <summary>
	/// Button filter callback. With no network problems every button passes. With problems, only
	/// buttons on a screen whose callback receiver is a CCCPopupRequester flagged as an error
	/// screen pass; buttons without a screen are blocked.
	/// </summary>
	public bool ButtonAllowed(CGuiButton _Button)
	{
		if(m_bNetworkProblems)
		{
			CGuiScreen screen = _Button.GetScreen();
			if(screen != null)
			{
				CCCPopupRequester popup = screen.GuiCallbackReceiver as CCCPopupRequester;

				if(popup != null && popup.IsErrorScreen)
					return true;
			}
			return false;
		}
		return true;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);

		// The countdown runs only while a reconnect is wanted and the state is NONE or LOGGED_OUT.
		// Once TryReconnect starts a login, the state moves to PRE_LOGIN and the countdown pauses.
		// Example: from 3.0 s with 0.016 s frames, the timer drops below zero on the 188th frame.
		if(m_bTryReconnect && !LoginStarted())
		{
			m_fReconnectTimer -= aTimeElapsed;
			CCCPopupRequester requester = CLogicManager.Instance.GetLogic<CCCPopupRequester>();
			// While a popup for network problems, server offline, maintenance, a blocked user or a
			// terminated service is shown, the timer keeps running but no attempt is made. On the
			// first frame without such a popup, an already expired timer reconnects at once.
			if(requester == null || (requester.Identifier != "NetworkProblems" && requester.Identifier != "ServerOffline" && requester.Identifier != "ServerMaintenance" && requester.Identifier != "UserBlocked" && requester.Identifier != "ServiceTerminated")){
				TryReconnect(false);
			}
		}
		
		// The server list step is polled here every frame, and nothing happens until the request
		// is done.
		if (m_LoginState == CCELoginState.PRE_LOGIN)
		{
			// Without an HTTP request the old procedure runs. The connection manager keeps its
			// current address and port, ONLINE is reported, and the pending request is used
			// directly.
			if (m_ServerListRequest == null)
			{
				//PreLogin not used
				CDralaviaStopWatch.Stop("BeginCreateServerlist");
				CDralaviaStopWatch.Start("DoLogin");
				CDralaviaDebug.LogWarning("Using OLD Login procedure!!! " + CConnectionManager.Instance.ServerAddress + ":" + CConnectionManager.Instance.ServerPort);
				if (m_PreLoginCallback != null)
					m_PreLoginCallback(EServersStatus.ONLINE);
				// A failed Connect has already set the failed state in DoLogin. The popup's
				// negative answer leads to FatalDisconnect through PopupResult.
				if (!DoLogin(m_PreLoginData))
				{
					CCCPopupRequester.ShowError("NetworkProblems",
                            CDralaviaLocaManager.GetInstance().Get(60010),
                            CDralaviaLocaManager.GetInstance().Get(60000),
                            PopupResult);
				}
				m_PreLoginData = null;
			}
			else if (m_ServerListRequest != null && m_ServerListRequest.isDone)
			{
				CDralaviaStopWatch.Stop("BeginCreateServerlist");
				// A transport error on the request is handled the same way as an offline server
				// list.
				if (m_ServerListRequest.error != null)
				{
					CDralaviaDebug.LogError("m_ServerListRequest.error: " + m_ServerListRequest.error);
					if (m_PreLoginCallback != null)
						m_PreLoginCallback(EServersStatus.OFFLINE);
					CCCPopupRequester.ShowError("ServerOffline",
                            CDralaviaLocaManager.GetInstance().Get(1),
                            CDralaviaLocaManager.GetInstance().Get(2),
                            PopupResult);

					ResetLoginStateAndPreLoginData();
				}
				else
				{
					EServersStatus serverStatus = ParseServerListRequest(m_ServerListRequest);
					// A MESSAGE status needs both a title and a text. Example: the status line
					// "Hello:message" gives m_ServerMessage ["Hello"] with Length 1, so it is
					// shown as maintenance instead.
					if (serverStatus == EServersStatus.MESSAGE && (m_ServerMessage == null || m_ServerMessage.Length < 2 || string.IsNullOrEmpty(m_ServerMessage[0]) || string.IsNullOrEmpty(m_ServerMessage[1])))
					{
						serverStatus = EServersStatus.MAINTENANCE;
					}
					// Disposed before branching, so every outcome below releases the request.
					DisposeServerListRequest();
					if (serverStatus == EServersStatus.MAINTENANCE)
					{
						if (m_PreLoginCallback != null)
							m_PreLoginCallback(serverStatus);
						CDralaviaDebug.LogError("EServersStatus.MAINTENANCE");
                        CCCPopupRequester.ShowError("ServerMaintenance",
                            CDralaviaLocaManager.GetInstance().Get(3),
                            CDralaviaLocaManager.GetInstance().Get(4),
                            PopupResult);
						ResetLoginStateAndPreLoginData();
					}
					else if (serverStatus == EServersStatus.OFFLINE)
					{
						if (m_PreLoginCallback != null)
							m_PreLoginCallback(serverStatus);
						CDralaviaDebug.LogError("EServersStatus.OFFLINE");

                        CCCPopupRequester.ShowError("ServerOffline",
                            CDralaviaLocaManager.GetInstance().Get(1),
                            CDralaviaLocaManager.GetInstance().Get(2),
                            PopupResult);

						ResetLoginStateAndPreLoginData();
					}
					else if (serverStatus == EServersStatus.MESSAGE)
					{
						if (m_PreLoginCallback != null)
							m_PreLoginCallback(serverStatus);
						CDralaviaDebug.LogError("EServersStatus.MESSAGE");

                        CCCPopupRequester.ShowError("ServerMessage",
                            m_ServerMessage[0],
                            m_ServerMessage[1],
                            PopupResult);

						ResetLoginStateAndPreLoginData();
					}
					else if (m_PreLoginData != null)
					{
						if (m_PreLoginCallback != null)
							m_PreLoginCallback(EServersStatus.ONLINE);
						if (!DoLogin(m_PreLoginData))
						{
                            CCCPopupRequester.ShowError("NetworkProblems",
                                CDralaviaLocaManager.GetInstance().Get(60010),
                                CDralaviaLocaManager.GetInstance().Get(60000),
                                PopupResult);
						}
						m_PreLoginData = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Falls back to the failed state carried by the pending request, or else to the
	/// registration-based default. It then drops the pending request and the pre-login callback, so
	/// the next login starts without them.
	/// </summary>
	private void ResetLoginStateAndPreLoginData()
	{
		CDralaviaDebug.Log("ResetLoginStateAndPreLoginData()");
		if (m_PreLoginData != null)
			ChangeLoginState(m_PreLoginData.m_eFailedState);
		else if (CCCMemoryDB.IsRegistered)
			ChangeLoginState(CCELoginState.LOGGED_OUT);
		else
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
		m_PreLoginCallback = null;
		m_PreLoginData = null;
	}

	/// <summary>
	/// Shown when a version reply carries user infos, using the fatal variant of the popup.
	/// </summary>
	internal void ShowServiceTerminatedMessage()
	{
		CCCPopupRequester.ShowFatalError("ServiceTerminated",
                    CDralaviaLocaManager.GetInstance().Get(1),
                    CDralaviaLocaManager.GetInstance().Get(65));
	}

	/// <summary>
	/// One entry per line, each split at its last ':'. The first line is "text:status", where
	/// status is online, message, maintenance or offline in any case; every later line is
	/// "address:port". Example: "A;;B:message\nhost:9000" yields MESSAGE, message ["A","B"] and one
	/// server, host:9000.
	/// </summary>
	private EServersStatus ParseServerListRequest(WWW _ServerListRequest)
	{
		string response = _ServerListRequest.text;
		EServersStatus eStatus = EServersStatus.NOT_SET;
		// The list is rebuilt on every parse, so a failed parse can leave it holding the entries
		// read before the bad line.
		m_ServerList.Clear();
		try
		{
			string[] lines = response.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < lines.Length; i++)
			{
				// Splitting at the last colon keeps colons inside the message text. A line with no
				// colon gives -1, Substring throws, and the catch below handles it.
				int p = lines[i].LastIndexOf(':');
				string[] data = new string[2] { lines[i].Substring(0, p), lines[i].Substring(p + 1) };
				if (i == 0)
				{
					CDralaviaDebug.Log("ServerStatus: " + data[1]);
					// "online" is tested on its own before the chain below; an unknown status
					// leaves NOT_SET.
					if (data[1].ToLowerInvariant() == "online")
						eStatus = EServersStatus.ONLINE;

					if (data[1].ToLowerInvariant() == "message")
					{
						m_ServerMessage = data[0].Split(new string[]{ ";;" }, StringSplitOptions.None);
						eStatus = EServersStatus.MESSAGE;
					}
					else if (data[1].ToLowerInvariant() == "maintenance")
						eStatus = EServersStatus.MAINTENANCE;
					else if (data[1].ToLowerInvariant() == "offline")
						eStatus = EServersStatus.OFFLINE;
				}
				else
				{
					m_ServerList.Add(new CServerInfo(data));
				}
			}
		}
		catch (System.Exception e)
		{
			CDralaviaDebug.LogError("Could not parse serverlist from answer: " + response + " Exception: " + e);
			eStatus = EServersStatus.ERROR;
		}
		// The list passes through the Shuffle extension on every path, including after an error,
		// before SetCurrentServer indexes it.
		m_ServerList.Shuffle<CServerInfo>();
		return eStatus;
	}

	/// <summary>
	/// Disposes the WWW and nulls the field, so the pre-login checks in OnUpdateManager see no
	/// pending request.
	/// </summary>
	private void DisposeServerListRequest()
	{
		if (m_ServerListRequest != null)
		{
			m_ServerListRequest.Dispose();
			m_ServerListRequest = null;
		}
	}
    
    /// <summary>
    /// Returns to NOT_RECOGNIZED whatever the registration, and builds a new staging player from
    /// the last stored name, dropping staged credentials and reply data.
    /// </summary>
    public void Reset()
    {
        ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
		m_tmpLocalPlayer = new CCCBasePlayer();
		m_tmpLocalPlayer.Name = CCCMemoryDB.LastPlayer.Name;
    }

	/// <summary>
	/// Gets the current login state.
	/// </summary>
	/// <returns>The state.</returns>
	public CCELoginState GetState()
	{
		return this.m_LoginState;
	}

	/// <summary>
	/// Creates the temp account.
	/// </summary>
	/// <returns><c>true</c>, if temp account was created, <c>false</c> otherwise.</returns>
	/// <param name="callback">Callback.</param>
	public bool CreateTempAccount(OnTempAccountCreatedDelegate callback)
	{
		CDralaviaStopWatch.Start("StartLogin");
		CDralaviaDebug.Log("CreateTempAccount");
		// A wrong starting state is only logged; the account is created anyway.
		if (m_LoginState != CCELoginState.NOT_RECOGNIZED)
			CDralaviaDebug.LogError("CCCLoginManager.CreateTempAccount called, but state is: " + m_LoginState);

		// The name uses System.Random and the password uses NextSecureInt. Both numbers are
		// non-negative, giving values such as "temp123" and "pw2147483643".
		System.Random rnd = new System.Random();
		string accName = "temp" + rnd.Next();
		string accPass = "pw" + NextSecureInt();

		// store data for re-login
		m_tempCreateCallback = callback;
		m_tmpLocalPlayer.TempAccountName = accName;
		m_tmpLocalPlayer.Password = accPass;
		m_tmpLocalPlayer.LoginMethod = CCELoginMethod.NONE;
		m_tmpLocalPlayer.Email = string.Empty;

		// registerNewUser is true, so DoLogin asks the connection manager to register this name
		// and password. The method always returns true, because the real outcome reaches the
		// callback later.
		DoPreLogin(accName, accPass, true, CCELoginState.CREATING_TEMP_ACCOUNT);
		return true;
	}

	/// <summary>
	/// Draws four random bytes, reads them as an Int32 and masks off the sign bit, so the result
	/// lies in 0..int.MaxValue. Example: on a little-endian platform, bytes FB FF FF FF read as -5,
	/// and -5 &amp; int.MaxValue is 2147483643.
	/// </summary>
	private static int NextSecureInt()
	{
		byte[] bytes = new byte[4];
		new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(bytes);
		return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
	}

	/// <summary>
	/// Dos the temp account login.
	/// </summary>
	/// <param name="accountName">Account name.</param>
	/// <param name="accountPassword">Account password.</param>
	/// <param name="callback">Callback.</param>
	public void DoTempAccountLogin(string accountName, string accountPassword, OnTempAccountLoginDoneDelegate callback)
	{
		CDralaviaStopWatch.Start("StartLogin");
		CDralaviaDebug.Log("DoTempAccountLogin");
		// A state other than LOGGED_OUT is only logged; the login proceeds anyway.
		if (m_LoginState != CCELoginState.LOGGED_OUT)
			CDralaviaDebug.LogError("CCCLoginManager.DoTempAccountLogin called, but state is: " + m_LoginState);

		// store data for re-login
		m_tempLoginCallback = callback;
		// The login method stays NONE when OnSuccessfulLogin copies it to the local player.
		// TryReconnect reads that value from the memory DB to choose a temp-account login.
		m_tmpLocalPlayer.TempAccountName = accountName;
		m_tmpLocalPlayer.Password = accountPassword;
		m_tmpLocalPlayer.LoginMethod = CCELoginMethod.NONE;
		m_tmpLocalPlayer.Email = string.Empty;

		DoPreLogin(accountName, accountPassword, false, CCELoginState.TRYING_TEMP_LOGIN);
	}

	/// <summary>
	/// Changes the username.
	/// </summary>
	/// <returns><c>true</c>, if username was changed, <c>false</c> otherwise.</returns>
	/// <param name="newCommonName">New common name.</param>
	/// <param name="callback">Callback.</param>
	public bool ChangeUsername(string newCommonName, OnUsernameChangedDelegate callback)
	{
		// store data for reply
		m_usernameChangedCallback = callback;
		// Only the request is sent here. The name is applied when the -22 reply arrives with
		// ResultCode.NONE, and the callback receives the result in either case. The return value
		// is always true.
		m_tmpNewCommonName = newCommonName;

		// send request
		CCCCheckUsernameRequest req = new CCCCheckUsernameRequest();
		req.CommonName = newCommonName;
		req.Send();

		return true;
	}

	/// <summary>
	/// Changes the login credentials.
	/// </summary>
	/// <returns><c>true</c>, if login credentials was changed, <c>false</c> otherwise.</returns>
	/// <param name="newUsername">New username.</param>
	/// <param name="newPassword">New password.</param>
	/// <param name="newMethod">New method. HAS TO DIFFER FROM CURRENT ONE!</param>
	/// <param name="callback">Callback.</param>
	public bool ChangeLoginCredentials(string newUsername, string newPassword, CCELoginMethod newMethod, OnLoginCredentialsChangedDelegate callback)
	{
		// The new method is only kept locally, not sent. On a -26 reply with ErrorCode.NONE, the
		// stored method and password, plus the new username as email when the method is EMAIL, are
		// written to the local player. The return value is always true.
		CCCChangeLoginCredentialsRequest req = new CCCChangeLoginCredentialsRequest();

		req.NewPassword = newPassword;
		req.NewUsername = newUsername;
		req.Send();
		m_tmpNewUsername = newUsername;
		m_tmpNewPassword = newPassword;
		m_tmpNewMethod = newMethod;

		// store data for reply
		m_credentialsCallback = callback;

		return true;
	}

	/// <summary>
	/// Tries to login with the given username and password.
	/// </summary>
	/// <param name="email">Email.</param>
	/// <param name="password">Password.</param>
	/// <param name="callback">Callback.</param>
	public void DoEmailLogin(string email, string password, OnEmailLoginDoneDelegate callback)
	{
		CDralaviaStopWatch.Start("StartLogin");
		CDralaviaDebug.Log("DoEmailLogin");
		// Expected from NOT_RECOGNIZED or LOGGED_OUT; any other state is only logged.
		if ((m_LoginState != CCELoginState.NOT_RECOGNIZED) && (m_LoginState != CCELoginState.LOGGED_OUT))
			CDralaviaDebug.LogError("CCCLoginManager.DoEmailLogin called, but state is: " + m_LoginState);

		// store data for re-login
		m_loginCallback = callback;
		m_tmpLocalPlayer.Email = email;
		m_tmpLocalPlayer.Password = password;
		m_tmpLocalPlayer.LoginMethod = CCELoginMethod.EMAIL;

		// The email is used as the connection username.
		DoPreLogin(email, password, false, CCELoginState.TRYING_LOGIN);
	}

	/// <summary>
	/// request new password on server via email 
	/// </summary>
	/// <param name="email"></param>
	/// <param name="callback"></param>
	public void DoPasswordForgottenRequest(string email, OnPasswordForgottonDoneDelegate callback)
	{
		// Wanted and failed states are both the registration-based idle state, so the login state
		// never enters a trying state. The reset flag goes to Connect and turns off registration
		// in DoLogin.
		CCELoginState state;
		if(CCCMemoryDB.IsRegistered)
			state = CCELoginState.LOGGED_OUT;
		else
			state = CCELoginState.NOT_RECOGNIZED;
		DoPreLogin(email, string.Empty, false, true, state, state);
	}

	/// <summary>
	/// Logs out permanently.
	/// </summary>
	public void LogoutPermanently()
	{
		LogoutPermanently(true);
	}

	/// <summary>
	/// Clears persisted data by overwriting it with an empty array, then reloads the memory DB and
	/// resets the staging player. With _ResetLogics false the current menu logic is kept; the
	/// failed-password paths in OnLoginReply use that form.
	/// </summary>
	public void LogoutPermanently(bool _ResetLogics)
	{
		m_LastVersionCheckReply = null;
		CDralaviaDebug.LogWarning("Logout permanently");
		RemoveManagers();
		CConnectionManager.Instance.Disconnect();
		CCCLocalDataStorage.Instance.OverwriteCompleteData(new Byte[0]);

		CCCMemoryDB.LoadFromFile();
		Reset();
		if(_ResetLogics)
		{
			CLogicManager.Instance.RemoveAllLogics();
			CLogicManager.Instance.AddLogic<CCCMenuMainOld>(new CCCMenuMainOldParams(false));
		}
	}

	/// <summary>
	/// Resets all progress, which results in a totally new player.
	/// </summary>
	public void ResetProgressAndLogout()
	{
		// No local state changes here. A -24 plugin message, whenever it arrives, calls
		// LogoutPermanently.
		CCCResetCompleteProgressRequest reset = new CCCResetCompleteProgressRequest();
		reset.Send();
	}

	/// <summary>
	/// Registered with the ConnectionManager to be notified of loss of connection.
	/// </summary>
	void _ConnectionLostHandler()
	{
		// Called by the connection manager. Manager updates are re-enabled in case OnTimeSyncLost
		// paused them, then the fatal flag decides between FatalDisconnect and the game's own loss
		// handler.
		m_LastVersionCheckReply = null;
		if (CTimeManager.Instance != null)
		{
			CTimeManager.Instance.SynchronizationLost();
		}
		CDralaviaMasterManager.Instance.EnableUpdateForAllManagers(true);
		CDralaviaMasterManager.Instance.EnableLateUpdateForAllManagers(true);
		if(m_WaitForFatalDisconnect)
		{
			FatalDisconnect();
			// Cleared after FatalDisconnect, so each arming makes only one loss fatal.
			m_WaitForFatalDisconnect = false;
		}
		else
		{
			CGameManager.ConnectionLostHandler();
		}
	}

	/// <summary>
	/// Marks network problems, moves to LOGGED_OUT and sets the reconnect flag. LOGGED_OUT is what
	/// lets the countdown in OnUpdateManager run.
	/// </summary>
	public void ConnectionLostHandler()
	{
		m_LastVersionCheckReply = null;
		NetworkProblems = true;
		ChangeLoginState(CCELoginState.LOGGED_OUT);
		CConnectionManager.Instance.Disconnect();
		m_bTryReconnect = true;
		CDralaviaMasterManager.Instance.EnableUpdateForAllManagers(true);
		CDralaviaMasterManager.Instance.EnableLateUpdateForAllManagers(true);
		return;
	}

	/// <summary>
	/// Acts only once the timer is below zero, unless forced. Credentials come from
	/// CCCMemoryDB.LastPlayer, not from a pending request. Method NONE uses the temp account and
	/// any other method uses the email login; both report to OnReconnect.
	/// </summary>
	void TryReconnect(bool _Force)
	{
		if (m_fReconnectTimer < 0.0f || _Force)
		{
			CDralaviaDebug.LogWarning("TryReconnect");
			m_fReconnectTimer = 3.0f;
			m_ReconnectTries += 1;
			if (CCCMemoryDB.LastPlayer.LoginMethod == CCELoginMethod.NONE)
				Instance.DoTempAccountLogin(CCCMemoryDB.LastPlayer.TempAccountName, CCCMemoryDB.LastPlayer.Password, OnReconnect);
			else
				Instance.DoEmailLogin(CCCMemoryDB.LastPlayer.Email, CCCMemoryDB.LastPlayer.Password, OnReconnect);
		}
	}

	/// <summary>
	/// A negative answer calls FatalDisconnect, which shows this same popup with this callback
	/// again. Each negative answer therefore repeats the return to the start screen until the user
	/// confirms.
	/// </summary>
	void PopupResult(bool _bOk)
	{
		if (!_bOk) {
						FatalDisconnect ();
				}
	}

	/// <summary>
	/// loads start screen and disconnects
	/// </summary>
	public void FatalDisconnect()
	{
		// Resets to the start screen first, then shows the network problems popup over the new
		// main menu.
		BackToStartscreen();
		CCCPopupRequester.ShowError("NetworkProblems",
                CDralaviaLocaManager.GetInstance().Get(60010),
                CDralaviaLocaManager.GetInstance().Get(60000),
                PopupResult);
	}

	/// <summary>
	/// Remove managers unload game, show mainscreen
	/// </summary>
	private void BackToStartscreen()
	{
		// Reconnecting stops and time scale is restored before managers and the connection are
		// torn down. The logic manager is unblocked before logics are replaced, so the new main
		// menu gets events. The server startup time is reset so the next version check records a
		// fresh value.
		CDralaviaDebug.LogError("Fatal Disconnect -> back to main Screen");

		m_bTryReconnect = false;
		Time.timeScale = 1f;
		RemoveManagers();
		CConnectionManager.Instance.Disconnect();
		GC.Collect();

		if (CCCMemoryDB.IsRegistered)
		{
			ChangeLoginState(CCELoginState.LOGGED_OUT);
		}
		else
		{
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
		}

		// in case the GameLogic was still blocking we unblock it now, so the new MenuMain will receive events/updates
		CLogicManager.Instance.BlockManager(false);
		CLogicManager.Instance.RemoveAllLogics();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		CLogicManager.Instance.AddLogic<CCCMenuMainOld>(new CCCMenuMainOldParams(false));
		m_ServerStartupTime = 0;
		CDralaviaMasterManager.Instance.EnableUpdateForAllManagers(true);
		CDralaviaMasterManager.Instance.EnableLateUpdateForAllManagers(true);
	}

	/// <summary>
	/// In case of reconnect after connection lost/fatal error, this method will be called by the login procedure
	/// </summary>
	/// <param name="_bSuccess"></param>
	public void OnReconnect(bool _bSuccess)
	{
		// On success the reconnect flag is cleared and the main menu, if present, is told about
		// the login. A failure is only logged.
		if (_bSuccess)
		{
            m_bTryReconnect = false;
            if (CCCMenuMainOld.Instance != null)
            {
                CCCMenuMainOld.Instance.OnSuccessfulLogin();
            }
		}

		else
			CDralaviaDebug.LogError("OnReconnect() failed");
	}

	/// <summary>
	/// Registered with the ConnectionManager to receive messages for this plugin.
	/// </summary>
	/// <param name="msg">The message.</param>
	void PluginMessageHandler(CPluginMessage msg)
	{
		// login manager plugin
		if (msg.m_PluginId != 101)
			return;

		// FirstLoginRequest replied
		if (msg.m_Type == -20)
		{
			// Type -20 answers the first-login request. For a new account, the server-given name
			// goes to the staging player and the game's player name is blanked, so
			// OnSuccessfulLogin takes the staged name. Coupon data is copied, with the code only
			// when the coupon is reached, and then user info is requested.
			CDralaviaStopWatch.Stop("FirstLoginRequest");
			CCCFirstLoginReply_V2 reply = (CCCFirstLoginReply_V2)msg;
			if (!reply.AlreadyRegisterd)
			{
				m_tmpLocalPlayer.Name = reply.NewCommonName;
				CGameManager.Instance.LocalPlayerName = string.Empty;
				m_bIsNewAccount = true;
			}

			CDralaviaDebug.LogWarning("FirstLogin: " + reply.FirstLogin);

			m_tmpLocalPlayer.FirstLogin = reply.FirstLogin;

			//HANDLE COUPONS
			CCCBasePlayerCouponData coupon = new CCCBasePlayerCouponData();
			coupon.IsCouponUser = reply.IsCouponUser;
			if (coupon.IsCouponUser)
			{
				coupon.Level = reply.CouponLevel;
				coupon.Value = reply.CouponValue;
				coupon.ExpiryDate = reply.CouponExpiryDate;
				coupon.Reached = reply.CouponReached;
				if (coupon.Reached)
				{
					coupon.Code = reply.CouponCode;
				}
			}
			CGameManager.Instance.LocalPlayerCouponData = coupon;

			RequestUserInfo();
		}

		// GetUserInfoRequest replied
		if (msg.m_Type == -107)
		{
			// Type -107: only replies tagged 255, the tag set by RequestUserInfo, continue the
			// login. Honour is read from this user's own entry before synchronization starts.
			CDralaviaStopWatch.Stop("RequestUserInfo");
			CCCGetUserInfoReply reply = (CCCGetUserInfoReply)msg;
			if (reply.m_RequestIdentifier == 255)
			{
				m_tmpLocalPlayer.Honour = reply.m_UserInfo[CConnectionManager.Instance.OwnUserId()].Honour;
				HandleSynchronization(m_tmpReply);
			}
		}

		// VersionCheckRequest replied
		if (msg.m_Type == -88)
		{
			// Type -88 answers the version check. A reply arriving while the stored startup time
			// is 0 records the server's startup time. A later reply with a different value means
			// the server restarted and forces a fatal disconnect.
			CDralaviaStopWatch.Stop("CheckVersion");
			CCCPMVersionCheckReply_V2 reply = (CCCPMVersionCheckReply_V2)msg;
			m_LastVersionCheckReply = reply;
			if (m_ServerStartupTime != 0)
			{
				if (reply.m_ServerStartupTime != m_ServerStartupTime)
				{
					TriggerFatalDisconnect();
					return;
				}
			}
			else
			{
				m_ServerStartupTime = reply.m_ServerStartupTime;
			}
			// Up to date, right platform and empty user infos continue the chain. XML files are
			// updated, then date and time are requested, then the first-login request is sent with
			// the locale country; each step starts inside the previous step's callback.
			if (reply.m_IsUpToDate && (!reply.m_IsWrongPlatform))
			{
				if (reply.m_UserInfos == null || reply.m_UserInfos == string.Empty)
				{
					CGameManager.Instance.LocalPlayer.Id = CConnectionManager.Instance.OwnUserId();
					CDralaviaStopWatch.Start("UpdateFiles");
					CCCFileManager.Instance.UpdateFiles(CCCGlobals.XmlFiles, delegate(bool success)
					{
						CDralaviaStopWatch.Stop("UpdateFiles");
						CDralaviaStopWatch.Start("RequestDatetime");
						CTimeManager.Instance.RequestDateTime(delegate
						{
							CDralaviaStopWatch.Stop("RequestDatetime");
							CDralaviaStopWatch.Start("FirstLoginRequest");
							CCCFirstLoginRequest_V2 loginReq = new CCCFirstLoginRequest_V2();
							m_tmpLocalPlayer.Country = CDralaviaLocaManager.GetCountryCode();
							loginReq.LanguageCode = m_tmpLocalPlayer.Country;
							loginReq.Send();
						});
					});
				}
				else
				{
					// A non-empty user info string ends the login with SERVICE_TERMINATED.
					ChangeLoginState(CCELoginState.SERVICE_TERMINATED);
					ShowServiceTerminatedMessage();
				}
			}
			else
			{
				// The state is captured before it is overwritten, so the matching pending callback
				// can be told of the failure. A wrong platform takes precedence over a needed
				// update.
				CCELoginState eCurrentState = m_LoginState;
				CCCLoadingScreenManager.HideScreen();
				if (reply.m_IsWrongPlatform)
				{
					ChangeLoginState(CCELoginState.WRONG_PLATFORM);
				}
				else
				{
					ChangeLoginState(CCELoginState.NEED_UPDATE);
				}

				if (eCurrentState == CCELoginState.CREATING_TEMP_ACCOUNT && m_tempCreateCallback != null)
				{
					m_tempCreateCallback(false);
					m_tempCreateCallback = null;
				}
				else if (eCurrentState == CCELoginState.TRYING_TEMP_LOGIN && m_tempLoginCallback != null)
				{
					m_tempLoginCallback(false);
					m_tempLoginCallback = null;
				}
				else if (eCurrentState == CCELoginState.TRYING_LOGIN && m_loginCallback != null)
				{
					m_loginCallback(false);
					m_loginCallback = null;
				}
				else
				{
					CDralaviaDebug.LogError("Invalid combination: LoginState=" + m_LoginState + "; and version request");
				}
			}
		}

		// logout
		if (msg.m_Type == -24)
		{
			// Type -24 logs out permanently and resets the menu logics.
			LogoutPermanently();
		}

		// ChangeLoginCredentialsRequest replied
		if (msg.m_Type == -26)
		{
			CCCChangeLoginCredentialsReply reply = (CCCChangeLoginCredentialsReply)msg;
			// Local credentials change only when the server reports ErrorCode.NONE. For EMAIL, the
			// KPI entry is written with the old email before the new username replaces it.
			if (reply.Error == CCCChangeLoginCredentialsReply.ErrorCode.NONE)
			{
				//nur ändern wenn auch erfolgreich!
				CGameManager.Instance.LocalPlayer.LoginMethod = m_tmpNewMethod;
				CGameManager.Instance.LocalPlayer.Password = m_tmpNewPassword;
				if (m_tmpNewMethod == CCELoginMethod.EMAIL)
				{
					if (CCCKPIManager.Instance != null)
					{
						CCCKPIManager.Instance.AddAccountUpdate(CGameManager.Instance.LocalPlayer, CGameManager.Instance.LocalPlayer.Email, m_tmpNewUsername, string.Empty, string.Empty);
					}
					CGameManager.Instance.LocalPlayer.Email = m_tmpNewUsername;
				}
				// Marks the local player dirty so the memory DB persists the change.
				CCCMemoryDB.Dirty |= DirtyFlags.LOCALPLAYER;
			}
			if (m_credentialsCallback != null)
			{
				m_credentialsCallback(reply.Error);
				m_credentialsCallback = null;
			}
		}

		// CheckUsernameRequest replied
		if (msg.m_Type == -22)
		{
			CCCCheckUsernameReply reply = (CCCCheckUsernameReply)msg;

			// On success the new name is applied, synced to the server, marked dirty, and the
			// player info UI is refreshed. The stored name is cleared in both cases before the
			// callback runs.
			if (reply.Result == CCCCheckUsernameReply.ResultCode.NONE)
			{
				if (CCCKPIManager.Instance != null)
				{
					CCCKPIManager.Instance.AddAccountUpdate(CGameManager.Instance.LocalPlayer, string.Empty, string.Empty, CGameManager.Instance.LocalPlayerName, m_tmpNewCommonName);
				}
				CGameManager.Instance.LocalPlayerName = m_tmpNewCommonName;
				CGameManager.Instance.SyncPlayerInfoWithServer();
				CCCMemoryDB.Dirty |= DirtyFlags.LOCALPLAYER;
				var playerInfoLogic = CLogicManager.Instance.GetLogic<CCCMenuPlayerInfoLogic>();
				if (playerInfoLogic != null)
				{
					playerInfoLogic.refreshUI();
				}
			}
			else
			{
				CDralaviaDebug.LogError("CHECK_USERNAME_REPLY: " + reply.Result);
			}
			m_tmpNewCommonName = null;
			if (m_usernameChangedCallback != null)
			{
				m_usernameChangedCallback(reply.Result);
			}
		}
	}

	/// <summary>
	/// Arms the fatal flag before disconnecting, then calls the loss handler directly.
	/// FatalDisconnect therefore runs now and the flag is cleared again.
	/// </summary>
	internal void TriggerFatalDisconnect()
	{
		CCCLoadingScreenManager.HideScreen();
		m_WaitForFatalDisconnect = true;
		CConnectionManager.Instance.Disconnect();
		_ConnectionLostHandler();
	}

	/// <summary>
	/// Saves even when saving is currently disallowed, then restores the previous SaveAllowed
	/// value.
	/// </summary>
	private void SaveInitial()
	{
		CDralaviaDebug.Log("Saving essential savegame");
		bool prevSaveAllowed = CCCMemoryDB.SaveAllowed;
		CCCMemoryDB.SaveAllowed = true;
		CCCMemoryDB.SaveIntoFile();
		CCCMemoryDB.SaveAllowed = prevSaveAllowed;
	}

	/// <summary>
	/// Handles the login response.
	/// </summary>
	/// <param name="reply">The response.</param>
	void OnLoginReply(MinoMex.Server.NetCmdLoginReply reply)
	{
		// Every reply clears the network-problem and reconnect flags, whatever the result code.
		NetworkProblems = false;
		m_bTryReconnect = false;

		CDralaviaStopWatch.Stop("DoLogin");
		CDralaviaDebug.Log("OnLoginReply: LoginState:" + m_LoginState + " Result: " + reply.m_result);
		// Results 0 and 7 both remember the reply and continue with the version check. Result 0
		// also records this server as preferred for the next SetCurrentServer.
		if (reply.m_result == 0) // ok
		{
			m_ReconnectTries = 0;
			// CHECK VERSION
			m_tmpReply = reply;
			m_PreferedServer = CConnectionManager.Instance.ServerAddress;
			m_PreferedPort = CConnectionManager.Instance.ServerPort;
			CheckVersion();
		}
		else if (reply.m_result == 6 && m_LoginState == CCELoginState.CREATING_TEMP_ACCOUNT) // denied
		{
			// Result 6 is handled only while creating a temp account; in other states it falls
			// through to the final error log.
			if (m_tempCreateCallback != null)
			{
				m_tempCreateCallback(false);
				m_tempCreateCallback = null;
			}
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
		}
		else if (reply.m_result == 1 && m_LoginState == CCELoginState.TRYING_TEMP_LOGIN) // password invalid
		{
			// For result 1 the pending callback fails, and LogoutPermanently(false) wipes stored
			// data while keeping the current menu.
			if (m_tempLoginCallback != null)
			{
				m_tempLoginCallback(false);
				m_tempLoginCallback = null;
			}
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
			LogoutPermanently(false);
		}
		else if (reply.m_result == 1 && m_LoginState == CCELoginState.TRYING_LOGIN) // password invalid
		{
			if (m_loginCallback != null)
			{
				m_loginCallback(false);
				m_loginCallback = null;
			}
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
			LogoutPermanently(false);
		}
		else if (reply.m_result == 7) // temp password used
		{
			m_ReconnectTries = 0;
			// CHECK VERSION
			m_tmpReply = reply;
			m_TempPasswordUsed = true;
			CheckVersion();
		}
		else if (reply.m_result == 2) // user blocked
		{
			// Without a main menu logic the game goes back to the start screen. With one, the
			// profile logic is cancelled, reconnecting stops, an info popup built with the user id
			// is shown, and the state ends at LOGGED_OUT.
			CDralaviaDebug.Log("Login: User blocked!");
			CCCLoadingScreenManager.HideScreen();
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
			CCCMenuMainOld main = CLogicManager.Instance.GetLogic<CCCMenuMainOld>();
			// we can not show profile context from within a profile context reconnect sequence, so we set the game to how it was at application start
			if (main == null)
			{
				// Profile menu will dissapear after profile logic has been canceled
				BackToStartscreen();
			}
			else
			{
				// we are still on the profile screen, which is reused as context. The logic will be canceled first.
				CCCMenuProfile profile = CLogicManager.Instance.GetLogic<CCCMenuProfile>();
				if (profile != null)
				{
					profile.ChangeLogic(false, false, false, false);
				}
				m_bTryReconnect = false;
				CCCPopupRequester.ShowInfo("UserBlocked", CDralaviaLocaManager.GetInstance().Get(13), CDralaviaLocaManager.GetInstance().Get(14, reply.m_userId));
				ChangeLoginState(CCELoginState.LOGGED_OUT);
			}
		}
		else if (reply.m_result == 3) // server full
		{
			// The index moves to the next list entry, and a forced reconnect follows while
			// m_ReconnectTries is at most 3. Starting from 0, four successive full replies raise
			// it to 1, 2, 3 and 4, and the fifth stops.
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
			m_ServerIdx += 1;
			if (m_ReconnectTries <= 3)
			{
				CDralaviaDebug.LogWarning("Server was full trying reconnect to other server");
				TryReconnect(true);		//resolver will take next server out of the list
			}
			else
			{
				CDralaviaDebug.LogWarning("Server was full and every reconnect failed");
			}
		}
		else if (reply.m_result == 4 || reply.m_result == 5) // wrong server address | unreachable
		{
			CDralaviaDebug.LogWarning("Login failure occured" + m_LoginState + "; FailureCode: " + reply.m_result);
			// Codes 4 and 5 fail whichever login callback matches the current state; temp account
			// creation gets no callback on this path.
			if (m_LoginState == CCELoginState.TRYING_LOGIN && m_loginCallback != null)
			{
				m_loginCallback(false);
				m_loginCallback = null;
			}
			if (m_LoginState == CCELoginState.TRYING_TEMP_LOGIN && m_tempLoginCallback != null)
			{
				m_tempLoginCallback(false);
				m_tempLoginCallback = null;
			}
			ChangeLoginState(CCELoginState.NOT_RECOGNIZED);
		}
		else
		{
			CDralaviaDebug.LogError("Invalid combination: LoginState=" + m_LoginState + "; FailureCode: " + reply.m_result);
		}
	}

	/// <summary>
	/// Saves the successful login locally and registers.
	/// </summary>
	void OnSuccessfulLogin(MinoMex.Server.NetCmdLoginReply reply)
	{
		// Runs at the end of the login chain. The previous state is kept so the matching callback
		// can still be chosen after the state becomes LOGGED_IN.
		CCCLocalDataStorage.Instance.SavegameOk = true;
		CCELoginState prevState = m_LoginState;
		ChangeLoginState(CCELoginState.LOGGED_IN);
		NetworkProblems = false;

		CConnectionManager.Instance.SendGameInfoRequest(true);

		CCCMemoryDB.IsRegistered = true;

		bool isNewUser = false;
		// A missing last player, or one with id 0 or below, counts as new for the KPI sign-in,
		// starting balance and level-up events.
		if (CCCMemoryDB.LastPlayer == null || CCCMemoryDB.LastPlayer.Id <= 0)
			isNewUser = true;
		// The local player is taken from the memory DB's last player. Id, email, method, temp
		// name, password, honour and first-login flag are then set from the reply and the staging
		// player; country and name are set only when empty.
		CGameManager.Instance.LocalPlayer = CCCMemoryDB.LastPlayer;
		CGameManager.Instance.LocalPlayer.Id = reply.m_userId;
		CGameManager.Instance.LocalPlayer.Email = m_tmpLocalPlayer.Email;
		if (CGameManager.Instance.LocalPlayer.Country == null || CGameManager.Instance.LocalPlayer.Country == string.Empty)
		{
			CGameManager.Instance.LocalPlayer.Country = m_tmpLocalPlayer.Country;
			CDralaviaDebug.Log("Language: " + CGameManager.Instance.LocalPlayer.Country);
		}
			
		CGameManager.Instance.LocalPlayer.FacebookId = m_tmpLocalPlayer.FacebookId;
		CGameManager.Instance.LocalPlayer.LoginMethod = m_tmpLocalPlayer.LoginMethod;
		CGameManager.Instance.LocalPlayer.TempAccountName = m_tmpLocalPlayer.TempAccountName;
		if (CGameManager.Instance.LocalPlayerName == null || CGameManager.Instance.LocalPlayerName == string.Empty)
		{
			CGameManager.Instance.LocalPlayerName = m_tmpLocalPlayer.Name;
		}
		CGameManager.Instance.LocalPlayer.Password = m_tmpLocalPlayer.Password;
		if (CGameManager.Instance.LocalPlayerName == string.Empty || CGameManager.Instance.LocalPlayer == null)
		{
			CGameManager.Instance.LocalPlayerName = CGameManager.Instance.LocalPlayer.Email;
		}
		CGameManager.Instance.LocalPlayer.Honour = m_tmpLocalPlayer.Honour;
		CGameManager.Instance.LocalPlayer.FirstLogin = m_tmpLocalPlayer.FirstLogin;

		CGameManager.Instance.SyncPlayerInfoWithServer();

		CGoogleAnalyticsManager.LogEvent("Client", "LoginSuccesful", CCCAppInfo.BuildNumber, 0L);
		if (CCCKPIManager.Instance != null)
		{
			if (isNewUser)
			{
				CCCKPIManager.Instance.AddSignIn(CGameManager.Instance.LocalPlayer, string.Empty);
				CCCKPIManager.Instance.AddUserBalance("InitUser", CGameManager.Instance.LocalPlayer, CCCBaseConfiguration.Instance.StartMoneyPremium, CCCBaseConfiguration.Instance.StartMoneyIngame, null, null);
			}
			CCCKPIManager.Instance.AddLogin(CGameManager.Instance.LocalPlayer);
			if (isNewUser)
			{
				CCCKPIManager.Instance.AddLevelUp(CGameManager.Instance.LocalPlayer, 0, 1);
			}
			CCCKPIManager.Instance.AddUserBalance("VCM Correction", CGameManager.Instance.LocalPlayer, 0, 0, null, null);
		}
		// Only the callback matching the previous state fires, and the two login kinds also reset
		// the reconnect count. Any other previous state is logged and asserted.
		if (prevState == CCELoginState.CREATING_TEMP_ACCOUNT)
		{
			if (m_tempCreateCallback != null)
			{
				m_tempCreateCallback(true);
				m_tempCreateCallback = null;
			}
		}
		else if (prevState == CCELoginState.TRYING_TEMP_LOGIN)
		{
			if (m_tempLoginCallback != null)
			{
				m_ReconnectTries = 0;
				m_tempLoginCallback(true);
				m_tempLoginCallback = null;
			}
		}
		else if (prevState == CCELoginState.TRYING_LOGIN)
		{
			if (m_loginCallback != null)
			{
				m_ReconnectTries = 0;
				m_loginCallback(true);
				m_loginCallback = null;
			}
		}
		else
		{
			CDralaviaDebug.LogError("Invalid login state: " + prevState + " (only TRYING_LOGIN, CREATING_TEMP_ACCOUNT, TRYING_TEMP_LOGIN are allowed)");
			CDralaviaDebug.Assert(false, "Invalid login state: " + prevState + " (only TRYING_LOGIN, CREATING_TEMP_ACCOUNT, TRYING_TEMP_LOGIN are allowed)");
		}

		// Everything is marked dirty, and a brand-new account is also saved right away.
		CCCMemoryDB.Dirty |= DirtyFlags.ALL;
		if (m_bIsNewAccount)
		{
			SaveInitial();
		}
	}

	private void HandleSynchronization(MinoMex.Server.NetCmdLoginReply reply)
	{
		CDralaviaDebug.Log("HandleSynchronization");
		CDralaviaStopWatch.Start("HandleSynchronization.Init");
		CCCLocalDataStorageSync.Init();
		CDralaviaStopWatch.Stop("CCCLocalDataStorageSync.Init");

		// With a known player id, a healthy local savegame is uploaded first and the server copy
		// loaded after it. A defective savegame or an unknown player skips the upload.
		if ((CCCMemoryDB.LastPlayer != null) && CCCMemoryDB.LastPlayer.Id != 0)
		{
			if (CCCLocalDataStorage.Instance.SavegameOk)
			{
				CDralaviaDebug.Log("SendToServer");
				CDralaviaStopWatch.Start("SendToServer");
				// send local to server
				CCCLocalDataStorageSync.SendToServer(delegate(bool succeeded)
				{
					CDralaviaStopWatch.Stop("SendToServer");
					LoadFromServer();
				}, true);
			}
			else
			{
				CDralaviaDebug.LogError("Savegame is defect. Recovering from server");
				LoadFromServer();
			}
		}
		else
		{
			LoadFromServer();
		}
	}

	private void LoadFromServer()
	{
		CDralaviaStopWatch.Start("LoadFromServer");
		// Completion goes to LoadLocalDataFromServer.
		CCCLocalDataStorageSync.LoadFromServer(LoadLocalDataFromServer);
	}

	/// <summary>
	/// Load local data from server.
	/// </summary>
	/// <param name="successful">If set to <c>true</c> successful.</param>
	/// <returns>The local data from server.</returns>
	private void LoadLocalDataFromServer(bool successful)
	{
		CDralaviaStopWatch.Stop("LoadFromServer");

		// On success the game managers are loaded, first-start data is created if needed, the
		// inventory is initialised and the login is finished. On failure local storage is emptied
		// and reloaded, initial data is always created, and the login is finished the same way.
		if (successful)
		{
			LoadManagers();

			CDralaviaStopWatch.Start("CreateInitialData");
			if(CCCMemoryDB.FirstStart)
			{
				this.CreateInitialData();
			}
			CDralaviaStopWatch.StopAndRemove("CreateInitialData");

			CDralaviaStopWatch.Start("_InitInventory");
			CCCInventoryManager.Instance._InitInventory();
			CDralaviaStopWatch.StopAndRemove("_InitInventory");

			CDralaviaStopWatch.Start("OnSuccessfulLogin");
			OnSuccessfulLogin(m_tmpReply);
			CDralaviaStopWatch.StopAndRemove("OnSuccessfulLogin");
		}
		else
		{
			CDralaviaDebug.LogError("Not successful");

			CCCLocalDataStorage.Instance.OverwriteCompleteData(new Byte[0]);
			CCCLocalDataStorage.Instance.Reload();

			this.CreateInitialData();

			CCCInventoryManager.Instance._InitInventory();

			OnSuccessfulLogin(m_tmpReply);
		}
	}

	private void DoPreLogin(string username, string password, bool registerNewUser, CCELoginState _WantedState)
	{
		// Overload chain: this short form adds no password reset, the middle form derives the
		// failed state from registration, and the full form stores the pending request and starts
		// the server list step.
		DoPreLogin(username, password, registerNewUser, false, _WantedState);
	}


	private void DoPreLogin(string username, string password, bool registerNewUser, bool _ResetPassword, CCELoginState _WantedState)
	{
		CCELoginState failState;
		if(CCCMemoryDB.IsRegistered)
			failState = CCELoginState.LOGGED_OUT;
		else
			failState = CCELoginState.NOT_RECOGNIZED;
		DoPreLogin(username, password, registerNewUser, _ResetPassword, _WantedState, failState);
	}

	private void DoPreLogin(string username, string password, bool registerNewUser, bool _ResetPassword, CCELoginState _WantedState, CCELoginState _FailedState)
	{
		// A newer call replaces any pending request that has not been consumed yet.
		m_PreLoginData = new CPreLoginData(username, password, registerNewUser, _ResetPassword, _WantedState, _FailedState);
		BeginCreateServerlist();
	}

	private bool DoLogin(CPreLoginData _PreLoginData)
	{
		// The password is masked in the log.
		CDralaviaDebug.Log("DoLogin Name:" + _PreLoginData.m_Username + " Pass: ***" + "regNewUser" + _PreLoginData.m_RegisterNewUser + "resetPass" + _PreLoginData.m_ResetPassword);
		CConnectionManager.Instance.Username = _PreLoginData.m_Username;
		CConnectionManager.Instance.Password = _PreLoginData.m_Password;
		// Registration is requested only when no password reset is being made.
		CConnectionManager.Instance.RegisterNewUser = (!_PreLoginData.m_ResetPassword && _PreLoginData.m_RegisterNewUser);
		SetCurrentServer();
		// The validation delegate is created once and reused by later connects.
		if (ai == null)
			ai = CheckCertificate;
		// The return value only says whether the connect started; the reply arrives later in
		// OnLoginReply. On failure, pending callbacks are dropped without being called.
		if (CConnectionManager.Instance.Connect(OnLoginReply, ai, _PreLoginData.m_ResetPassword))
		{
			ChangeLoginState(_PreLoginData.m_eWantedState);
			return true;
		}
		else
		{
			CDralaviaDebug.LogError("DoLogin failed");
			ChangeLoginState(_PreLoginData.m_eFailedState);
			m_tempCreateCallback = null;
			m_loginCallback = null;
			m_tempLoginCallback = null;
			return false;
		}
	}

	/// <summary>
	/// Sets the current server. advances to the next serverlist index and handles wrapping.
	/// </summary>
	private void SetCurrentServer()
	{
		// With an empty list the connection manager keeps its current server. Example: with 3
		// servers, index 3 wraps to 0. At index 0 the preferred address and port win if the list
		// contains them; with several matches, the last match is used.
		if ((m_ServerList != null) && (m_ServerList.Count > 0))
		{
			if (m_ServerIdx >= m_ServerList.Count)
				m_ServerIdx = 0;
			int i = m_ServerIdx;
			if ((m_ServerIdx == 0) && (m_PreferedServer != string.Empty))
			{
				for (int j = 0; j < m_ServerList.Count; j++)
				{
					if ((m_PreferedServer == m_ServerList[j].m_ServerAddress) && (m_PreferedPort == m_ServerList[j].m_ServerPort))
					{
						i = j;
					}
				}
			}
			CDralaviaDebug.Log("Set Server to: " + m_ServerList[i].m_ServerAddress + ":" + m_ServerList[i].m_ServerPort, CDralaviaLogType.DEPLOY);
			CConnectionManager.Instance.ServerAddress = m_ServerList[i].m_ServerAddress;
			CConnectionManager.Instance.ServerPort = m_ServerList[i].m_ServerPort;
		}
	}

	public static bool CheckCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
	{
		CDralaviaDebug.LogWarning("Issuer: " + certificate.Issuer + " " + certificate.GetPublicKeyString() + "\nChain: " + chain + "\nErrors: " + sslPolicyErrors);
		// Accepts only when the SSL policy reports no errors; the certificate details are only
		// logged.
		bool accepted = sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		CDralaviaDebug.LogWarning(accepted ? "Accepted" : "Rejected");
		return accepted;
	}

	/// <summary>
	/// Changes the login state to the specified state.
	/// </summary>
	/// <param name="state">New state.</param>
	private void ChangeLoginState(CCELoginState state)
	{
		CDralaviaDebug.Log("CCCLoginManager: Changing state from " + m_LoginState + " to " + state + ".");
		// Every transition is logged, and no transition rules are enforced here.
		m_LoginState = state;
	}

	/// <summary>
	/// Creates the initial data.
	/// </summary>
	private void CreateInitialData()
	{
		CGameManager.Instance.OnFirstStart();
	}

	private void CheckVersion()
	{
		CDralaviaStopWatch.Start("CheckVersion");
		CCCPMVersionCheckRequest_V2 req = new CCCPMVersionCheckRequest_V2();
		req.Platform = CGameManager.GetDevicePlatform();
		// The reply comes back as plugin message -88.
		req.Send();
	}

	private void RequestUserInfo()
	{
		CDralaviaStopWatch.Start("RequestUserInfo");
		CCCGetUserInfoRequest req = new CCCGetUserInfoRequest();
		req.m_Ids = new int[] { CConnectionManager.Instance.OwnUserId() };
		// Tag 255 marks this request, so PluginMessageHandler ignores other user-info replies.
		req.m_RequestIdentifier = 255;
		req.Send();
	}

	private void LoadManagers()
	{
		CDralaviaDebug.Log("CCCLoginManager.LoadManagers");
		CDralaviaStopWatch.Start("LoadManagers");

		// Ensure this function is only called once until managers are removed.
		if(CDralaviaMasterManager.Instance.Get("AttackReportManager") != null)
		{
			return;
		}

		CDralaviaStopWatch.Start("DataManager LoadXmlFiles");

		// XML data and the memory DB are loaded before any manager is added. The local player is
		// assigned after the inventory manager and before the energy manager.
		CCCDataManager.Instance.LoadXmlFiles();
		CDralaviaStopWatch.StopAndRemove("DataManager LoadXmlFiles");

		CDralaviaStopWatch.Start("MemoryDB LoadFromFile");
		CCCMemoryDB.LoadFromFile();
		CDralaviaStopWatch.StopAndRemove("MemoryDB LoadFromFile");

		CDralaviaMasterManager.Instance.AddManager<CCCAttackReportManager>("AttackReportManager");
		CDralaviaMasterManager.Instance.AddManager<CCCAchievementManager>("AchievementManager");
		CDralaviaMasterManager.Instance.AddManager<CDevManager>("DevManager");
		CDralaviaMasterManager.Instance.Get<CDevManager>().EnableFpsText = CCCGlobals.bGeneralShowDebugInfos;
		CDralaviaMasterManager.Instance.AddManager<CCCFortressManager>("FortressManager");
		CDralaviaMasterManager.Instance.AddManager<CCCInventoryManager>("InventoryManager");
		CGameManager.Instance.LocalPlayer = CCCMemoryDB.LastPlayer;
		CDralaviaMasterManager.Instance.AddManager<CCCEnergyManager>("EnergyManager");
		CDralaviaMasterManager.Instance.AddManager<CCCBuildOverTimeManager>("BuildOverTimeManager");

		CCCTutorialManager tutManager = CDralaviaMasterManager.Instance.AddManager<CCCTutorialManager>("TutorialManager");

		if(CShareManager.Instance != null)
			tutManager.OnAddtionalTutorialDone = CShareManager.Instance.OnShowMultiplayerConnectMessage;

		// Tutorial skip flags apply only when a connection manager exists and the server name does
		// not contain the literal tested here.
		if (CConnectionManager.Instance != null && !CCCAppInfo.ServerName.Contains("live.example"))
		{
			if (m_bSkipBaseTutorial)
			{
				tutManager.SetBaseDone();
			}
			else if (m_bSkipTutorial)
			{
				tutManager.SetAllDone();
			}
		}

		CDralaviaMasterManager.Instance.AddManager<CCCCastleSlotPricesManager>("CastleSlotPricesManager");

		CDralaviaStopWatch.Start("ReloadLocaData");
		//ReloadLocaData
		if (CDralaviaLocaManager.GetInstance().IO == CDralaviaLocaManager.IOType.XML_FILE && CDralaviaLocaManager.GetInstance().IOManager.GetType() == typeof(CDralaviaLocaXmlIO))
		{
			CDralaviaLocaXmlIO oIO = (CDralaviaLocaXmlIO)CDralaviaLocaManager.GetInstance().IOManager;
			XmlDocument document = CCCFileManager.Instance.GetXmlDocument("texts.xml");
			oIO.ReloadLocaData(document);
		}
		CDralaviaStopWatch.StopAndRemove("ReloadLocaData");

		CDralaviaMasterManager.Instance.AddManager<CCCIxtaNoPaymentManager>("PaymentManager");
		// The static products are built in the RefreshData callback.
		CCCIxtaNoPaymentManager.Instance.RefreshData(InitStaticProducts);

		// An empty stored version means a fresh install, and a different one means an update.
		// Example: stored "100" with build "101" logs Update and stores "101"; an empty stored
		// value logs only Install.
		bool isInstalledNow = CCCMemoryDB.KPIInstalledVersion == string.Empty;
		bool isUpdatedNow = CCCMemoryDB.KPIInstalledVersion != CCCAppInfo.BuildNumber;

		if (isInstalledNow)
		{			
			CCCMemoryDB.KPIInstalledVersion = CCCAppInfo.BuildNumber;
			CGoogleAnalyticsManager.LogEvent("Client", "Install", CCCAppInfo.BuildNumber, 0L);
		}
		else if (isUpdatedNow)
		{
			CDralaviaDebug.Log("Tracking update");
			CCCMemoryDB.KPIInstalledVersion = CCCAppInfo.BuildNumber;
			CGoogleAnalyticsManager.LogEvent("Client", "Update", CCCAppInfo.BuildNumber, 0L);
		}
		CDralaviaStopWatch.Stop("LoadManagers");
		CDralaviaDebug.Log("Installed Version: " + CCCAppInfo.BuildNumber);		
	}

	public void RemoveManagers()
	{
		CDralaviaDebug.Log("CCCLoginManager.RemoveManagers");
		CDralaviaMasterManager.Instance.RemoveManager("PaymentManager");
		CDralaviaMasterManager.Instance.RemoveManager("CastleSlotPricesManager");
		CDralaviaMasterManager.Instance.RemoveManager("InviteManager");
		CDralaviaMasterManager.Instance.RemoveManager("PresentManager");
		// Payment ends right after the payment-related managers are removed and before the game
		// managers go.
		EndPayment();
		CDralaviaMasterManager.Instance.RemoveManager("InventoryManager");
		CDralaviaMasterManager.Instance.RemoveManager("FortressManager");
		CDralaviaMasterManager.Instance.RemoveManager("DevManager");
		CDralaviaMasterManager.Instance.RemoveManager("GameRewardManager");
		CDralaviaMasterManager.Instance.RemoveManager("TutorialManager");
		CDralaviaMasterManager.Instance.RemoveManager("AttackReportManager");
		CDralaviaMasterManager.Instance.RemoveManager("EnergyManager");
		CDralaviaMasterManager.Instance.RemoveManager("BuildOverTimeManager");
	}

	private void InitStaticProducts(CCCIxtaNoPaymentManager _Manager)
	{
		// Runs once, until EndPayment clears the list. At most 6 packages become products: 9
		// packages give 6, each with an empty product id and price and zero values. The manager's
		// product ids then go to payment init, as an empty array when none are returned. Finally a
		// 15-second purchase fallback timer is set.
		if (m_staticProducts != null)
		{
			CDralaviaDebug.LogWarning("init static products already done");
			return;
		}

		m_staticProducts = new List<CProduct>();
		List<CCCEditablePaymentPackage> allPackages = CCCEditablePaymentPackage.Manager.GetAll();

		CDralaviaDebug.Log("CGameInit.payment products:");

		List<String> idList = new List<String>();

		const int numPackages = 6;
		int cnt = numPackages;
		foreach (CCCEditablePaymentPackage package in allPackages)
		{
			if (cnt <= 0)
			{
				break;
			}
			--cnt;
			CProduct staticProduct = new CProduct();

			staticProduct.Id = package.Id;
			staticProduct.ProductId = string.Empty;
			staticProduct.TextLocaId = package.TextId;
			staticProduct.SubtitleLocaId = package.SubtitleTextId;
			staticProduct.SpecialLocaId = package.SpecialTextId;
			staticProduct.CashValue = 0;
			staticProduct.FormattedPrice = string.Empty;
			staticProduct.PremiumCoins = 0;
			m_staticProducts.Add(staticProduct);
		}

		string[] ids = _Manager.GetProductIds();
		if (ids != null)
		{
			foreach (string id in ids)
			{
				idList.Add(id);
				CDralaviaDebug.Log("define Product: " + id);
			}
		}
		else
		{
			CDralaviaDebug.LogError("define product ids failed!");
		}


		CCCPaymentHandler.Instance.InitPayment(idList.ToArray(), "YOUR_GOOGLE_PLAY_LICENSE_KEY");
		if (CPaymentManager.Instance != null)
		{
			CPaymentManager.Instance.ChangeActiveRequestPurchaseFallbackTimer(15.0f);
		}
	}

	public List<CProduct> GetStaticProducts()
	{
		// Null until InitStaticProducts runs, and null again after EndPayment.
		return m_staticProducts;
	}

	protected void EndPayment()
	{
		m_staticProducts = null;
		CCCPaymentHandler.Instance.EndPayment();
	}

	public static void OnTimeSyncLost()
	{
		CDralaviaDebug.LogWarning("Time sync lost, waiting for synchronization");
		// Pauses updates for every manager except two. The connection manager keeps update and
		// late update, and the time manager keeps update only.
		CDralaviaMasterManager.Instance.EnableUpdateForAllManagers(false);
		CDralaviaMasterManager.Instance.EnableLateUpdateForAllManagers(false);
		CDralaviaMasterManager.Instance.EnableUpdateForManager(typeof(CConnectionManager), true);
		CDralaviaMasterManager.Instance.EnableLateUpdateForManager(typeof(CConnectionManager), true);
		CDralaviaMasterManager.Instance.EnableUpdateForManager(typeof(CTimeManager), true);
	}

	public static void OnTimeSyncRestored()
	{
		CDralaviaDebug.LogWarning("Time sync restored, resuming normal update");
		// Re-enables update and late update for every manager.
		CDralaviaMasterManager.Instance.EnableUpdateForAllManagers(true);
		CDralaviaMasterManager.Instance.EnableLateUpdateForAllManagers(true);
	}

	/// <summary>
	/// Function to check if the login process is currently running.
	/// NEEDED FOR TRYRECONNECT
	/// </summary>
	/// <returns><c>true</c>, if started was logined, <c>false</c> otherwise.</returns>
	public static bool LoginStarted()
	{
		// True for every state other than NONE and LOGGED_OUT, including NOT_RECOGNIZED and
		// LOGGED_IN; false when there is no instance.
		if (Instance != null)
		{
			return (Instance.m_LoginState != CCELoginState.NONE && Instance.m_LoginState != CCELoginState.LOGGED_OUT);
		}
		else
		{
			return false;
		}
	}
}
