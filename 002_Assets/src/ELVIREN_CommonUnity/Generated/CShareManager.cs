/*
 * Posts game results and level-ups to Facebook and reports the outcome through a caller's
 * callback. ShareResult and ShareLevelUp first store their arguments in fields. If needed, they
 * run a Facebook login or a user-info request, whose handler re-enters the same method with the
 * stored values. Once a session and a user name exist, they build the picture and localized texts
 * and pass them to Share, which disables connection timeouts and publishes the feed.
 * BlockShareFlag then refuses further shares until OnSuccessPostFB clears it, restores timeouts,
 * shows a result popup and calls the stored callback once.
 */
using System;
using UnityEngine;
using EClientVersion = EVersionType;

public class CShareManager : CDralaviaManagerBase
{
	/// <summary>
	/// Looked up from the master manager on every access rather than cached.
	/// </summary>
	public static CShareManager Instance
	{
		get
		{
			return CDralaviaMasterManager.Instance.Get<CShareManager>();
		}
	}

	private bool										m_bBlockShare;
	/// <summary>
	/// Set while a feed post is outstanding; every share entry point refuses to start while it is
	/// true.
	/// </summary>
	public bool BlockShareFlag
	{
		get { return m_bBlockShare; }
		set
		{
			CDralaviaDebug.Log("SetBlockShareFlag: " + value);
			m_bBlockShare = value;
		}
	}

	/// <summary>
	/// A single callback slot shared by the result and level-up flows, so starting either flow
	/// overwrites a callback the other has stored.
	/// </summary>
	private Action<bool>								m_ShareCallback;

	protected override void OnAddManager()
	{
		base.OnAddManager();

		// Regaining application focus turns back on the timeouts that Share disables, whether or
		// not OnSuccessPostFB has run.
		CDralaviaMasterManager.Instance.OnLateApplicationFocusChanged += this.OnEnableTimeoutsFocus;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
	}

	protected override void OnRemoveManager()
	{
		CDralaviaMasterManager.Instance.OnLateApplicationFocusChanged -= this.OnEnableTimeoutsFocus;

		base.OnRemoveManager();
	}
	
	/// <summary>
	/// Ready only when both Facebook plugin types are enabled in the configuration, the manager
	/// exists, the base tutorial is inactive and the client is not the classic version.
	/// </summary>
	public static bool IsShareReadyFB()
	{
		if (!CCCAppHelper.IsEnabledPlugin(CCCBaseConfiguration.Instance.EnableOutput, CCCAppHelper.PluginType.FacebookComplete) || !CCCAppHelper.IsEnabledPlugin(CCCBaseConfiguration.Instance.EnableOutput, CCCAppHelper.PluginType.FacebookVisual))
		{
			CDralaviaDebug.Log("BD: Disabled Facebook");
			return false;
		}
		
		if (CShareManager.Instance == null || CCCTutorialManager.IsBaseTutorialActiveStatic() || CCCAppInfo.GetCurrentClientVersion() == EClientVersion.ClassicVersion)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The same checks for Line, using its own plugin type, with the Kindle version excluded as
	/// well.
	/// </summary>
	public static bool IsShareReadyLine()
	{
		if (!CCCAppHelper.IsEnabledPlugin(CCCBaseConfiguration.Instance.EnableOutput, CCCAppHelper.PluginType.LinePost))
		{
			CDralaviaDebug.Log("BD: Disabled Line");
			return false;
		}

		if (CShareManager.Instance == null || CCCTutorialManager.IsBaseTutorialActiveStatic() || CCCAppInfo.GetCurrentClientVersion() == EClientVersion.ClassicVersion || CCCAppInfo.GetCurrentClientVersion() == EClientVersion.KindleVersion)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Only a Facebook share with a Facebook manager present posts anything. Every other case
	/// returns false after timeouts have already been disabled, and they stay off until focus
	/// returns or a later post completes.
	/// </summary>
	protected bool Share(string _title, string _message, string _picture, string _additonalText, ShareType _type)
	{
		CDralaviaDebug.Log("Share");
		if (this.BlockShareFlag)
		{
			CDralaviaDebug.LogWarning("blocked share call!");
			return false;
		}

		CConnectionManager.Instance.EnableTimeouts(false, "Share");

		string link = string.Empty;

		if (_type == ShareType.Facebook)
		{
			link = CCCBaseConfiguration.Instance.LinkFanpage;

			if (CCCFacebookPrime31Manager.Instance != null)
			{
				string userFirstName = CCCBaseConfiguration.Instance.FBName;
	
				// An empty caption falls back to the Facebook name from the configuration.
				if (_additonalText == null || _additonalText == string.Empty)
				{
					_additonalText = userFirstName;
				}

				CDralaviaDebug.Log("link:" + link + " ;name:" + userFirstName + " ;message:" + _title + " ;picture:" + _picture + " ;caption:" + _additonalText + " ;desc:" + _message);

				// The description argument receives _message, and completion is reported to
				// OnSuccessPostFB with a success flag.
				CCCFacebookPrime31Manager.Instance.PublishFeed(link, userFirstName, string.Empty, _picture, _additonalText, _message, this.OnSuccessPostFB);

				this.BlockShareFlag = true; // will be reseted in .Success / .Faiure

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// State for a pending result share, kept so the login and user-info handlers can replay
	/// ShareResult with the same values.
	/// </summary>
	private bool												m_bActiveRequest_GameResult = false;
	private ShareType											m_shareTypeResult;
	private MatchType											m_matchType;
	private int													m_mapId;
	private bool												m_win;
	private int													m_winnerGoldAmount;
	
	/// <summary>
	/// Clears the in-progress flag first so the replayed ShareResult is not rejected. A session
	/// that is still invalid ends the flow through OnSuccessPostFB(false), which shows the failure
	/// popup and passes false to the callback.
	/// </summary>
	protected void OnShareResultAfterLogin()
	{
		CDralaviaDebug.Log("OnShareResultAfterLogin");
		m_bActiveRequest_GameResult = false;
		if (CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid())
		{
			ShareResult(m_shareTypeResult, m_matchType, m_mapId, m_win, m_winnerGoldAmount, m_ShareCallback);
		}
		else
		{
			CDralaviaDebug.Log("OnShareResultAfterLogin: Abort");
			OnSuccessPostFB(false);
		}
	}
	
	/// <summary>
	/// Works as the login handler does, but also requires the user name to be available now;
	/// otherwise the flow ends with a failure report.
	/// </summary>
	protected void OnShareResultAfterGetMe()
	{
		CDralaviaDebug.Log("OnShareResultAfterGetMe");
		m_bActiveRequest_GameResult = false;
		if (CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid() && CCCFacebookPrime31Manager.Instance.GetUserName())
		{
			ShareResult(m_shareTypeResult, m_matchType, m_mapId, m_win, m_winnerGoldAmount, m_ShareCallback);
		}
		else
		{
			CDralaviaDebug.Log("OnShareResultAfterGetMe: Abort");
			OnSuccessPostFB(false);
		}
	}
	
	/// <summary>
	/// Returns true when a login or user-info step was started or the post was sent. Returns false
	/// when sharing is blocked, a result share is already in progress, or Share declines.
	/// </summary>
	public bool ShareResult(ShareType _shareType, MatchType _matchType, int _mapId, bool _win, int _winnerGoldAmount, Action<bool> _callback)
	{
		CDralaviaDebug.Log("ShareResult");
		if(this.BlockShareFlag)
		{
			CDralaviaDebug.LogWarning("blocked share call!");
			return false;
		}
		
		if(m_bActiveRequest_GameResult)
		{
			CDralaviaDebug.LogError("Share in Progress!!!");
			return false;
		}
		
		m_ShareCallback = _callback;
		m_shareTypeResult = _shareType;
		m_matchType = _matchType;
		m_mapId = _mapId;
		m_win = _win;
		m_winnerGoldAmount = _winnerGoldAmount;
		
		// No valid session, so log in first. The in-progress flag makes a second call that arrives
		// before the handler runs get refused.
		if (_shareType == ShareType.Facebook && CCCFacebookPrime31Manager.Instance != null && !CCCFacebookPrime31Manager.Instance.IsSessionValid())
		{
			m_bActiveRequest_GameResult = true;
			CCCFacebookPrime31Manager.Instance.Login(OnShareResultAfterLogin, false);
			return true;
		}
		
		// The session is valid but no user name is known yet, so fetch the user's data and then
		// replay.
		if (_shareType == ShareType.Facebook && !m_bActiveRequest_GameResult && CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid() && !CCCFacebookPrime31Manager.Instance.GetUserName())
		{
			m_bActiveRequest_GameResult = true;
			CCCFacebookPrime31Manager.Instance.GetMe(OnShareResultAfterGetMe);
			return true;
		}
		
		// Example: a lost friendly match uses FBPictureResultLost and the 6202/6203 texts,
		// formatted with the player's name and the map id. Any match that is neither friendly nor
		// async multiplayer takes the last branch.
		string picture = CCCBaseConfiguration.Instance.FBPictureResultWon;
		if (!_win)
		{
			picture = CCCBaseConfiguration.Instance.FBPictureResultLost;
		}
		
		string title = string.Empty;
		string desc = string.Empty;
		
		// Friendlymatch
		if (_matchType == MatchType.Friendlymatch)
		{
			if (_win)
			{
				title = CDralaviaLocaManager.GetInstance().Get(6200, GetPlayerFBFirstName(_shareType), _mapId.ToString());
				desc = CDralaviaLocaManager.GetInstance().Get(6201, GetPlayerFBFirstName(_shareType), _mapId.ToString(), _winnerGoldAmount.ToString());
			}
			else
			{
				title = CDralaviaLocaManager.GetInstance().Get(6202, GetPlayerFBFirstName(_shareType), _mapId.ToString());
				desc = CDralaviaLocaManager.GetInstance().Get(6203, GetPlayerFBFirstName(_shareType), _mapId.ToString());
			}
		}
		// Multiplayer
		else if (_matchType == MatchType.AsyncMultiplayer)
		{
			if (_win)
			{
				title = CDralaviaLocaManager.GetInstance().Get(6204, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType));
				desc = CDralaviaLocaManager.GetInstance().Get(6205, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType), GetPlayerFBFirstName(_shareType));
			}
			else
			{
				title = CDralaviaLocaManager.GetInstance().Get(6206, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType));
				desc = CDralaviaLocaManager.GetInstance().Get(6207, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType), GetPlayerFBFirstName(_shareType));
			}
		}
		// Bot
		else
		{
			if (_win)
			{
				title = CDralaviaLocaManager.GetInstance().Get(6208, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType));
				desc = CDralaviaLocaManager.GetInstance().Get(6209, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType), GetPlayerFBFirstName(_shareType));
			}
			else
			{
				title = CDralaviaLocaManager.GetInstance().Get(6210, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType));
				desc = CDralaviaLocaManager.GetInstance().Get(6211, GetPlayerFBFirstName(_shareType), GetEnemyName(_shareType), GetPlayerFBFirstName(_shareType));
			}
		}
		
		return Share(title, desc, picture, string.Empty, _shareType);
	}
	
	/// <summary>
	/// Falls back to a fixed placeholder string when no opponent is set.
	/// </summary>
	protected string GetEnemyName(ShareType _type)
	{
		if (CGameManager.Instance.OtherPlayer != null)
		{
			return CGameManager.Instance.OtherPlayer.Name;
		}

		return "###name###";
	}
	
	/// <summary>
	/// Uses the Facebook first name only for Facebook shares with a valid session and a successful
	/// name lookup; otherwise uses the local player's in-game name.
	/// </summary>
	protected string GetPlayerFBFirstName(ShareType _type)
	{
		string userFirstName = string.Empty;
		string paramsString = string.Empty;
		if (_type == ShareType.Facebook && CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid())
		{
			if (CCCFacebookPrime31Manager.Instance.GetUserName(out userFirstName, out paramsString))
			{
				return userFirstName;
			}
		}

		return CGameManager.Instance.LocalPlayer.Name;
	}

	/// <summary>
	/// The level-up flow keeps its own in-progress flag and arguments, so a pending result share
	/// does not block it; only the callback slot is shared.
	/// </summary>
	private bool												m_bActiveRequest_LevelUp = false;
	private ShareType											m_shareTypeLevelUp;
	private int													m_newLevel;
	
	protected void OnShareLevelUpAfterLogin()
	{
		CDralaviaDebug.Log("OnShareLevelUpAfterLogin");
		m_bActiveRequest_LevelUp = false;
		if (CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid())
		{
			ShareLevelUp(m_shareTypeLevelUp, m_newLevel, m_ShareCallback);
		}
		else
		{
			CDralaviaDebug.Log("OnShareLevelUpAfterLogin: Abort");
			OnSuccessPostFB(false);
		}
	}
	
	protected void OnShareLevelUpAfterGetMe()
	{
		CDralaviaDebug.Log("OnShareLevelUpAfterGetMe");
		m_bActiveRequest_LevelUp = false;
		if (CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid() && CCCFacebookPrime31Manager.Instance.GetUserName())
		{
			ShareLevelUp(m_shareTypeLevelUp, m_newLevel, m_ShareCallback);
		}
		else
		{
			CDralaviaDebug.Log("OnShareLevelUpAfterGetMe: Abort");
			OnSuccessPostFB(false);
		}
	}

	/// <summary>
	/// Follows the same login, user-info and publish steps as ShareResult, using the level-up
	/// picture and two texts formatted with the name and the new level.
	/// </summary>
	public bool ShareLevelUp(ShareType _type, int _newLevel, Action<bool> _callback)
	{
		CDralaviaDebug.Log("ShareLevelUp");
		if (this.BlockShareFlag)
		{
			CDralaviaDebug.LogWarning("blocked share call!");
			return false;
		}

		if (m_bActiveRequest_LevelUp)
		{
			CDralaviaDebug.LogError("Share in Progress!!!");
			return false;
		}
		
		m_ShareCallback = _callback;
		m_shareTypeLevelUp = _type;
		m_newLevel = _newLevel;
		
		if (_type == ShareType.Facebook && CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance != null && !CCCFacebookPrime31Manager.Instance.IsSessionValid())
		{
			m_bActiveRequest_LevelUp = true;
			CCCFacebookPrime31Manager.Instance.Login(OnShareLevelUpAfterLogin, false);
			return true;
		}
		
		if (_type == ShareType.Facebook && !m_bActiveRequest_LevelUp && CCCFacebookPrime31Manager.Instance != null && CCCFacebookPrime31Manager.Instance.IsSessionValid() && !CCCFacebookPrime31Manager.Instance.GetUserName())
		{
			m_bActiveRequest_LevelUp = true;
			CCCFacebookPrime31Manager.Instance.GetMe(OnShareLevelUpAfterGetMe);
			return true;
		}

		string picture = CCCBaseConfiguration.Instance.FBPictureLevelUp;
		string title = CDralaviaLocaManager.GetInstance().Get(6212, GetPlayerFBFirstName(_type), _newLevel.ToString());
		string desc = CDralaviaLocaManager.GetInstance().Get(6213, GetPlayerFBFirstName(_type), _newLevel.ToString());
		
		return Share(title, desc, picture, string.Empty, _type);
	}

	/// <summary>
	/// Only gaining focus re-enables timeouts; losing focus changes nothing.
	/// </summary>
	protected void OnEnableTimeoutsFocus(bool _focus)
	{
		if (_focus == true)
		{
			CConnectionManager.Instance.EnableTimeouts(true, "Share");
		}
	}

	/// <summary>
	/// Clears the block, restores timeouts and reports success; unlike the Facebook handler, it
	/// shows no popup.
	/// </summary>
	protected void OnSuccessPostLine()
	{
		this.BlockShareFlag = false;
		CConnectionManager.Instance.EnableTimeouts(true, "Share");

		CDralaviaDebug.Log("Post Line success!");

		if (m_ShareCallback != null)
		{
			m_ShareCallback(true);
			m_ShareCallback = null;
		}
	}

	/// <summary>
	/// Ends every Facebook flow, whether it succeeded or aborted. It unblocks sharing, restores
	/// timeouts and shows a popup whose text depends on _success. It then calls and clears the
	/// stored callback, so the callback fires at most once.
	/// </summary>
	protected void OnSuccessPostFB(bool _success)
	{
		this.BlockShareFlag = false;
		CConnectionManager.Instance.EnableTimeouts(true, "Share");

		CDralaviaDebug.Log("Post success: " + _success);

		string answerString = string.Empty;
		if (_success)
		{
			answerString = CDralaviaLocaManager.GetInstance().Get(6219);
		}
		else
		{
			answerString = CDralaviaLocaManager.GetInstance().Get(6216);
		}

		CCCPopupRequester.ShowInfo("PublishFeedComplete", CDralaviaLocaManager.GetInstance().Get(6214), answerString);

		if (m_ShareCallback != null)
		{
			m_ShareCallback(_success);
			m_ShareCallback = null;
		}
	}
	
	/// <summary>
	/// Opens the Facebook connect popup only at the connect-with-multiplayer tutorial step, and
	/// only when Facebook sharing is ready but no session exists yet.
	/// </summary>
	public void OnShowMultiplayerConnectMessage(int _tutStep)
	{
		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("OnShowMultiplayerConnectMessage " + _tutStep);
		}
		
		// open dialog only after "connect with multiplayer" step
		if (_tutStep == (int)CCCTutorialMessageDefinitions.ETutorialMessageTag.ConnectWithMultiplayer)
		{
			if (IsShareReadyFB() && CCCFacebookPrime31Manager.Instance != null && !CCCFacebookPrime31Manager.Instance.IsSessionValid())
			{
				CLogicManager.Instance.AddLogicExclusive<CCCPopupFacebookConnect>();
			}
		}
	}
}
