using System;
using System.Collections.Generic;
using UnityEngine;
using MinoMex.Server;


/// <summary>
/// Perform the match making
/// generate a game match, start and initialize the game logic afterwards
/// </summary>
public class CCCMatchmakingManager : CDralaviaManagerBase
{
	/// <summary>
	/// WAIT_FOR_START is both the initial state and the state after a start request is sent.
	/// </summary>
	private enum EMatchMakingState
	{
		WAIT_FOR_START = 0,
		JOINING_GAME,
		WAITING_FOR_PLAYERS,
		GAME_START
	};
	
	private EMatchMakingState	m_eLoginState;		//CURRENT STATE

	protected HashSet<int> m_JoinedChatRooms = new HashSet<int>();

	/// <summary>
	/// These are static so they survive removal of this manager. The static StartAsyncMatch also
	/// reads them.
	/// </summary>
	private static CGameInfo	m_GameInfo		= null;

	/// <summary>
	/// Every network handler below acts only while this is true.
	/// </summary>
	bool m_MatchmakingPending 					= false;

	/// <summary>
	/// string.Empty together with m_iLevelFieldId == -1 means "level not known yet".
	/// RemoveHostLogic sets both.
	/// </summary>
	private static string		m_sLevelScene;
	private static int			m_iLevelFieldId;
	
	
	
	
	#region Constructor and Access
	
	public CCCMatchmakingManager()
	{
	}
	#endregion

	#region Engine Callbacks

	/// <summary>
	/// RemoveHostLogic must run first. It resets the level fields to their "unknown" values, which
	/// OnUpdateManager and the scenario handler test.
	/// </summary>
	protected override void OnAddManager()
	{
		CDralaviaDebug.Log("CCCMatchMakingManager.OnAddManager");
		
		// ensure that an old host logic is removed; we are not a host after queueing
		RemoveHostLogic();
		
		// Free unused assets before starting new match
		Resources.UnloadUnusedAssets();
		
		// add game/chat/plugin handlers
		CConnectionManager.Instance.AddGameJoinHandler(GameJoinHandler);
		CConnectionManager.Instance.AddChatJoinHandler(ChatJoinedHandler);
		CConnectionManager.Instance.AddChatLeaveHandler(ChatLeavedHandler);
		// Room 0 also goes into m_JoinedChatRooms, so OnRemoveManager unregisters it with the
		// other rooms.
		AddChatMessageHandler(0); // for messages from the login/game server itself
		CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);

		// Runs after the handlers are registered so that replies to the auto-match request have
		// somewhere to go.
		PreInitSyncGame();
	}

	protected override void OnUpdateManager(float fTimeElapsed)
	{		
		if (m_GameInfo != null)
		{
			// Polled every frame. PrepareStartGame moves the state to WAIT_FOR_START, so the
			// request is sent once.
			if (m_eLoginState == EMatchMakingState.WAITING_FOR_PLAYERS &&
			    m_GameInfo.UsersNum == m_GameInfo.UsersMax)
			{
				PrepareStartGame();
			}
		}

		// The host fills the level fields in the GameStart handler; the other client fills them
		// from MatchLevelScenario. StartGame removes this manager, which ends the polling.
		if (m_eLoginState == EMatchMakingState.GAME_START &&
		    m_sLevelScene != string.Empty && m_iLevelFieldId != -1)
		{
			StartGame(m_sLevelScene, m_iLevelFieldId);
		}
	}

	/// <summary>
	/// ShutdownMatchmaking aborts the queue only if a request is still pending.
	/// </summary>
	protected override void OnRemoveManager()
	{
		CDralaviaDebug.Log("CCCMatchMakingManager.OnRemoveManager");
		
		// cleanup everything
		ShutdownMatchmaking();
		
		// remove game/chat/plugin handlers
		CConnectionManager.Instance.RemoveGameJoinHandler(GameJoinHandler);
		CConnectionManager.Instance.RemoveChatJoinHandler(ChatJoinedHandler);
		CConnectionManager.Instance.RemoveChatLeaveHandler(ChatLeavedHandler);
		
		foreach( int roomId in m_JoinedChatRooms )
		{
			CDralaviaDebug.Log ("RemoveChatMessageHandler: " + roomId);
			CConnectionManager.Instance.RemoveChatMessageHandler(roomId, ChatHandler);
		}

		CConnectionManager.Instance.RemovePluginMessageHandler(PluginMessageHandler);
	}

	#endregion
	
	#region GAME LOGIC

	// Callback after being added to a game.
	public void	GameJoinHandler(CGameInfo			_GameInfo,
	                            NetCmdGameJoinReply	_Msg)
	{
		// On failure this only logs, and the state stays JOINING_GAME.
		if (_Msg.m_failureCode == (int)MinoMex.Server.NetCmdGameJoinReply.ResultCode.NO_FAILURE)
		{
			// Attach a callback to catch ready state of one player.
			m_GameInfo = _GameInfo;
			
			if (_GameInfo != null)
			{
				// game ready?
				if (_GameInfo.UsersNum < _GameInfo.UsersMax)
				{
					// not enough users -> wait
					ChangeMatchMakingState(EMatchMakingState.WAITING_FOR_PLAYERS);
				}
				else
				{
					// we have enough users -> send game start request
					PrepareStartGame();
				}
			}
			else
			{
				CDralaviaDebug.Log("Internal gameinfo problem");
			}
		}
		else
		{
			if(_Msg.m_failureCode == (int)NetCmdGameJoinReply.ResultCode.ALREADY_JOINED_ANOTHER_GAME)
			{
				CDralaviaDebug.LogError("GameJoin Failure: " + _Msg.m_failureCode + "\nMsg:" + _Msg.m_failureMsg, CDralaviaLogType.Network);
			}
			else
			{
				CDralaviaDebug.LogError("GameJoin Failure: " + _Msg.m_failureCode + "\nMsg:" + _Msg.m_failureMsg, CDralaviaLogType.Network);
			}
		}
	}

	///
    /// PrepareStartGame
	/// 
	/// send message to other player & start game
	private void	PrepareStartGame()
	{
		CDralaviaDebug.Log("PrepareStartGame");
		
		// The state changes before sending so that the per-frame poll does not send a second
		// request.
		ChangeMatchMakingState(EMatchMakingState.WAIT_FOR_START);

		// send match start request
		CCCPMGameStartRequest msg = new CCCPMGameStartRequest();
		msg.Send();
	}

	/// <summary>
	/// Starts the game.
	/// </summary>
	/// <param name='sceneName'>
	/// Scene name.
	/// </param>
	/// <param name='scenario'>
	/// Field id.
	/// </param>
	private void	StartGame(string sceneName, int scenario)
	{
		CDralaviaDebug.Log("StartGame: Scene: " + sceneName + " Scenario: " + scenario );

		// tell the game manager that we are going to leave the game
		CGameManager.Instance.AddGameLeaveHandler();		

		// Level values arrive as parameters, and StartGeneralGame is static, so the game can start
		// after this instance is removed.
		CDralaviaMasterManager.Instance.RemoveManager("MatchmakingManager");
		StartGeneralGame(sceneName, scenario);	// from here on you cannot assume that 'this' exists
	}

	/// <summary>
	/// Starts an asyncronous game.
	/// This is how the GameManager (replaces the MatchManager from One Way)
	/// works now.
	/// </summary>
	/// <param name='_otherPlayerId'>
	/// _other player identifier.
	/// </param>
	/// <param name='_otherPlayerLevel'>
	/// _other player level.
	/// </param>
	public static void	StartAsyncMatch(
                              int _otherPlayerId,
		                      int _otherPlayerLevel)
	{
		CDralaviaDebug.Log("StartAsyncMatch: _otherPlayerId: " + _otherPlayerId + " _otherPlayerLevel: "  + _otherPlayerLevel );
		
		// In async play no host manager exists; the level is chosen locally and the game starts at
		// once.
		CGameManager.MatchModus 	= MatchType.AsyncMultiplayer;
		CGameManager.Instance.AddOtherPlayer(_otherPlayerId);
		CGameManager.Instance.SetAILevel(_otherPlayerLevel);

		CGameManager.Instance.GetLevelAndFieldId(out m_sLevelScene, out m_iLevelFieldId);

		StartGeneralGame(m_sLevelScene, m_iLevelFieldId);
	}

	private static void 	StartGeneralGame(
		string _levelname,
		int _scenario)
	{	
		CDralaviaDebug.Log("StartGeneralGame: Scene: " + _levelname + " Scenario: " + _scenario );

		// All running logics are cleared before the match and GUI logics are added.
		CLogicManager.Instance.RemoveAllLogics();

		CCCBaseField baseField = ((XmlManager<CCCEditableField>) CCCEditableField.Manager).GetById(_scenario).Base;

		CCCCMatchLogicParams logicParam = new CCCCMatchLogicParams(_levelname, _scenario, baseField);

		CLogicManager.Instance.AddLogic<CCCLogicMatch>(logicParam);
		CLogicManager.Instance.AddLogic<CCCGuiMatch>();
	}

	/// <summary>
	/// Call ... for removing the the Host manager/logic
	/// </summary>
	private void	RemoveHostLogic()
	{
		CDralaviaDebug.Log("RemoveHostLogic");

		CDralaviaMasterManager.Instance.RemoveManager("MatchHostManager");
		m_sLevelScene = string.Empty;
		m_iLevelFieldId = -1;
	}


	#endregion

    #region Msg Handler
	
    private void	ChangeMatchMakingState(EMatchMakingState _State)
    {
        CDralaviaDebug.Log("Changed to MatchMakingState: " + m_eLoginState + " => " + _State, CDralaviaLogType.Network);
        m_eLoginState = _State;
    }
	
	// Callback for messages from other clients
	public void	PluginMessageHandler(CPluginMessage	_Msg)
	{
		// Every branch requires a pending matchmaking request and a matchmaking-plugin message.
		if (m_MatchmakingPending && _Msg != null && _Msg.m_PluginId == (int) CCCPluginMessage.eType.MatchMakingPlugin)
		{
			if (_Msg.m_Type == (int) CCCPluginMessage.eSubType.GameStart)
			{
				CCCPMGameStart	Msg = _Msg as CCCPMGameStart;

				// The message is expected to carry at least two player ids.
				CDralaviaDebug.Log("CCCPMGamePlayers: " + Msg.m_PlayerIds[0] + " vs " + Msg.m_PlayerIds[1], CDralaviaLogType.Network);
				
				// set other players -> includes self
				CGameManager.Instance.AddOtherPlayers(Msg.m_PlayerIds);

				ChangeMatchMakingState(EMatchMakingState.GAME_START);
				// start game if we are the host

				if (CGameManager.Instance.GetHostPlayerId(CGameManager.Instance.LocalPlayer.Id, CGameManager.Instance.OtherPlayer.Id) == CGameManager.Instance.LocalPlayer.Id && CCCMatchHostManager.Instance == null)
				{
					CDralaviaMasterManager.Instance.AddManager<CCCMatchHostManager>("MatchHostManager");
					CDralaviaDebug.Log("HostManager!!!", CDralaviaLogType.Match);

					// Filling these static fields together with the GAME_START state lets
					// OnUpdateManager start the host's game.
					CGameManager.Instance.GetLevelAndFieldId(out m_sLevelScene, out m_iLevelFieldId);
 
					CCCMatchHostManager.Instance.SendHostMatchLevelScenario(m_sLevelScene, m_iLevelFieldId);
				}
			}
			else if (_Msg.m_Type == (int) CCCPluginMessage.eSubType.MatchLevelScenario &&
			         CGameManager.Instance.OtherPlayer != null && CGameManager.Instance.LocalPlayer != null &&
			         CGameManager.Instance.GetHostPlayerId(CGameManager.Instance.LocalPlayer.Id, CGameManager.Instance.OtherPlayer.Id) != CGameManager.Instance.LocalPlayer.Id &&
			         m_sLevelScene == string.Empty && m_iLevelFieldId == -1)
			{
				// start match from host side
				CCCPMMatchLevelScenario Msg = _Msg as CCCPMMatchLevelScenario;
				
				if (Msg != null)
				{
					CDralaviaDebug.Log("CCCMatchManager: CCCPMMatchLevelScenario", CDralaviaLogType.Match);

					// our player is not the host, other player has ressource information
					m_sLevelScene = Msg.m_LevelName;
					m_iLevelFieldId = Msg.m_iScenario;
					
					// Clearing the pending flag here makes further plugin messages be ignored.
					ShutdownMatchmaking();
				}
			}
		}
	}


	private void ShutdownMatchmaking()
	{
		CDralaviaDebug.Log("ShutdownMatchmaking");

		if (m_MatchmakingPending)
		{
			// remove ourselfs from the matchmaking queue
			NetCmdChatAutoMatchAbort command = new NetCmdChatAutoMatchAbort();
			// The flag is cleared after the abort so that the abort is sent at most once.
			CConnectionManager.Instance.SendRawNetCmd(command);

			m_MatchmakingPending = false;
		}
	}
	
	private void	GetOwnFortressData(out int				_AP,
	                                   out int				_HP)
	{
		CCCBaseFortressConfiguration 	baseConfig = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration(CGameManager.Instance.LocalPlayerSlot);
		CCCFullComponent 				localComponents = CCCFortressConfigurationManager.Instance.FromBytesLocalPlayerComponents(baseConfig.Components);
		
		_HP = CCCFortressConfigurationManager.Instance.GetTotalHp(localComponents);
		_AP = CCCFortressConfigurationManager.Instance.GetTotalAp(localComponents);
	}

	private void InitSyncGame()
	{
		ChangeMatchMakingState(EMatchMakingState.WAIT_FOR_START);
	}
	
	private void PreInitSyncGame()
	{
		CGameManager.MatchModus = MatchType.SyncOnlineMultiplayer;
		
		CCCMatchManager.ClearMessageList();
		CConnectionManager.Instance.AddPluginMessageHandler(CCCMatchManager.StaticPluginMessageHandler);
		
		CDralaviaDebug.Log("PreInitSyncGame", CDralaviaLogType.Network);
		
		int				ownAP;
		int				ownHP;

		// retrieve hp and ap of own fortress
		GetOwnFortressData(out ownAP, out ownHP);
			
		NetCmdChatAutoMatch command = new NetCmdChatAutoMatch();
		
		// Each stage widens AP and HP geometrically, starting with stage 0. For example, AP 100
		// with factor 0.05 gives 5..2000 at stage 0 and 0.25..40000 at stage 1.
		float		minAP = ownAP;
		float		maxAP = ownAP;
		float		minHP = ownHP;
		float		maxHP = ownHP;

		float		level = CGameManager.Instance.LocalPlayer.Level;
		float		minLEVEL = ownHP;
		float		maxLEVEL = ownHP;
		
		int			staffelcount = CCCBaseConfiguration.Instance.SyncMatchMakingQueries;
		float		factor = CCCBaseConfiguration.Instance.SyncMatchMakingFactor;
		bool		match_anything = ((CCCBaseConfiguration.Instance.SyncMatchMakingFlags & (int)eSyncMatchMakingFlags.MATCH_ANYTHING) != 0);
		bool		match_ap = ((CCCBaseConfiguration.Instance.SyncMatchMakingFlags & (int)eSyncMatchMakingFlags.MATCH_AP) != 0);
		bool		match_hp = ((CCCBaseConfiguration.Instance.SyncMatchMakingFlags & (int)eSyncMatchMakingFlags.MATCH_HP) != 0);
		bool		match_level = ((CCCBaseConfiguration.Instance.SyncMatchMakingFlags & (int)eSyncMatchMakingFlags.MATCH_LEVEL) != 0);
		
		// A factor of zero or below is replaced by 0.05.
		if(factor <= 0)
		{
			factor = 0.05f;
		}
		
		// The array length is SyncMatchMakingQueries. When MATCH_ANYTHING is set it must be at
		// least 1, because the last entry is overwritten.
		command.m_stageTime = new short[staffelcount];
		command.m_stageQuery = new string[staffelcount];
		
		
		// increasing wait times for our queries
		
		for (int i=0; i<staffelcount; i++)
		{
			// Stage i starts after i*2 seconds: 0, 2, 4, and so on.
			command.m_stageTime[i] = (short)(i * 2);
		}

		// matches near and far in the any-query if we enabled that query
		
		for (int i=0; i<staffelcount; i++)
		{
			minAP *= factor;
			maxAP *= 1f / factor;
			minHP *= factor;
			maxHP *= 1f / factor;

			// Level widens linearly: the exact level at stage 0, then ±1 at stage 1, and so on.
			minLEVEL = level-i;
			maxLEVEL = level+i;
			
			string	queryAP = match_ap ? ",d.ap:{$gte:" + minAP + ", $lte:" + maxAP + "}" : "";
			string	queryHP = match_hp ? ",d.hp:{$gte:" + minHP + ", $lte:" + maxHP + "}" : "";

			string	queryLEVEL = match_level ? ",d.lvl:{$gte:" + minLEVEL + ", $lte:" + maxLEVEL + "}" : "";
			command.m_stageQuery[i] = "{d.name:\"" + CCCGlobals.GameName + "\"" + queryAP + queryHP + queryLEVEL + "}";
		}
		
		// if we query anything, we pick the last query to be without restrictions afterwards
		
		if (match_anything)
		{
			// The final stage keeps only the game-name filter, so any opponent of this game can
			// match.
			command.m_stageQuery[staffelcount-1] = "{d.name:\"" + CCCGlobals.GameName + "\"}";
		}
		
		for(int i=0; i<staffelcount; i++)
		{
			CDralaviaDebug.Log("Stage: " + i + " Time: " + command.m_stageTime[i] + "s\t" + command.m_stageQuery[i] );
		}

		// Matches are strictly one-on-one.
		command.m_maxMatchUsers = 2;
		
		// add own game data
		command.m_matchData = "{ap:" + ownAP + ", hp:" + ownHP + ", lvl:" + level + ", name:\"" +
		                       CCCGlobals.GameName + "\"}";

		// Set before sending and reset if sending fails, so the handlers act only while a request
		// is outstanding.
		m_MatchmakingPending = true;

		if (!CConnectionManager.Instance.SendAutoMatchRequest(command))
		{
			m_MatchmakingPending = false;

			CDralaviaDebug.LogError("Could not send auto-matchmaking message!", CDralaviaLogType.Exception);
		}

		// show waiting gui
		CCCPopupRequesterParams popupParams = new CCCPopupRequesterParams();
		popupParams.m_PopupHeadline = 	CDralaviaLocaManager.GetInstance().Get(9001);
		popupParams.m_PopupMessage = 	CDralaviaLocaManager.GetInstance().Get(60003);
		popupParams.m_Identifier = "PopupWaitingForPlayer";
		popupParams.m_bShowOK = false;
		popupParams.m_bShowOKLeft = false;
		popupParams.m_SceneName =  "Scn_MessageBox_Multiplayer";

		// The waiting popup is shown even if sending failed.
		CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(popupParams);
		
		ChangeMatchMakingState(EMatchMakingState.JOINING_GAME);
	}

	#region Chatroom Callbacks

	private void ChatJoinedHandler(CChatRoomInfo _ChatroomInfo, NetCmdChatRoomJoinReply _Msg)
	{
		// Type 2 is random matching. After joining, each client posts "!!!ReqStart" in the new
		// room.
		if( m_MatchmakingPending && _Msg.m_result == (int) NetCmdChatRoomJoinReply.ResultCode.NO_ERROR && _Msg.m_type == 2 ) // RANDOM MATCHING
		{
			AddChatMessageHandler(_Msg.m_newRoomId); // prepare for starting
			CConnectionManager.Instance.SendChatRoomMessage(_Msg.m_newRoomId, "!!!ReqStart");
		}
	}

	private void ChatLeavedHandler(CChatRoomInfo _ChatroomInfo, NetCmdChatRoomLeaveReply _Msg)
	{
		// Leaving a random-match room returns the state to WAIT_FOR_START.
		if( m_MatchmakingPending && _Msg.m_type == 2 ) // RANDOM MATCHING
		{
			RemoveChatMessageHandler(_Msg.m_roomId);
			ChangeMatchMakingState(EMatchMakingState.WAIT_FOR_START);
		}
	}

	private void AddChatMessageHandler(int _RoomId)
	{
		CDralaviaDebug.Log("AddChatMessageHandler: " + _RoomId);
		m_JoinedChatRooms.Add(_RoomId);
		CConnectionManager.Instance.AddChatMessageHandler(_RoomId, ChatHandler);
	}

	private void RemoveChatMessageHandler(int _RoomId)
	{
		CDralaviaDebug.Log("RemoveChatMessageHandler: " + _RoomId);
		// The handler is unregistered only for rooms that were recorded.
		bool success = m_JoinedChatRooms.Remove(_RoomId);
		if( success ) 
		{
			CConnectionManager.Instance.RemoveChatMessageHandler(_RoomId, ChatHandler);
		}

	}

	private void ChatHandler(CChatRoomInfo _RoomInfo, NetCmdChatMessageInfo _Msg)
	{
		// This client's own "!!!ReqStart" is ignored; only a request from the other user triggers
		// the launch.
		if( m_MatchmakingPending && _Msg.m_fromUserId != CConnectionManager.Instance.OwnUserId() && _Msg.m_msg == "!!!ReqStart" )
		{
			CDralaviaDebug.Log("Start request received.. try $launch", CDralaviaLogType.Exception);

			// at least one klient want to start.. try to launch it
			NetCmdChatAdminCommand command = new NetCmdChatAdminCommand();
			command.m_roomId = _Msg.m_roomId;
			command.m_command = "$launch";
			command.m_options = "1";
			CConnectionManager.Instance.SendRawNetCmd(command);
			
			// prepare game server like we are hosting it
			InitSyncGame();
		}
	}

	#endregion
	
}
	#endregion
