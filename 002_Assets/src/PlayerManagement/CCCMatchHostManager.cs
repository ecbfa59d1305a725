/*
 * Sends the host-side match messages and decides when both players are ready. PluginMessageHandler
 * accepts only matchmaking plugin messages and sorts them by subtype. Countdown and start requests
 * are collected into two lists of player types, and buff init requests go to SendMatchBuffInit.
 * When a list holds both the local and the other player, one countdown or start message goes out.
 * Each Send method builds one plugin message from its arguments, sends it, and logs it when debug
 * info is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CCCMatchHostManager : CDralaviaManagerBase
{
	/// <summary>
	/// Player types from start requests, in arrival order. Nothing in this class removes entries,
	/// so repeated requests accumulate.
	/// </summary>
	private List<PlayerType>	m_ListMatchStartRequests = new List<PlayerType>();
	/// <summary>
	/// Player types from countdown requests, kept the same way as the start list and checked
	/// separately from it.
	/// </summary>
	private List<PlayerType>	m_ListMatchStartCountdownRequest = new List<PlayerType>();

	#region Constructor and Access

	public CCCMatchHostManager ()
	{
	}

	/// <summary>
	/// The manager is looked up through the master manager's registry on every access rather than
	/// kept in a static field.
	/// </summary>
	public static 	CCCMatchHostManager		Instance
	{
		get
		{
			return CDralaviaMasterManager.Instance.Get<CCCMatchHostManager>();
		}
	}

	#endregion

	protected override void OnAddManager()
	{

	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{

	}

	protected override void OnRemoveManager()
	{

	}

	#region Network Events

	/// <summary>
	/// Null messages and messages from other plugins are ignored. The subtype picks the expected
	/// class. If the cast with "as" fails, the branch does nothing, so a mismatched message is
	/// dropped without a log.
	/// </summary>
	public void		PluginMessageHandler(CPluginMessage	_Msg)
	{
		if (_Msg == null || _Msg.m_PluginId != (int) CCCPluginMessage.eType.MatchMakingPlugin)
		{
			return;
		}

		if (_Msg.m_Type == (int) CCCPluginMessage.eSubType.MatchStartCountdownRequest)
		{
			CCCPMMatchStartCountdownRequest Msg = _Msg as CCCPMMatchStartCountdownRequest;

			if (Msg != null)
			{
				if(CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log ("CCCMatchHostManager: CCCPMMatchStartCountdownRequest", CDralaviaLogType.Match);
				}
				// The wire value is cast straight to PlayerType, so both countdown and start lists
				// store whatever number the sender put there.
				PlayerType _playerType = (PlayerType) Msg.m_PlayerType;
				AddMatchStartCountdownRequest(_playerType);
			}
		}
		else if (_Msg.m_Type == (int) CCCPluginMessage.eSubType.MatchStartRequest)
		{
			CCCPMMatchStartRequest Msg = _Msg as CCCPMMatchStartRequest;

			if (Msg != null)
			{
				if(CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log ("CCCMatchHostManager: CCCPMMatchStartRequest", CDralaviaLogType.Match);
				}
				PlayerType _playerType = (PlayerType) Msg.m_PlayerType;
				AddMatchStartRequest(_playerType);
			}
		}
		else if (_Msg.m_Type == (int) CCCPluginMessage.eSubType.MatchBuffInitRequest)
		{
			CCCPMMatchBuffInitRequest Msg = _Msg as CCCPMMatchBuffInitRequest;
			
			if (Msg != null)
			{
				if(CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log ("CCCMatchHostManager: CCCPMMatchBuffInitRequest", CDralaviaLogType.Match);
				}
				SendMatchBuffInit(Msg);
			}
		}
	}

	/// <summary>
	/// Builds a buff init reply from the request, copying player id, buff index, buff name and
	/// weapon index. Nothing is sent if the request is null or no buff manager is available.
	/// </summary>
	public void		SendMatchBuffInit(
		CCCPMMatchBuffInitRequest 		_initRequest)
	{
		if(_initRequest == null || CCCBuffManager.Instance == null)
		{
			return;
		}

		CCCPMMatchBuffInit	pm = new CCCPMMatchBuffInit();
		pm.m_PlayerId = _initRequest.m_PlayerId;
		pm.m_buffIdx = _initRequest.m_buffIdx;
		pm.m_buffName = _initRequest.m_buffName;
		// Buff names containing "meteor" (a case-sensitive match) take their movable index from
		// the buff manager. All other buffs take the match manager's current total index.
		if(!pm.m_buffName.Contains("meteor"))
		{
			pm.m_iMovableObjectIdx = CCCMatchManager.Instance.MovableObjectTotalIdx;
		}
		else
		{
			pm.m_iMovableObjectIdx = CCCBuffManager.Instance.GetMeteorMovableIndex();
		}
		pm.m_weaponIdx = _initRequest.m_weaponIdx;

		Vector2 _collisionPos;
		// The collision coordinates are filled only when the buff manager reports a start
		// position. Otherwise they keep the values the new message was created with.
		bool res = CCCBuffManager.Instance.GetBuffStartPosition(pm.m_PlayerId, pm.m_buffName, out _collisionPos);
		if(res)
		{
			pm.m_fXCollisionPosition = _collisionPos.x;
			pm.m_fYCollisionPosition = _collisionPos.y;
		}
		pm.Send ();
	}

	/// <summary>
	/// Example: a Localplayer request gives [Localplayer], so nothing is sent. A following
	/// OtherPlayer request makes both present, so the countdown is sent. Because the list is never
	/// cleared, any further request of either type sends the countdown again.
	/// </summary>
	public void		AddMatchStartCountdownRequest(PlayerType _playerType)
	{
		m_ListMatchStartCountdownRequest.Add(_playerType);
		
		if(m_ListMatchStartCountdownRequest.Contains(PlayerType.Localplayer) && 
		   m_ListMatchStartCountdownRequest.Contains(PlayerType.OtherPlayer))
		{
			CCCPMMatchStartCountdown pm = new CCCPMMatchStartCountdown();
			pm.Send ();
			if(CCCGlobals.bGeneralShowDebugInfos)
			{
				CDralaviaDebug.Log ("CCCMatchHostManager: Send CCCPMMatchStartCountdown", CDralaviaLogType.Match);
			}
		}
	}
	/// <summary>
	/// This follows the same pairing rule as the countdown, applied to the separate start list.
	/// Readiness for the countdown therefore does not count toward the start.
	/// </summary>
	public void		AddMatchStartRequest(PlayerType _playerType)
	{
		m_ListMatchStartRequests.Add(_playerType);

		if(m_ListMatchStartRequests.Contains(PlayerType.Localplayer) && 
		   m_ListMatchStartRequests.Contains(PlayerType.OtherPlayer))
		{
			CCCPMMatchStart pm = new CCCPMMatchStart();
			pm.Send ();
			if(CCCGlobals.bGeneralShowDebugInfos)
			{
				CDralaviaDebug.Log ("CCCMatchHostManager: Send CCCPMMatchStart", CDralaviaLogType.Match);
			}
		}
	}

	public void SendHostChangeWind(Vector2	newWind)
	{
		CCCPMMatchWindChanged	pm = new CCCPMMatchWindChanged();
		pm.m_NewWind = newWind;
		pm.Send ();
	}
	
	/// <summary>
	/// Reports a hit on fortress components. The index, damage and hp arrays are assigned to the
	/// message as given, and the player type is narrowed to a byte for sending.
	/// </summary>
	public void	SendHostCollision(
		PlayerType			_playerType,
		int[]				_componentIdx,
		int					_movableObjectIdx,
		Vector2				_collisionPosition,
		int[]				_damage,
		int[]				_componentHp)
	{
		CCCPMMatchCollisionComponent pm = new CCCPMMatchCollisionComponent();
		pm.m_PlayerType = (byte) _playerType;
		pm.m_componentIdx = _componentIdx;
		pm.m_movableObjectIdx = _movableObjectIdx;
		pm.m_fXCollisionPosition = _collisionPosition.x;
		pm.m_fYCollisionPosition = _collisionPosition.y;
		pm.m_damage = _damage;
		pm.m_componentHp = _componentHp;

		pm.Send ();

		// The log line is written only when debug info is on and both the damage and hp arrays are
		// non-empty. The message itself is sent in every case.
		if(CCCGlobals.bGeneralShowDebugInfos && _damage != null && _damage.Length > 0 && _componentHp != null && _componentHp.Length > 0)
		{
			CDralaviaDebug.Log ("CCCMatchHostManager: Send CCCPMMatchCollisionComponent Damage: " + _damage + " Hp: " + _componentHp, CDralaviaLogType.Match);
		}
	}

	/// <summary>
	/// This overload carries only the movable object and the hit position, with no player,
	/// component or damage data.
	/// </summary>
	public void	SendHostCollision(
		int					_movableObjectIdx,
		Vector2				_collisionPosition)
	{
		CCCPMMatchCollision pm = new CCCPMMatchCollision();
		pm.m_movableObjectIdx = _movableObjectIdx;
		pm.m_fXCollisionPosition = _collisionPosition.x;
		pm.m_fYCollisionPosition = _collisionPosition.y;
		pm.Send();

		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchCollision", CDralaviaLogType.Match);
		}
	}


	/// <summary>
	/// The ammo collision carries its collision type and angle alongside the position.
	/// </summary>
	public void SendHostCollisionAmmo(
		int _movableObjectIdx,
		Vector2 _collisionPosition,
		AmmoCollisionType _ammoCollisionType,
		float _collsionAngle)
	{
		CCCPMMatchCollisionAmmo pm = new CCCPMMatchCollisionAmmo();
		pm.m_movableObjectIdx = _movableObjectIdx;
		pm.m_fXCollisionPosition = _collisionPosition.x;
		pm.m_fYCollisionPosition = _collisionPosition.y;

		pm.m_collisionType = _ammoCollisionType;
		pm.m_collisionAngle = _collsionAngle;
		pm.Send();

		if(CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchCollisionAmmo", CDralaviaLogType.Match);
		}

	}

	/// <summary>
	/// Both the movable object and the one it struck are sent, but no angle is sent, unlike the
	/// single ammo collision.
	/// </summary>
	public void SendHostCollisionAmmoAmmo(int _movableObjectIdx,
	                                      int _movableObjectIdxOther,
	                                      Vector2 _collisionPosition,
		                                  AmmoCollisionType _ammoCollisionType)
	{
		CCCPMMatchCollisionAmmoAmmo pm = new CCCPMMatchCollisionAmmoAmmo();
		pm.m_movableObjectIdx = _movableObjectIdx;
		pm.m_fXCollisionPosition = _collisionPosition.x;
		pm.m_fYCollisionPosition = _collisionPosition.y;

		pm.m_collisionType = _ammoCollisionType;
		pm.m_movableObjectIdxOther = _movableObjectIdxOther;
		pm.Send();
		
		if(CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchCollisionAmmo", CDralaviaLogType.Match);
		}
		
	}

	/// <summary>
	/// The player id, buff name and weapon index are copied onto the collision so receivers know
	/// which buff the support box grants.
	/// </summary>
	public void	SendHostCollisionSupportBox(
		int					_movableObjectIdx,
		Vector2				_collisionPosition,
		int					_playerId,
		string				_buffName,
		int					_weaponIdx)
	{

		CCCPMMatchCollisionSupportBox pm = new CCCPMMatchCollisionSupportBox();
		pm.m_movableObjectIdx = _movableObjectIdx;
		pm.m_fXCollisionPosition = _collisionPosition.x;
		pm.m_fYCollisionPosition = _collisionPosition.y;
		pm.m_PlayerId = _playerId;
		pm.m_buffName = _buffName;
		pm.m_weaponIdx = _weaponIdx;

		pm.Send();

		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchCollisionSupportBox", CDralaviaLogType.Match);
		}
	}

	/// <summary>
	/// The collision type is always EnvironmentWithHP and the environment type is always
	/// ObjectFallsDown, whatever object was hit. Damage, remaining hp and ammo direction come from
	/// the caller.
	/// </summary>
	public void SendHostCollisionEnvironment(
		PlayerType _playerType,
		int _environmentIdx,
		int _movableObjectIdx,
		Vector2 _collisionPosition,
		int _damage,
		int _environmentHp,
		Vector2 _ammoDirection)
	{
		CCCPMMatchCollisionEnvironment pm = new CCCPMMatchCollisionEnvironment();
		pm.m_movableObjectIdx = _movableObjectIdx;
		pm.m_fXCollisionPosition = _collisionPosition.x;
		pm.m_fYCollisionPosition = _collisionPosition.y;
		pm.m_collisionType = EnvironmentCollisionType.EnvironmentWithHP;
		pm.m_PlayerType = _playerType;
		pm.m_environmentIdx = _environmentIdx;
		pm.m_damage = _damage;
		pm.m_environmentHp = _environmentHp;
		pm.m_fXAmmoDirection = _ammoDirection.x;
		pm.m_fYAmmoDirection = _ammoDirection.y;
		pm.m_environmentType = EnvironmentInteractiveType.ObjectFallsDown;

		pm.Send();
		
		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchCollisionEnvironment", CDralaviaLogType.Match);
		}
	}

	/// <summary>
	/// There is no movable object (-1), and damage, hp and direction are zero. m_newObjectIdx
	/// carries the match manager's current total index for the object this interaction creates.
	/// </summary>
	public void SendHostCollisionInteractiveEnvironment(EnvironmentInteractiveType _type, int _envIdx, PlayerType _ammoPlayerType, Vector2 _collisionPosition)
	{
		CCCPMMatchCollisionEnvironment pm = new CCCPMMatchCollisionEnvironment();
		pm.m_movableObjectIdx = -1;
		pm.m_fXCollisionPosition = _collisionPosition.x;
		pm.m_fYCollisionPosition = _collisionPosition.y;
		pm.m_collisionType = EnvironmentCollisionType.EnvironmentInteractive;
		pm.m_PlayerType = _ammoPlayerType;
		pm.m_environmentIdx = _envIdx;
		pm.m_damage = 0;
		pm.m_environmentHp = 0;
		pm.m_fXAmmoDirection = 0f;
		pm.m_fYAmmoDirection = 0f;
		pm.m_environmentType = _type;
		pm.m_newObjectIdx = CCCMatchManager.Instance.MovableObjectTotalIdx;
		
		pm.Send();
		
		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchCollisionEnvironment", CDralaviaLogType.Match);
		}
	}

	/// <summary>
	/// The loser is narrowed to a byte, and the fight object is attached as it is.
	/// </summary>
	public void	SendHostMatchFinished(
		PlayerType			_Loser,
		CCCBaseFight		_Fight)
	{
		CCCPMMatchFinished	pm = new CCCPMMatchFinished();
		pm.m_Loser = (byte)_Loser;
		pm.m_Fight = _Fight;
		pm.Send();

		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchFinished", CDralaviaLogType.Match);
		}
	}

	/// <summary>
	/// An empty level name is replaced with "Scn_Forest". A null name is not equal to string.Empty,
	/// so it is sent unchanged. The scenario id is passed through without checks.
	/// </summary>
	public void SendHostMatchLevelScenario (
		string _levelname,
		int levelFieldId)
	{
		CCCPMMatchLevelScenario pm = new CCCPMMatchLevelScenario ();

		if (_levelname != string.Empty)
		{
			pm.m_LevelName = _levelname;
		}
		else
		{
			pm.m_LevelName = "Scn_Forest";
		}

		pm.m_iScenario = levelFieldId;

		pm.Send();

		if (CCCGlobals.bGeneralShowDebugInfos)
		{
			CDralaviaDebug.Log("CCCMatchHostManager: Send CCCPMMatchLevelScenario", CDralaviaLogType.Match);
		}
	}
	#endregion
}
