/*
 * Runs a two-player artillery match. It places both fortresses, sets up the match camera, turns
 * local pointer input into a weapon angle and shot power, moves the registered movable objects
 * each frame, and turns collisions into damage, deletions, screen shake and sounds.
 * OnUpdateManager drives each frame: InitCamera must succeed first, then controllers update, local
 * aiming is handled, the follow-bullet camera runs, and finally UpdateMovableObjects moves
 * projectiles. Movable objects live in a dictionary keyed by an integer id. While that dictionary
 * is being iterated, additions wait in a side dictionary and deletions are only marked, and both
 * are applied outside the loop. The HostRequest methods compute values and call the matching Reply
 * methods directly, and many of them are virtual so subclasses can route them differently.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCCMatchManagerBase : CDralaviaManagerBase
{
	/// <summary>
	/// Shared by all instances. UpdateFollowBulletCameraOrthoSize divides it by 30 to get its
	/// zoom-in factor, so 5 gives 1/6, which is then squared to about 0.028. Any value of 30 or
	/// more caps the factor at 1.
	/// </summary>
	public static float globalfactor = 5f;

	/// <summary>
	/// Upper bound on the raw aiming distance when GetShotAngleAndPower runs in inverted mode.
	/// </summary>
	protected float maxPowerLineInverted = 200.0f;
	protected float maxPowerLine = 30.0f;
	/// <summary>
	/// Cap on the raw aiming distance in non-inverted mode. UpdateTargetElement resets it to twice
	/// maxPowerLine, 60 units, on every call, and AdjustCameraPosition reuses it as its top-edge
	/// threshold.
	/// </summary>
	protected float currentMaxPowerLine = 30.0f;

	private static CCCMatchManagerBase m_Instance;

	protected Camera m_camera;
	protected CCamera2DMatch m_cameraMatch;

	protected PlayerType m_LocalPlayerType;
	protected PlayerType m_OtherPlayerType;
	/// <summary>
	/// One controller per player, filled by AddWeaponController. StartFollowBulletCamera and
	/// UpdateFollowBulletCamera index it by LocalPlayerType directly, so the local entry must exist
	/// and be a CCCWeaponController; the indexer throws KeyNotFoundException otherwise.
	/// </summary>
	protected Dictionary<PlayerType, CCCController> m_ControllersDict;
	protected CCCWeaponController m_LocalPlayerController;
	protected CCCController m_OtherPlayerController;

    #region Naming -> MovableObjectHandleling

	/// <summary>
	/// Every registered movable object, keyed by its id. Ammo and spawned objects take ids from the
	/// counters below, while environment objects use their own indices counted from 0.
	/// </summary>
	private Dictionary<int, CCCMovableObject> m_listMovableObjects;
	/// <summary>
	/// Objects registered while UpdateMovableObjects is iterating the main dictionary. They are
	/// merged at the start of the next UpdateMovableObjects call, so the enumeration never sees the
	/// collection change, which would throw.
	/// </summary>
	private Dictionary<int, CCCMovableObject> m_listMovableObjectsAddRequests;
	/// <summary>
	/// Main id counter, starting at 100 in the constructor and advanced by each read of
	/// MovableObjectTotalIdx.
	/// </summary>
	private int m_iMovableObjectTotalIdx;
	/// <summary>
	/// Second id counter, starting near int.MaxValue so its ids stay far from the main sequence.
	/// </summary>
	private int m_iMovableObjectTotalIdxLocalSafe;

    #endregion

	/// <summary>
	/// Backing field of ActiveTargetElement. It is true from the moment a local weapon is selected
	/// until DeactivateTargetElement ends the aiming session.
	/// </summary>
	protected bool m_bActiveTargetElement;

	protected bool m_bInitFortressPositions;
	protected Vector2 m_vFortressPositionPlayer1;
	protected Vector2 m_vFortressPositionPlayer2;
	private CCCLevelFortressSettings m_LevelFortressSettingsPlayer1;
	private CCCLevelFortressSettings m_LevelFortressSettingsPlayer2;
	/// <summary>
	/// Horizontal gap between the two fortress positions, recomputed by InitFortressPositions. With
	/// the fallback positions it is 320.
	/// </summary>
	protected float m_fFortressDistanceCurrent;
	protected float m_fFortressXPositionNear = 125.0f;
    protected float m_fFortressDistanceNormal = 250.0f;

	protected GameObject m_localPlayerFortress;
	protected GameObject m_OtherPlayerFortress;

	protected CCCBaseFortressConfiguration m_localPlayerConfiguration;
	protected CCCBaseFortressConfiguration m_otherPlayerConfiguration;

    protected CCCFullComponent m_LocalPlayerFullComponent;
    protected CCCFullComponent m_OtherPlayerFullComponent;

    /// <summary>
    /// Both wait flags start true and are cleared by CreateFortress once that side's fortress
    /// object exists. The global effect objects are created only when both are false, and
    /// OnUpdateManager keeps building the test fortresses while the local flag is still true.
    /// </summary>
    protected bool m_bWaitForLocalPlayerFortressConfiguration = true;
    protected bool m_bWaitForOtherPlayerFortressConfiguration = true;

	private CCCLevelSettings m_LevelSettings;
	/// <summary>
	/// Set once InitLevelSettings has copied the level's parallax values; until then
	/// OnUpdateManager retries every frame.
	/// </summary>
	protected bool m_bSetLevelSettings;

	protected bool m_gotUserData = false;

	protected CCCCameraTargetElement m_CameraTargetElement;

	/// <summary>
	/// When set, GetShotAngleAndPower measures from m_vMousePosStart instead of the weapon's ammo
	/// spawn point and clamps the cursor against that start point.
	/// </summary>
	protected bool m_bRelativeAiming;
	protected Vector2 m_vMousePosStart;
	/// <summary>
	/// Smoothed cursor position in world space. The ActiveTargetElement setter seeds it with the
	/// real cursor, and GetShotAngleAndPower eases it toward the cursor each frame.
	/// </summary>
	protected Vector2 m_vecMousePos;
    protected Vector2 m_vLastMousePos;

	protected GameObject m_AimingHandleObject;
    protected tk2dTextMesh m_AimingHandleText;

	protected GameObject m_EffectGlobalParent;
	public Dictionary<string, GameObject> m_EffectGameObjects;
	
	private Dictionary<int, CCCEnvironmentDestructible> m_EnvironmentObjects;

	protected GameObject m_VanityEnvironmentParentPlayer1;
	protected GameObject m_VanityEnvironmentParentPlayer2;

	protected bool m_bMatchStart;
	protected bool m_bMatchFinished;

	protected bool m_bInitCamera;

	public CCameraAnimationSetup m_CameraAnimationValues;

	/// <summary>
	/// Follow-bullet camera state. StartFollowBulletCamera resets it and UpdateFollowBulletCamera
	/// consumes it until StopFollowBulletCamera clears the active flag.
	/// </summary>
	private bool m_bFollowBulletActive;
	private float m_fFollowBulletStartXPos;
	private float m_fFollowBulletStartXDirection;
	private bool m_bFollowBulletBackwardMoveAllowed;
	private int m_iFollowBulletClicks;
	private float m_fFollowBulletMaxTimer;
	/// <summary>
	/// Seconds the follow camera keeps running after the bullet is gone; StartFollowBulletCamera
	/// copies it into m_fFollowBulletMaxTimer.
	/// </summary>
	private float m_fFollowBulletMaxTimerDefaultValue = 1.5f;
	private float m_fFollowBulletStartOrthoSize;
	private float m_fFollowBulletTargetOrthoSize;
	private float m_fFollowBulletMaxOrthoSize;
	private float m_fFollowBulletMaxOrthoSizePosX;
	private bool m_fFollowBulletOrthoSizeRise;
	private float m_fFollowBulletTargetXPos;
	/// <summary>
	/// Per-frame camera displacement added in UpdateFollowBulletCamera. It accumulates across
	/// frames and is clamped to the remaining gap to the target.
	/// </summary>
	private Vector2 m_vFollowBulletPosVelocity;
	private float m_fFollowBulletOrthoSizeVelocity;
	private float m_fFollowBulletOtherPlayerTargetXPos;
	private bool m_bFollowBulletScroll;
	/// <summary>
	/// Explosion effects registered by AddFollowBulletExplosionEffect. While any of them still
	/// exists after the bullet is gone, the follow camera keeps scrolling.
	/// </summary>
	private List<GameObject> m_FollowBulletEndEffects = new List<GameObject>();

	/// <summary>
	/// Camera anchor points that InitCamera derives from the fortress positions, shifted toward the
	/// centre and 50 units down. GetFollowBulletStartPos starts from these.
	/// </summary>
	protected Vector2 m_vCameraFortressPosPlayer1;
	protected Vector2 m_vCameraFortressPosPlayer2;

	private SceneCollisionDefinition m_SceneEnvironment;

	protected tk2dTextMesh m_WhiteFlagText;

	/// <summary>
	/// Base delay between repeats of the pull sound while aiming. Each repeat waits this plus a
	/// random extra of up to the same amount, so 4 to 8 seconds.
	/// </summary>
	private float m_fTimer_SoundPullLoopDelay_DefaultValue = 4.0f;
	private float m_fTimer_SoundPullLoopDelay;

	/// <summary>
	/// True only while UpdateMovableObjects iterates m_listMovableObjects. AddMovableObject and
	/// DeleteMovableObject check it to defer their changes.
	/// </summary>
	private bool m_bIsInUpdate;

	#region Properties

	public static CCCMatchManagerBase Instance
	{
		// Returns whichever manager was constructed last, since each constructor overwrites the
		// static field.
		get{ return m_Instance; }
	}

	public CCamera2DMatch CameraMatch
	{
		get{ return m_cameraMatch; }
	}

	public CCCFullComponent OtherPlayerFullComponent
	{
		get { return m_OtherPlayerFullComponent; }
	}

	public PlayerType LocalPlayerType
	{
		get { return m_LocalPlayerType; }
		set { m_LocalPlayerType = value; }
	}

	public PlayerType OtherPlayerType
	{
		get { return m_OtherPlayerType; }
		set { m_OtherPlayerType = value; }
	}

	public GameObject LocalPlayerFortress
	{
		get { return m_localPlayerFortress; }
		set { m_localPlayerFortress = value; }
	}

	public GameObject OtherPlayerFortress
	{
		get { return m_OtherPlayerFortress; }
		set { m_OtherPlayerFortress = value; }
	}

	public CCCLevelFortressSettings LevelFortressSettingsPlayer1
	{
		// Creates an empty settings object on first read if none was assigned, so callers get a
		// non-null value. InitFortressPositions later overwrites the field with the component
		// found on the chosen position marker.
		get
		{
			if(m_LevelFortressSettingsPlayer1 == null)
			{
				m_LevelFortressSettingsPlayer1 = new CCCLevelFortressSettings();
			}
			return m_LevelFortressSettingsPlayer1;
		}
		set { m_LevelFortressSettingsPlayer1 = value; }
	}

	public CCCLevelFortressSettings LevelFortressSettingsPlayer2
	{
		get
		{
			if(m_LevelFortressSettingsPlayer2 == null)
			{
				m_LevelFortressSettingsPlayer2 = new CCCLevelFortressSettings();
			}
			return m_LevelFortressSettingsPlayer2;
		}
		set { m_LevelFortressSettingsPlayer2 = value; }
	}

	public int MovableObjectTotalIdx
	{
		// Each read hands out the current id and then advances the counter, so every read,
		// including one made only for logging, consumes an id: first 100, then 101, and so on.
		get{ return m_iMovableObjectTotalIdx++; }
	}

	public int MovableObjectTotalIdxLocalSafe
	{
		// Each read consumes one id, just like MovableObjectTotalIdx. Starting at int.MaxValue -
		// 10000, the counter passes int.MaxValue after 10,001 reads; the unchecked increment then
		// wraps it to int.MinValue.
		get{ return m_iMovableObjectTotalIdxLocalSafe++; }
	}

	public Dictionary<int, CCCMovableObject> MovableObjects
	{
		get{ return m_listMovableObjects; }
	}

	public Dictionary<int, CCCEnvironmentDestructible> EnvironmentObjects
	{
		get{ return m_EnvironmentObjects; }
	}

	protected Dictionary<PlayerType, CCCController> ControllersDict
	{
		get{ return m_ControllersDict; }
	}

	public virtual bool ActiveTargetElement
	{
		get{ return m_bActiveTargetElement; }
		// Setting true starts an aiming session. It forces the input manager into click mode,
		// seeds the smoothed cursor so GetShotAngleAndPower starts from where the pointer is
		// rather than a stale position, shows the weapon's life bar for 3 seconds and plays the
		// pick sound. Setting false only stores the value; DeactivateTargetElement is what also
		// clears ForceClick.
		set{
			m_bActiveTargetElement = value;
			if(m_bActiveTargetElement)
			{
                CInputManager.Instance.ForceClick = true;

				if(m_LocalPlayerController != null && m_LocalPlayerController.ActiveWeaponScript != null)
				{
                    m_vecMousePos = CUnityUtils.GetMousePosInWorldspace();
				}
				else
				{
					// Reached when no local weapon is selected; the flag stays set anyway and the
					// smoothed cursor keeps its old value.
					CDralaviaDebug.LogError("Matchmanager: ActiveTargetElement Error");
				}

				if ( m_LocalPlayerController != null && m_LocalPlayerController.ActiveWeaponScript != null)
				{
					m_LocalPlayerController.ActiveWeaponScript.ActivateLifebar(3.0f);
				}
				if(CAudioManager.Instance != null)
				{
					CAudioManager.Instance.Play(CCCGlobals.SoundGuiPickItem, PlayType.sfx);
				}
			}
		}
	}

	public float FortressDistanceNormal
	{
		get{ return m_fFortressDistanceNormal; }
	}

	public float FortressDistanceCurrent
	{
		get{ return m_fFortressDistanceCurrent; }
	}

	public virtual bool MatchStart
	{
		get{ return m_bMatchStart; }
		set{ m_bMatchStart = value; }
	}

	public virtual bool MatchFinished
	{
		get{ return m_bMatchFinished; }
	}

	public bool FollowBulletActive
	{
		get{ return m_bFollowBulletActive; }
	}

	public SceneCollisionDefinition SceneEnvironment
	{
		get{ return m_SceneEnvironment; }
	}
	#endregion

	public CCCMatchManagerBase()
	{
		// Registers this object both as the static Instance and as the game manager's match
		// manager, then prepares empty collections. The two id counters start about 2.1 billion
		// apart, so the ids they hand out cannot collide until one of them has used up that range.
		m_Instance = this;
		CGameManager.MatchManager = this;

		m_ControllersDict = new Dictionary<PlayerType, CCCController>();
		m_listMovableObjects = new Dictionary<int, CCCMovableObject>();
		m_listMovableObjectsAddRequests = new Dictionary<int, CCCMovableObject>();
		m_iMovableObjectTotalIdx = 100;
		m_iMovableObjectTotalIdxLocalSafe = int.MaxValue - 10000;

		m_EnvironmentObjects = new Dictionary<int, CCCEnvironmentDestructible>();
	}

	public CCCLevelFortressSettings GetFortressSettings(PlayerType _playerType)
	{
		// Any player type other than Player1 gets the Player2 settings.
		if(_playerType == PlayerType.Player1)
			return LevelFortressSettingsPlayer1;
		else
			return LevelFortressSettingsPlayer2;
	}

	protected override void OnAddManager()
	{
		// LocalPlayerType decides which fortress gets the CCCWeaponController, which side
		// InitCamera flips the camera for and which side aiming is mirrored for.
		LocalPlayerType = PlayerType.Player1;
		OtherPlayerType = PlayerType.Player2;

		MatchStart = true;
	}

	/// <summary>
	/// Builds both fortresses from the same static configuration entry, one as the local Player1
	/// and one as the enemy Player2, with no buffs, no vanity items and a fixed name. It then
	/// clears both wait flags and sets up the scene environment with no extra objects passed in.
	/// </summary>
	private void CreateTestCase()
	{
		CCCEditableStaticFortressConfiguration c = CCCEditableStaticFortressConfiguration.Manager.GetById(32);
		CCCFullComponent configuration_A = CCCFortressConfigurationManager.Instance.FromBytes(c.Components, null);
		CreateFortress(
			configuration_A,
			null,
			null,
			"Test",
			PlayerType.Player1,
			FortressType.LocalPlayer);

		c = CCCEditableStaticFortressConfiguration.Manager.GetById(32);
		CCCFullComponent configuration_B = CCCFortressConfigurationManager.Instance.FromBytes(c.Components, null);
		CreateFortress(
			configuration_B,
			null,
			null,
			"Test",
			PlayerType.Player2,
			FortressType.EnemyPlayer);


		m_bWaitForLocalPlayerFortressConfiguration = false;
		m_bWaitForOtherPlayerFortressConfiguration = false;

		SetSceneEnvironment(null, null);
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		// Nothing else runs until InitCamera has succeeded once, because fortress positions, the
		// camera target element, the aiming handle and the shake presets are created there.
		if(!InitCamera())
			return;
        if (!m_bSetLevelSettings)
		    InitLevelSettings();

        // The test fortresses are built in any frame where the local fortress has not been created
        // yet.
        if (m_bWaitForLocalPlayerFortressConfiguration)
            CreateTestCase();

		// Controllers and local aiming run before movable objects move, so a shot requested this
		// frame is moved in the same frame if the controller registers it right away.
		UpdateBaseGameplayFunctionality(aTimeElapsed);
        UpdateMovableObjects(aTimeElapsed);
	}

	protected override void OnRemoveManager()
	{
		// Destroys the objects this manager created for the match: fortresses, vanity parents, the
		// global effect parent, the scene's general objects and the whole camera hierarchy from
		// its root. Each controller is also told to clean up. The effect dictionary is only
		// cleared, because its entries are children of the effect parent and are destroyed with
		// it.
		if(m_localPlayerFortress != null)
			Destroy(m_localPlayerFortress);
		if(m_OtherPlayerFortress != null)
			Destroy(m_OtherPlayerFortress);
		if(m_VanityEnvironmentParentPlayer1 != null)
			Destroy(m_VanityEnvironmentParentPlayer1);
		if(m_VanityEnvironmentParentPlayer2 != null)
			Destroy(m_VanityEnvironmentParentPlayer2);
		if(m_EffectGameObjects != null)
			m_EffectGameObjects.Clear();
		if(m_EffectGlobalParent != null)
			Destroy(m_EffectGlobalParent);
		if(m_SceneEnvironment != null && m_SceneEnvironment.GeneralObjects != null)
			Destroy(m_SceneEnvironment.GeneralObjects);
		if(m_ControllersDict != null)
			foreach(CCCController controller in m_ControllersDict.Values)
				controller.OnRemoveManager();
		if(m_cameraMatch != null)
			Destroy(m_cameraMatch.transform.root.gameObject);
	}

	#region Overridable Functions Gameplay

	/// <summary>
	/// Runs its body once, as soon as the scene control exists; before that it returns false, which
	/// makes OnUpdateManager skip the whole frame. It builds camera bounds from the fortress
	/// positions, activates the camera (flipped when the local player is Player2), creates the
	/// target element and aiming handle, loads the shake presets, derives the camera anchors and
	/// sets manual ortho size limits.
	/// </summary>
	protected virtual bool InitCamera()
	{
		if(!m_bInitCamera && CSceneManager.Instance != null && CSceneManager.Instance.SceneControl != null)
		{
			#region setup camera boundary variables
			Vector2 viewPortLeftBottom = new Vector2();

			float fPos = GetFortressPosition(PlayerType.Player1).x;
			// The left bound starts 200 units left of Player1's fortress. If the scene's
			// LeftBottom marker lies between the fortress and that margin, the bound is pulled in
			// to the marker: a fortress at -160 and a marker at -300 give -360, which becomes
			// -300.
			viewPortLeftBottom.x = fPos - 200;

			if (CSceneManager.Instance.SceneControl.LeftBottom != null)
			{
				if((fPos > CSceneManager.Instance.SceneControl.LeftBottom.transform.position.x) &&
					(viewPortLeftBottom.x < CSceneManager.Instance.SceneControl.LeftBottom.transform.position.x))
				{
					viewPortLeftBottom.x = CSceneManager.Instance.SceneControl.LeftBottom.transform.position.x;
				}
				viewPortLeftBottom.y = CSceneManager.Instance.SceneControl.LeftBottom.transform.position.y;
			}
			else
			{
				// Without a LeftBottom marker, the bottom bound is the global arena height
				// mirrored below zero.
				viewPortLeftBottom.y = CGameGlobals.ArenaSize.y * -1;
			}

			Vector2 viewPortRightTop = new Vector2();

			fPos = GetFortressPosition(PlayerType.Player2).x;
			// Mirror of the left-bound rule: 200 units right of Player2's fortress, pulled in to
			// the RightTop marker when the marker lies between the fortress and that margin.
			viewPortRightTop.x = fPos + 200;

			if (CSceneManager.Instance.SceneControl.RightTop != null)
			{
				if((fPos < CSceneManager.Instance.SceneControl.RightTop.transform.position.x) &&
					(viewPortRightTop.x > CSceneManager.Instance.SceneControl.RightTop.transform.position.x))
				{
					viewPortRightTop.x = CSceneManager.Instance.SceneControl.RightTop.transform.position.x;
				}
				viewPortRightTop.y = CSceneManager.Instance.SceneControl.RightTop.transform.position.y;
			}
			else
			{
				viewPortRightTop.y = CGameGlobals.ArenaSize.y;
			}

			#endregion

			CCamera2DMatch.Instance.Activate(
				viewPortLeftBottom,
				viewPortRightTop,
				LocalPlayerType == PlayerType.Player2);

			// Has to stay here, otherwise the camera goes wrong
			Vector2 npos1 = (Vector2)GetFortressPosition(PlayerType.Player1) + new Vector2(0, -80);
			// Both fixed-scroll points lie 80 units below their fortress positions.
			Vector2 npos2 = (Vector2)GetFortressPosition(PlayerType.Player2) + new Vector2(0, -80);
			if (CCCGlobals.bGeneralShowDebugInfos)
				CDralaviaDebug.Log("pos1: " + npos1 + " pos2: " + npos2);
			CCamera2DMatch.Instance.ActivateFixScrolling(npos1, npos2);

			m_camera = CCamera2DMatch.Instance.GetComponent<Camera>();
			m_cameraMatch = CCamera2DMatch.Instance;

			m_CameraTargetElement = m_camera.gameObject.AddComponent<CCCCameraTargetElement>();
			InitLineObject();

			CGameManager.GetGameObjectInstance("Aiming_Handle", Faction.None, out m_AimingHandleObject);
			if(m_AimingHandleObject != null)
			{
                m_AimingHandleText = CUnityUtils.FindScript<tk2dTextMesh>(m_AimingHandleObject,"TextMesh");
				// The text's parent is mirrored on x when the local player is Player2, which is
				// the case in which the camera was activated flipped.
				if(LocalPlayerType == PlayerType.Player2)
				{
					Transform trans = m_AimingHandleText.transform.parent;
					trans.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
				}
			}

            InitCameraScreenShakeValues();
            m_vCameraFortressPosPlayer1 = GetFortressPosition(PlayerType.Player1);
            m_vCameraFortressPosPlayer2 = GetFortressPosition(PlayerType.Player2);
            // The local side's anchor moves 75 units toward the centre and the opponent's 50
            // units, and both move 50 units down. With Player1 local at x -160, its anchor x
            // becomes -85.
            float factor = 1.0f;
            if(LocalPlayerType == PlayerType.Player1)
            {
                m_vCameraFortressPosPlayer1.x += 75 * factor;
                m_vCameraFortressPosPlayer2.x -= 50 * factor;
            }
            else
            {
                m_vCameraFortressPosPlayer1.x += 50 * factor;
                m_vCameraFortressPosPlayer2.x -= 75 * factor;
            }
            m_vCameraFortressPosPlayer1.y -= 50;
            m_vCameraFortressPosPlayer2.y -= 50;

            // Set before the ortho limits are applied; from here on InitCamera returns true
            // without doing anything.
            m_bInitCamera = true;

			m_cameraMatch.SetManualOrthoSize(100.0f, 300.0f);
		}

		return m_bInitCamera;
	}

	/// <summary>
	/// Every controller is updated with Unity's Time.deltaTime. Weapon selection runs before
	/// UpdateTargetElement, so a press that selects a weapon, which sets ActiveTargetElement, is
	/// already handled as held aiming in the same frame.
	/// </summary>
	protected void UpdateBaseGameplayFunctionality(float aTimeElapsed)
	{
		// controller update, allow every controller to do something
		foreach(CCCController controller in ControllersDict.Values)
		{
			controller.OnUpdateController( Time.deltaTime );
		}

		// Player only methods
		if(m_LocalPlayerController != null)
		{
			bool targetElementActive = UpdateWeaponSelection();

			UpdateTargetElement(aTimeElapsed);

		}

		// The follow camera runs after input, so a shot fired this frame can be picked up at once
		// if StartFollowBulletCamera was called.
		if(m_bFollowBulletActive)
		{
			UpdateFollowBulletCamera();
		}
	}

	#region Setter

	/// <summary>
	/// When the scene control exists, its InteractiveObjects replace the destructible parent passed
	/// in, and environment objects are registered from it. Otherwise the definition only stores the
	/// two arguments and nothing is registered.
	/// </summary>
	public void SetSceneEnvironment(GameObject _generalObjects, GameObject _destructibleObjects)
	{
		m_SceneEnvironment = new SceneCollisionDefinition();
		m_SceneEnvironment.GeneralObjects = _generalObjects;
		m_SceneEnvironment.DestructibleObjects = _destructibleObjects;

		if(CSceneManager.Instance != null && CSceneManager.Instance.SceneControl != null)
		{
			m_SceneEnvironment.DestructibleObjects = CSceneManager.Instance.SceneControl.InteractiveObjects;
			InitEnvironmentObjects(m_SceneEnvironment.GeneralObjects, m_SceneEnvironment.DestructibleObjects);
		}
	}

	#endregion

	#region Getter

	public Vector3 GetFortressPosition(PlayerType _playerType)
	{
		// Positions are resolved lazily on the first request, so any caller may trigger
		// InitFortressPositions.
		return GetFortressPosition(_playerType, -1);
	}

	public Vector3 GetFortressPosition(PlayerType _playerType, int _stage)
	{
		if(!m_bInitFortressPositions)
			InitFortressPositions();

		// Any type other than Player1 gets the Player2 position.
		if(_playerType == PlayerType.Player1)
			return m_vFortressPositionPlayer1;
		else
			return m_vFortressPositionPlayer2;
	}

	#endregion

	/// <summary>
	/// Takes the fortress spots, and the level fortress settings, from child transforms of the
	/// scene's player and enemy position groups. Outside synchronous online play the child index
	/// comes from the game field; in sync play both sides use the first child. Without the scene
	/// markers it falls back to fixed points 320 units apart. In Unity, GetChild with an index at
	/// or beyond childCount throws.
	/// </summary>
	protected virtual void InitFortressPositions()
	{
		if(CSceneManager.Instance != null && CSceneManager.Instance.SceneControl != null &&
			CSceneManager.Instance.SceneControl.PlayerFortressPositions != null &&
			CSceneManager.Instance.SceneControl.PlayerFortressPositions.transform.childCount > 0 &&
			CSceneManager.Instance.SceneControl.EnemyFortressPositions != null &&
			CSceneManager.Instance.SceneControl.EnemyFortressPositions.transform.childCount > 0)
		{
			Transform lfsplayer1 = null;
			Transform lfsplayer2 = null;

			if(CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer && CGameManager.Instance != null && CGameManager.Instance.Field != null)
			{
				lfsplayer1 = CSceneManager.Instance.SceneControl.PlayerFortressPositions.transform.GetChild(CGameManager.Instance.Field.PosPlayer1);
				lfsplayer2 = CSceneManager.Instance.SceneControl.EnemyFortressPositions.transform.GetChild(CGameManager.Instance.Field.PosPlayer2);
			}
			else
			{
				int posIndex = 0;
				lfsplayer1 = CSceneManager.Instance.SceneControl.PlayerFortressPositions.transform.GetChild(posIndex);
				lfsplayer2 = CSceneManager.Instance.SceneControl.EnemyFortressPositions.transform.GetChild(posIndex);
			}

			// GetComponent returns null when a marker has no such component, replacing any
			// settings created earlier by the property getters.
			m_LevelFortressSettingsPlayer1 = lfsplayer1.GetComponent<CCCLevelFortressSettings>();
			m_LevelFortressSettingsPlayer2 = lfsplayer2.GetComponent<CCCLevelFortressSettings>();

			m_vFortressPositionPlayer1 = lfsplayer1.position;
			m_vFortressPositionPlayer2 = lfsplayer2.position;
		}
		else
		{
			m_vFortressPositionPlayer1 = new Vector3(-160.0f, -124, 0.0f);
			m_vFortressPositionPlayer2 = new Vector3(160.0f, -124, 0.0f);
		}

		// Only the x gap counts: with the fallback points it is |160 - (-160)| = 320.
		m_fFortressDistanceCurrent = Mathf.Abs(m_vFortressPositionPlayer2.x - m_vFortressPositionPlayer1.x);
		if(CCCGlobals.bGeneralShowDebugInfos)
			CDralaviaDebug.Log("player1: " + m_vFortressPositionPlayer1 + ", player2: " + m_vFortressPositionPlayer2 + ", fortress distance: " + m_fFortressDistanceCurrent);

		// Set in both branches, so a call made before the scene markers exist fixes the fallback
		// points for the rest of the match.
		m_bInitFortressPositions = true;
	}

	/// <summary>
	/// Copies each layer's parallax relation from the level's custom settings onto the scene
	/// layers, but only when both arrays have the same length. On a mismatch or a missing object it
	/// returns false and leaves the flag clear, so OnUpdateManager tries again next frame.
	/// </summary>
	protected virtual bool InitLevelSettings()
	{
		if(m_bSetLevelSettings)
			return false;

		if(CSceneManager.Instance != null && CSceneManager.Instance.SceneControl != null &&
			CSceneManager.Instance.SceneControl.CustomSceneLayersObject != null)
		{
			m_LevelSettings = CSceneManager.Instance.SceneControl.CustomSceneLayersObject.GetComponent<CCCLevelSettings>();
			if(m_LevelSettings != null &&
				m_LevelSettings.CustomSceneLayers != null &&
				m_LevelSettings.CustomSceneLayers.Length == CSceneManager.Instance.SceneControl.SceneLayers.Length)
			{
				for(int i=0; i<m_LevelSettings.CustomSceneLayers.Length; i++)
				{
					CSceneManager.Instance.SceneControl.SceneLayers[i].ParallaxRelation = m_LevelSettings.CustomSceneLayers[i].ParallaxRelation;
				}

				m_bSetLevelSettings = true;

				return true;
			}
		}

		return false;
	}

	#endregion

	/// <summary>
	/// Uses the shake values from a CameraConfigurations effect object if one exists and carries
	/// the setup component. Otherwise it attaches a CCameraAnimationSetup to the found or newly
	/// created object, logs a warning and fills the four shake presets with fixed values.
	/// CollisionReply reads these presets, so it depends on this having run.
	/// </summary>
	protected void InitCameraScreenShakeValues()
	{
		GameObject CameraConfigurations = null;
		CameraConfigurations = CGameManager.GetEffectObjectInstance("CameraConfigurations");

		if(CameraConfigurations != null)
		{
			m_CameraAnimationValues = CameraConfigurations.GetComponent<CCameraAnimationSetup>();
		}
		else
		{
			CameraConfigurations = new GameObject("CameraConfigurations created");
		}

		if(m_CameraAnimationValues == null)
		{
			CDralaviaDebug.LogWarning("Static camera shake values!");
			m_CameraAnimationValues = CameraConfigurations.AddComponent<CCameraAnimationSetup>();

			m_CameraAnimationValues.ScreenShake_HitComponent = new CCameraScreenShake(0.03f,18,1.05f);
			m_CameraAnimationValues.ScreenShake_DestroyComponent = new CCameraScreenShake(0.052f,23,1.5f);
			m_CameraAnimationValues.ScreenShake_EnvironmentHit = new CCameraScreenShake(0.065f,30,2.5f);
			m_CameraAnimationValues.ScreenShake_MeteorHit = new CCameraScreenShake(0.085f,45,4.0f);
		}
	}

	#region Gameplay handling

	public virtual bool AddWeaponController(PlayerType _playerType, GameObject _coreComponentObject, CCCBasePlayerBuff[] _BaseBuffs)
	{
        // Registers at most one controller per player type; a second call for the same type
        // returns false and changes nothing. The local type gets a CCCWeaponController and any
        // other type gets whatever CreateOtherPlayerController returns. The controller is started
        // and the fortress sprite type is set right after the controller is stored.
        if (!m_ControllersDict.ContainsKey(_playerType))
		{
			CCCController newController = null;
			if(_playerType == m_LocalPlayerType)
			{
				m_LocalPlayerController = new CCCWeaponController(_playerType, _coreComponentObject, _BaseBuffs);
				newController = m_LocalPlayerController;
			}
			else
			{
                m_OtherPlayerController = CreateOtherPlayerController(_playerType, _coreComponentObject, _BaseBuffs);
				newController = m_OtherPlayerController;
			}
			m_ControllersDict.Add(_playerType, newController);
			
			// external controller do some start things
			m_ControllersDict[_playerType].OnStartController();
            CCCFortressManager.Instance.SetFortressComponentSpriteType(_coreComponentObject);

			return true;
		}
		return false;
	}

	/// <summary>
	/// Override point for the opponent's controller; the base version builds a CCCControllerActive
	/// with the same arguments.
	/// </summary>
	protected virtual CCCController CreateOtherPlayerController(PlayerType _playerType, GameObject _coreComponentObject, CCCBasePlayerBuff[] _BaseBuffs)
	{
        CCCController newController = new CCCControllerActive(_playerType, _coreComponentObject, _BaseBuffs);
		return newController;
	}

	/// <summary>
	/// Returns null for a type that has no controller yet, for example before its fortress was
	/// created.
	/// </summary>
	public CCCController GetController(PlayerType _PlayerType)
	{
		if(m_ControllersDict != null && m_ControllersDict.ContainsKey(_PlayerType))
		{
			return m_ControllersDict[_PlayerType];
		}
		return null;
	}

	/// <summary>
	/// Any type other than the local one maps to the local type, so only the two registered player
	/// types get a meaningful opponent.
	/// </summary>
	public PlayerType GetPlayerTypeOfOpponent(PlayerType _playerType)
	{
		if(_playerType == LocalPlayerType)
			return OtherPlayerType;
		else
			return LocalPlayerType;
	}

	/// <summary>
	/// Writes the id into the object and stores it. During UpdateMovableObjects the object waits in
	/// the add-request dictionary, because adding to the dictionary being enumerated would throw.
	/// An id already in the main dictionary is rejected with an error log, while requesting the
	/// same id twice within one update makes the add-request dictionary's Add throw.
	/// </summary>
	public void AddMovableObject(CCCMovableObject _objectScript, int _MovableObjectIdx)
	{
		if(m_listMovableObjects.ContainsKey(_MovableObjectIdx))
		{
			CDralaviaDebug.LogError("CCCMatchManager AddMovableObject: Key schon vorhanden");
			return;
		}

		_objectScript.MovableObjectIdx = _MovableObjectIdx;

		if(!m_bIsInUpdate)
		{
			m_listMovableObjects.Add(_objectScript.MovableObjectIdx, _objectScript);
		}
		else
		{
			m_listMovableObjectsAddRequests.Add(_objectScript.MovableObjectIdx, _objectScript);
		}
	}

	public void UpdateMovableObjects(float aTimeElapsed)
	{
        // Deferred additions are merged first. Those already marked for deletion are dropped,
        // since they were removed before ever being moved.
        if (m_listMovableObjectsAddRequests != null && m_listMovableObjectsAddRequests.Count > 0)
        {
            foreach (KeyValuePair<int, CCCMovableObject> item in m_listMovableObjectsAddRequests)
            {
                if (!item.Value.MarkForDelete)
                {
                    m_listMovableObjects.Add(item.Key, item.Value);
                }
                else
                {
                    if (CCCGlobals.bGeneralShowDebugInfos)
                        CDralaviaDebug.Log("UpdateMovableObjects: AddMovableObj MarkForDelete" + item.Key);
                }
            }
            m_listMovableObjectsAddRequests.Clear();
        }

		// Collects what to delete during the loop, because removing from m_listMovableObjects
		// while enumerating it would throw.
		Dictionary<int, CCCMovableObject> destroyList = new Dictionary<int, CCCMovableObject>();

		CCCAmmo weaponClickedAmmo = null;
		float lastClickedWeaponDistance = -1.0f;
		// From here until the loop ends, AddMovableObject and DeleteMovableObject only queue or
		// mark their changes.
		m_bIsInUpdate = true;
		foreach(KeyValuePair<int, CCCMovableObject> item in m_listMovableObjects)
		{
			// Only live, activated objects of type CCCAmmo or a subclass take part in movement and
			// click detection. Other movable objects only go through the deletion check below.
			if(item.Value != null && item.Value is CCCAmmo && item.Value.Activated && !item.Value.Deleted && !item.Value.MarkForDelete)
			{
				// weapon clicked detection instead of simulating planet clicking...
				if(!ActiveTargetElement &&
					Input.GetButtonDown("Fire1") &&
					(CGuiManager.Instance == null || (!CGuiManager.Instance.IsAnyButtonPressed() && !CGuiManager.Instance.IsAnyButtonOver())))
				{
					float calculatedDistance = Vector2.Distance(item.Value.transform.position, CUnityUtils.GetMousePosInWorldspace() );
					// With the one-bullet setting any distance is accepted; otherwise the ammo
					// must lie within 50 units of the cursor. The exact-type check then limits the
					// choice to plain CCCAmmo that belongs to the local player, is boosted and is
					// not self-detonating.
					if(CCCGlobals.bMatchOnlyOneBullet || (calculatedDistance < 50.0f && (lastClickedWeaponDistance < 0 || lastClickedWeaponDistance > calculatedDistance)))
					{
						if(item.Value.GetType() == typeof(CCCAmmo) && (item.Value as CCCAmmo).PlayerType == LocalPlayerType && (item.Value as CCCAmmo).AmmoData.AmmoCategory != AmmoCategory.SelfDetonation && (item.Value as CCCAmmo).Boosted )
						{
							weaponClickedAmmo = (item.Value as CCCAmmo);
						}
					}
				}

				// Invisible ammo is skipped unless the invisible-ammo sync test is on, so hidden
				// objects stop moving without leaving the dictionary.
				if(CCCGlobals.MatchSyncTestUpdateInvisibleAmmo ||  item.Value.Visible)
				{
					// update position and check if object is still in a valid game level position
					Vector3 overAllPosition = item.Value.UpdatePosition( aTimeElapsed );
					float checkRange = 100.0f;
					if(!CUnityUtils.CheckValidLevelPosition( overAllPosition, checkRange, m_cameraMatch.ArenaSize, m_cameraMatch.ArenaPos ))
					{
						// Ammo outside the valid area is queued for deletion, logged as a miss and
						// reported as a collision with no component and zero damage.
						// CollisionReply treats that as environment-only: it marks the ammo
						// (recording the position used below) and skips the shake, but still plays
						// the hit sound.
						destroyList.Add( item.Key, item.Value );

						if(item.Value.GetType() == typeof(CCCAmmo) && (item.Value as CCCAmmo).Controller != null)
						{
							(item.Value as CCCAmmo).Controller.LogAmmoShot( (item.Value as CCCAmmo).WeaponIdx, false );
						}

						if(item.Value.GetType() == typeof(CCCAmmo))
						{
							CGameManager.MatchManager.HostRequestCollision( (item.Value as CCCAmmo).PlayerType,
																			null,
																			item.Key,
																			item.Value.transform.position, 0,
																			(item.Value as CCCAmmo).AmmoData.AmmoCategory );
						}
					}
				}
			}

			// The ContainsKey check avoids a second Add for an object that was both out of range
			// and marked, which would throw. An object marked after the loop has passed it is
			// picked up on the next call.
			if(item.Value.MarkForDelete && !destroyList.ContainsKey(item.Key))
			{
				destroyList.Add( item.Key, item.Value );
			}
		}

		// DetectAmmoClick runs while m_bIsInUpdate is still true, so any deletion it triggers is
		// only marked and is carried out on a later call.
		if(weaponClickedAmmo != null)
		{
			DetectAmmoClick(weaponClickedAmmo);
		}
		// Cleared before the destroy pass, so DeleteMovableObject now removes entries at once
		// instead of marking them again.
		m_bIsInUpdate = false;

		// destroy processing
		foreach(KeyValuePair<int, CCCMovableObject> item in destroyList)
		{
			// Visible objects are destroyed with the position and explosion choice recorded when
			// they were marked. Invisible ones are only flagged Deleted and stay in the
			// dictionary, where the Deleted check above keeps them out of movement.
			if(item.Value.Visible)
			{
				DeleteMovableObject( item.Key,
									item.Value.MarkForDelete_ValidPosition,
									item.Value.MarkForDelete_Position,
									item.Value.MarkForDelete_InitExplosion);
			}
			else
			{
				item.Value.Deleted = true;
			}
		}
	}

	/// <summary>
	/// Empty hook. Subclasses receive the local ammo the player clicked this frame.
	/// </summary>
	protected virtual void DetectAmmoClick(CCCAmmo _clickedAmmo)
	{}

	public CCCMovableObject GetMovableObject(int _key)
	{
		// Looks only in the main dictionary, so an object still waiting among the add requests is
		// not found.
		if(m_listMovableObjects.ContainsKey(_key))
		{
			return m_listMovableObjects[_key];
		}
		return null;
	}

	public void DeleteMovableObject(int _key)
	{
		// Removes the object without a known position, but with an explosion.
		DeleteMovableObject(_key, false, Vector2.zero, true);
	}

	public void DeleteMovableObject(int _key, Vector3 _position)
	{
		DeleteMovableObject(_key, true, _position, true);
	}

	public void DeleteMovableObject(int _key, Vector3 _position, bool _bInitExplosion)
	{
		DeleteMovableObject(_key, true, _position, _bInitExplosion);
	}

	public void DeleteMovableObject(int _key, bool _validPosition, Vector3 _position, bool _bInitExplosion)
	{
		// Finds the object in the main or the add-request dictionary. During UpdateMovableObjects
		// it only records the request on the object, so the last call before the loop finishes
		// decides the position and explosion flag. Otherwise it removes the entry, releases the
		// owner's weapon lock in one-bullet mode when this was the owner's last ammo, and asks the
		// object to destroy itself. An unknown id is logged as an error.
		if(m_listMovableObjects.ContainsKey(_key) || m_listMovableObjectsAddRequests.ContainsKey(_key))
		{
			CCCMovableObject objectToDelete;
			if(m_listMovableObjects.ContainsKey(_key))
			{
				objectToDelete = m_listMovableObjects[_key];
			}
			else
			{
				objectToDelete = m_listMovableObjectsAddRequests[_key];
			}

			if(m_bIsInUpdate)
			{
				objectToDelete.MarkForDelete = true;
				objectToDelete.MarkForDelete_ValidPosition = _validPosition;
				objectToDelete.MarkForDelete_Position = _position;
				objectToDelete.MarkForDelete_InitExplosion = _bInitExplosion;
				return;
			}
			else
			{
				if(m_listMovableObjects.ContainsKey(_key))
				{
					m_listMovableObjects.Remove(_key);
					if(CCCGlobals.bGeneralShowDebugInfos)
						CDralaviaDebug.Log("delete in update list");
				}
				else
				{
					m_listMovableObjectsAddRequests.Remove(_key);
					if(CCCGlobals.bGeneralShowDebugInfos)
						CDralaviaDebug.Log("delete in add list");
				}

				// Only one ammo... del opponent lock when other ammo does not exists
				if(CCCGlobals.bMatchOnlyOneBullet && objectToDelete.GetType() == typeof(CCCAmmo) )
				{
					PlayerType ptype = (objectToDelete as CCCAmmo).PlayerType;
					bool bAmmoOwnerhasMoreObj = false;
					// Both dictionaries are scanned, so an ammo of the same owner still waiting to
					// be added keeps the lock in place.
					foreach(KeyValuePair<int, CCCMovableObject> item in m_listMovableObjects)
					{
						if(item.Value.GetType() == typeof(CCCAmmo) && (item.Value as CCCAmmo).PlayerType == ptype && item.Value != objectToDelete)
						{
							bAmmoOwnerhasMoreObj = true;
						}
					}
					foreach(KeyValuePair<int, CCCMovableObject> item in m_listMovableObjectsAddRequests)
					{
						if(item.Value.GetType() == typeof(CCCAmmo) && (item.Value as CCCAmmo).PlayerType == ptype && item.Value != objectToDelete)
						{
							bAmmoOwnerhasMoreObj = true;
						}
					}

					if(!bAmmoOwnerhasMoreObj)
					{
						CCCController bOwner = GetController(ptype);
						if(bOwner != null)
							bOwner.SetAllWeaponLocked(WeaponStatus.Unlocked);
					}
				}

				// Unity's overloaded null check also catches a script whose object has already
				// been destroyed elsewhere; the entry is removed from the dictionary either way.
				if(objectToDelete != null && objectToDelete.gameObject != null)
				{
					objectToDelete.DestroyObject(_validPosition, _position, _bInitExplosion);
				}
			}
		}
		else
		{
			CDralaviaDebug.LogError("DeleteMovableObject: key not exists!");
		}
	}

	public void HideMovableObject(int _key)
	{
		// Keeps the object registered but invisible. UpdateMovableObjects then stops moving it
		// unless the invisible-ammo sync test is on, and on deletion only sets its Deleted flag.
		// Ids found only among the add requests are ignored.
		if(m_listMovableObjects.ContainsKey(_key))
		{
			CUnityUtils.SetGameObjectVisible(m_listMovableObjects[_key].gameObject, false);
			m_listMovableObjects[_key].Visible = false;
		}
	}

	#endregion

	#region Gameplay GUI handling

	public void InitLineObject()
	{
		// The live aiming line is red and the last-shot path is half-transparent grey.
		m_CameraTargetElement.LineColor = Color.red;
		m_CameraTargetElement.lastBallisticPathColor = new Color(0.7f, 0.7f, 0.7f, 0.5f);
	}

	public void DrawLine(Vector3 _begin, Vector3 _end, float _angle, float _power)
	{
		// The line starts 5 units along the direction from begin to end. If both points are equal,
		// the normalized direction is zero and the line starts exactly at begin.
		Vector3 direction = (_end - _begin).normalized;

		m_CameraTargetElement.BeginLine = _begin + (direction * 5.0f);
		m_CameraTargetElement.EndLine = _end;
	}

	public void HideLine()
	{
		m_CameraTargetElement.HideLine = true;
	}

	public virtual void ShowAimingHandle(Vector3 _end, float _fPower)
	{
		// With auto-scroll on, the camera moves only when the input position lies outside ±0.3 on
		// either axis. The handle is then placed at the given end point, or at the cursor when it
		// follows the mouse, at z -200. It shows power as a whole percentage clamped to 0–100:
		// 0.456 shows 45% and 1.3 shows 100%.
		if(CCCGlobals.bMatchAimingAutoScroll)
		{
			float clampValue = 0.3f;

			Vector2 worldInput = CInputManager.Instance.GetInputPosition();
			if(worldInput.x < -clampValue || worldInput.x > clampValue || worldInput.y < -clampValue || worldInput.y > clampValue)
			{
				AdjustCameraPosition( _end );
			}
		}

		if(!CCCGlobals.bMatchAimingHandleFollowMousePos)
		{
			m_AimingHandleObject.SetActive(true);
			_end.z = -200.0f;
			m_AimingHandleObject.transform.position = _end;

			string newText = ((int)Mathf.Clamp( (_fPower * 100), 0, 100) ).ToString() + "%";
			SetAimingHandleText(newText);
		}
		else
		{
			m_AimingHandleObject.SetActive(true);
			_end = CUnityUtils.GetMousePosInWorldspace();
			_end.z = -200.0f;
			m_AimingHandleObject.transform.position = _end;

			string newText = ((int)Mathf.Clamp( (_fPower * 100), 0, 100) ).ToString() + "%";
			if(newText != m_AimingHandleText.text)
			{
                m_AimingHandleText.text = newText;
				m_AimingHandleText.Commit();
			}
		}
    }

    private void SetAimingHandleText(string newText)
    {
        // Assigns and commits only when the text changed, so Commit is not repeated for a value
        // that is already shown.
        if (newText != m_AimingHandleText.text)
        {
            m_AimingHandleText.text = newText;
            m_AimingHandleText.Commit();
        }
    }

	/// <summary>
	/// Besides hiding the handle, it hides the current ballistic path, ends active aiming on the
	/// local controller and closes its weapon selection GUI. The controller calls are skipped when
	/// there is no local controller.
	/// </summary>
	public virtual void HideAimingHandle()
	{
		if(!CCCGlobals.bMatchAimingHandleFollowMousePos)
		{
			m_AimingHandleObject.SetActive(false);
		}
		else
		{
			m_AimingHandleObject.SetActive(false);
		}
		HideBallisticPath();
        if (m_LocalPlayerController != null)
			m_LocalPlayerController.ActiveAiming = false;
        if (m_LocalPlayerController != null)
			m_LocalPlayerController.DeactivateSelectionGui();
	}

	public void DrawBallisticPath(CCCWeapon _weapon)
	{
		// Shows the weapon's predicted path when it returns points, and passes the weapon's power
		// to the target element. The previous path is shown as well: from the last weapon that
		// fired when bMatchShowLastShotWeaponBallisticPath is set, otherwise from this weapon.
		Vector3[] ballisticPoints = _weapon.GetBallisticPath();
		if(ballisticPoints != null)
		{
			m_CameraTargetElement.HideBallisticPath = false;
			m_CameraTargetElement.ballisticPathPoints = ballisticPoints;
			m_CameraTargetElement.Power = _weapon.Power;
		}

		if(CCCGlobals.bMatchShowLastShotWeaponBallisticPath)
		{
			DrawLastBallisticPath();
		}
		else
		{
			DrawLastBallisticPath(_weapon);
		}
	}

	public void HideBallisticPath()
	{
		// Guarded because the target element exists only after InitCamera.
		if(m_CameraTargetElement != null)
        	m_CameraTargetElement.HideBallisticPath = true;
	}

	public void DrawLastBallisticPath()
	{
		// Needs a local controller. Its last shot weapon may be null, which the overload ignores.
		DrawLastBallisticPath(m_LocalPlayerController.LastShotWeapon);
	}

	public void DrawLastBallisticPath(CCCWeapon _weapon)
	{
		if(_weapon == null)
			return;

		// Leaves the displayed last path unchanged when the weapon has none recorded.
		if(_weapon.LastBallisticPath != null)
		{
			m_CameraTargetElement.HideLastBallisticPath = false;
			m_CameraTargetElement.lastBallisticPathPoints = _weapon.LastBallisticPath;
		}
	}

	public void HideLastBallisticPath()
	{
		if(m_CameraTargetElement == null)
		{
			CDralaviaDebug.LogError("CameraTargetElement is null");
			return;
		}

		m_CameraTargetElement.HideLastBallisticPath = true;
	}

    /// <summary>
    /// Keeps the aiming point away from the back screen edge on the local side and from the bottom
    /// and top edges. The back edge is viewport x 0.01 for Player1 and 0.99 for Player2. When the
    /// point is less than 45 world units from that edge, the camera moves outward by the shortfall:
    /// 30 units away gives a shift of 15.
    /// </summary>
    private void AdjustCameraPosition(Vector2 _aimingPosition)
    {
        float viewPortSafeDistance = 45;

        float factor = 0.01f;
        if (LocalPlayerType == PlayerType.Player2)
        {
            factor = 0.99f;
        }

        Vector2 viewPortBorder = m_camera.ViewportToWorldPoint(CUnityUtils.ClampCameraViewPortRect(m_camera, new Vector3(factor, 0, 0)));
        float xDiff = Mathf.Abs(_aimingPosition.x - viewPortBorder.x);

        if (xDiff < viewPortSafeDistance)
        {
            if (LocalPlayerType == PlayerType.Player1)
            {
                m_cameraMatch.SetCameraPosition(m_cameraMatch.Position - new Vector2(viewPortSafeDistance - xDiff, 0));
            }
            else
            {
                m_cameraMatch.SetCameraPosition(m_cameraMatch.Position + new Vector2(viewPortSafeDistance - xDiff, 0));
            }
        }

        Vector2 bottomBorder = m_camera.ViewportToWorldPoint(CUnityUtils.ClampCameraViewPortRect(m_camera, new Vector2(0, 0.01f)));

        float yDiff = Mathf.Abs(_aimingPosition.y - bottomBorder.y);

        Vector2 topBorder = m_camera.ViewportToWorldPoint(CUnityUtils.ClampCameraViewPortRect(m_camera, new Vector2(0, 0.99f)));
        float yDiffTop = Mathf.Abs(_aimingPosition.y - topBorder.y);
        // The bottom check takes precedence. The top check uses currentMaxPowerLine as its
        // threshold but shifts by viewPortSafeDistance minus the distance, so a point 20 units
        // below the top raises the camera by 25.
        if (yDiff < viewPortSafeDistance)
        {
            m_cameraMatch.SetCameraPosition(m_cameraMatch.Position - new Vector2(0, (viewPortSafeDistance - yDiff)));
        }
        else if (yDiffTop < currentMaxPowerLine)
        {
            m_cameraMatch.SetCameraPosition(m_cameraMatch.Position + new Vector2(0, (viewPortSafeDistance - yDiffTop)));
        }
    }

	/// <summary>
	/// Derives the aim from the vector between a source point (the weapon's ammo spawn point, or
	/// the drag start in relative mode) and a smoothed cursor. Without a weapon it returns zeros
	/// and false; otherwise it returns whether the cursor had to be clamped or mirrored. Power is
	/// the vector's length, capped at 200 when inverted and at currentMaxPowerLine otherwise. The
	/// angle is measured against a horizontal axis chosen by side and mode, then capped at the
	/// weapon's MaxAngle.
	/// </summary>
	protected bool GetShotAngleAndPower(CCCWeapon _activeWeapon, out float _angle, out float _power, bool _inverted)
	{
		if(_activeWeapon == null)
		{
			_angle = 0.0f;
			_power = 0.0f;
			return false;
		}

		bool bScrollingHackNeeded = false;

		Vector2 wSpawnSrc;

		if(!m_bRelativeAiming)
			wSpawnSrc = _activeWeapon.AmmoSpawnPointPosition;
		else
			wSpawnSrc = m_vMousePosStart;

		Vector2 mousePos = CUnityUtils.GetMousePosInWorldspace();

		float distanceToMove = Mathf.Abs( Vector2.Distance(m_vecMousePos, mousePos) );
        // MoveTowards with a step of distance × deltaTime × 5 closes that fraction of the gap each
        // frame: about 8% of the remaining distance at 60 fps, and the whole gap once deltaTime
        // reaches 0.2.
        m_vecMousePos = Vector2.MoveTowards(m_vecMousePos, mousePos, distanceToMove * Time.deltaTime * 5);
        // Copied before the clamps below. The inverted and relative-mode clamps write into
        // m_vecMousePos, so they shape the smoothed position carried into the next call, while the
        // non-inverted branch edits this copy.
        Vector2 wActualMousePos = m_vecMousePos;

		if(!m_bRelativeAiming)
		{
			if(_inverted)
			{
				// Inverted aiming keeps the cursor in front of the weapon and not below it; a
				// cursor on the wrong side is moved to 1 unit in front of the weapon's x.
				if((LocalPlayerType == PlayerType.Player1 && m_vecMousePos.x < _activeWeapon.transform.position.x) ||
				   (LocalPlayerType == PlayerType.Player2 && m_vecMousePos.x > _activeWeapon.transform.position.x))
				{
					m_vecMousePos.x = _activeWeapon.transform.position.x + 1;
					bScrollingHackNeeded = true;
				}

				if(m_vecMousePos.y < _activeWeapon.transform.position.y)
				{
					m_vecMousePos.y = _activeWeapon.transform.position.y;
					bScrollingHackNeeded = true;
				}
			}
			else
			{
				bool invertX = false;
				bool invertY = false;

				float addition = 0.0f;
				// In full mode the cursor already counts as in front once it is within 1 unit of
				// the spawn point, and it is then held 1 unit behind it. For Player1 with a spawn
				// x of 10, a cursor at x 9.5 becomes 9.
				if(!CCCGlobals.bMatchAimingInvertLite)
					addition = 1.0f;

				if((LocalPlayerType == PlayerType.Player1 && m_vecMousePos.x > _activeWeapon.AmmoSpawnPointPosition.x - addition) ||
				   (LocalPlayerType == PlayerType.Player2 && m_vecMousePos.x < _activeWeapon.AmmoSpawnPointPosition.x + addition))
				{
					invertX = true;
					bScrollingHackNeeded = true;
				}

				if(m_vecMousePos.y > _activeWeapon.AmmoSpawnPointPosition.y)
				{
					invertY = true;
					bScrollingHackNeeded = true;
				}

                if (CCCGlobals.bMatchAimingInvertLite)
                {
                    // Lite mode clamps only the wrong axis to the spawn point when one axis is
                    // wrong, and reflects the cursor through the weapon's position when both are:
                    // a weapon at (0,0) and a cursor at (5,3) give (-5,-3).
                    if (invertX && !invertY)
                    {
                        wActualMousePos.x = _activeWeapon.AmmoSpawnPointPosition.x;
                    }
                    else if (!invertX && invertY != false)
                    {
                        wActualMousePos.y = _activeWeapon.AmmoSpawnPointPosition.y;
                    }
                    else if (invertX && invertY)
                    {
                        wActualMousePos.x =_activeWeapon.transform.position.x + (_activeWeapon.transform.position.x - m_vecMousePos.x);
                        wActualMousePos.y =_activeWeapon.transform.position.y + (_activeWeapon.transform.position.y - m_vecMousePos.y);
                    }
                }
                else
                {
                    if(invertX)
                    {
                        wActualMousePos.x = _activeWeapon.AmmoSpawnPointPosition.x;

                        if(LocalPlayerType == PlayerType.Player1)
                        {
                            wActualMousePos.x = wActualMousePos.x - addition;
                        }
                        else
                        {
                            wActualMousePos.x = wActualMousePos.x + addition;
                        }
                    }
                    if (invertY)
                    {
                        wActualMousePos.y = _activeWeapon.AmmoSpawnPointPosition.y;
                    }
                }
			}
		}
		else
		{
			// In relative mode the cursor may not move past the drag start toward the opponent,
			// nor above it.
			if((LocalPlayerType == PlayerType.Player1 && m_vecMousePos.x > m_vMousePosStart.x) ||
			   (LocalPlayerType == PlayerType.Player2 && m_vecMousePos.x < m_vMousePosStart.x))
			{
				m_vecMousePos.x = m_vMousePosStart.x;
				bScrollingHackNeeded = true;
			}

			if(m_vecMousePos.y > m_vMousePosStart.y)
			{
				m_vecMousePos.y = m_vMousePosStart.y;
				bScrollingHackNeeded = true;
			}
		}

		// In non-inverted mode Player1 measures against the left axis, so a vector of (-30,-30)
		// gives 45°. Player2 uses the right axis, and inverted mode swaps both.
		Vector2 newDist = wActualMousePos - wSpawnSrc;

		if(_inverted)
		{
			if(LocalPlayerType == PlayerType.Player1)
				_angle = Vector2.Angle(Vector3.right, newDist);
			else
				_angle = Vector2.Angle(Vector3.left, newDist);
			 
		}
		else
		{
			if(LocalPlayerType == PlayerType.Player1)
				_angle = Vector2.Angle(Vector3.left, newDist);
			else
				_angle = Vector2.Angle(Vector3.right, newDist);
		}

		// Power is raw world distance: a vector of (-30,-40) gives 50, under the non-inverted cap
		// of 60 set by UpdateTargetElement.
		_power = newDist.magnitude;

		if(_inverted)
		{
			if(_power > maxPowerLineInverted)
				_power = maxPowerLineInverted;
		}
		else
		{
			if(_power > currentMaxPowerLine)
				_power = currentMaxPowerLine;
		}

        // Vector2.Angle is unsigned, so after this clamp the angle lies between 0 and the weapon's
        // MaxAngle.
        if (_angle > _activeWeapon.MaxAngle)
            _angle = _activeWeapon.MaxAngle;
        else if(_angle < 0)
			_angle = 0.0f;

		return bScrollingHackNeeded;
	}

    /// <summary>
    /// Update the selection, if any weapon is click in a near area
    /// </summary>
    protected virtual bool UpdateWeaponSelection()
	{
		// Only in reachable targetting mode...
		// If planet is clicked when another weapon is in ThrowOffMode and this Mode is locked...
		// clicking the planet causes not wanted TargetElement

		if(m_LocalPlayerController != null && !ActiveTargetElement && Input.GetButtonDown("Fire1") && (CGuiManager.Instance == null || (!CGuiManager.Instance.IsAnyButtonOver() && !CGuiManager.Instance.IsAnyButtonPressed())))
		{
			// On a fresh press of Fire1 outside any GUI button, an active weapon whose object is
			// hit directly wins at once. Otherwise the active weapon nearest the press, within 40
			// units, is chosen. The chosen weapon is stored as the controller's active weapon
			// before ActiveTargetElement is set, because the setter needs that weapon to seed the
			// cursor.
			CCCWeapon weaponClicked = null;
			float lastClickedWeaponDistance = 0.0f;
            // Check if one of these projectile is clicked
			foreach(CCCWeapon item in m_LocalPlayerController.Weapons)
			{
				if(item.ComponentStatus == ComponentStatus.Active)
				{
					if(CInputManager.Instance.CheckGameObjectClicked(item.gameObject))
					{
						weaponClicked = item;
						break;
					}
					else
					{
						float calculatedDistance = Vector3.Distance((Vector2)item.transform.position, CUnityUtils.GetInputPosInWorldspace(CInputManager.Instance.InputClickPosition));
						if(calculatedDistance < 40.0f)
						{
							if(weaponClicked == null || calculatedDistance < lastClickedWeaponDistance)
							{
								weaponClicked = item;
								lastClickedWeaponDistance = calculatedDistance;
							}
						}
					}
				}
			}

            if (weaponClicked != null) // If there is a near projectile, then select this weapon
            {
                m_LocalPlayerController.ActiveWeaponScript = weaponClicked;
                ActiveTargetElement = true;
                return true;
            }
        }

        return false;
    }

    public void CreateFortress(byte failureCode, CCCBaseFortressConfiguration config)
    {
        // A code of 0 builds the side opposite the local player from config. Any other code
        // ignores config and builds that side from a new configuration that holds only the
        // components of static entry 1.
        if(failureCode == 0)
            CreateFortress(config, m_LocalPlayerType == PlayerType.Player1 ? PlayerType.Player2 : PlayerType.Player1);
        else
        {
            CDralaviaDebug.LogError("CreateFortress failureCode: " + failureCode + " creating dummy fortress from own fortress!");
            // In case of a failure temporarily take a static fortress configuration
            CCCEditableStaticFortressConfiguration staticConfig = CCCEditableStaticFortressConfiguration.Manager.GetById(1);
            config = new CCCBaseFortressConfiguration();
            config.Components = staticConfig.Components;
            config.Valid = true;

            if (config.Valid)
                CreateFortress(config, m_LocalPlayerType == PlayerType.Player1 ? PlayerType.Player2 : PlayerType.Player1);
        }
    }


	/// <summary>
	/// Stores the raw configuration for its side and decodes its components: the other side through
	/// FromBytes with an empty array as second argument, the local side through
	/// FromBytesLocalPlayerComponents. It returns true whenever the configuration was non-null,
	/// even if decoding yielded nothing and no fortress was built.
	/// </summary>
	public virtual bool CreateFortress(CCCBaseFortressConfiguration _config, PlayerType playerType)
	{
		if(_config != null)
		{
			if(playerType == m_LocalPlayerType)
				m_localPlayerConfiguration = _config;
			else
				m_otherPlayerConfiguration = _config;

			CCCFullComponent config = null;
			if (m_LocalPlayerType != playerType)
				config = CCCFortressConfigurationManager.Instance.FromBytes(_config.Components, new CCCBasePlayerComponent[]{});
			else
				config = CCCFortressConfigurationManager.Instance.FromBytesLocalPlayerComponents(_config.Components);

			if (config != null)
			{
				// In the buff-adding training, the buffs are replaced by three slots with only the
				// first one filled, using fixed ids.
				if (CCCTutorialManager.Training && CCCTutorialManager.TrainingType == TrainingType.FortressAddBuff)
				{
					_config.Buffs = new CCCBasePlayerBuff[] { new CCCBasePlayerBuff(), null, null };
					_config.Buffs[0].StaticId = 6;
					_config.Buffs[0].Id = -2;
				}

				CreateFortress(config, _config.Buffs, _config.VanityItems, _config.Name, playerType, playerType == m_LocalPlayerType ? FortressType.LocalPlayer : FortressType.EnemyPlayer);
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// Instantiates the fortress, positions it, attaches its controller and clears that side's wait
	/// flag. The local side gets the passed buffs and the other side none. With a null
	/// configuration no object is built and the wait flag stays set, though the null configuration
	/// is still stored. Once both sides are present, it creates the global effect parent at x 3000
	/// and preloads one explosion effect under it.
	/// </summary>
	public void CreateFortress(CCCFullComponent _fortressConfiguration, CCCBasePlayerBuff[] buffs, CCCBasePlayerComponent[] vanityItems, string _name, PlayerType playerType, FortressType _type)
	{
        if (CCCGlobals.bGeneralShowDebugInfos)
            CDralaviaDebug.Log("Create fortress for " + playerType);

		GameObject fortress = null;
		if(_fortressConfiguration != null)
		{
			fortress = CCCFortressManager.Instance.CreateFortress(_fortressConfiguration, _name, true, false, _type);
		}

		if(playerType == m_LocalPlayerType)
		{
			m_LocalPlayerFullComponent = _fortressConfiguration;
            
			if(fortress != null)
			{
				LocalPlayerFortress = fortress;
				SetFortressPosition( LocalPlayerType, LocalPlayerFortress, _fortressConfiguration );
				AddWeaponController( LocalPlayerType, LocalPlayerFortress, buffs);

				m_bWaitForLocalPlayerFortressConfiguration = false;
			}
		}
		else
		{
			m_OtherPlayerFullComponent = _fortressConfiguration;

			if(fortress != null)
			{
				OtherPlayerFortress = fortress;
				SetFortressPosition( OtherPlayerType, OtherPlayerFortress, _fortressConfiguration );
				AddWeaponController( OtherPlayerType, OtherPlayerFortress, null);

				m_bWaitForOtherPlayerFortressConfiguration = false;
			}
		}

		if(CCCGlobals.bShowAndHandleEnvironmentVanitySlots)
		{
			CreateVanityItems(vanityItems, fortress, playerType);
		}

		if(!m_bWaitForLocalPlayerFortressConfiguration && !m_bWaitForOtherPlayerFortressConfiguration)
		{
			m_EffectGlobalParent = new GameObject("GlobalEffectParent");
			m_EffectGlobalParent.transform.position = new Vector3(3000.0f,0.0f,0.0f);
			m_EffectGameObjects = new Dictionary<string, GameObject>();

			string load_expPlasmaTapSpecial = "Explosion_PlasmaTapSpecial";
			m_EffectGameObjects.Add( load_expPlasmaTapSpecial, CGameManager.GetEffectObjectInstance(load_expPlasmaTapSpecial, new Vector3(3000.0f,0.0f,0.0f), new Quaternion() ));
			m_EffectGameObjects[load_expPlasmaTapSpecial].transform.parent = m_EffectGlobalParent.transform;
		}
	}

	/// <summary>
	/// Replaces the player's vanity parent with a new one at the fortress position offset by -10 on
	/// z. Each item with a non-negative static id is created, parented, placed by its slot index
	/// and the item count, mirrored on x for Player2 (and flipped unless it has a root animation),
	/// and stripped of every collider, so it takes no part in physics contacts. A parent is created
	/// even when there are no items.
	/// </summary>
	private void CreateVanityItems(CCCBasePlayerComponent[] _vanityItems, GameObject _fortress, PlayerType _playerType)
	{
		if(_playerType == PlayerType.Player1)
		{
			if(m_VanityEnvironmentParentPlayer1 != null)
			{
				Destroy(m_VanityEnvironmentParentPlayer1);
			}
		}
		if(_playerType == PlayerType.Player2)
		{
			if(m_VanityEnvironmentParentPlayer2 != null)
			{
				Destroy(m_VanityEnvironmentParentPlayer2);
			}
		}

		// create new
		GameObject vanityParent = new GameObject("VanityEnvironmentParent" + _playerType);
		vanityParent.transform.position = GetFortressPosition(_playerType) + new Vector3(0.0f,0.0f,-10.0f);

		CCCMatchComponent core = null;
		if(_fortress != null)
		{
			core = _fortress.GetComponent<CCCMatchComponent>();
		}

		if(_vanityItems != null && _vanityItems.Length > 0)
		{
			for(int i=0; i<_vanityItems.Length; i++)
			{
				if(_vanityItems[i] != null && _vanityItems[i].StaticId >= 0)
				{
					GameObject newItem = CCCFortressManager.Instance.CreateComponent(_vanityItems[i]);
					if(newItem != null)
					{
						if(core != null)
						{
							// Called once for each created item, whenever the fortress has a core
							// component.
							CCCFortressManager.Instance.SetComponentAdditionalHP(core, ComponentCategory.Vanity);
						}

						newItem.transform.parent = vanityParent.transform;
						newItem.transform.localPosition = CCCFortressManager.Instance.GetVanityLocalPosition(i, _vanityItems.Length);
						if(_playerType != PlayerType.Player1)
						{
							newItem.transform.localPosition = new Vector3(-newItem.transform.localPosition.x, newItem.transform.localPosition.y, newItem.transform.localPosition.z);
							CCCVanityItem script = newItem.GetComponent<CCCVanityItem>();
							if(script != null && script.RootAnimation == null)
							{
								script.FlipHorizontal();
							}
						}

						Collider [] allCollider = newItem.GetComponentsInChildren<Collider>();
						foreach(Collider collider in allCollider)
						{
							Destroy(collider);
						}
					}
				}
			}
		}

		if(_playerType == PlayerType.Player1)
			m_VanityEnvironmentParentPlayer1 = vanityParent;
		else
			m_VanityEnvironmentParentPlayer2 = vanityParent;
	}

	#region Component Creation

	/// <summary>
	/// Player2's fortress is flipped horizontally and its shadow mirrored on x before placement.
	/// Both sides are then placed through GetFortressPosition with the core stage, because the
	/// branch that parents them under the scene's FortressLeft or FortressRight marker requires
	/// isLevelFortressPosition, which is false here.
	/// </summary>
	protected void SetFortressPosition(PlayerType _playerType, GameObject _fortress, CCCFullComponent _coreComponent)
	{
		CDralaviaDebug.Log("Setting fortress position. Player: "+ _playerType);

		bool isLevelFortressPosition = false;
		if(_playerType == PlayerType.Player1)
		{
			if( isLevelFortressPosition &&
				CSceneManager.Instance.SceneControl != null &&
				CSceneManager.Instance.SceneControl.FortressLeft != null)
			{
				_fortress.transform.parent = CSceneManager.Instance.SceneControl.FortressLeft.transform;
				_fortress.transform.localPosition = new Vector3(0.0f, 0.0f, _fortress.transform.localPosition.z);
				SetFortressPositionZ(_fortress);
            }
            else
            {
				_fortress.transform.position = GetFortressPosition( _playerType
                                                                  , CCCFortressManager.Instance.GetCoreStage(_coreComponent));
			}
		}
		else
		{
			CCCGameObject switchScript = _fortress.GetComponent<CCCGameObject>();
			if(switchScript != null)
			{
				switchScript.FlipHorizontal();
			}
			GameObject shadowObj = CUnityUtils.FindGameObject(_fortress, "ShadowSprite");
			if(shadowObj != null)
			{
                shadowObj.transform.localScale = new Vector3(
                      -shadowObj.transform.localScale.x
                    , shadowObj.transform.localScale.y
                    , shadowObj.transform.localScale.z);
			}

			if( isLevelFortressPosition &&
				CSceneManager.Instance.SceneControl != null &&
				CSceneManager.Instance.SceneControl.FortressRight != null)
			{
				_fortress.transform.parent = CSceneManager.Instance.SceneControl.FortressRight.transform;
				_fortress.transform.localPosition = new Vector3(0.0f, 0.0f, _fortress.transform.localPosition.z);
				SetFortressPositionZ(_fortress);
            }
            else
            {
				_fortress.transform.position = GetFortressPosition( _playerType
                                                                  , CCCFortressManager.Instance.GetCoreStage(_coreComponent));
			}
		}
	}

	/// <summary>
	/// A fortress under a parent gets z -100 and a root one z 0; x and y keep their world values.
	/// </summary>
	protected void SetFortressPositionZ(GameObject _fortress)
	{
		Vector3 pos = _fortress.transform.position;
		if(_fortress.transform.parent != null)
			pos.z = -100.0f;
		else
			pos.z = 0.0f;
		_fortress.transform.position = pos;
	}

	#endregion

    /// <summary>
    /// Handles one frame of local aiming. While a single-category weapon is selected and Fire1 is
    /// held, it computes angle and power and updates the weapon, the handle, the paths and the pull
    /// sound; a zoom gesture cancels the session instead. On release it fires if the weapon's power
    /// is above 0.3% of its maximum and ends aiming either way. In other frames it hides the handle
    /// and shows only the last path, or hides both when no single weapon is selected.
    /// </summary>
    protected void UpdateTargetElement(float aTimeElapsed)
    {
        currentMaxPowerLine = maxPowerLine * 2;

        if (m_LocalPlayerController != null)
        {
            if ((ActiveTargetElement || CGuiManager.Instance == null || (!CGuiManager.Instance.IsAnyButtonOver() && !CGuiManager.Instance.IsAnyButtonPressed())) &&
                ActiveTargetElement && Input.GetButton("Fire1") &&
                m_LocalPlayerController.ActiveWeaponScript != null &&
                m_LocalPlayerController.ActiveWeaponScript.ComponentFull.WeaponCategory == WeaponCategory.Single)
            {
                if (CInputManager.Instance != null &&
                    CInputManager.Instance.ActivatedZoom)
                {
                    // A zoom gesture during aiming ends the session instead of aiming, so pinching
                    // does not move the shot.
                    DeactivateTargetElement();
                    return;
                }

                //aim grapics
                Vector2 spawnPos2D = m_LocalPlayerController.ActiveWeaponScript.AmmoSpawnPointPosition;

                //setup variables
                float angle;
                float power;

                GetShotAngleAndPower(m_LocalPlayerController.ActiveWeaponScript, out angle, out power, false);

                // The power curve is cubic: fPot scales the drag to the weapon's range and is then
                // multiplied twice by the same fraction, giving MaxPower × (drag/60)³. A 30-unit
                // drag with MaxPower 100 gives fPot 50, a factor of 0.5 and 12.5 passed to
                // SetShotPower.
                float fPot = (power / currentMaxPowerLine) * m_LocalPlayerController.ActiveWeaponScript.MaxPower;
                float fPowerSet = fPot;
                float fFactor = fPowerSet / m_LocalPlayerController.ActiveWeaponScript.MaxPower;
                fPowerSet = fPowerSet * fFactor * fFactor;

                // Aiming counts as active only in frames where the computed angle differs from the
                // weapon's current angle.
                if (m_LocalPlayerController != null && angle != m_LocalPlayerController.ActiveWeaponScript.Angle)
                {
                    m_LocalPlayerController.ActiveAiming = true;
                }
                else
                {
                    m_LocalPlayerController.ActiveAiming = false;
                }

                float setPower = m_LocalPlayerController.ActiveWeaponScript.SetShotPower(fPowerSet);
                // The handle text uses the linear fraction of the 60-unit cap, not the cubic
                // power: a 30-unit drag shows 50%.
                float powerForAiming = power / currentMaxPowerLine;

                //check if we have enough power if we're shooting, create our line
                if (m_LocalPlayerController.ActiveWeaponScript.Power > m_LocalPlayerController.ActiveWeaponScript.MaxPower * 0.003f)
                {
                    float resultAngle = m_LocalPlayerController.SetWeaponAngle(angle);

                    // The handle sits power units from the spawn point, against the weapon's
                    // flipped direction.
                    ShowAimingHandle(spawnPos2D - (power * m_LocalPlayerController.ActiveWeaponScript.FlippedDirection), powerForAiming);

                    DrawBallisticPath(m_LocalPlayerController.ActiveWeaponScript);

                    m_fTimer_SoundPullLoopDelay -= CUtils.DeltaTime;
                    if (m_fTimer_SoundPullLoopDelay <= 0.0f)
                    {
                        if (CAudioManager.Instance != null)
                            CAudioManager.Instance.Play("sfx_wp_pull", PlayType.sfx);

                        // The pull sound repeats after 4 to 8 seconds: the 4-second base plus up
                        // to 4 more from the random draw.
                        m_fTimer_SoundPullLoopDelay = m_fTimer_SoundPullLoopDelay_DefaultValue + (m_fTimer_SoundPullLoopDelay_DefaultValue * (float)(CGameManager.Rand.NextDouble()));
                    }


                    CCCTutorialManager.ActivateTrigger("#START_AIM#");
                }
                else
                {
                    // Resetting the timer to zero makes the pull sound play at once when power
                    // rises above the threshold again.
                    m_fTimer_SoundPullLoopDelay = 0.0f;
                    if (CAudioManager.Instance != null)
                        CAudioManager.Instance.Stop("sfx_wp_pull");
                    HideAimingHandle();
                    if (CCCGlobals.bMatchShowLastShotWeaponBallisticPath)
                    {
                        DrawLastBallisticPath();
                    }
                    else
                    {
                        DrawLastBallisticPath(m_LocalPlayerController.ActiveWeaponScript);
                    }
                }
            }
            else if (Input.GetButtonUp("Fire1") && m_LocalPlayerController.ActiveWeaponScript != null && ActiveTargetElement)
            {
                if (m_LocalPlayerController.ActiveWeaponScript.Power > m_LocalPlayerController.ActiveWeaponScript.MaxPower * 0.003f)
                {
					m_LocalPlayerController.HostRequestShoot();
                }
                else
                {
                    CCCTutorialManager.ActivateTrigger("#END_AIM#");
                }
                DeactivateTargetElement();
            }
            else if (m_LocalPlayerController.ActiveWeaponScript != null && m_LocalPlayerController.ActiveWeaponScript.ComponentFull.WeaponCategory == WeaponCategory.Single)
            {
                HideAimingHandle();
                if (CCCGlobals.bMatchShowLastShotWeaponBallisticPath)
                {
                    DrawLastBallisticPath();
                }
                else
                {
                    DrawLastBallisticPath(m_LocalPlayerController.ActiveWeaponScript);
                }
            }
            else
            {
                HideAimingHandle();
                HideLastBallisticPath();
            }
        }
    }

    /// <summary>
    /// Clears the aiming flag and releases the forced click mode that the ActiveTargetElement
    /// setter turned on.
    /// </summary>
    private void DeactivateTargetElement() // (cannon is firing) - (end clicking on screen)
    {
		ActiveTargetElement = false;
        CInputManager.Instance.ForceClick = false;
    }

    #region Environment & Interactive objects

    /// <summary>
    /// Sort comparison by ascending x, and for equal x the higher object comes first: (0,5) sorts
    /// before (0,2), and (-1,0) before both.
    /// </summary>
    public static int ComparePosition(MonoBehaviour _Left, MonoBehaviour _Right)
    {
		
        if(_Left.transform.position.x < _Right.transform.position.x)
		{
			return -1;
		}
		
		if(_Left.transform.position.x > _Right.transform.position.x)
		{
			return +1;
		}
		
		if(_Left.transform.position.y < _Right.transform.position.y)
		{
			return +1;
		}
		if(_Left.transform.position.y > _Right.transform.position.y)
		{
			return -1;
		}
		
		return 0;
	}

    /// <summary>
    /// Registers each direct child of the destructible parent that has a collider anywhere below it
    /// and a CCCEnvironmentInteractive of a non-default type. Indices are assigned in child order
    /// from 0, and each object goes into both the environment dictionary and the movable objects
    /// under that index. A second call would try to add index 0 again, and the dictionary's Add
    /// would throw.
    /// </summary>
    public void InitEnvironmentObjects(GameObject _generalObjects, GameObject _destructibleObjects)
    {
		if(_destructibleObjects != null)
		{
			List<CCCEnvironmentDestructible> sortedList = new List<CCCEnvironmentDestructible>();

			for(int i=0; i<_destructibleObjects.transform.childCount; i++)
			{
				Transform child = _destructibleObjects.transform.GetChild(i);
				
				if(child.GetComponentInChildren<Collider>() != null)
				{
					CCCEnvironmentInteractive script = child.gameObject.GetComponent<CCCEnvironmentInteractive>();
					
					if(script != null && script.InteractiveType != EnvironmentInteractiveType.Default)
                    {
                        sortedList.Add(script);
                    }
				}
			}
			
			if(sortedList != null && sortedList.Count > 0)
			{
				List<CCCEnvironmentDestructible> tempList = new List<CCCEnvironmentDestructible>(sortedList);

				tempList.Sort(ComparePosition);
				
				int index = 0;
				foreach(CCCEnvironmentDestructible obj in sortedList)
				{
					obj.Index = index++;
					m_EnvironmentObjects.Add(obj.Index, obj);

					AddMovableObject(obj, obj.Index);
				}
			}
			else
			{
				CDralaviaDebug.Log("InitEnvironmentObjects: No destructible Environment Objects!");
			}
		}
	}

	/// <summary>
	/// Applies new HP and, when it reaches zero, destroys the piece and anything resting on it.
	/// Calls for unknown or already dead objects return at once, which, together with the removal
	/// at the end, keeps the recursion from visiting a piece twice.
	/// </summary>
	public void SetEnvironmentHP(int _EnvIdx, int _EnvHP, Vector2 _ammoDirection, PlayerType _playerType)
    {
        if (m_EnvironmentObjects == null ||
            !m_EnvironmentObjects.ContainsKey(_EnvIdx) ||
            m_EnvironmentObjects[_EnvIdx] == null ||
            m_EnvironmentObjects[_EnvIdx].HP <= 0)
            return;

		m_EnvironmentObjects[_EnvIdx].SetHP(_EnvHP, _playerType);

		if(_EnvHP <= 0)
		{
			CCCStoneShadow shadowScript = m_EnvironmentObjects[_EnvIdx].GetComponent<CCCStoneShadow>();
			if(shadowScript != null && shadowScript.shadowObj != null)
			{
				shadowScript.shadowObj.gameObject.SetActiveRecursively(false);
			}

			// GetComponentsInChildren includes the object itself, which is skipped. Nested pieces
			// are destroyed recursively and detached, so they no longer follow the destroyed
			// parent's transform.
			CCCEnvironmentDestructible[] childObjects = m_EnvironmentObjects[_EnvIdx].GetComponentsInChildren<CCCEnvironmentDestructible>();
			if(childObjects != null)
			{
				for(int i=0; i<childObjects.Length; i++)
				{
					if(childObjects[i] != m_EnvironmentObjects[_EnvIdx])
					{
						SetEnvironmentHP(childObjects[i].Index, 0, _ammoDirection, _playerType);
						childObjects[i].transform.parent = null;
					}
				}
			}

			// A piece higher than this one is also destroyed, recursively, when none of its linked
			// pieces that lie lower than this one still has HP.
			foreach(CCCEnvironmentDestructible obj in m_EnvironmentObjects[_EnvIdx].m_hierarchyObjects)
			{
				if(obj.transform.position.y > m_EnvironmentObjects[_EnvIdx].transform.position.y && obj != null && obj.m_hierarchyObjects.Count > 0)
				{
					bool allLittleHPIsZero = true;
					foreach(CCCEnvironmentDestructible objLittleHP in obj.m_hierarchyObjects)
					{
						if(objLittleHP.HP > 0 && objLittleHP.transform.position.y < m_EnvironmentObjects[_EnvIdx].transform.position.y)
						{
							allLittleHPIsZero = false;
							break;
						}
					}

					if(allLittleHPIsZero)
					{
						SetEnvironmentHP(obj.Index, 0, _ammoDirection, _playerType);
					}
				}
			}

			// Pieces below y 0 get an angle derived from the ammo direction, with its y made
			// non-negative, offset by -90°, and 10 as the second value. Higher pieces get -90° and
			// 50.
			if( m_EnvironmentObjects[_EnvIdx].transform.position.y < 0.0f )
			{
                // normalerweise sind die Blöcke die auseinanderfliegen, auf der linken Seite
                // bei der Destruction Angle Berechnung (siehe GetAngleFromDirection)
                // gibt es aber einen Unterschied bei den Winkeln:
                //  output: 0 - 180 = rechts
                //  output: 0 - -180 = links
                bool leftHitDirection = false;
                if(_ammoDirection.x < 0.0f)
                {
                    leftHitDirection = true;
                }
                if(_ammoDirection.y < 0.0f)
                {
                   _ammoDirection.y = -_ammoDirection.y;
                }

                float destructionAngle = CUnityUtils.GetAngleFromDirection(_ammoDirection, leftHitDirection);
                if(CCCGlobals.bGeneralShowDebugInfos)
                    CDralaviaDebug.Log("Environment Hit Angle: "+ destructionAngle);

                m_EnvironmentObjects[_EnvIdx].SetFlightData(-90.0f + destructionAngle, 10, leftHitDirection);
			}
			else
			{
				m_EnvironmentObjects[_EnvIdx].SetFlightData(-90.0f, 50, false);
			}


			// Removing the entry makes any later call for this index return early.
			m_EnvironmentObjects.Remove(_EnvIdx);
		}
	}

	#endregion

	/// <summary>
	/// Wraps a single component hit into the array form. A null component becomes index -1 there,
	/// which CollisionReply treats as an environment-only hit.
	/// </summary>
	public void HostRequestCollision(PlayerType _playerType, CCCMatchComponent _component, int _movableObjectIdx, Vector2 _collisionPosition, int _damage, AmmoCategory _ammoCategory)
	{
		CCCMatchComponent[] components = new CCCMatchComponent[1];
		components[0] = _component;
		Vector2[] collisionPositions = new Vector2[1];
		collisionPositions[0] = _collisionPosition;
		int[] damageValues = new int[1];
		damageValues[0] = _damage;

		HostRequestCollision(_playerType, components, _movableObjectIdx, _collisionPosition, collisionPositions, damageValues, _ammoCategory);
	}

	public virtual void HostRequestCollision(PlayerType _playerType, CCCMatchComponent[] _components, int _movableObjectIdx, Vector2 _movableObjectPos, Vector2[] _collisionPositions, int[] _damageValues, AmmoCategory _ammoCategory)
	{
		// Ignores calls without components or with different counts of components and damage
		// values. Components are reduced to their indices, with -1 for null, and the movable
		// object's position is passed on as the collision position.
		if(_components == null || _components.Length == 0 ||
		   _damageValues == null || _components.Length != _damageValues.Length)
		{
			return;
		}

		int [] CompIndexes = new int[_components.Length];
		for(int i=0; i<CompIndexes.Length; i++)
		{
			if(_components[i] != null)
			{
				CompIndexes[i] = _components[i].CompIndex;
			}
			else
			{
				CompIndexes[i] = -1;
			}
		}

		CollisionReply(_playerType, CompIndexes, _movableObjectIdx, _movableObjectPos, _damageValues);
	}

	/// <summary>
	/// Reply carrying damage values. The HP entries are zero placeholders, and false for the
	/// valid-HP flag makes the private overload apply damage instead of forcing HP.
	/// </summary>
	public void CollisionReply(PlayerType _playerType, int [] _componentIdx, int _movableObjectIdx, Vector2 _collisionPosition, int[] _damage)
	{
		if(_componentIdx == null)
		{
			CDralaviaDebug.LogError("CollisionReply Error");
			return;
		}

		int[] componentHp = new int[_componentIdx.Length];
		for(int i=0; i<componentHp.Length; i++)
			componentHp[i] = 0;

		CollisionReply(_playerType, _componentIdx, _movableObjectIdx, _collisionPosition, _damage, false, componentHp);
	}

	/// <summary>
	/// Reply carrying authoritative HP values, which are forced onto the components instead of
	/// applying damage.
	/// </summary>
	public void CollisionReply(PlayerType _playerType, int [] _componentIdx, int _movableObjectIdx, Vector2 _collisionPosition, int[] _damage, int[] _componentHp)
	{
		CollisionReply(_playerType, _componentIdx, _movableObjectIdx, _collisionPosition, _damage, true, _componentHp);
	}

	/// <summary>
	/// Resolves one hit. It chooses a shake preset from the hitting object's type, removes that
	/// object at the collision point, applies damage or forced HP to each listed component of the
	/// given player, and spawns an explosion for burning hits. A single negative index means only
	/// environment was hit: components are skipped and, if the hitting object was found, no shake
	/// happens. Needs the presets loaded by InitCamera.
	/// </summary>
	private void CollisionReply(PlayerType _playerType, int [] _componentIdx, int _movableObjectIdx, Vector2 _collisionPosition, int[] _damage, bool _validHp, int[] _componentHp)
	{
		bool _MovableObjectCollisionHasOnlyEnvironmentDestruction = _componentIdx.Length == 1 && _componentIdx[0] < 0;

		bool bCameraShake = true;
		float initCameraShakeDelay = m_CameraAnimationValues.ScreenShake_HitComponent.StartStepDelay;
		int initCameraShakeNumber = m_CameraAnimationValues.ScreenShake_HitComponent.StartStepNum;
		float initCameraShakeOrthoDiff = m_CameraAnimationValues.ScreenShake_HitComponent.StartOrthoSizeDiff;

        CCCAmmo ammo = null;
        CCCEnvironmentInteractive env = null;

		// Only ids above 0 are looked up. A missing object is logged unless its id is -2000.
		if(_movableObjectIdx > 0)
		{
			CCCMovableObject obj = GetMovableObject( _movableObjectIdx );
			if(obj == null)
			{
				if(_movableObjectIdx != -2000)
				{
					CDralaviaDebug.LogError("CCCMatchManager CollisionReply: MovableObject " + _movableObjectIdx + " nicht vorhanden!");
				}
			}
			else
			{
				// Exact type checks, so subclasses of these types keep the component-hit preset.
				if(obj.GetType() == typeof(CCCMeteor))
				{
					initCameraShakeDelay = m_CameraAnimationValues.ScreenShake_MeteorHit.StartStepDelay;
					initCameraShakeNumber = m_CameraAnimationValues.ScreenShake_MeteorHit.StartStepNum;
					initCameraShakeOrthoDiff = m_CameraAnimationValues.ScreenShake_MeteorHit.StartOrthoSizeDiff;

					bCameraShake = true;
				}
				else if(obj.GetType() == typeof(CCCEnvironmentDestructible) || obj.GetType() == typeof(CCCEnvironmentInteractive))
				{
					initCameraShakeDelay = m_CameraAnimationValues.ScreenShake_EnvironmentHit.StartStepDelay;
					initCameraShakeNumber = m_CameraAnimationValues.ScreenShake_EnvironmentHit.StartStepNum;
					initCameraShakeOrthoDiff = m_CameraAnimationValues.ScreenShake_EnvironmentHit.StartOrthoSizeDiff;

					bCameraShake = true;

					env = obj as CCCEnvironmentInteractive;
				}

				if(obj.GetType() == typeof(CCCAmmo))
				{
					ammo = obj as CCCAmmo;
				}

				if(_MovableObjectCollisionHasOnlyEnvironmentDestruction)
				{
					bCameraShake = false;
				}

				DeleteMovableObject(_movableObjectIdx, _collisionPosition);
			}
		}

		if(!_MovableObjectCollisionHasOnlyEnvironmentDestruction)
		{
			CCCController controller = GetController(_playerType);
			if(controller != null)
			{
				// bLastComponent is true only for the final entry of the array.
				bool bLastComponent = false;
				for(int i=0; i<_componentIdx.Length; i++)
				{
					if(i == _componentIdx.Length-1)
						bLastComponent = true;

					if(!_validHp)
					{
						if(_damage[i] > 0) // Damage 0 means environment computation 
							controller.SetComponentDamage(_componentIdx[i], _damage[i], bLastComponent);
					}
					else
						controller.SetComponentForceHP(_componentIdx[i], _componentHp[i], bLastComponent);

                    // Falling missiles, incendiary ammo and environment objects whose explosion is
                    // triggered spawn an explosion on each hit component. The effect name comes
                    // from the ammo's effect data, or a fixed flame explosion for environment
                    // hits, and it is attached to the component with the matching index.
                    if ((ammo != null && (ammo.AmmoData.AmmoCategory == AmmoCategory.FallingMissile || ammo.AmmoData.AmmoCategory == AmmoCategory.Incendiary)) ||
                        (env != null && env.InteractiveType == EnvironmentInteractiveType.ExplosionIsTriggered))
                    {
                        string effectName = "Explosion_FlamethrowerExtraA";
                        if (ammo != null)
                            effectName = ammo.EffectData.GameObjectName;

                        for(int j=0; j < controller.Components.Length; ++j)
                        {
                            if(controller.Components[j].CompIndex == _componentIdx[i])
                            {
                                CGameManager.InitExplosion(effectName, controller.Components[j].transform, string.Empty);
                                break;
                            }
                        }
					}
				}
			}
		}

		if(bCameraShake)
			m_cameraMatch.StartScreenShake(initCameraShakeDelay, initCameraShakeNumber, initCameraShakeOrthoDiff);

		if(CAudioManager.Instance != null)
			CAudioManager.Instance.Play("sfx_wp_hit_explosive",PlayType.sound);

		CCCTutorialManager.ActivateTrigger("#HITENEMY#");
	}


	/// <summary>
	/// Convenience overload for a hit with no specific environment object: the movable object is
	/// only removed.
	/// </summary>
	public void HostRequestCollisionEnvironment(int _movableObjectIdx, Vector2 _collisionPosition)
	{
		HostRequestCollisionEnvironment(_movableObjectIdx, _collisionPosition, false,PlayerType.Player1, null, 0, Vector2.zero);
	}

	public virtual void HostRequestCollisionEnvironment(int _movableObjectIdx, Vector2 _collisionPosition, bool _definedObj, PlayerType _playerType, CCCEnvironmentDestructible _envObj, int _damage, Vector2 _ammoDirection)
	{
		// For a defined object the new HP is its HP minus the damage, floored at 0, so 30 HP and
		// 45 damage give 0. Without one, only the movable object is removed.
		int envHp = 0;
		if(_definedObj)
		{
			envHp = _envObj.HP - _damage;
			if(envHp < 0)
				envHp = 0;
		}

		if(!_definedObj)
		{
			CollisionEnvironmentReply(_movableObjectIdx, _collisionPosition);
		}
		else
		{
			CollisionEnvironmentReply(_movableObjectIdx, _collisionPosition, _definedObj, _playerType, _envObj.Index, envHp, _damage, _ammoDirection);
		}
	}

	public void CollisionEnvironmentReply(int _movableObjectIdx, Vector2 _collisionPosition, bool _definedObj, PlayerType _playerType, int _envObjIdx, int _envObjHP, int _damage, Vector2 _ammoDirection)
	{
		// The environment HP is set before the projectile is removed, then the level damage sound
		// plays.
		SetEnvironmentHP(_envObjIdx, _envObjHP, _ammoDirection, _playerType);
		CollisionEnvironmentReply(_movableObjectIdx, _collisionPosition);

		if(CAudioManager.Instance != null)
			CAudioManager.Instance.Play("sfx_explosion_leveldamage",PlayType.sound);
	}

	public void CollisionEnvironmentReply(int _movableObjectIdx, Vector2 _collisionPosition)
	{
		DeleteMovableObject(_movableObjectIdx, _collisionPosition);
		CCCTutorialManager.ActivateTrigger("#HITENVIRONMENT#");
	}
	
	/// <summary>
	/// Unless the object is meant to fly away, the ammo is resolved as a standard ammo collision
	/// first. A fresh id is read from MovableObjectTotalIdx for whatever the interactive object
	/// spawns; one id is consumed even when nothing is spawned.
	/// </summary>
	public virtual void HostRequestCollisionEnvironmentInteractive(
						EnvironmentInteractiveType _type,
						int _envIdx,
						int _ammoIdx,
						PlayerType _ammoPlayerType,
						Vector2 _collisionPosition)
	{
        if (_type != EnvironmentInteractiveType.ObjectFliesAway)
            HostRequestCollisionAmmo(_ammoIdx, _collisionPosition);

		CollisionEnvironmentInteractive( _type,
										_envIdx,
										_ammoPlayerType,
										_collisionPosition,
										MovableObjectTotalIdx);
	}
	
	public void CollisionEnvironmentInteractive(
						EnvironmentInteractiveType _type,
						int _envIdx,
						PlayerType _ammoPlayerType,
						Vector2 _collisionPosition,
						int _newObjIdx)
	{
		// Does nothing for unknown ids or dead objects, and logs an error when the id belongs to
		// something other than a plain CCCEnvironmentInteractive.
		CCCMovableObject envObj = GetMovableObject(_envIdx);
		if(envObj == null)
			return;

		if(envObj.GetType() != typeof(CCCEnvironmentInteractive))
		{
			CDralaviaDebug.LogError("type of interactive object wrong");
			return;
		}
		
		if((envObj as CCCEnvironmentInteractive).HP <= 0)
			return;
		
		(envObj as CCCEnvironmentInteractive).TriggerInteractiveAction(_ammoPlayerType, _type, _collisionPosition, _newObjIdx);
		CCCTutorialManager.ActivateTrigger("#HITENVINTERACTIVE#");
	}

	#region Ammo interactions & special functions
	/// <summary>
	/// Hosts the request activate ammo special function. Computes object indices
	/// </summary>
	/// <param name="_playerId">player which triggers this action. used if more then one special function is called</param>
	/// <param name="_ammoIdx">ammo idx of moving object</param>
	/// <param name="_tabPosition">screen position of touch</param>
	public virtual void HostRequestActivateAmmoSpecialFunction(int _playerId, int _ammoIdx, Vector3 _tabPosition)
	{
		// Three ids are reserved for objects the special function may create, whether or not it
		// uses them.
		int[] movableObjIds = new int[3];
		for(int i=0; i<movableObjIds.Length; i++)
		{
			movableObjIds[i] = MovableObjectTotalIdx;
		}

		ActivateAmmoSpecialFunction( _playerId, _ammoIdx, _tabPosition, movableObjIds );
	}

    /// <summary>
    /// Activates the ammo special function.
    /// </summary>
    /// <param name="_playerId">_player identifier.</param>
    /// <param name="_ammoIdx">_ammo indx.</param>
    /// <param name="_tabPosition">_tab position.</param>
    /// <param name="_movableObjIds">_movable object ids.</param>
	public void ActivateAmmoSpecialFunction(int _playerId, int _ammoIdx, Vector3 _tabPosition, int[] _movableObjIds)
	{
		// A player id of -1 is accepted; lower player ids and negative ammo ids are ignored, as
		// are ids that are not plain CCCAmmo.
		if(_playerId < -1 || _ammoIdx < 0)
			return;

		CCCMovableObject obj = GetMovableObject(_ammoIdx);

		if(obj != null && obj.GetType() == typeof(CCCAmmo))
			(obj as CCCAmmo).ActivateSpezialFunction(_tabPosition, _movableObjIds);
	}
    
	public virtual void HostRequestActivateGeneralBuff(int _playerId, string _buffName, int _weaponIdx, int _BuffSlotIdx)
	{
		if(CCCBuffManager.Instance != null)
		{
		}
	}

    // activate one buff
    public virtual bool ActivateGeneralBuff(int _playerId, string _buffName, int _movableObjIdx, Vector2 _movableObjPos, int _weaponIdx)
    {
        // A failed lookup by game object name, including an exception from the manager, falls back
        // to building the buff from its name alone. The method returns whether the buff reported a
        // successful activation.
        CCCEditableBuff editableBuff = null;
        try
        {
            editableBuff = CCCEditableBuff.Manager.GetByGameObjectName(_buffName);
        }catch(System.Exception){}

        CCCBuff buff = null;
        if (editableBuff != null)
        {
            buff = new CCCBuff(_playerId, editableBuff.Base);
        }
        else
        {
            buff = new CCCBuff(_playerId, _buffName);
        }

		if(buff != null && buff.ActivateBuff(_movableObjIdx, _movableObjPos, _weaponIdx))
		{
			return true;
		}
        return false;
	}

	#endregion

	/// <summary>
	/// The base version resolves every ammo hit as a standard collision: the ammo is removed with
	/// an explosion, the hit sound plays and the tutorial trigger fires.
	/// </summary>
	public virtual void HostRequestCollisionAmmo(int _movableObjectIdx, Vector2 _collisionPosition)
	{
		CollisionAmmoReply( _movableObjectIdx, _collisionPosition, AmmoCollisionType.Standard, 0.0f );
	}

	/// <summary>
	/// Resolves two ammo objects meeting; the other ammo's id is read from the object itself.
	/// </summary>
	public virtual void HostRequestCollisionAmmoAmmo(int _movableObjectIdx, Vector2 _collisionPosition, CCCAmmo otherAmmo)
	{
		CollisionAmmoAmmoReply( _movableObjectIdx, otherAmmo.MovableObjectIdx, _collisionPosition, AmmoCollisionType.AmmoCollision );
	}

	public void CollisionAmmoReply(int _movableObjectIdx, Vector2 _collisionPosition, AmmoCollisionType _collisionType, float _collisionAngle)
	{
		// Three outcomes: hits on an offense shield rebound the ammo, shield hits remove it
		// without an explosion, and anything else removes it with an explosion and the hit sound.
		if(_collisionType == AmmoCollisionType.ShieldOffenseCollision)
		{
			CollisionAmmoShieldReply( _movableObjectIdx, _collisionPosition, ShieldType.GlobalOffense, _collisionAngle );
		}
		else if(_collisionType == AmmoCollisionType.ShieldCollision)
		{
			DeleteMovableObject(_movableObjectIdx, _collisionPosition, false);
		}
		else
		{
			DeleteMovableObject(_movableObjectIdx, _collisionPosition);

			if(CAudioManager.Instance != null)
				CAudioManager.Instance.Play("sfx_wp_hit_explosive",PlayType.sound);

			CCCTutorialManager.ActivateTrigger("#HITAMMO#");
		}
	}

	public void CollisionAmmoAmmoReply(int _movableObjectIdx, int _movableObjectIdxOther, Vector2 _collisionPosition, AmmoCollisionType _collisionType)
	{
		// Plays the collide explosion on the first ammo if it is still registered, then removes
		// both without their own explosions. A missing first id only logs a warning, and
		// DeleteMovableObject logs its own error for an unknown id.
		if(_collisionType == AmmoCollisionType.AmmoCollision)
		{
			string effectRoot = "Explosion_Collide";

			CCCMovableObject obj = null;
			bool found = MovableObjects.TryGetValue(_movableObjectIdx, out obj);
			if(found)
			{
				if(obj != null)
					CGameManager.InitExplosion(effectRoot, obj.transform, _collisionPosition, "sfx_wp_hit_explosive");
			}
			else
			{
				CDralaviaDebug.LogWarning("CollisionAmmoAmmoReply: no valid movable object");
			}

			DeleteMovableObject(_movableObjectIdx, _collisionPosition, false);
			DeleteMovableObject(_movableObjectIdxOther, _collisionPosition, false);
		}
		else
		{
			CDralaviaDebug.LogWarning("CollisionAmmoAmmoReply: collisionType invalid");
		}
	}

	public virtual void HostRequestCollisionAmmoShield(int _movableObjectIdx, Vector2 _collisionPosition, ShieldType _shieldType, float _collisionAngle)
	{
		CollisionAmmoShieldReply(_movableObjectIdx, _collisionPosition, _shieldType, _collisionAngle);
	}

	public virtual void CollisionAmmoShieldReply(int _movableObjectIdx, Vector2 _collisionPosition, ShieldType _shieldType, float _collisionAngle)
	{
		// A global shield absorbs the ammo, and an offensive one rebounds it from the collision
		// point at the given angle. Other shield types only fire the tutorial trigger.
		if(_shieldType == ShieldType.Global)
		{
			CollisionAmmoReply( _movableObjectIdx, _collisionPosition, AmmoCollisionType.ShieldCollision, _collisionAngle );
		}
		else if(_shieldType == ShieldType.GlobalOffense)
		{
			CCCMovableObject objAmmo = GetMovableObject(_movableObjectIdx);
			if(objAmmo == null || objAmmo.GetType() != typeof(CCCAmmo))
				return;

			(objAmmo as CCCAmmo).Rebound(_collisionAngle, _collisionPosition);
		}

		CCCTutorialManager.ActivateTrigger("#HITSHIELD#");
	}

	#region FollowBullet Handling

	public void StartFollowBulletCamera()
	{		
		// Starts following the local player's last bullet and does nothing when there is none. It
		// locks manual scrolling, records the camera's start x and ortho size, and sets the far
		// target 150 units beyond the opponent's fortress on the outer side. The start direction
		// is +1 when that target lies right of the camera.
		CCCAmmo currentBullet = (ControllersDict[LocalPlayerType] as CCCWeaponController).LastBullet;

		if(currentBullet == null)
			return;

		CCamera2DMatch.Instance.ActivatedZoomAdvanced = true;

		CInputManager.Instance.EnableScrolling = false;

		m_bFollowBulletActive = true;

		m_fFollowBulletMaxTimer = m_fFollowBulletMaxTimerDefaultValue;
		m_fFollowBulletStartOrthoSize = m_cameraMatch.OrthoSizeTargetValue;
		
	    m_fFollowBulletStartXPos = m_cameraMatch.Position.x;
        m_fFollowBulletTargetXPos = m_fFollowBulletStartXPos;

        m_FollowBulletEndEffects.Clear();

		m_fFollowBulletMaxOrthoSize = 0.0f;
		m_fFollowBulletMaxOrthoSizePosX = 0.0f;
		m_fFollowBulletOrthoSizeVelocity = 0.0f;
		bCamRised = false;

		if( LocalPlayerType == PlayerType.Player1 )
		{
			m_fFollowBulletOtherPlayerTargetXPos = GetFortressPosition(OtherPlayerType).x + 150.0f;
		}
		else
		{
			m_fFollowBulletOtherPlayerTargetXPos = GetFortressPosition(OtherPlayerType).x - 150.0f;
		}

		m_bFollowBulletScroll = true;

		if(m_fFollowBulletOtherPlayerTargetXPos > m_fFollowBulletStartXPos)
			m_fFollowBulletStartXDirection = 1.0f;
		else
			m_fFollowBulletStartXDirection = -1.0f;

		m_bFollowBulletBackwardMoveAllowed = false;

		m_fFollowBulletScrollPosDiff = 0.0f;
		m_fFollowBulletZoomDiff = 0.0f;
    }

	//ideas: if we're pulling back, don't pull back unless he's dead, or he closer than the center
	// if fly forwards, no lower then fortres center
	//strategy: highest point is always in center
	//strategy part b: don't pull back if he's near, so he can see it.
	private float m_fFollowBulletScrollPosDiff;
	private float m_fFollowBulletZoomDiff;
	private float fDirection = 1.0f;
	private bool bCamRised = false;

	/// <summary>
	/// While the bullet exists, the target x follows it once it has moved past the start in the
	/// start direction (or at any x once it has turned back), and only until it passes the far
	/// target; otherwise the camera holds. After the bullet is gone, scrolling is unlocked and the
	/// camera keeps going while an end effect still exists and the 1.5-second timer has not run
	/// out; a finished match stops at once without tracking back.
	/// </summary>
	private void UpdateFollowBulletCamera()
	{
		bool bShouldScroll = true;
		float otherPlayerPosX = m_fFollowBulletOtherPlayerTargetXPos;

		if((ControllersDict[LocalPlayerType] as CCCWeaponController).LastBullet != null)
		{
			CCCAmmo currentAmmo = (ControllersDict[LocalPlayerType] as CCCWeaponController).LastBullet;

			Vector2 projectilePos = new Vector2(currentAmmo.transform.position.x, m_cameraMatch.Position.y);

			if(projectilePos.x < m_fFollowBulletTargetXPos)
				fDirection = -1.0f;
			else
				fDirection = 1.0f;

			if(!m_bFollowBulletBackwardMoveAllowed)
			{
				if((m_fFollowBulletStartXDirection > 0 && currentAmmo.Direction.x < 0) || (m_fFollowBulletStartXDirection < 0 && currentAmmo.Direction.x > 0))
					m_bFollowBulletBackwardMoveAllowed = true;
			}

			if( (LocalPlayerType == PlayerType.Player1 && (m_bFollowBulletBackwardMoveAllowed || m_fFollowBulletStartXPos < projectilePos.x) && projectilePos.x <= otherPlayerPosX) ||
				(LocalPlayerType == PlayerType.Player2 && (m_bFollowBulletBackwardMoveAllowed || m_fFollowBulletStartXPos > projectilePos.x) && projectilePos.x >= otherPlayerPosX) )
			{
				m_fFollowBulletTargetXPos = projectilePos.x;
			}
			else
			{
	   			m_fFollowBulletTargetXPos = m_cameraMatch.Position.x;
			}

			UpdateFollowBulletCameraOrthoSize(currentAmmo);
		}
		else
		{
			if(!CInputManager.Instance.EnableScrolling)
			{
				CInputManager.Instance.EnableScrolling = true;
				m_fFollowBulletScrollPosDiff = 0.0f;
				m_fFollowBulletZoomDiff = 0.0f;
			}

			bShouldScroll = false;

			if(m_FollowBulletEndEffects != null)
			{
				foreach(GameObject endEffect in m_FollowBulletEndEffects)
				{
					if(endEffect != null)
					{
						bShouldScroll = true;
						break;
					}
				}
			}

			if(!MatchFinished)
			{
				m_fFollowBulletMaxTimer -= CUtils.DeltaTime;

				if(m_fFollowBulletMaxTimer <= 0.0f)
				{
					bShouldScroll = false;
				}
			}
			else
			{
				StopFollowBulletCamera(false);
				return;
			}
		}

		if(CInputManager.Instance.ActivatedZoom)
			m_fFollowBulletZoomDiff += CInputManager.Instance.CurrentZoom;

		if(CInputManager.Instance.ActivatedScrolling)
			m_fFollowBulletScrollPosDiff += CInputManager.Instance.CurrentScrollDeltaPosition.x;

		// Accumulated user zoom or rightward scroll above 1 also ends following. A positive scroll
		// tracks back to the fortress and keeps scrolling locked; otherwise the camera tracks back
		// only when following ended by itself, and scrolling is unlocked.
		if(m_fFollowBulletZoomDiff > 1.0f || !bShouldScroll || m_fFollowBulletScrollPosDiff > 1.0f)
		{
			if(m_fFollowBulletScrollPosDiff > 0.0f)
			{
				StopFollowBulletCamera(true);
				CInputManager.Instance.EnableScrolling = false;
			}
			else
			{
				StopFollowBulletCamera(!bShouldScroll);
				CInputManager.Instance.EnableScrolling = true;
			}
		}
		else if(m_bFollowBulletScroll)
		{
			// Once the camera has reached the target in the travel direction and the bullet has
			// not turned back, velocity is multiplied by a tiny factor, which practically stops
			// the camera.
			if((!m_bFollowBulletBackwardMoveAllowed && ((fDirection > 0 && m_cameraMatch.Position.x >= m_fFollowBulletTargetXPos) ||
			   														(fDirection < 0 && m_cameraMatch.Position.x <= m_fFollowBulletTargetXPos))))
			{
				m_vFollowBulletPosVelocity *= 0.0000001f * CUtils.DeltaTime;
			}
			else
			{
				Vector2 posDiff = new Vector2( m_fFollowBulletTargetXPos - m_cameraMatch.Position.x, 0 );
				// Each frame adds 0.6 × 60 × deltaTime of the remaining gap, which is 0.6 of the
				// gap at 60 fps, then clamps the velocity to the gap so it cannot overshoot. A gap
				// of 100 gives 60; the next frame's gap of 40 gives 84, clamped to 40.
				m_vFollowBulletPosVelocity += new Vector2( m_fFollowBulletTargetXPos - m_cameraMatch.Position.x, 0 ) * (0.6f) * 60.0f * CUtils.DeltaTime;
				if(
					posDiff.x >= 0 && m_vFollowBulletPosVelocity.x > posDiff.x ||
					posDiff.x < 0 && m_vFollowBulletPosVelocity.x < posDiff.x )
				{
					m_vFollowBulletPosVelocity.x = posDiff.x;
				}

				if(
					posDiff.y >= 0 && m_vFollowBulletPosVelocity.y > posDiff.y ||
					posDiff.y < 0 && m_vFollowBulletPosVelocity.y < posDiff.y )
				{
					m_vFollowBulletPosVelocity.y = posDiff.y;
				}
			}

			m_cameraMatch.SetCameraPosition(m_cameraMatch.Position + m_vFollowBulletPosVelocity);
		}

	}

	/// <summary>
	/// Ends following. When told to move back, the camera tracks to the fortress start point at the
	/// ortho size it had when following began, keeping the original x instead if that size was not
	/// 100.
	/// </summary>
	private void StopFollowBulletCamera(bool _moveToPlayerFortress)
	{
		m_bFollowBulletActive = false;
		m_iFollowBulletClicks = 0;

		if(m_FollowBulletEndEffects != null)
			m_FollowBulletEndEffects.Clear();

		if(_moveToPlayerFortress)
		{
			Vector2 newPos = GetFollowBulletStartPos( LocalPlayerType );

			if(m_fFollowBulletStartOrthoSize != 100.0f)
				newPos.x = m_fFollowBulletStartXPos;

			m_cameraMatch.StartTrackingShot( newPos, 15.0f, true, 0.2f, 0.3f, m_fFollowBulletStartOrthoSize, true );
		}

		CCamera2DMatch.Instance.ActivatedZoomAdvanced = false;
	}

	/// <summary>
	/// Gets the position (height...) of the heigst weapon, plus some margin for visualizing
	/// better results for the spectator...
	/// </summary>
	/// <returns>The follow bullet start position.</returns>
	/// <param name="_playerType">Player type.</param>
	protected Vector2 GetFollowBulletStartPos(PlayerType _playerType)
	{
		// Starts at the camera anchor from InitCamera and moves x outward to the outermost weapon:
		// the smallest x for Player1, the largest for Player2. It then moves 60 units back inward,
		// so an anchor of -85 and a weapon at -170 give -110. Requires a controller for that
		// player.
		Vector2 result = m_vCameraFortressPosPlayer1;

		if(_playerType == PlayerType.Player2)
			result = m_vCameraFortressPosPlayer2;

		//find highest weapon
		foreach (CCCWeapon weapon in GetController(_playerType).Weapons)
		{
			if(_playerType == PlayerType.Player1 && weapon.transform.position.x < result.x || _playerType == PlayerType.Player2 && weapon.transform.position.x > result.x)
				result.x = weapon.transform.position.x;
		}

		if(_playerType == PlayerType.Player1)
			result.x += 60;
		else
			result.x -=  60;

		return result;
	}

	/// <summary>
	/// updates the orthosize for the follow bullet camera depending on the current distance of the shot in relation to
	/// the target
	/// </summary>
	private void UpdateFollowBulletCameraOrthoSize(CCCAmmo currentAmmo)
	{
		// Zooms out when a rising bullet comes within 50 units of the top edge, and zooms back in,
		// not below 60, once the bullet is lower again. Ortho 100, camera y 0 and bullet y 130
		// give a target of 100 + 30 + 50 = 180. The velocity jumps to the full remaining
		// difference when it points the way the bullet travels; otherwise it is damped to almost
		// nothing.
		if(currentAmmo == null)
			return;

		float marginUp = 50.0f;
		float modifier = 0.0f;

		if(currentAmmo.Direction.y >= 0.0f)
		{
			m_fFollowBulletOrthoSizeRise = true;
		}
		else
		{
			m_fFollowBulletOrthoSizeRise = false;
		}

		float cameraMaxPosY = m_camera.ViewportToWorldPoint(CUnityUtils.ClampCameraViewPortRect(m_camera, new Vector3(0, 1.0f, 0))).y;
		float cameraMinPosY = m_camera.ViewportToWorldPoint(CUnityUtils.ClampCameraViewPortRect(m_camera, new Vector3(0, 0, 0))).y;

		if(m_fFollowBulletOrthoSizeRise && currentAmmo.transform.position.y > cameraMaxPosY - marginUp)
		{
			float followBulletDistanceY = currentAmmo.transform.position.y - m_cameraMatch.OrthoSize - m_cameraMatch.Position.y;
			m_fFollowBulletTargetOrthoSize = m_cameraMatch.OrthoSize + followBulletDistanceY + marginUp;
			modifier = 1.0f;
		}
		else if(currentAmmo.transform.position.y < cameraMaxPosY - marginUp &&
				m_cameraMatch.OrthoSize > 60.0f)
		{
			float followBulletDistanceY = currentAmmo.transform.position.y - m_cameraMatch.OrthoSize- m_cameraMatch.Position.y;
			m_fFollowBulletTargetOrthoSize = m_cameraMatch.OrthoSize + followBulletDistanceY + marginUp;

			if(m_fFollowBulletTargetOrthoSize < 60.0f)
				m_fFollowBulletTargetOrthoSize = 60.0f;

			modifier = 1.0f;
			// Until the camera has zoomed out once in this follow, zooming in is scaled by factor
			// squared: with globalfactor 5 the factor is 1/6, and the step is about 2.8% of the
			// computed change.
			if(!bCamRised)
			{
				float speed = 1.0f;
				float factor = (speed*globalfactor*1.0f/30.0f);
				if(factor>1f){
					factor=1f;
				}

				m_fFollowBulletTargetOrthoSize = m_cameraMatch.OrthoSize + ( (followBulletDistanceY + marginUp) * factor * factor );
			}
		}

		if(modifier != 0.0f)
		{
			float diffOrthoSize = m_fFollowBulletTargetOrthoSize - m_cameraMatch.OrthoSize;
			if((m_fFollowBulletOrthoSizeRise && diffOrthoSize > 0) || (!m_fFollowBulletOrthoSizeRise && diffOrthoSize < 0))
			{
				m_fFollowBulletOrthoSizeVelocity = diffOrthoSize;
			}
			else
			{
				m_fFollowBulletOrthoSizeVelocity *= 0.01f * CUtils.DeltaTime;
			}
		}
		else
		{
			m_fFollowBulletOrthoSizeVelocity *= 0.0001f * CUtils.DeltaTime;
		}

		if(Mathf.Abs(m_fFollowBulletOrthoSizeVelocity) > 0.0f)
		{
			if(m_fFollowBulletOrthoSizeVelocity > 0.0f)
			{
				// Any positive step marks the camera as risen, which ends the scaled zoom-in above
				// until StartFollowBulletCamera resets the flag.
				bCamRised = true;
			}

			float newOrthoSize = m_cameraMatch.OrthoSize + m_fFollowBulletOrthoSizeVelocity;
			m_cameraMatch.SetCameraOrthoSize(newOrthoSize);

			// Records the widest zoom reached and where the bullet was at that moment.
			if(newOrthoSize > m_fFollowBulletMaxOrthoSize)
				{
					m_fFollowBulletMaxOrthoSize = newOrthoSize;
					m_fFollowBulletMaxOrthoSizePosX = currentAmmo.transform.position.x;
				}
		}
	}

	public void AddFollowBulletExplosionEffect(GameObject _effect)
	{
		// Effects are collected only while a follow is running and the follow setting is on, and
		// the same object is added once. Destroyed effects compare equal to null in Unity, which
		// is how UpdateFollowBulletCamera notices they are gone.
		if(_effect != null && CCCGlobals.bMatchFollowBullet && FollowBulletActive)
		{
			if(m_FollowBulletEndEffects == null)
				m_FollowBulletEndEffects = new List<GameObject>();

            if (!m_FollowBulletEndEffects.Contains(_effect))
            {
                m_FollowBulletEndEffects.Add(_effect);
            }
        }
    }

	#endregion

	public virtual void ShowHitText(string _Text, Vector3 _position)
	{
		ShowHitText(_Text, _position, false);
	}

	/// <summary>
	/// Defaults: white text, scale 1, moving up, default layer, general z and a centred anchor.
	/// </summary>
	public virtual void ShowHitText(string _Text, Vector3 _position, bool _showRCIcon)
	{
		ShowHitText(_Text, _position, Color.white, 1.0f, true, -1, true, TextAnchor.MiddleCenter, _showRCIcon);
	}

	public virtual void ShowHitText(string _Text, Vector3 _position, Color _color, float _scale, bool _bDirectionUp, int _layer, bool _bGeneralZPos, TextAnchor _anchor, bool _showRCIcon)
	{
		// Flipped text is used only with the default layer (a negative value) and only when the
		// match camera is flipped.
		ShowHitText(_Text, _position, _color, _scale, _bDirectionUp, _layer, _bGeneralZPos, _anchor, (_layer < 0 && m_cameraMatch.FlippedCamera), _showRCIcon);
	}

	/// <summary>
	/// Spawns a floating text at z -100 when the general z is requested, using an upward or
	/// downward moving prefab. It scales the object, sets text, colour and anchor, and optionally
	/// plays the bonus particle. A non-negative layer is applied to the whole object.
	/// </summary>
	public static void ShowHitText(string _Text, Vector3 _position, Color _color, float _scale, bool _bDirectionUp, int _layer, bool _bGeneralZPos, TextAnchor _anchor, bool _flipped, bool _showRCIcon)
	{
		if(_bGeneralZPos)
			_position.z = -100.0f;

		GameObject obj = null;
		if(_bDirectionUp)
		{
			obj = CGameManager.InitEffectNumberObject("Text_Hit", _position, _flipped);
		}
		else
		{
			obj = CGameManager.InitEffectNumberObject("Text_MoveDown", _position, _flipped);
		}

		if(_layer >= 0)
		{
			CUnityUtils.SetLayerRecursive(obj, _layer);
		}

		// Scale applies to x and y only; z keeps its value.
		obj.transform.localScale = new Vector3(obj.transform.localScale.x * _scale, obj.transform.localScale.y * _scale, obj.transform.localScale.z);

		GameObject textMesh = CUnityUtils.FindGameObject(obj, "TextMesh");
		if(textMesh != null)
		{
			tk2dTextMesh textMeshScript = textMesh.GetComponent<tk2dTextMesh>();
			textMeshScript.text = _Text;
			if(_bDirectionUp)
			{
				System.Random rand = new System.Random();
				// Upward text gets a random offset from -5 to 4 on x and from -10 to 9 on y, since
				// Random.Next excludes its upper bound.
				textMeshScript.transform.position += new Vector3(rand.Next(-5,5), rand.Next(-10,10), 0.0f);
			}
			textMeshScript.GetComponent<Renderer>().material.SetColor("_Color", _color);
			textMeshScript.anchor = _anchor;

            if (CCCGuiEditor.GetInstance() != null)
            {
                CCCGuiEditor.GetInstance().addDestroyable(obj);
            }

			textMeshScript.Commit();
		}

		if(_showRCIcon)
		{
			GameObject rcIconObj = CUnityUtils.FindGameObject(obj, "Particle_Bonus");
			if(rcIconObj != null)
			{
				ParticleSystem ps = rcIconObj.GetComponent<ParticleSystem>();
				ps.Play();
			}
		}
	}
	#endregion


}
