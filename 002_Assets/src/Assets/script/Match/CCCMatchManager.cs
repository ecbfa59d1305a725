/*
 * Runs one match between two fortress slots, CAN1 and CAN2. OnAddManager picks the slots, builds
 * the fortresses and the fight counters, and OnUpdateManager moves the match through its stages:
 * waiting for fortresses and user data, intro camera, countdown, live play, then the end effect
 * and result screen. In a synchronized online match the peer with the lower player id takes CAN1
 * and, when a CCCMatchHostManager exists, acts as host. There the HostRequest methods send results
 * through the host manager, and every peer applies them when the replies come back as plugin
 * messages, which a static handler queues and UpdateMessageList drains each frame. In the other
 * modes the same HostRequest methods call the Reply methods directly. SetFightEnd turns the
 * counters into rewards, medals and a saved fight record, and SetMatchFinished credits them to the
 * local player.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CCCMatchManager : CCCMatchManagerBase
{
    /// <summary>
    /// Signature of OnWindChanged. ChangeWind passes the difference between the new and the
    /// previous wind, not the new wind itself, so listeners get a delta to add to their own state.
    /// </summary>
    public delegate void OnWindChangedDelegate( Vector2 delta );

    #region Fields

    /// <summary>
    /// Backing field of the static Instance. OnAddManager sets it and OnRemoveManager clears it, so
    /// Instance is null whenever no match manager is registered, and callers such as the static
    /// message handler must check for that.
    /// </summary>
    private static CCCMatchManager m_Instance;
    /// <summary>
    /// True only in a synchronized online match where this peer holds CAN1 and a
    /// CCCMatchHostManager instance exists. It decides whether this peer collects fight statistics
    /// and sends authoritative results, or only waits for them.
    /// </summary>
    private bool m_bMatchHost;
    /// <summary>
    /// Stays false until the first GetRandomWind call. That first call uses a symmetric half range,
    /// and every later call uses a range centred on the current wind.
    /// </summary>
    private bool m_bWindSet;
    /// <summary>
    /// Achievement flag: SetFightStart clears it, the public setter raises it during the fight, and
    /// SetMatchFinished passes it to the achievement manager and then clears it again.
    /// </summary>
    private bool m_usedSpecialAmmo;
    private bool m_repairedDuringFight;
    /// <summary>
    /// Read in OnAddManager. When true, AI levels 1 to 4 each select a tutorial TrainingType, and
    /// any other level leaves training off.
    /// </summary>
    private bool m_bTraining;
    /// <summary>
    /// Seconds of live play. OnUpdateManager adds frame time while m_matchStarted is set, and
    /// SetFightEnd adds the total to the fight start time to get the end time, then resets it to
    /// zero.
    /// </summary>
    private float m_matchDuration;
    private bool m_matchStarted;
    /// <summary>
    /// Set by StartIntroCamera and kept true from then on, so the intro setup block in
    /// OnUpdateManager runs only once per match.
    /// </summary>
    private bool m_bMatchCameraIntro;
    /// <summary>
    /// Changed only through the MatchReady property. Its setter turns a false-to-true change into a
    /// countdown start request.
    /// </summary>
    private bool m_bMatchReady;
    private bool m_bRunCountdown;
    /// <summary>
    /// Set once battle energy has been deducted, either when the countdown ends or when the manager
    /// is removed. Together with m_bReCreditEnergy it keeps energy from being taken twice or
    /// refunded without having been taken.
    /// </summary>
    private bool m_bReducedEnergy;
    /// <summary>
    /// Becomes true after the loser's destruction effects have settled and the end timer has run
    /// out. From then on OnUpdateManager stops calling UpdateMatchEffectEnd.
    /// </summary>
    private bool m_bMatchEndEffect;
    /// <summary>
    /// Written only by SetMatchFinished(PlayerType), and always the opposite slot of the loser
    /// passed in.
    /// </summary>
    private PlayerType m_Winner;

    /// <summary>
    /// m_fCustomMinYCameraPos and the intro camera fields below are not read anywhere in this
    /// class.
    /// </summary>
    private float m_fCustomMinYCameraPos;
    private float m_vIntroStartCameraDistance;
    private float m_vIntroStartOrthoSize;
    private float m_vIntroStartOrthoSizeDiff;

    // this is the position where the camera goes in the middle of the intro
    private Vector2 m_vIntroZoomCameraPosition;
    private Vector2 m_vIntroStartCameraPosition;
    private Vector2 m_vIntroStartCameraDirection;
    private float m_fPercentDistance;

    /// <summary>
    /// Created in OnAddManager. The MatchStart setter, UpdateCountdown and the live stage of
    /// OnUpdateManager drive it, so it must exist before the match becomes ready.
    /// </summary>
    private CCCMatchStatusOutput m_MatchStatusOutput;
    /// <summary>
    /// Turns true once the level is ready, neither fortress configuration is still awaited, and
    /// user data of the opponent has arrived. The intro stage of OnUpdateManager does not begin
    /// until then, and the flag is never cleared.
    /// </summary>
    private bool m_bControllerReady;
    /// <summary>
    /// Set from outside through LevelReady. It is one of the four conditions OnUpdateManager checks
    /// before setting m_bControllerReady.
    /// </summary>
    private bool m_bLevelReady;

    // Fight data
    private CCCBaseFight m_Fight;
    /// <summary>
    /// Per-slot fight counters. InitFightData creates them only where fight data is collected
    /// (non-sync matches or the sync host), so on a sync client they stay null and every AddFight
    /// method returns without counting.
    /// </summary>
    private Dictionary<PlayerType, int> m_FightPlayerTotalShots;
    private Dictionary<PlayerType, int> m_FightPlayerTotalShotsHit;
    private Dictionary<PlayerType, int> m_FightPlayerTotalDestructions;
    private Dictionary<PlayerType, int> m_FightPlayerTotalAmmoHits;
    private Dictionary<PlayerType, int> m_FightPlayerTotalEnvironmentHits;
    private Dictionary<PlayerType, int> m_FightPlayerTotalEnvironmentDestructions;
    private Dictionary<PlayerType, int> m_FightPlayerTotalHitsByEnvironment;
    /// <summary>
    /// Components recorded by AddDestruction under the slot passed to it. SetFightEnd stores the
    /// loser's list as WinnerDefectElements and the winner's list as LoserDefectElements.
    /// </summary>
    private Dictionary<PlayerType, List<CCCBaseComponent>> m_FightPlayerDestructions;
    private Dictionary<PlayerType, int> m_FightPlayerTotalUfoDestructions;
    private Dictionary<PlayerType, int> m_FightPlayerTotalBonusObjects;
    private Dictionary<PlayerType, int> m_FightPlayerTotalFlyAwayObjects;

    /// <summary>
    /// Filled from the player name in a received fortress exchange message. In other modes it stays
    /// null.
    /// </summary>
    private string m_EnemyName;

    // values for pendant like wind socks
    private float m_windMax;

    /// <summary>
    /// Raised by ChangeWind after the static wind has been replaced. Subscribers get the change,
    /// not the absolute wind.
    /// </summary>
    public OnWindChangedDelegate OnWindChanged;
    /// <summary>
    /// Static so that ammo code can read it through the static Wind property without an instance.
    /// Only the x component is ever set to a non-zero value.
    /// </summary>
    private static Vector2 m_WindAcceleration;
    /// <summary>
    /// Static queue shared with StaticPluginMessageHandler, which may be invoked from the
    /// connection layer. The messages are handled later in UpdateMessageList, in the order they
    /// arrived.
    /// </summary>
    private static List<CPluginMessage> m_StaticMessages = new List<CPluginMessage>();

    /// <summary>
    /// Static seconds since the last accepted message from the other player.
    /// StaticPluginMessageHandler resets it, OnUpdateManager adds time during sync matches, and it
    /// triggers pings after 15 s and leaving the game after 30 s.
    /// </summary>
    private static float m_TimeSinceLastMessage;

    /// <summary>
    /// Static seconds since the last ping was sent. It spaces pings at least 4 s apart while the
    /// connection is quiet.
    /// </summary>
    private static float m_TimeSinceLastPing;

    /// <summary>
    /// Wind sock image found by InitWindGuiElement. UpdateWindGuiElement rotates it as soon as the
    /// current and target angles differ, so it must be found before the first wind change.
    /// </summary>
    private CGuiElement m_GuiWindIndicator;
    /// <summary>
    /// Target and current rotation of the wind sock in degrees. ChangeWind sets the target, and
    /// UpdateWindGuiElement moves the current angle towards it at 10 degrees per second.
    /// </summary>
    private float m_fWindSockTargetAngle;
    private float m_fWindSockCurrentAngle;
    /// <summary>
    /// Set by MatchAbortByEnemy. Once set, neither the countdown end nor OnRemoveManager deducts
    /// battle energy.
    /// </summary>
    private bool m_bReCreditEnergy;

    #endregion Fields

    #region Properties

    public CCCBaseFight Fight
    {
        get { return m_Fight; }
    }

    public bool MatchStarted
    {
        get { return m_matchStarted; }
    }

    public float MatchDuration
    {
        get { return m_matchDuration; }
    }

    public float WindMax
    {
        get { return m_windMax; }
    }

    // static property beacause used in ammo script static methods
    public static CCCMatchManager Instance
    {
        get { return m_Instance; }
    }

    public bool MatchHost
    {
        get { return m_bMatchHost; }
    }

    /// <summary>
    /// Only a change of value has an effect. Switching to true sends a countdown start request for
    /// the local slot; switching back to false does nothing more.
    /// </summary>
    public bool MatchReady
    {
        get { return m_bMatchReady; }
        set
        {
            if ( m_bMatchReady != value )
            {
                m_bMatchReady = value;
                if ( m_bMatchReady )
                {
                    HostRequestCountdownStart( m_LocalPlayerType );
                }
            }
        }
    }

    /// <summary>
    /// UpdateCountdown switches this to false when the countdown reaches zero. That change sends
    /// the match start request and sets the camera's maximum ortho size; switching to true only
    /// stores the flag.
    /// </summary>
    public bool RunCountdown
    {
        get { return m_bRunCountdown; }
        set
        {
            if ( m_bRunCountdown != value )
            {
                m_bRunCountdown = value;
                if ( !m_bRunCountdown )
                {
                    HostRequestMatchStart( m_LocalPlayerType );
                    CCamera2DMatch.Instance.SetMaxSaveOrthoSize();
                }
            }
        }
    }

    /// <summary>
    /// On a change of value it plays the start sound, tells the status output and calls
    /// SetFightStart. StartMatchReply only ever sets it to true, so this runs once per match.
    /// </summary>
    public override bool MatchStart
    {
        get { return m_bMatchStart; }
        set
        {
            if ( m_bMatchStart != value )
            {
                m_bMatchStart = value;
                if ( CAudioManager.Instance != null )
                {
                    CAudioManager.Instance.Play( "sfx_gui_battle_start", PlayType.GUI, 0.5f);
                }
                m_MatchStatusOutput.MatchStart();
                SetFightStart();
            }
        }
    }

	/// <summary>
	/// Mirrors m_bMatchEndEffect; UpdateMatchEffectEnd returns early once it is true.
	/// </summary>
	public bool MatchEffectEnd {
		get {return m_bMatchEndEffect;}
	}

	/// <summary>
	/// Part of the readiness check in OnUpdateManager; nothing in this class sets it, so the level
	/// code must.
	/// </summary>
	public bool LevelReady {
		get {return m_bLevelReady;}
		set {m_bLevelReady = value;}
	}

    public PlayerType Winner
    {
        get { return m_Winner; }
    }

    public int EnemyLevel
    {
        get { return m_EnemyLevel; }
    }

    public string EnemyName
    {
        get { return m_EnemyName; }
    }

    public bool ControllerReady
    {
        get { return m_bControllerReady; }
    }

    /// <summary>
    /// Write-only. Weapon code reports special ammo use here, and the value reaches the achievement
    /// manager when the match finishes.
    /// </summary>
    public bool UsedSpecialAmmo
    {
        set { m_usedSpecialAmmo = value; }
    }

    public bool RepairedDuringFight
    {
        set { m_repairedDuringFight = value; }
    }

    /// <summary>
    /// Static so that code without a manager instance can read the wind. The value is not reset
    /// when the manager is removed, so it carries over until the next ChangeWind.
    /// </summary>
    public static Vector2 Wind
    {
        get { return m_WindAcceleration; }
    }

    #endregion Properties

    /// <summary>
    /// Both timers are static, so they survive from one manager instance to the next. OnAddManager
    /// calls this to keep a new match from starting with a stale timeout.
    /// </summary>
    public void ResetConnectionTimers()
    {
        m_TimeSinceLastMessage = 0.0f;
        m_TimeSinceLastPing = 0.0f;
    }

    /// <summary>
    /// Sets up the whole match once the manager is added. The order matters: slots and the host
    /// flag come first, because InitFightData and the fortress creation depend on them. After that
    /// the fight data, the buff and effect managers, the training type and both fortresses are
    /// prepared, and the fight category is set last.
    /// </summary>
    protected override void OnAddManager()
    {
        m_Instance = this;
        m_EnemyLevel = -1;
        ResetConnectionTimers();

        // Ratio correction grows linearly from 0 at a correction factor of 1 to 30 at
        // m_fMatchMaxRatioCorrectionValue (4/3). For example x = 1.2 gives 30 * 0.2 / 0.333 = 18.
        Vector3 correctionFactor = CGuiManager.Instance.CorrectionFactor;
        m_fMatchRatioCorrectionValue = 30.0f * ( ( correctionFactor.x - 1.0f ) / ( m_fMatchMaxRatioCorrectionValue - 1.0f ) );
        // Caps the correction at 45, which with the default maximum ratio is reached for
        // correction factors of 1.5 and above.
        if ( m_fMatchRatioCorrectionValue > 45.0f )
        {
            m_fMatchRatioCorrectionValue = 45.0f;
        }

        // the player with the lower id is the host of a sync match
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            // When OtherPlayer is null, or the local id is not lower, the local player takes CAN2.
            // With ids 12 and 40, the player with id 12 gets CAN1 on both peers, so both sides
            // agree on the slots without exchanging messages.
            if ( CGameManager.Instance.OtherPlayer != null && CGameManager.Instance.LocalPlayer.Id < CGameManager.Instance.OtherPlayer.Id )
            {
                LocalPlayerType = PlayerType.CAN1;
                OtherPlayerType = PlayerType.CAN2;
            }
            else
            {
                OtherPlayerType = PlayerType.CAN1;
                LocalPlayerType = PlayerType.CAN2;
            }

            // Only CAN1 can host, and only when the host manager has already been created. On the
            // CAN2 peer m_bMatchHost stays false.
            if ( LocalPlayerType == PlayerType.CAN1 && CCCMatchHostManager.Instance != null )
            {
                m_bMatchHost = true;
            }
        }
        else
        {
            LocalPlayerType = PlayerType.CAN1;
            OtherPlayerType = PlayerType.CAN2;
        }

        // Must follow the host decision, because InitFightData creates m_Fight and the counters
        // only for non-sync matches or the sync host.
        InitFightData();

        // These managers are removed again by name in OnRemoveManager, so the names here and there
        // must match.
        CDralaviaMasterManager.Instance.AddManager<CCCBuffManager>( "BuffManager" );
        CDralaviaMasterManager.Instance.AddManager<CCCEffectManager>( "EffectManager" );

        // Stops the scene intro animations during setup; isIntroAnimationPlaying later checks
        // their states before the intro camera starts.
        StopIntroAnimation();

        m_MatchStatusOutput = new CCCMatchStatusOutput();

        CCCTutorialManager.Training = false;
        CCCTutorialManager.TrainingType = TrainingType.None;
        // Clears the tutorial state first, so a non-training match never inherits a training mode
        // left over from an earlier one.
        if ( m_bTraining )
        {
            if ( CGameManager.Instance.AILevel == 1 )
            {
                CCCTutorialManager.Training = true;
                CDralaviaDebug.Log( "Training1", CDralaviaLogType.MATCH );
                CCCTutorialManager.TrainingType = TrainingType.Wookas;
            }
            else if ( CGameManager.Instance.AILevel == 2 )
            {
                CCCTutorialManager.Training = true;
                CDralaviaDebug.Log( "Training2", CDralaviaLogType.MATCH );
                CCCTutorialManager.TrainingType = TrainingType.WookasWithWalls;
            }
            else if ( CGameManager.Instance.AILevel == 3 )
            {
                CCCTutorialManager.Training = true;
                CDralaviaDebug.Log( "Training3", CDralaviaLogType.MATCH );
                CCCTutorialManager.TrainingType = TrainingType.FortressDeactivatedAI;
            }
            else if ( CGameManager.Instance.AILevel == 4 )
            {
                CCCTutorialManager.Training = true;
                CDralaviaDebug.Log( "Training4", CDralaviaLogType.MATCH );
                CCCTutorialManager.TrainingType = TrainingType.FortressAddBuff;
            }
        }

        // local player fortress
        CCCBaseFortressConfiguration localConfig = CCCFortressConfigurationManager.Instance.LocalLatestConfiguration( CGameManager.Instance.LocalPlayerSlot );
        // A valid locally stored configuration is built immediately. Otherwise, with a connection,
        // the latest configuration is fetched and FortressExchangeDelegate builds the fortress and
        // sends it to the opponent when it arrives. Without a connection only an error is logged,
        // and the local fortress is never built.
        if ( localConfig.Valid )
        {
            CreateFortress( localConfig, m_LocalPlayerType );
        }
        else if ( CConnectionManager.Instance.IsConnected() )
        {
            CCCFortressConfigurationManager.Instance.RemoteLatestConfiguration( CGameManager.Instance.LocalPlayer.Id, 0, new CCCFortressConfigurationManager.LatestConfigurationDelegate( FortressExchangeDelegate ) );
        }
        else
        {
            CDralaviaDebug.LogError( "Keine gültige Festung für den lokalen Spieler gefunden!" );
        }

        // other player fortress
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && CGameManager.Instance.OtherPlayer != null )
        {
            // In a sync match only the opponent's user info is requested here. Its fortress
            // arrives later through the fortress exchange messages, which OnUpdateManager keeps
            // requesting every 5 s until it is there.
            CCCGetUserInfoRequest userInfoRequest = new CCCGetUserInfoRequest();
            userInfoRequest.m_Ids = new int[] { CGameManager.Instance.OtherPlayer.Id };
            userInfoRequest.Send();
        }
        else if ( CGameManager.Instance.OtherPlayer != null )
        {
            // Non-sync match against a known player: user info and fortress configuration are both
            // requested. The static handler registered here feeds the message queue that
            // UpdateMessageList drains.
            CCCGetUserInfoRequest userInfoRequest = new CCCGetUserInfoRequest();
            userInfoRequest.m_Ids = new int[] { CGameManager.Instance.OtherPlayer.Id };
            userInfoRequest.Send();

            CCCFortressConfigurationManager.LatestConfigurationDelegate fortressDelegate = new CCCFortressConfigurationManager.LatestConfigurationDelegate( CreateFortress );
            CConnectionManager.Instance.AddPluginMessageHandler( new CNetObject.PluginMessageHandler( StaticPluginMessageHandler ) );
            CCCFortressManager.Instance.FortressConfigurationRequest( true, CGameManager.Instance.OtherPlayer.Id, 0, fortressDelegate );
        }
        else if ( CGameManager.Instance.AIFortressId != 0 )
        {
            // Matches against a configured AI fortress have no user info to wait for, so the flag
            // is set at once; otherwise m_bControllerReady would never become true.
            m_gotUserData = true;
            if ( CCCTutorialManager.TrainingType == TrainingType.Wookas || CCCTutorialManager.TrainingType == TrainingType.WookasWithWalls )
            {
                CreateTrainingSituation();
            }
            else
            {
                // The AI fortress comes from a static configuration and is decoded without player
                // component data (null argument), then placed in whichever slot the local player
                // does not hold.
                CCCEditableStaticFortressConfiguration aiConfig = CCCEditableStaticFortressConfiguration.Manager.GetById( CGameManager.Instance.AIFortressId );
                CCCFullComponent aiFullComponent = CCCFortressConfigurationManager.Instance.FromBytes( aiConfig.Components, null );
                CreateFortress( aiFullComponent, null, null, "KI", LocalPlayerType != PlayerType.CAN1 ? PlayerType.CAN1 : PlayerType.CAN2, FortressType.EnemyPlayer );
            }
        }
        else if ( CGameManager.Instance.AIPlayer != string.Empty )
        {
            // Reached when there is no other player and no AI fortress id, but an AI player name
            // is set.
            CDralaviaDebug.LogWarning( "invalid AI settings" );
        }

        // Needs m_Fight, so on a sync client without fight data it returns without doing anything.
        SetFightCategory();

        // The UFO is only created outside sync matches, so both peers of a sync match stay
        // identical. It sits under a scene-effects parent at (0, -50, -5), and CCCUfo goes on its
        // mesh child.
        if ( CCCGlobals.bMatchCreateUfo && CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer )
        {
            GameObject sceneEffects = new GameObject( "ScenenEffects" );
            sceneEffects.transform.position = new Vector3( 0, -50, -5 );
            GameObject ufo = CGameManager.GetEffectObjectInstance( "Ufo", new Vector3( -300, 0, 0 ), new Quaternion() );
            ufo.transform.FindChild( "Ufo_Mesh" ).gameObject.AddComponent<CCCUfo>();
            ufo.transform.parent = sceneEffects.transform;
        }
    }

    /// <summary>
    /// Returns true at once when m_bInitCamera is already set; otherwise it returns the base class
    /// result. OnUpdateManager skips the rest of its frame while this is false.
    /// </summary>
    protected override bool InitCamera()
    {
        if ( m_bInitCamera )
        {
            return true;
        }

        if ( !base.InitCamera() )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Per-frame driver of the match. After the camera and level settings are ready it drains the
    /// message queue, watches the sync connection, keeps requesting the opponent's fortress and
    /// then runs one of three stages: waiting for readiness, the intro, or live play and the end
    /// effect. The wind sock and a second drain of the message queue run at the end.
    /// </summary>
    protected override void OnUpdateManager( float aTimeElapsed )
    {
        if ( !m_bSetLevelSettings )
        {
            InitLevelSettings();
        }

        if ( !InitCamera() )
        {
            return;
        }

        InitLevelSettings();

        // Duration counts even while time is paused, because it is added before the time-scale
        // check below.
        if ( m_matchStarted )
        {
            m_matchDuration += Time.deltaTime;
        }

        // With the time scale near zero (paused), the rest of the frame is skipped, including
        // message handling and the connection timeout.
        if ( Time.timeScale < 0.01f )
        {
            return;
        }

        // Handles messages queued since the last frame before any stage logic, so shot, collision
        // and start replies take effect in this frame.
        UpdateMessageList();

        // connection check for sync matches
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && !MatchFinished )
        {
            // After 30 s without any message from the other player, this peer asks to leave the
            // game. Nothing stops the request from being sent again on every later frame until the
            // match ends.
            if ( m_TimeSinceLastMessage > 30.0f && CGameManager.Instance != null )
            {
                CConnectionManager.Instance.SendLeaveGameRequest();
            }

            // From 15 s of silence on, a ping is sent at most every 4 s. Any reply resets
            // m_TimeSinceLastMessage through the static handler and stops the pings.
            if ( m_TimeSinceLastMessage > 15.0f && m_TimeSinceLastPing > 4.0f )
            {
                m_TimeSinceLastPing = 0.0f;
                CCCPMGamePingOtherRequest pingRequest = new CCCPMGamePingOtherRequest();
                pingRequest.Send();
            }

            m_TimeSinceLastMessage += aTimeElapsed;
            m_TimeSinceLastPing += aTimeElapsed;
        }

        // Keeps the camera target element informed about whether the active weapon can fire.
        if ( m_LocalPlayerController != null )
        {
            m_CameraTargetElement.WeaponReady = m_LocalPlayerController.ActiveWeaponReady();
        }

        // request the fortress of the other player until it arrives
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && OtherPlayerFortress == null && CGameManager.Instance.OtherPlayer != null )
        {
            // m_TimeSinceLastFortressRequest starts at float.MaxValue, so the first exchange
            // request goes out on the first eligible frame, and later ones follow every 5 s until
            // OtherPlayerFortress is set.
            if ( m_TimeSinceLastFortressRequest > 5.0f )
            {
                CCCPMMatchFortressExchangeRequest fortressRequest = new CCCPMMatchFortressExchangeRequest();
                fortressRequest.Send();
                m_TimeSinceLastFortressRequest = 0.0f;
            }
            m_TimeSinceLastFortressRequest += aTimeElapsed;
        }

        if ( !m_bControllerReady )
        {
            // All four conditions must hold together. For an AI match m_gotUserData is set in
            // OnAddManager; for player matches it is set when the user info reply names the other
            // player.
            if ( m_bLevelReady && !m_bWaitForLocalPlayerFortressConfiguration && !m_bWaitForOtherPlayerFortressConfiguration && m_gotUserData )
            {
                m_bControllerReady = true;
            }
        }
        else if ( !MatchReady )
        {
            if ( !m_bMatchCameraIntro && !isIntroAnimationPlaying() )
            {
                // Detaching both fortresses from their parents and fixing their z position happens
                // once, before the intro camera starts, because StartIntroCamera sets
                // m_bMatchCameraIntro and blocks this branch from then on.
                m_localPlayerFortress.transform.parent = null;
                SetFortressPositionZ( m_localPlayerFortress );
                m_OtherPlayerFortress.transform.parent = null;
                SetFortressPositionZ( m_OtherPlayerFortress );

                // select the first weapon that is not a special weapon
                if ( m_LocalPlayerController.Weapons != null && m_LocalPlayerController.Weapons.Length > 0 )
                {
                    // AmmoCategory.BULLET is only a default for the out parameter, which
                    // GetAmmoCategory overwrites.
                    AmmoCategory ammoCategory = AmmoCategory.BULLET;
                    m_LocalPlayerController.Weapons[0].GetAmmoCategory( out ammoCategory );
                    if ( ammoCategory != AmmoCategory.SPECIAL )
                    {
                        m_LocalPlayerController.ActiveWeaponScript = m_LocalPlayerController.Weapons[0];
                    }
                    else
                    {
                        // The first weapon is a special weapon, so the first non-special one is
                        // searched for. If every weapon is special, the first weapon is used
                        // anyway.
                        bool weaponFound = false;
                        foreach ( CCCWeapon weapon in m_LocalPlayerController.Weapons )
                        {
                            weapon.GetAmmoCategory( out ammoCategory );
                            if ( ammoCategory != AmmoCategory.SPECIAL )
                            {
                                m_LocalPlayerController.ActiveWeaponScript = weapon;
                                weaponFound = true;
                                break;
                            }
                        }

                        if ( !weaponFound )
                        {
                            m_LocalPlayerController.ActiveWeaponScript = m_LocalPlayerController.Weapons[0];
                        }
                    }
                }

                // Starts the camera intro; the next frames go through the m_bMatchCameraIntro
                // branch below.
                StartIntroCamera();
            }

            // The intro runs until the show-enemy timer drops below zero. Setting MatchReady then
            // triggers the countdown request through the property setter.
            if ( m_bMatchCameraIntro )
            {
                UpdateIntroCamera();
                if ( !isCameraIntroPlaying() )
                {
                    MatchReady = true;
                }
            }
        }
        else
        {
            // The countdown only runs after StartCountdownReply; live gameplay below already
            // updates during it.
            if ( RunCountdown )
            {
                UpdateCountdown();
            }

            if ( !MatchFinished )
            {
                // The wind timer only grows while it is below the interval. GetRandomWind sets it
                // back to zero, so on the host and in non-sync matches the wind changes every
                // interval. On a sync client no new wind is drawn, the timer stays at the
                // interval, and wind comes only from the host's messages.
                if ( m_WindUpdateTimer < m_windUpdateInterval )
                {
                    m_WindUpdateTimer += aTimeElapsed;
                    if ( m_WindUpdateTimer >= m_windUpdateInterval )
                    {
                        HostRequestWindChange();
                    }
                }

                // Base gameplay runs only until MatchFinished; after that the end-effect branch
                // takes over.
                UpdateBaseGameplayFunctionality( aTimeElapsed );
            }
            else if ( !m_bMatchEndEffect )
            {
                // Keeps removing the leave-match popup while the end effect runs, so the player
                // cannot open a leave dialog after the result is known.
                UpdateMatchEffectEnd( aTimeElapsed );
                RemoveLeaveMatchPopup( m_GuiMatch );
            }

            // Status output and movable objects keep updating after the match has finished, so
            // shots and effects already in flight can complete.
            m_MatchStatusOutput.Update( aTimeElapsed );
            UpdateMovableObjects( aTimeElapsed );
        }

        // Runs in every stage, so the wind sock keeps turning towards its target even before the
        // match is ready.
        UpdateWindGuiElement( aTimeElapsed );
        // A second drain catches messages queued while this frame was running, such as replies to
        // requests sent in this frame.
        UpdateMessageList();
    }

    /// <summary>
    /// Tears the match down. It deducts battle energy if that has not happened yet, writes
    /// component HP back to the fortress manager, destroys the objects created for the match and
    /// unregisters the message handler and the helper managers.
    /// </summary>
    protected override void OnRemoveManager()
    {
        // Leaving before the countdown ended still costs energy, unless energy was already
        // deducted or the enemy's abort was recorded.
        if ( !m_bReducedEnergy && !m_bReCreditEnergy )
        {
            CDralaviaDebug.Log( "Match abort! Reduce energy" );
            CCCEnergyManager.Instance.ReduceEnergyBattle();
            m_bReducedEnergy = true;
        }
        else
        {
            CDralaviaDebug.Log( "Match abort! No Reduce" );
        }

        // The HP write-back sits in a try block so that a failure is only logged and the rest of
        // the teardown, including clearing the static Instance, still runs.
        try
        {
            if ( ControllersDict[LocalPlayerType].Components != null )
            {
                foreach ( CCCMatchComponent component in ControllersDict[LocalPlayerType].Components )
                {
                    if ( CCCFortressManager.Instance != null && component != null )
                    {
                        CCCFortressManager.Instance.CheckAndModifyComponentHP( component.ComponentFull );
                    }
                }
            }
        }
        catch ( Exception e )
        {
            CDralaviaDebug.LogError( "CCCMatchManager.OnRemoveManager() " + e );
        }

        // Marks the permanent components as changed, so the HP changes written back above are
        // included in the next save.
        CCCMemoryDB.Dirty |= DirtyFlags.PERMANENT_COMPONENTS;

        CDralaviaDebug.Log( "Removing MatchManager", CDralaviaLogType.MATCH );

        // The base class is removed before the training objects, the camera animation values and
        // the white flag are destroyed, and before Instance is cleared.
        base.OnRemoveManager();

        if ( m_TrainingWookas != null )
        {
            UnityEngine.Object.Destroy( m_TrainingWookas );
        }

        if ( m_CameraAnimationValues != null )
        {
            UnityEngine.Object.Destroy( m_CameraAnimationValues.gameObject );
        }

        if ( m_WhiteFlagText != null )
        {
            UnityEngine.Object.Destroy( m_WhiteFlagText.transform.root.gameObject );
        }

        // From here on the static Instance is null, so a leave-game message arriving later is
        // ignored by StaticPluginMessageHandler.
        m_Instance = null;

        // A new delegate for the same static method is passed for the removal; C# delegates of the
        // same static method compare as equal.
        CConnectionManager.Instance.RemovePluginMessageHandler( new CNetObject.PluginMessageHandler( StaticPluginMessageHandler ) );

        // Removes the helper managers by name, including MatchHostManager, which this class does
        // not add itself.
        CDralaviaMasterManager.Instance.RemoveManager( "BuffManager" );
        CDralaviaMasterManager.Instance.RemoveManager( "MatchHostManager" );
        CDralaviaMasterManager.Instance.RemoveManager( "EffectManager" );
    }

    /// <summary>
    /// Consumes a used buff for the local player only: the item leaves the inventory collection,
    /// the slot is cleared in both the controller and the stored configuration, buffs and inventory
    /// are marked dirty and the consumption is reported. Calls for the other slot are ignored.
    /// </summary>
    public void RemoveUsedBuffs( PlayerType _playerType, int _buffSlotIdx )
    {
        if ( _playerType != LocalPlayerType )
        {
            return;
        }

        // The collection is looked up from the buff still in the slot, so this must happen before
        // the slot is set to null below.
        CCCInventoryCollection collection = CCCInventoryManager.Instance.GetCollection( GeneralobjectCategory.BUFF, ControllersDict[_playerType].Buffs[_buffSlotIdx].PlayerBuff.StaticId );
        collection.RemoveItem( ControllersDict[_playerType].Buffs[_buffSlotIdx].PlayerBuff.Id );

        m_ControllersDict[_playerType].Buffs[_buffSlotIdx] = null;
        m_localPlayerConfiguration.Buffs[_buffSlotIdx] = null;

        CCCMemoryDB.Dirty |= DirtyFlags.BUFFS | DirtyFlags.INVENTORY;

        CCCKPIManager.Instance.AddUserInteractionItemConsumed( CGameManager.Instance.LocalPlayer, collection.GameObjectName );
    }

    /// <summary>
    /// Adds GUI elements only for the local player's controller, and only when the base class
    /// accepted the controller.
    /// </summary>
    public override bool AddWeaponController( PlayerType _playerType, GameObject _coreComponentObject, CCCBasePlayerBuff[] _BaseBuffs )
    {
        if ( base.AddWeaponController( _playerType, _coreComponentObject, _BaseBuffs ) )
        {
            if ( _playerType == LocalPlayerType )
            {
                CreateControllerGuiElements( LocalPlayerType );
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// In sync matches the other player's controller is a plain CCCController, driven by received
    /// shot and buff messages. In all other modes it is a CCCControllerActive.
    /// </summary>
    protected override CCCController CreateOtherPlayerController( PlayerType _playerType, GameObject _coreComponentObject, CCCBasePlayerBuff[] _BaseBuffs )
    {
        CCCController controller = null;
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            controller = new CCCController( _playerType, _coreComponentObject, _BaseBuffs );
        }
        else
        {
            controller = new CCCControllerActive( _playerType, _coreComponentObject, _BaseBuffs );
        }
        return controller;
    }

    // Camera intro timers
    private float m_fMatchCameraIntroTrackingShotToEnemyTimer = 2;
    /// <summary>
    /// The intro timeline: the tracking timer counts down from 2 s, and once it reaches 0.5 s the
    /// show-enemy timer starts counting down from 3 s. The intro therefore takes about 4.5 s before
    /// MatchReady is set.
    /// </summary>
    private float m_fMatchCameraIntroShowEnemyTimer = 3.0f;

    /// <summary>
    /// Counts down at twice real time in UpdateCountdown, so the value 3 lasts about 1.5 s.
    /// </summary>
    private float m_fCountdownValue = 3;

    /// <summary>
    /// Seconds to wait after the loser's destruction effects have settled, before the end effect is
    /// marked done.
    /// </summary>
    private float m_MatchEndTimer = 2.0f;
    /// <summary>
    /// Explosion objects registered through AddMatchEffectEndExplosionObjects. The list is only
    /// cleared when the end effect completes; the objects themselves are not destroyed here.
    /// </summary>
    private List<GameObject> m_MatchEffectEndExplosionEffects = new List<GameObject>();

    /// <summary>
    /// Starts at float.MaxValue, so the first fortress exchange request in a sync match is sent
    /// without waiting.
    /// </summary>
    private float m_TimeSinceLastFortressRequest = float.MaxValue;

    // Ratio correction values
    public float m_fMatchMaxRatioCorrectionValue = 4.0f / 3.0f;
    /// <summary>
    /// Rotation correction derived from the screen ratio in OnAddManager, between 0 and 45.
    /// </summary>
    public float m_fMatchRatioCorrectionValue = 1.0f;
    /// <summary>
    /// -1 means that no enemy level is known yet; a received fortress exchange sets the real level.
    /// </summary>
    private int m_EnemyLevel = -1;

    private float m_fTimer_CameraBackToNormalZoomNScrollPos;

	/// <summary>
	/// Static, so it keeps its value across manager instances, and GetRandomWind resets it whenever
	/// a new wind is drawn.
	/// </summary>
	private static float m_WindUpdateTimer;

    // Used for changing the wind during a match
    private float m_windMaxChange;

    /// <summary>
    /// Seconds between wind changes, set from outside through SetWindTimer. While it is 0, the
    /// interval check in OnUpdateManager never passes and the wind never changes during play.
    /// </summary>
    private float m_windUpdateInterval;

    /// <summary>
    /// Root object of the training fortress built by CreateTrainingSituation, destroyed in
    /// OnRemoveManager.
    /// </summary>
    private GameObject m_TrainingWookas;

    /// <summary>
    /// Looked up from the logic manager when first needed in SetMatchFinished or
    /// InitWindGuiElement.
    /// </summary>
    CCCGuiMatch m_GuiMatch = null;

    /// <summary>
    /// Static entry point for plugin messages, possibly called outside the frame update. Accepted
    /// match messages are only queued here and handled in UpdateMessageList. The two ping types
    /// only refresh the connection timer, and type -70 reports an abort by the enemy at once.
    /// </summary>
    public static void StaticPluginMessageHandler( CPluginMessage _Msg )
    {
        if ( _Msg == null )
        {
            return;
        }

        // A message gets past this check when its plugin id is 102 or its type is -107. That lets
        // -107 user info replies from another plugin reach the queue.
        if ( ( _Msg.m_PluginId != 102 ) && ( _Msg.m_Type != -107 ) )
        {
            return;
        }

        // Accept all plugin massages of the list
        if (    ( _Msg.m_Type == -119 )
             || ( _Msg.m_Type == -117 )
             || ( _Msg.m_Type == -118 )
             || ( _Msg.m_Type == -115 )
             || ( _Msg.m_Type == -112 )
             || ( _Msg.m_Type == -111 )
             || ( _Msg.m_Type == -116 )
             || ( _Msg.m_Type == -109 )
             || ( _Msg.m_Type == -108 )
             || ( _Msg.m_Type == -110 )
             || ( _Msg.m_Type == -114 )
             || ( _Msg.m_Type == -94 )
             || ( _Msg.m_Type == -93 )
             || ( _Msg.m_Type == -80 )
             || ( _Msg.m_Type == -107 )
             || ( _Msg.m_Type == -106 )
             || ( _Msg.m_Type == -89 )
             || ( _Msg.m_Type == -90 )
             || ( _Msg.m_Type == -86 )
             || ( _Msg.m_Type == -85 )
            )
        {
            // Queued and not handled here, so that the handling runs during the manager's update,
            // with its instance state.
            m_StaticMessages.Add( _Msg );

            // Reset the connection timer on any valid message from other player!
            m_TimeSinceLastMessage = 0.0f;
        }
        else
        if (( _Msg.m_Type == -2 )
            || ( _Msg.m_Type == -3 ))
        {
            // Just reset the connection timer (ping request/reply)
            m_TimeSinceLastMessage = 0.0f;
        }
        else
        if ( _Msg.m_Type == -70 )
        {
            // leave game result
            CCCMatchManager matchManager = Instance;
            // The abort is handled only while a manager instance exists. Without one the message
            // is dropped.
            if ( matchManager != null )
            {
                matchManager.MatchAbortByEnemy();
            }
        }
    }

    /// <summary>
    /// Lets other code discard queued messages, for example ones left over from an earlier match,
    /// since the queue is static.
    /// </summary>
    public static void ClearMessageList()
    {
        if ( m_StaticMessages != null )
        {
            m_StaticMessages.Clear();
        }
    }

    /// <summary>
    /// Passes each queued message first to this manager and then, when a host manager exists, to it
    /// as well. The queue is emptied only after both have seen every message, so both handle the
    /// same set.
    /// </summary>
    private void UpdateMessageList()
    {
        if ( m_StaticMessages != null && m_StaticMessages.Count > 0 )
        {
            foreach ( CPluginMessage msg in m_StaticMessages )
            {
                PluginMessageHandler( msg );
            }

            if ( CCCMatchHostManager.Instance != null )
            {
                foreach ( CPluginMessage msg in m_StaticMessages )
                {
                    CCCMatchHostManager.Instance.PluginMessageHandler( msg );
                }
            }

            m_StaticMessages.Clear();
        }
    }

    /// <summary>
    /// Dispatches one queued message by its type code. Only messages with plugin id 102 are match
    /// messages; of the others, only type -107 is read, as a user info reply. Each branch casts the
    /// message to its matching class and calls the Reply or Activate method that also serves local
    /// matches.
    /// </summary>
    public void PluginMessageHandler( CPluginMessage _Msg )
    {
        if ( _Msg == null )
        {
            return;
        }

        // For messages from other plugins only type -107 is handled; every other type is ignored
        // by the return below.
        if ( _Msg.m_PluginId != 102 )
        {
            // user info of the other player
            if ( _Msg.m_Type == -107 )
            {
                CCCGetUserInfoReply userInfoReply = (CCCGetUserInfoReply)_Msg;
                if ( CGameManager.Instance == null || CGameManager.Instance.OtherPlayer == null )
                {
                    CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But CGameManager/OtherPlayer is Null" );
                    return;
                }

                if ( userInfoReply == null || userInfoReply.m_UserInfo == null )
                {
                    CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But userInfoReply/UserInfo is Null" );
                    return;
                }

                // Only an entry for the current opponent is used. It sets m_gotUserData, which is
                // one of the conditions for m_bControllerReady, copies name, XP and honour, and
                // sets the AI level to three times the player level, so a level 4 player gives 12.
                int otherPlayerId = CGameManager.Instance.OtherPlayer.Id;
                if ( userInfoReply.m_UserInfo.ContainsKey( otherPlayerId ) )
                {
                    m_gotUserData = true;
                    CGameManager.Instance.OtherPlayer.Name = userInfoReply.m_UserInfo[otherPlayerId].Name;
                    CGameManager.Instance.OtherPlayer.Xp = userInfoReply.m_UserInfo[otherPlayerId].Xp;
                    CGameManager.Instance.OtherPlayer.Honour = userInfoReply.m_UserInfo[otherPlayerId].Honour;
                    CGameManager.Instance.SetAILevel( userInfoReply.m_UserInfo[otherPlayerId].Level * 3 );
                    if ( CCCEnemyAIController.GetInstance() != null )
                    {
                        CCCEnemyAIController.GetInstance().SetLevel( userInfoReply.m_UserInfo[otherPlayerId].Level * 3 );
                    }
                }
            }
            return;
        }

        // Shot start: fires the given weapon with the sent angle, power and movable object index,
        // so both peers create the projectile under the same index.
        if ( _Msg.m_Type == -119 )
        {
            CCCPMMatchShotInit shotInit = (CCCPMMatchShotInit)_Msg;
            if ( shotInit != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchShotInit: PlayerId" + shotInit.m_iPlayerId + " WeaponIdx: " + shotInit.m_iWeaponId + " Angle: " + shotInit.m_fShotAngle + " Power: " + shotInit.m_fShotPower + " ObjIdx: " + shotInit.m_iMovableObjectIdx, CDralaviaLogType.MATCH );
                }

                if ( MovableObjects == null )
                {
                    CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MovableObjects is Null" );
                    return;
                }

                // An index that already exists means this shot was handled before, so a repeated
                // message cannot fire twice.
                if ( MovableObjects.ContainsKey( shotInit.m_iMovableObjectIdx ) )
                {
                    if ( CCCGlobals.bGeneralShowDebugInfos )
                    {
                        CDralaviaDebug.LogError( "CCCMatchManager: ShotInit mit ObjectIdx: " + shotInit.m_iMovableObjectIdx + "wurde bereits empfangen!", CDralaviaLogType.MATCH );
                    }
                    return;
                }

                // The sent player id is used directly as a PlayerType value here, unlike the buff
                // message, which maps it through GetPlayerType.
                PlayerType playerType = (PlayerType)shotInit.m_iPlayerId;
                if ( ControllersDict == null )
                {
                    CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But ControllersDict is Null" );
                    return;
                }

                if ( ControllersDict.ContainsKey( playerType ) )
                {
                    // The local controller is called through the CCCWeaponController type, while
                    // the other controller uses the CCCController Shoot.
                    if ( playerType == m_LocalPlayerType )
                    {
                        ( ControllersDict[playerType] as CCCWeaponController ).Shoot( shotInit.m_iWeaponId, shotInit.m_fShotAngle, shotInit.m_fShotPower, shotInit.m_iMovableObjectIdx, shotInit.m_bBoosted );
                    }
                    else
                    {
                        ControllersDict[playerType].Shoot( shotInit.m_iWeaponId, shotInit.m_fShotAngle, shotInit.m_fShotPower, shotInit.m_iMovableObjectIdx, shotInit.m_bBoosted );
                    }
                }
            }
        }
        else if ( _Msg.m_Type == -117 )
        {
            // Countdown start reply; StartCountdownReply ignores it when the countdown already
            // runs.
            CCCPMMatchStartCountdown startCountdown = (CCCPMMatchStartCountdown)_Msg;
            if ( startCountdown != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchStartCountdown", CDralaviaLogType.MATCH );
                }
                StartCountdownReply();
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchStartCountdownReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -118 )
        {
            // Match start reply; StartMatchReply ignores it when the match has already started.
            CCCPMMatchStart matchStart = (CCCPMMatchStart)_Msg;
            if ( matchStart != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchStart", CDralaviaLogType.MATCH );
                }
                StartMatchReply();
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchStartReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -106 )
        {
            // Wind from the host. It is applied as sent and not drawn again locally, so both peers
            // share the same wind.
            CCCPMMatchWindChanged windChanged = (CCCPMMatchWindChanged)_Msg;
            if ( windChanged != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCPMMatchWindChanged: " + windChanged.m_NewWind.x );
                }
                ChangeWind( windChanged.m_NewWind );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchWindChangedReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -115 )
        {
            // Component hit sent by the host, with the damage and the resulting component HP, so
            // the receiver applies the host's HP instead of computing its own.
            CCCPMMatchCollisionComponent collisionComponent = (CCCPMMatchCollisionComponent)_Msg;
            if ( collisionComponent != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchCollisionComponent Damage: " + collisionComponent.m_damage, CDralaviaLogType.MATCH );
                }
                Vector2 collisionPosition = new Vector2( collisionComponent.m_fXCollisionPosition, collisionComponent.m_fYCollisionPosition );
                CollisionReply( (PlayerType)collisionComponent.m_PlayerType, collisionComponent.m_componentIdx, collisionComponent.m_movableObjectIdx, collisionPosition, collisionComponent.m_damage, collisionComponent.m_componentHp );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchCollisionComponentReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -112 )
        {
            // Support box pickup: activates the named buff for the sent player and removes the box
            // object.
            CCCPMMatchCollisionSupportBox collisionSupportBox = (CCCPMMatchCollisionSupportBox)_Msg;
            if ( collisionSupportBox != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchCollisionSupportBox PlayerId: " + collisionSupportBox.m_PlayerId + " Buff: " + collisionSupportBox.m_buffName, CDralaviaLogType.MATCH );
                }
                Vector2 collisionPosition = new Vector2( collisionSupportBox.m_fXCollisionPosition, collisionSupportBox.m_fYCollisionPosition );
                CollisionSupportBoxReply( collisionSupportBox.m_movableObjectIdx, collisionPosition, collisionSupportBox.m_PlayerId, collisionSupportBox.m_buffName, collisionSupportBox.m_weaponIdx );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchCollisionSupportBoxReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -116 )
        {
            // Collision with undefined environment: only removes the projectile at the sent
            // position.
            CCCPMMatchCollision collision = (CCCPMMatchCollision)_Msg;
            if ( collision != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchCollision", CDralaviaLogType.MATCH );
                }
                Vector2 collisionPosition = new Vector2( collision.m_fXCollisionPosition, collision.m_fYCollisionPosition );
                CollisionEnvironmentReply( collision.m_movableObjectIdx, collisionPosition );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchCollisionReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -109 )
        {
            // Ammo collision with a collision type and angle from the host, such as a shield
            // collision.
            CCCPMMatchCollisionAmmo collisionAmmo = (CCCPMMatchCollisionAmmo)_Msg;
            if ( collisionAmmo != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchCollisionAmmo", CDralaviaLogType.MATCH );
                }
                Vector2 collisionPosition = new Vector2( collisionAmmo.m_fXCollisionPosition, collisionAmmo.m_fYCollisionPosition );
                CollisionAmmoReply( collisionAmmo.m_movableObjectIdx, collisionPosition, collisionAmmo.m_collisionType, collisionAmmo.m_collisionAngle );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchCollisionAmmoReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -108 )
        {
            // Two projectiles hit each other; both indices are sent, so both can be removed on
            // every peer.
            CCCPMMatchCollisionAmmoAmmo collisionAmmoAmmo = (CCCPMMatchCollisionAmmoAmmo)_Msg;
            if ( collisionAmmoAmmo != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchCollisionAmmoAmmo", CDralaviaLogType.MATCH );
                }
                Vector2 collisionPosition = new Vector2( collisionAmmoAmmo.m_fXCollisionPosition, collisionAmmoAmmo.m_fYCollisionPosition );
                CollisionAmmoAmmoReply( collisionAmmoAmmo.m_movableObjectIdx, collisionAmmoAmmo.m_movableObjectIdxOther, collisionPosition, collisionAmmoAmmo.m_collisionType );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchCollisionAmmoAmmoReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -111 )
        {
            CCCPMMatchCollisionEnvironment collisionEnvironment = (CCCPMMatchCollisionEnvironment)_Msg;
            if ( collisionEnvironment != null )
            {
                // Destructible environment gets the host's HP and damage values. Interactive
                // environment gets the index of a new object, so spawned objects match across
                // peers. Any other collision type is ignored.
                if ( collisionEnvironment.m_collisionType == EnvironmentCollisionType.EnvironmentDestructible )
                {
                    if ( CCCGlobals.bGeneralShowDebugInfos )
                    {
                        CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchCollisionEnvironment", CDralaviaLogType.MATCH );
                    }
                    Vector2 collisionPosition = new Vector2( collisionEnvironment.m_fXCollisionPosition, collisionEnvironment.m_fYCollisionPosition );
                    Vector2 ammoDirection = new Vector2( collisionEnvironment.m_fXAmmoDirection, collisionEnvironment.m_fYAmmoDirection );
                    CollisionEnvironmentReply( collisionEnvironment.m_movableObjectIdx, collisionPosition, true, collisionEnvironment.m_PlayerType, collisionEnvironment.m_environmentIdx, collisionEnvironment.m_environmentHp, collisionEnvironment.m_damage, ammoDirection );
                }
                else if ( collisionEnvironment.m_collisionType == EnvironmentCollisionType.EnvironmentInteractive )
                {
                    if ( CCCGlobals.bGeneralShowDebugInfos )
                    {
                        CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchCollisionEnvironment (Interactive)", CDralaviaLogType.MATCH );
                    }
                    Vector2 collisionPosition = new Vector2( collisionEnvironment.m_fXCollisionPosition, collisionEnvironment.m_fYCollisionPosition );
                    CollisionEnvironmentInteractive( collisionEnvironment.m_environmentType, collisionEnvironment.m_environmentIdx, collisionEnvironment.m_PlayerType, collisionPosition, collisionEnvironment.m_newObjectIdx );
                }
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchCollisionEnvReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -110 )
        {
            CCCPMMatchBuffInit buffInit = (CCCPMMatchBuffInit)_Msg;
            if ( buffInit != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchBuffInit", CDralaviaLogType.MATCH );
                }

                PlayerType playerType = GetPlayerType( buffInit.m_PlayerId );
                if ( ControllersDict == null )
                {
                    CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But ControllersDict is Null" );
                    return;
                }

                if ( ControllersDict.ContainsKey( playerType ) )
                {
                    Vector2 buffPosition = new Vector2( buffInit.m_fXCollisionPosition, buffInit.m_fYCollisionPosition );
                    // A slot index of 0 or more for the local player activates that slot on the
                    // local weapon controller. Every other case, including all buffs of the other
                    // player and box buffs sent with -1, is activated by buff name.
                    if ( playerType == m_LocalPlayerType && buffInit.m_buffIdx >= 0 )
                    {
                        ( ControllersDict[playerType] as CCCWeaponController ).ActivateBuff( buffInit.m_buffIdx, buffInit.m_iMovableObjectIdx, buffPosition, buffInit.m_weaponIdx );
                    }
                    else
                    {
                        ActivateGeneralBuff( buffInit.m_PlayerId, buffInit.m_buffName, buffInit.m_iMovableObjectIdx, buffPosition, buffInit.m_weaponIdx );
                    }
                }
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchBuffInitReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -107 )
        {
            // Within plugin 102 type -107 is read as an ammo special function, while from other
            // plugins the same type is the user info reply handled above. The movable object ids
            // come from the sender, so the created objects share their indices across peers.
            CCCPMMatchAmmoSpecialFunctionInit ammoSpecialFunctionInit = (CCCPMMatchAmmoSpecialFunctionInit)_Msg;
            if ( ammoSpecialFunctionInit != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchAmmoSpecialFunctionInit", CDralaviaLogType.MATCH );
                }
                Vector3 tabPosition = new Vector3( ammoSpecialFunctionInit.m_fXTabPosition, ammoSpecialFunctionInit.m_fYTabPosition, 0 );
                ActivateAmmoSpecialFunction( ammoSpecialFunctionInit.m_PlayerId, ammoSpecialFunctionInit.m_ammoIdx, tabPosition, ammoSpecialFunctionInit.m_iMovableObjectIds );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchAmmoSpecialFunctionInitReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -114 )
        {
            // The host's fight record replaces the local one before SetMatchFinished, because a
            // sync client has no fight data of its own and the rewards are read from m_Fight
            // there.
            CCCPMMatchFinished matchFinished = (CCCPMMatchFinished)_Msg;
            if ( matchFinished != null )
            {
                if ( CCCGlobals.bGeneralShowDebugInfos )
                {
                    CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchFinished", CDralaviaLogType.MATCH );
                }
                m_Fight = matchFinished.m_Fight;
                SetMatchFinished( (PlayerType)matchFinished.m_Loser );
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchFinishedReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -94 )
        {
            if ( CCCGlobals.bGeneralShowDebugInfos )
            {
                CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchFortressExchangeRequest" );
            }

            // Answers an exchange request by sending the local fortress, the player components,
            // vanity items, name and level. Without a local configuration nothing is sent, and the
            // requester asks again after 5 s.
            if ( m_localPlayerConfiguration != null && CCCMemoryDB.PlayerComponents != null && CGameManager.Instance != null && CGameManager.Instance.LocalPlayer != null )
            {
                CCCPMMatchFortressExchange fortressExchange = new CCCPMMatchFortressExchange();
                fortressExchange.m_Fortress = m_localPlayerConfiguration;
                fortressExchange.m_PlayerComponents = CCCMemoryDB.PlayerComponents.ToArray();
                fortressExchange.m_VanityItems = m_localPlayerConfiguration.VanityItems;
                fortressExchange.m_PlayerName = CGameManager.Instance.LocalPlayerName;
                fortressExchange.m_PlayerLevel = CGameManager.Instance.LocalPlayer.Level;
                fortressExchange.Send();
            }
            else
            {
                CDralaviaDebug.LogError( "Send MatchFortressExchange: Error" );
            }
        }
        else if ( _Msg.m_Type == -93 )
        {
            if ( CCCGlobals.bGeneralShowDebugInfos )
            {
                CDralaviaDebug.Log( "CCCMatchManager: CCCPMMatchFortressExchange", CDralaviaLogType.MATCH );
            }

            // The first received exchange builds the enemy fortress, and later ones are ignored,
            // since the requests repeat every 5 s until one arrives.
            if ( OtherPlayerFortress != null )
            {
                CDralaviaDebug.Log( "Received Msg: " + _Msg.ToString() + " But OtherPlayerFortress already set" );
                return;
            }

            if ( CCCFortressConfigurationManager.Instance == null )
            {
                CDralaviaDebug.Log( "Received Msg: " + _Msg.ToString() + " But FortressConfigurationManager is null" );
                return;
            }

            CCCPMMatchFortressExchange fortressExchange = (CCCPMMatchFortressExchange)_Msg;
            if ( fortressExchange != null && OtherPlayerFortress == null )
            {
                // The fortress is decoded with the sender's player components, then placed in the
                // slot the local player does not hold.
                CCCFullComponent fullComponent = CCCFortressConfigurationManager.Instance.FromBytes( fortressExchange.m_Fortress.Components, fortressExchange.m_PlayerComponents );
                CreateFortress( fullComponent, null, fortressExchange.m_VanityItems, fortressExchange.m_Fortress.Name, LocalPlayerType != PlayerType.CAN1 ? PlayerType.CAN1 : PlayerType.CAN2, FortressType.EnemyPlayer );
                m_EnemyName = fortressExchange.m_PlayerName;
                m_EnemyLevel = fortressExchange.m_PlayerLevel;
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchFortressExchangeReply is Null" );
            }
        }
        else if ( _Msg.m_Type == -80 )
        {
            // Turns the other player's weapon smoothly to the sent angle. Indices at or beyond the
            // weapon count are ignored.
            CCCPMMatchWeaponAngleChanged weaponAngleChanged = (CCCPMMatchWeaponAngleChanged)_Msg;
            if ( weaponAngleChanged != null )
            {
                if ( m_OtherPlayerController.Weapons.Length > weaponAngleChanged.m_iWeaponId )
                {
                    m_OtherPlayerController.Weapons[weaponAngleChanged.m_iWeaponId].SetAngleSmooth( weaponAngleChanged.m_fShotAngle );
                }
            }
            else
            {
                CDralaviaDebug.LogError( "Received Msg: " + _Msg.ToString() + " But MatchWeaponAngleChangedReply is Null" );
            }
        }
    }

    /// <summary>
    /// Callback for the remote fetch in OnAddManager. A failure code of 0 means success: the local
    /// fortress is built and sent to the opponent at once. Any other code only logs an error.
    /// </summary>
    private void FortressExchangeDelegate( byte failureCode, CCCBaseFortressConfiguration config )
    {
        if ( failureCode == 0 )
        {
            CreateFortress( config, LocalPlayerType );

            CCCPMMatchFortressExchange fortressExchange = new CCCPMMatchFortressExchange();
            fortressExchange.m_Fortress = m_localPlayerConfiguration;
            fortressExchange.m_PlayerComponents = CCCMemoryDB.PlayerComponents.ToArray();
            fortressExchange.m_VanityItems = m_localPlayerConfiguration.VanityItems;
            fortressExchange.m_PlayerName = CGameManager.Instance.LocalPlayerName;
            fortressExchange.m_PlayerLevel = CGameManager.Instance.LocalPlayer.Level;
            fortressExchange.Send();
        }
        else
        {
            CDralaviaDebug.LogError( "Did not found a valid fortress configuration for local player for sync match." );
        }
    }

    /// <summary>
    /// The local slot gives the local player's id; any other slot gives the id of the first entry
    /// in OtherPlayers, or -1 when that list is null or empty.
    /// </summary>
    public int GetPlayerId( PlayerType _PlayerType )
    {
        if ( m_LocalPlayerType == _PlayerType )
        {
            return CGameManager.Instance.LocalPlayer.Id;
        }

        if ( CGameManager.Instance.OtherPlayers != null )
        {
            foreach ( CCCBasePlayer player in CGameManager.Instance.OtherPlayers )
            {
                return player.Id;
            }
        }

        return -1;
    }

    /// <summary>
    /// Only an exact match with the local player's id gives the local slot. Every other id,
    /// including unknown ones, maps to the other slot.
    /// </summary>
    public PlayerType GetPlayerType( int _PlayerId )
    {
        if ( CGameManager.Instance != null && CGameManager.Instance.LocalPlayer.Id == _PlayerId )
        {
            return m_LocalPlayerType;
        }

        return m_OtherPlayerType;
    }

    // Match management
    private void StopIntroAnimation()
    {
        // scene intro animations
        if ( ( CSceneManager.Instance.SceneControl != null ) && ( CSceneManager.Instance.SceneControl.IntroAnimations != null ) )
        {
			// Stops each scene intro animation; OnAddManager calls this during setup, before the
			// intro camera is allowed to start.
			foreach (Animation anim in CSceneManager.Instance.SceneControl.IntroAnimations) {
				anim.Stop();
            }
        }
    }
    /// <summary>
    /// Limits GetRandomWind: with RIGHT the lower bound is set to 0, with LEFT the upper bound, so
    /// the wind never turns against that direction.
    /// </summary>
    private WindDirection m_windDirection;

    /// <summary>
    /// Hides the loading screen over 0.8 s and plays every scene intro animation.
    /// </summary>
    private void StartIntroAnimation()
    {
		CCCLoadingScreenManager.HideScreen( 0.8f );

        // scene intro animations
        if ( ( CSceneManager.Instance.SceneControl != null ) && ( CSceneManager.Instance.SceneControl.IntroAnimations != null ) )
        {
			foreach (Animation anim in CSceneManager.Instance.SceneControl.IntroAnimations) {
                anim.Play();
            }
        }        
    }

    /// <summary>
    /// Begins the camera intro at the enemy fortress: a CAN1 player looks at the position of player
    /// 2 and a CAN2 player at that of player 1. It also hides the loading screen at once and shows
    /// the match GUI.
    /// </summary>
    private void StartIntroCamera()
    {
        m_bMatchCameraIntro = true;

        if ( LocalPlayerType == PlayerType.CAN1 )
        {
            CCamera2DMatch.Instance.SetCameraPosition( m_vCameraFortressPosPlayer2 );
        }
            else
        {
            CCamera2DMatch.Instance.SetCameraPosition( m_vCameraFortressPosPlayer1 );
        }
        // hide loading screen ( fading )
        CCCLoadingScreenManager.HideScreen(0);

        // enemy icon showup
        if ( m_GuiMatch != null )
        {
            m_GuiMatch.GuiReady = true;
        }
    }

    /// <summary>
    /// Advances the intro timers by CUtils.DeltaTime. Once the tracking timer is at 0.5 s or below,
    /// the show-enemy timer runs and the enemy's animation starts. When that timer reaches zero,
    /// SetIntroFinished starts the tracking shot back.
    /// </summary>
    private void UpdateIntroCamera()
    {
        if ( !m_bMatchCameraIntro )
        {
            return;
        }

        if ( this.MatchStart )
        {
            return;
        }

        // Keeps decreasing below zero, so the show-enemy branch stays active for the rest of the
        // intro.
        m_fMatchCameraIntroTrackingShotToEnemyTimer -= CUtils.DeltaTime;
        if ( m_fMatchCameraIntroTrackingShotToEnemyTimer <= 0.5f )
        {
            m_fMatchCameraIntroShowEnemyTimer -= CUtils.DeltaTime;

            // The enemy animation starts once and sets the flag only when a controller exists;
            // until then the sound call is repeated on each frame that reaches this branch.
            if ( !m_bIntroWookaAnimationStart )
            {
				CCCController wookaEnemy = GetController(m_OtherPlayerType);
				if (wookaEnemy != null) {
					wookaEnemy.StartWookaAnimation(new string[]{"won", "hit", "lost"}, true);

					m_bIntroWookaAnimationStart = true;
				}

				if(CAudioManager.Instance != null)
				{
					CAudioManager.Instance.PlayVariant("sph_wooka_enemyhit", PlayType.GUI, 0.0f);
				}
            }
        }

        // Called on every frame from the moment the timer reaches zero until OnUpdateManager sees
        // it below zero and sets MatchReady.
        if ( m_fMatchCameraIntroShowEnemyTimer <= 0.0f )
        {
            SetIntroFinished();
        }
    }

	/// <summary>
	/// Stops the enemy's intro animation from being restarted on each frame of the show-enemy
	/// phase.
	/// </summary>
	private bool m_bIntroWookaAnimationStart;

    /// <summary>
    /// Ends the intro: a tracking shot runs from the enemy to the local player's shooting start
    /// position, and the enemy animation is reset.
    /// </summary>
    private void SetIntroFinished()
    {
		int fieldid = -1;
		if (CGameManager.Instance.CurrentMatchAgainstField != null) {
			fieldid = CGameManager.Instance.CurrentMatchAgainstField.FieldId;
		}
        // now start the tracking animations
        Vector2 StartPos = this.GetFollowBulletStartPos( LocalPlayerType );
		// The tracking shot starts at the local player's bullet start position, so the camera ends
		// at the local fortress when the countdown begins.
		CCamera2DMatch.Instance.StartTrackingShot( StartPos, 8.0f, true, 0.2f, 0.2f, 140.0f, false );
		if (m_OtherPlayerController != null) {
			m_OtherPlayerController.ResetWookaAnimation();
		}

    }

    // Match control
    private void UpdateCountdown()
    {
        // Decreases at twice real time and passes the value on for display. From 3 it reaches 0
        // after about 1.5 s.
        m_fCountdownValue -= Time.deltaTime * 2;

        m_MatchStatusOutput.UpdateCountdown( m_fCountdownValue );

        // On reaching zero, the property setter sends the match start request and energy is
        // deducted once. If energy was already taken or a refund was recorded after an enemy
        // abort, only a log line is written.
        if ( m_fCountdownValue <= 0 )
        {
            this.RunCountdown = false;

            CCCTutorialManager.ActivateTrigger( "#START_MATCH#");

            if ( m_bReducedEnergy == false && m_bReCreditEnergy == false )
            {
                CCCEnergyManager.Instance.ReduceEnergyBattle();
                m_bReducedEnergy = true;
                CDralaviaDebug.Log("Match Start! Reduce energy" );
            } 
            else 
            {
                CDralaviaDebug.Log("Match Start! No Reduce" );
            }
        }
    }

    /// <summary>
    /// Creates the list again if it is null, so registration works at any time.
    /// </summary>
    public void AddMatchEffectEndExplosionObjects( UnityEngine.GameObject _explosion )
    {
        if ( m_MatchEffectEndExplosionEffects == null )
        {
            m_MatchEffectEndExplosionEffects = new List<GameObject>();
        }

        m_MatchEffectEndExplosionEffects.Add( _explosion );
    }

	/// <summary>
	/// Runs after the match has finished. It waits until no destroyed component of the loser is
	/// still active, then for m_MatchEndTimer (2 s), and finally opens the result screen.
	/// </summary>
	private void UpdateMatchEffectEnd(float aTimeElapsed)
	{
		// Wait after end of match
		if(MatchFinished == false || m_Fight == null || MatchEffectEnd)
		{
			return;
		}
		
		if(m_bMatchEndEffect == false)
		{
			PlayerType playerType = GetPlayerType(m_Fight.LoserId);
			CCCController controller = GetController(playerType);
			bool canStartEffect = true;			
			// A destroyed component that is still active is taken to be in its destruction
			// sequence, and the timer does not start until none is left. Without a controller for
			// the loser the wait is skipped.
			if(controller != null)
			{
				foreach(CCCMatchComponent component in controller.Components)
				{
					if(component.ComponentStatus == ComponentStatus.DESTROYED && component.CompActive)
					{
						canStartEffect = false;
					}
				}
			}
			if(canStartEffect)
			{
				// Counts down by the frame time passed in; the explosion list is cleared only
				// after the full 2 s.
				if(m_MatchEndTimer > 0)
				{
					m_MatchEndTimer -= aTimeElapsed;
				}
				else
				{
					m_MatchEffectEndExplosionEffects.Clear();
					m_bMatchEndEffect = true;
				}				
			}
		}

		// wait for fading menu and switch then to result screen
		if(m_bMatchEndEffect == true
		&&   CLogicManager.Instance.GetLogic<CCCMenuGameResults>("CCCMenuGameResults") == null)
		{
            // Hides the white flag text before switching to the results, unless the results menu
            // is already open.
            if (m_WhiteFlagText != null)
            {
                m_WhiteFlagText.GetComponent<Renderer>().enabled = false;
            }

			// The result screen is reached only when the CCCMenuGameResults logic is not open yet,
			// so it is not opened twice.
			CCCGuiMatch.TriggerEndGameAndGoToResult(m_Fight);
		}
	}

	/// <summary>
	/// Records that the enemy left. If energy was already deducted and not yet refunded, it is
	/// given back once. In every case m_bReCreditEnergy stops any later deduction at the countdown
	/// end or in OnRemoveManager.
	/// </summary>
	public void MatchAbortByEnemy()
	{
		if (m_bReCreditEnergy || !m_bReducedEnergy)
		{
            m_bReCreditEnergy = true;
			CDralaviaDebug.Log("Enemy quit! No raise!");

		}
		else
		{
            CDralaviaDebug.LogWarning("Enemy quit! Energy refunded!");
            if (CCCEnergyManager.Instance != null)
            {
                CCCEnergyManager.Instance.RaiseEnergy();
            }
			m_bReCreditEnergy = true;
		}	 
	}

	/// <summary>
	/// Ends the match without a loser, so no fight result or rewards are computed.
	/// </summary>
	public void MatchAbort()
	{
		SetMatchFinished();

		// The complement operator sets every dirty bit except the listed fortress, component,
		// rating, system and talent bits.
		CCCMemoryDB.Dirty |= ~(DirtyFlags.FORTRESSES | DirtyFlags.FORTRESS | DirtyFlags.MEDIUM_COMPONENTS | DirtyFlags.FORTRESS_RATING | DirtyFlags.SYSTEM | DirtyFlags.TALENTS);
	}

	/// <summary>
	/// Stops play once: it hides the aiming aids, deletes all ammo, marks the match finished, stops
	/// the match GUI, removes the leave popup and turns off scrolling and zoom. Later calls do
	/// nothing.
	/// </summary>
	public void SetMatchFinished() {
        if (!MatchFinished)
        {
            HideAimingHandle();
            HideBallisticPath();
            HideLastBallisticPath();

            // Delete all movable objects from each player when match is finished
            DeleteAllPlayersMovableObjects();

            // Set after the ammo has been deleted, so anything that checks MatchFinished during
            // that deletion still sees a running match.
            m_bMatchFinished = true;

            if (m_LocalPlayerController != null)
            {
                m_LocalPlayerController.DeactivateGuiElements();
            }

            if (m_GuiMatch == null)
            {
                m_GuiMatch = CLogicManager.Instance.GetLogic<CCCGuiMatch>();
            }
            if (m_GuiMatch != null)
            {
                // Stops the match GUI updates; without a GUI only an error is logged.
                m_GuiMatch.m_bUpdate = false;
            }
            else
            {
                CDralaviaDebug.LogError("CCCMatchManager: GuiMatch null");
            }

            RemoveLeaveMatchPopup(m_GuiMatch);

            // Disable scrolling and zoom
            CInputManager.Instance.EnableScrolling = false;
            CInputManager.Instance.EnableZoom = false;
        }
	}

    /// <summary>
    /// Deletes the ammo of both slots.
    /// </summary>
    public void DeleteAllPlayersMovableObjects()
    {
        DeleteAllPlayerMovableObjects(PlayerType.CAN1);
        DeleteAllPlayerMovableObjects(PlayerType.CAN2);
    }

    /// <summary>
    /// Deletes every movable object of exact type CCCAmmo that belongs to the given slot. The keys
    /// are collected first and the objects deleted in a second pass, so the dictionary is not
    /// changed while it is enumerated.
    /// </summary>
    public void DeleteAllPlayerMovableObjects(PlayerType _PlayerType)
    {
        // Collect and delete ammos in separated loops to avoid modifying the collection while iterating
        List<int> temporalObjectKeys = new List<int>();

        // Add ammo obtained by player
        if (MovableObjects != null &&
            MovableObjects.Count > 0)
        {
            foreach (int key in MovableObjects.Keys)
            {
                // GetType() is compared for equality, so objects of a subclass of CCCAmmo are not
                // matched.
                if (MovableObjects[key].GetType() == typeof(CCCAmmo) && ((CCCAmmo)MovableObjects[key]).PlayerType == _PlayerType)
                {
                    temporalObjectKeys.Add(key);
                }
            }
        }

        foreach (int key in temporalObjectKeys)
        {
            DeleteMovableObject(key);
        }
    }

    /// <summary>
    /// Ends the match with a known loser. It stops play, shows a white flag, points the camera at
    /// the loser's fortress and plays the win or loss effects. It also credits the local player
    /// with the XP, coins and honour that SetFightEnd put into m_Fight, then informs achievements,
    /// tutorial, data sync and the game manager.
    /// </summary>
    public void SetMatchFinished( PlayerType _Loser )
	{	
		if(!MatchFinished)
		{
            SetMatchFinished();

			GameObject whiteFlag;
            // The flag sits 20 units above and 50 nearer the camera than the loser's fortress, and
            // only when the loser's controller reports components.
            if (GetController(_Loser).CheckForComponents())
            {
                whiteFlag = CGameManager.InitWhiteFlag(GetController(_Loser).PlayerFortress.transform.position + new Vector3(0, 20, -50));
                m_WhiteFlagText = whiteFlag.GetComponentInChildren<tk2dTextMesh>();
            }

			// The camera goes to the fortress position of the losing slot.
			if (_Loser == PlayerType.CAN1) {
				CCamera2DMatch.Instance.StartTrackingShot(m_vCameraFortressPosPlayer1, 5f, 0.4f, 0.2f);

			} else {
				CCamera2DMatch.Instance.StartTrackingShot(m_vCameraFortressPosPlayer2, 5f, 0.4f, 0.2f);
			}
			
            // The winner is simply the other slot; the same rule is used in SetFightEnd.
            if (_Loser == PlayerType.CAN1)
            {
                m_Winner = PlayerType.CAN2;
            }
            else
            {
                m_Winner = PlayerType.CAN1;
            }
            // Only the winner's animation plays; the sounds depend on whether the local player
            // won, and the match sound fades out over 1 s.
            CCCController winnerController = GetController(m_Winner);
            if ( winnerController != null )
            {
                winnerController.StartWookaAnimation("won", true);

                if ( CAudioManager.Instance != null )
                {
                    if ( m_Winner == LocalPlayerType )
                    {
                        CAudioManager.Instance.PlayVariant("sph_wooka_playerwin", PlayType.GUI, 0.0f );
                        CAudioManager.Instance.Play( "sfx_gui_battle_won", PlayType.GUI, 0.5f );
                    }
                    else
                    {
                        CAudioManager.Instance.Play( "sfx_gui_battle_lost", PlayType.GUI, 0.5f );
                    }

                    CAudioManager.Instance.FadeOutAndDestroyGameObject( CCCLogicMatch.soundname, 1f );
                }
            }

			// calculate xp value
			if ( m_LocalPlayerType != _Loser )
			{
                // Local player won: AddXp returns the XP actually granted, and that value is
                // written back into the fight record. The winner's coins, the reward report and
                // the fortress AP and HP of both sides are stored, with the local fortress as the
                // winner's.
                m_Fight.WinnerXp = CGameManager.Instance.AddXp( m_Fight.WinnerXp );
                
                // add IngameCoins to local player
                CGameManager.Instance.IngameCoins += m_Fight.WinnerVc;
                CGameManager.Instance.PremiumCoins += m_Fight.WinnerRc;

                if ( CCCKPIManager.Instance != null)
                {
                    CCCKPIManager.Instance.AddFightReward(CGameManager.Instance.LocalPlayer, m_Fight.WinnerRc, m_Fight.WinnerVc);
                }

                // set winners fortress data
                m_Fight.WinnerFortressAp = CCCFortressConfigurationManager.Instance.GetTotalAp( m_LocalPlayerFullComponent );
                m_Fight.WinnerFortressHp = CCCFortressConfigurationManager.Instance.GetTotalHp( m_LocalPlayerFullComponent );
                m_Fight.LoserFortressAp = CCCFortressConfigurationManager.Instance.GetTotalAp( m_OtherPlayerFullComponent );
                m_Fight.LoserFortressHp = CCCFortressConfigurationManager.Instance.GetTotalHp( m_OtherPlayerFullComponent );
			}
			else
			{							
				// Local player lost: the same steps with the loser's values, and the other
				// fortress counts as the winner's.
				m_Fight.LoserXp = CGameManager.Instance.AddXp( m_Fight.LoserXp );
				
				// add IngameCoins to local player
				CGameManager.Instance.IngameCoins += m_Fight.LoserVc;
                CGameManager.Instance.PremiumCoins += m_Fight.LoserRc;

                if ( CCCKPIManager.Instance != null)
                {
                    CCCKPIManager.Instance.AddFightReward(CGameManager.Instance.LocalPlayer, m_Fight.LoserRc, m_Fight.LoserVc);
                }

                // set winners fortress data
                m_Fight.WinnerFortressAp = CCCFortressConfigurationManager.Instance.GetTotalAp( m_OtherPlayerFullComponent );
                m_Fight.WinnerFortressHp = CCCFortressConfigurationManager.Instance.GetTotalHp( m_OtherPlayerFullComponent );
                m_Fight.LoserFortressAp = CCCFortressConfigurationManager.Instance.GetTotalAp( m_LocalPlayerFullComponent );
                m_Fight.LoserFortressHp = CCCFortressConfigurationManager.Instance.GetTotalHp( m_LocalPlayerFullComponent );
			}

            // Passes the achievement flags of this fight, then clears them so they are not counted
            // again.
            if ( CCCAchievementManager.Instance != null )
            {
                CCCAchievementManager.Instance.OnNewFight( m_Fight, m_repairedDuringFight, m_usedSpecialAmmo );
                m_usedSpecialAmmo = false;
                m_repairedDuringFight = false;


            }

			// Compares with the local player's id, so in an AI match, where WinnerId may be -1,
			// the loss trigger fires unless the local player won.
			if (m_Fight.WinnerId == CGameManager.Instance.LocalPlayer.Id) {
				CCCTutorialManager.ActivateTrigger( "#FightWon#");
			} else {
				CCCTutorialManager.ActivateTrigger( "#FightLost#");
			}
			
			// add honour
			CGameManager.Instance.LocalPlayer.Honour += (m_LocalPlayerType == _Loser ? m_Fight.LoserHonour : m_Fight.WinnerHonour);

            // A server sync is forced on the next frame, after the local XP, coins and honour have
            // changed.
            if ( CCCDataManager.Instance != null )
            {
                CCCDataManager.Instance.ForceSyncWithServerNextFrame();
            }
			
			// reload leaderboard
			if (CCCLeaderBoardManager.Instance != null)
			{
				CCCLeaderBoardManager.Instance.ResetBoardTimers();
			}

			// As in MatchAbort, this sets every dirty bit except the listed ones, and coins are
			// marked separately after the game manager has been told the result.
			CCCMemoryDB.Dirty |= ~(DirtyFlags.FORTRESSES | DirtyFlags.FORTRESS | DirtyFlags.MEDIUM_COMPONENTS | DirtyFlags.FORTRESS_RATING | DirtyFlags.SYSTEM | DirtyFlags.TALENTS);

            // The first argument is true when the local player won.
            CGameManager.Instance.MatchFinished( ( _Loser != m_LocalPlayerType ), m_Fight);

			CCCMemoryDB.Dirty |= DirtyFlags.COINS;
		}
	}

    /// <summary>
    /// Shorthand for removing the popup without a GUI argument.
    /// </summary>
    private void RemoveLeaveMatchPopup()
    {
        RemoveLeaveMatchPopup(null);
    }

    /// <summary>
    /// Removes the leave-match popup, if one is open, by its identifier.
    /// </summary>
    private void RemoveLeaveMatchPopup( CCCGuiMatch guiMatch )
    {        
        // remove the leave match popup
        string identifier = CCCGuiMatch.m_sLeaveMatchIdentifier;
        CCCPopupRequester requester = CLogicManager.Instance.GetLogicByIdentifier<CCCPopupRequester>( identifier );
        if ( requester != null )
        {
            CLogicManager.Instance.RemoveLogic( requester );

            // When the game was paused at time scale 0, removing the popup sets time back to
            // normal, so the end sequence keeps running.
            if ( Time.timeScale == 0.0f )
            {
                Time.timeScale = 1.0f;
            }
        }
    }

    /// <summary>
    /// While the camera follows the local player's last bullet, weapon selection is blocked and
    /// false is returned; otherwise the base class decides.
    /// </summary>
    protected override bool UpdateWeaponSelection()
    {
		if (FollowBulletActive) {
			CCCWeaponController weaponController = (ControllersDict[LocalPlayerType] as CCCWeaponController);
			if (weaponController.LastBullet) {
				return false;
			}
		}

        return base.UpdateWeaponSelection();
    }

    private bool CreateControllerGuiElements(PlayerType _playerType)
    {
		return true;
    }

    /// <summary>
    /// Building a fortress that the base class rejects ends the match through MatchAbort, without a
    /// winner.
    /// </summary>
    public override bool CreateFortress( CCCBaseFortressConfiguration _config, PlayerType playerType )
    {
        if( base.CreateFortress( _config, playerType ) == true )
        {
            return true;
        }

        this.MatchAbort();
        return false;
    }

    /// <summary>
    /// Records a component destruction credited to the given slot. The first call with fight data
    /// also stores who destroyed first. Without fight data (sync client) nothing is recorded, and a
    /// missing dictionary entry or a null component is logged as an error.
    /// </summary>
    public void AddDestruction( PlayerType _playerType, CCCBaseComponent component )
    {
        if ( m_Fight == null )
        {
            return;
        }

        // FirstDestructionPlayerId starts at -1 in InitFightData, so only the first destruction
        // sets it. For the other slot it stays -1 when no OtherPlayer exists, as in AI matches.
        if ( m_Fight.FirstDestructionPlayerId < 0 )
        {
            if ( _playerType == m_LocalPlayerType )
            {
                m_Fight.FirstDestructionPlayerId = CGameManager.Instance.LocalPlayer.Id;
            }
            else if ( CGameManager.Instance.OtherPlayer != null )
            {
                m_Fight.FirstDestructionPlayerId = CGameManager.Instance.OtherPlayer.Id;
            }
        }
        if ((m_FightPlayerTotalDestructions != null) && (m_FightPlayerTotalDestructions.ContainsKey(_playerType)))
        {
            m_FightPlayerTotalDestructions[_playerType] = m_FightPlayerTotalDestructions[_playerType] + 1;
        }
        else
        {
            CDralaviaDebug.LogError("AddDestruction (TotoalDestructions) Error");
        }

        if ((m_FightPlayerDestructions != null) && (m_FightPlayerDestructions.ContainsKey(_playerType)) && component != null)
        {
            m_FightPlayerDestructions[_playerType].Add( component );
        }
        else
        {
            CDralaviaDebug.LogError("AddDestruction (PlayerDestructions) Error");
        }
    }

    // Fight data: Shots
    /// <summary>
    /// Counts shots from a specific player as well as the total shot count of the fight.
    /// </summary>
    /// <param name="_playerType"></param>
    public void AddFightShotCount( PlayerType _playerType )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            // The guard above is true outside sync matches and for the sync host, the same peers
            // that own m_Fight, so a null check here only matters if the fight data was never
            // created.
            if ( m_Fight == null )
            {
                return;
            }

            if ((m_FightPlayerTotalShots == null) || (m_FightPlayerTotalShots.ContainsKey(_playerType) == false))
            {
                return;
            }

            // Adds one shot for the slot; SetFightEnd later derives missed shots from it.
            m_FightPlayerTotalShots[_playerType] = m_FightPlayerTotalShots[_playerType] + 1;
        }
    }
    /// <summary>
    /// Counts hits from a specific player as well as the total shot hits of the fight.
    /// </summary>
    /// <param name="_playerType"></param>
    public void AddFightShotHitCount( PlayerType _playerType )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            if (m_Fight == null)
            {
                return;
            }

            if ((m_FightPlayerTotalShotsHit == null) || (m_FightPlayerTotalShotsHit.ContainsKey(_playerType) == false))
            {
                return;
            }

            // Counts the hit for the slot, then tries to record the first hit, which
            // SetFightFirstHit accepts only once per fight.
            m_FightPlayerTotalShotsHit[_playerType] = m_FightPlayerTotalShotsHit[_playerType] + 1;

            SetFightFirstHit(_playerType);

            CCCTutorialManager.ActivateTrigger("#HIT_ENEMY#");
        }
    }

    /// <summary>
    /// Counts destructable environment hits from a specific player as well as the total destructable environment hits of the fight.
    /// </summary>
    /// <param name="_playerType"></param>
    public void AddFightHitComponentByEnvironmentCount( PlayerType _playerType )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            if ( m_Fight == null )
            {
                return;
            }

    		if ( ( m_FightPlayerTotalHitsByEnvironment == null) || ( m_FightPlayerTotalHitsByEnvironment.ContainsKey( _playerType ) == false ) )
    		{
    			return;
    		}
    		// These hits are rewarded with the XP_SHOT_HIT values in SetFightEnd, a second time
    		// next to the normal shot hits.
    		m_FightPlayerTotalHitsByEnvironment[_playerType] = m_FightPlayerTotalHitsByEnvironment[_playerType] + 1;
        }
    }

    /// <summary>
    /// Counts ammo hits from a specific player as well as the total ammo hits of the fight.
    /// </summary>
    /// <param name="_playerType"></param>
    public void AddFightHitAmmoCount( PlayerType _playerType )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            // Counts ammo-on-ammo hits. SetFightEnd subtracts them from missed shots, rewards them
            // and gives the HARAKIRI medal when more than zero.
            if ( m_Fight == null )
            {
                return;
            }

            if ( ( m_FightPlayerTotalAmmoHits == null) || ( m_FightPlayerTotalAmmoHits.ContainsKey( _playerType ) == false ) )
            {
                return;
            }

            m_FightPlayerTotalAmmoHits[_playerType] = m_FightPlayerTotalAmmoHits[_playerType] + 1;
        }
    }

    /// <summary>
    /// Counts environment hits from a specific player as well as the total environment hits of the fight.
    /// </summary>
    /// <param name="_playerType"></param>
    public void AddFightHitEnvironmentCount( PlayerType _playerType )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            if ( m_Fight == null )
            {
                return;
            }

            if ((m_FightPlayerTotalEnvironmentHits == null) || (m_FightPlayerTotalEnvironmentHits.ContainsKey(_playerType) == false))
            {
                return;
            }

            m_FightPlayerTotalEnvironmentHits[_playerType] = m_FightPlayerTotalEnvironmentHits[_playerType] + 1;

            // Counts the hit and fires the tutorial trigger; only peers with fight data reach the
            // trigger.
            CCCTutorialManager.ActivateTrigger( "#HIT_ENVIRONMENT#" );
        }
    }

    /// <summary>
    /// Counts environment destructions from a specific player as well as the total environment destructions of the fight.
    /// </summary>
    /// <param name="_playerType"></param>
    public void AddFightHitEnvironmentDestructionCount( PlayerType _playerType )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            // Counts destroyed environment pieces; SetFightEnd rewards them with the
            // XP_ENVIRONMENT_DESTROYED values.
            if ( m_Fight == null )
            {
                return;
            }

            if ((m_FightPlayerTotalEnvironmentDestructions == null) || (m_FightPlayerTotalEnvironmentDestructions.ContainsKey(_playerType) == false))
            {
                return;
            }

            m_FightPlayerTotalEnvironmentDestructions[_playerType] = m_FightPlayerTotalEnvironmentDestructions[_playerType] + 1;
        }
    }

    /// <summary>
    /// Counts interactive environment hits by type: BonusAppears and ObjectFliesAway each have
    /// their own counter, and other types are not counted.
    /// </summary>
    public void AddFightHitBonusObjectCount( PlayerType _playerType, EnvironmentInteractiveType _type )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            if ( m_Fight == null )
            {
                return;
            }

            // increase bonus object count
            if ( _type == EnvironmentInteractiveType.BonusAppears )
            {
                if ((m_FightPlayerTotalBonusObjects == null) || (m_FightPlayerTotalBonusObjects.ContainsKey(_playerType) == false))
                {
                    return;
                }

                m_FightPlayerTotalBonusObjects[_playerType] = m_FightPlayerTotalBonusObjects[_playerType] + 1;

                return;
            }

            // increase fly away object count
            if ( _type == EnvironmentInteractiveType.ObjectFliesAway )
            {
                if ((m_FightPlayerTotalFlyAwayObjects == null) || (m_FightPlayerTotalFlyAwayObjects.ContainsKey(_playerType) == false))
                {
                    return;
                }

                m_FightPlayerTotalFlyAwayObjects[_playerType] = m_FightPlayerTotalFlyAwayObjects[_playerType] + 1;

                return;
            }
        }
    }

    /// <summary>
    /// Counts UFO destructions; SetFightEnd rewards them with the XP_UFO values.
    /// </summary>
    public void AddFightUfoDestructionCount( PlayerType _playerType )
    {
        // Sync modus: Only the match host collects these Fight values
        if (CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost))
        {

            if ( m_Fight == null )
            {
                return;
            }

            if ( ( m_FightPlayerTotalUfoDestructions == null) || ( m_FightPlayerTotalUfoDestructions.ContainsKey( _playerType ) == false ) )
            {
                return;
            }
            m_FightPlayerTotalUfoDestructions[_playerType] = m_FightPlayerTotalUfoDestructions[_playerType] + 1;
        }
    }

    /// <summary>
    /// Same as the Fight property; it is null on a sync client until the host's finished message
    /// arrives.
    /// </summary>
    public CCCBaseFight GetFight()
    {
        return m_Fight;
    }

    /// <summary>
    /// Handles a projectile hitting fortress components of _playerType. It counts the hit for the
    /// opposite slot, cuts damage on shields and shows the damage numbers. Then it either sends the
    /// result as sync host or, outside sync, applies it at once through CollisionReply.
    /// _damageValues is changed in place, so the caller's array ends up holding the reduced damage.
    /// </summary>
    public override void HostRequestCollision( PlayerType _playerType, CCCMatchComponent[] _components, int _movableObjectIdx, Vector2 _movableObjectPos, Vector2[] _collisionPositions, int[] _damageValues, AmmoCategory _ammoCategory )
    {
        // Missing arrays, or arrays of different length, are ignored; every later loop relies on
        // one damage value per component.
        if ( _components == null || _components.Length == 0 || _damageValues == null || _components.Length != _damageValues.Length )
        {
            return;
        }

        // A single null entry marks a hit without any component; it skips counting, shields and
        // hit text, and becomes index -1 below.
        bool noComponentHit = ( _components.Length == 1 && _components[0] == null );

        // count the hit for the shooting player
        if ( !noComponentHit )
        {
            // _playerType is the slot that was hit, so the hit counts for the other slot. Ammo
            // category NONE counts as a hit caused by the environment, not as a shot hit.
            if ( _ammoCategory != AmmoCategory.NONE )
            {
                if ( _playerType == PlayerType.CAN1 )
                {
                    AddFightShotHitCount( PlayerType.CAN2 );
                }
                else
                {
                    AddFightShotHitCount( PlayerType.CAN1 );
                }
            }
            else if ( _playerType == PlayerType.CAN1 )
            {
                AddFightHitComponentByEnvironmentCount( PlayerType.CAN2 );
            }
            else
            {
                AddFightHitComponentByEnvironmentCount( PlayerType.CAN1 );
            }
        }

        // shields
        if ( !noComponentHit )
        {
            for ( int i = 0; i < _components.Length; i++ )
            {
                // Starts at NONE, so while a shield buff is active, the category test below
                // matches only ammo that is itself NONE.
                AmmoCategory shieldCategory = AmmoCategory.NONE;
                if ( _components[i].ComponentFull.Category == ComponentCategory.SHIELD )
                {
                    // An active shield buff of the hit player against this ammo category makes the
                    // shield's own category irrelevant.
                    bool shieldBuffActive = ( CCCBuffManager.Instance != null && CCCBuffManager.Instance.IsActiveShieldBuff( _playerType, _ammoCategory ) );
                    if ( !shieldBuffActive )
                    {
                        shieldCategory = CGameManager.GetShieldCategory( _components[i].ComponentFull );
                    }

                    // The shield's own category equal to the ammo category reduces the damage by
                    // ShieldAbsorption; with 0.25, damage 100 becomes 75. An active shield buff
                    // without a category match sets the damage to 0.
                    if ( shieldBuffActive || shieldCategory == _ammoCategory )
                    {
                        if ( shieldCategory == _ammoCategory )
                        {
                            _damageValues[i] = (int)( _damageValues[i] * ( 1.0f - CCCGlobals.ShieldAbsorption ) );
                        }
                        else
                        {
                            _damageValues[i] = 0;
                        }

                        if ( CAudioManager.Instance != null )
                        {
                            if ( _ammoCategory == AmmoCategory.BULLET || _ammoCategory == AmmoCategory.CANNONBALL )
                            {
                                CAudioManager.Instance.Play( "sfx_wp_shield_bullet", PlayType.SFX );
                            }
                            else if ( _ammoCategory == AmmoCategory.FIRE )
                            {
                                CAudioManager.Instance.Play( "sfx_wp_shield_fire", PlayType.SFX );
                            }
                            else if ( _ammoCategory == AmmoCategory.PLASMA )
                            {
                                CAudioManager.Instance.Play( "sfx_wp_shield_plasma", PlayType.SFX );
                            }
                        }

                        CDralaviaDebug.Log( "Shield Buff/ Shield Mode: Damage " + _damageValues[i] );
                    }
                }

                // The damage number is shown only for hits on the other slot, so the local player
                // sees the damage they dealt.
                if ( LocalPlayerType != _playerType )
                {
                    this.ShowHitText( "-" + _damageValues[i], _collisionPositions[i] );
                }
            }
        }

        // Components are sent as their indices; -1 stands for a hit without a component.
        int[] componentIndices = new int[_components.Length];
        for ( int i = 0; i < componentIndices.Length; i++ )
        {
            if ( _components[i] != null )
            {
                componentIndices[i] = _components[i].CompIndex;
            }
            else
            {
                componentIndices[i] = -1;
            }
        }

        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                // The host sends the HP after damage, floored at 0, so that every peer sets the
                // same value instead of subtracting damage on its own. With HP 30 and damage 45
                // the sent HP is 0.
                int[] componentHps = new int[_components.Length];
                for ( int i = 0; i < componentHps.Length; i++ )
                {
                    if ( _components[i] != null )
                    {
                        componentHps[i] = _components[i].HpCurrent - _damageValues[i];
                        if ( componentHps[i] < 0 )
                        {
                            componentHps[i] = 0;
                        }
                    }
                    else
                    {
                        componentHps[i] = 0;
                    }
                }

                CCCMatchHostManager.Instance.SendHostCollision( _playerType, componentIndices, _movableObjectIdx, _movableObjectPos, _damageValues, componentHps );
            }

            // Every sync peer, host included, only hides the projectile here; the effects come
            // when the host's collision message is handled.
            HideMovableObject( _movableObjectIdx );
        }
        else
        {
            // Outside sync the reply is applied at once, without precomputed HP.
            CollisionReply( _playerType, componentIndices, _movableObjectIdx, _movableObjectPos, _damageValues );
        }
    }

    /// <summary>
    /// Handles a projectile hitting environment. _definedObj tells whether a destructible object
    /// was hit; only then are HP, the hit count and the XP number handled. The result is sent by
    /// the sync host, or applied directly outside sync.
    /// </summary>
    public override void HostRequestCollisionEnvironment( int _movableObjectIdx, Vector2 _collisionPosition, bool _definedObj, PlayerType _playerType, CCCEnvironmentDestructible _envObj, int _damage, Vector2 _ammoDirection )
    {
        // The HP after damage is floored at 0; it stays 0 when no defined object was hit.
        int envHp = 0;
        if ( _definedObj )
        {
            envHp = _envObj.HP - _damage;
            if ( envHp < 0 )
            {
                envHp = 0;
            }
        }

        if ( _definedObj )
        {
            if ( LocalPlayerType == _playerType )
            {
                ShowXPNumber( RewardType.XP_ENVIRONMENT_HIT, _collisionPosition );
            }
            AddFightHitEnvironmentCount( _playerType );
        }

        // The host sends either a plain collision or an environment collision with HP, damage and
        // ammo direction. Every sync peer hides the projectile and waits for the message.
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                if ( !_definedObj )
                {
                    CCCMatchHostManager.Instance.SendHostCollision( _movableObjectIdx, _collisionPosition );
                }
                else
                {
                    CCCMatchHostManager.Instance.SendHostCollisionEnvironment( _playerType, _envObj.Index, _movableObjectIdx, _collisionPosition, _damage, envHp, _ammoDirection );
                }
            }

            HideMovableObject( _movableObjectIdx );
        }
        else if ( !_definedObj )
        {
            // Undefined environment only removes the projectile.
            CollisionEnvironmentReply( _movableObjectIdx, _collisionPosition );
        }
        else
        {
            CollisionEnvironmentReply( _movableObjectIdx, _collisionPosition, _definedObj, _playerType, _envObj.Index, envHp, _damage, _ammoDirection );
        }
    }

    /// <summary>
    /// Handles a projectile hitting interactive environment. Except for ObjectFliesAway, the
    /// projectile itself also collides first. Then the host sends the interaction, or outside sync
    /// it is applied with the next free movable object index.
    /// </summary>
    public override void HostRequestCollisionEnvironmentInteractive( EnvironmentInteractiveType _type, int _envIdx, int _ammoIdx, PlayerType _ammoPlayerType, Vector2 _collisionPosition )
    {
        if ( _type != EnvironmentInteractiveType.ObjectFliesAway )
        {
            HostRequestCollisionAmmo( _ammoIdx, _collisionPosition );
        }

        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                CCCMatchHostManager.Instance.SendHostCollisionInteractiveEnvironment( _type, _envIdx, _ammoPlayerType, _collisionPosition );
            }
        }
        else
        {
            CollisionEnvironmentInteractive( _type, _envIdx, _ammoPlayerType, _collisionPosition, MovableObjectTotalIdx );
        }
    }

    /// <summary>
    /// A plain projectile collision: the sync host sends it and all sync peers hide the object;
    /// outside sync it is applied with collision type Standard and angle 0.
    /// </summary>
    public override void HostRequestCollisionAmmo( int _movableObjectIdx, Vector2 _collisionPosition )
    {
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                CCCMatchHostManager.Instance.SendHostCollision( _movableObjectIdx, _collisionPosition );
            }

            HideMovableObject( _movableObjectIdx );
        }
        else
        {
            CollisionAmmoReply( _movableObjectIdx, _collisionPosition, AmmoCollisionType.Standard, 0.0f );
        }
    }

    /// <summary>
    /// Handles two projectiles hitting each other. An unknown index of the first one is logged and
    /// ignored. Otherwise an ammo hit may be credited, the other projectile's trigger is set by
    /// hand, and both are removed on all peers through the host or directly.
    /// </summary>
    public override void HostRequestCollisionAmmoAmmo( int _movableObjectIdx, Vector2 _collisionPosition, CCCAmmo otherAmmo )
    {
        if ( !MovableObjects.ContainsKey( _movableObjectIdx ) )
        {
            CDralaviaDebug.LogError( "movable object key not exists!" );
            return;
        }

        // the older ammo gets the ammo hit
        CCCMovableObject movableObject = MovableObjects[_movableObjectIdx];
        // Only exact CCCAmmo objects can earn the ammo hit. It goes to the first projectile when
        // it has flown a shorter time than the other one and belongs to the other slot.
        if ( movableObject.GetType() == typeof( CCCAmmo ) )
        {
            CCCAmmo ammo = (CCCAmmo)movableObject;
            if ( ammo.TotalElapsedTime < otherAmmo.TotalElapsedTime && ammo.PlayerType != otherAmmo.PlayerType )
            {
                AddFightHitAmmoCount( ammo.PlayerType );
            }
        }

        // Set on every peer before the sync branch, so the other projectile's trigger fires
        // locally as well.
        otherAmmo.SetManualTriggerEvent();

        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                CCCMatchHostManager.Instance.SendHostCollisionAmmoAmmo( _movableObjectIdx, otherAmmo.MovableObjectIdx, _collisionPosition, AmmoCollisionType.AmmoCollision );
            }

            HideMovableObject( _movableObjectIdx );
            HideMovableObject( otherAmmo.MovableObjectIdx );
        }
        else
        {
            CollisionAmmoAmmoReply( _movableObjectIdx, otherAmmo.MovableObjectIdx, _collisionPosition, AmmoCollisionType.AmmoCollision );
        }
    }

    /// <summary>
    /// Handles a projectile hitting a shield. The sync host sends the collision type, with
    /// GlobalOffense shields using the offense type. Only Normal shields hide the projectile at
    /// once; with other shield types it stays visible until the host's message.
    /// </summary>
    public override void HostRequestCollisionAmmoShield( int _movableObjectIdx, Vector2 _collisionPosition, ShieldType _shieldType, float _collisionAngle )
    {
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                AmmoCollisionType collisionType = AmmoCollisionType.ShieldCollision;
                if ( _shieldType == ShieldType.GlobalOffense )
                {
                    collisionType = AmmoCollisionType.ShieldOffenseCollision;
                }
                CCCMatchHostManager.Instance.SendHostCollisionAmmo( _movableObjectIdx, _collisionPosition, collisionType, _collisionAngle );
            }

            if ( _shieldType == ShieldType.Normal )
            {
                HideMovableObject( _movableObjectIdx );
            }
        }
        else
        {
            CollisionAmmoShieldReply( _movableObjectIdx, _collisionPosition, _shieldType, _collisionAngle );
        }
    }

    /// <summary>
    /// Routes a support box pickup: the sync host sends it, a sync client does nothing here, and
    /// outside sync the pickup is applied at once.
    /// </summary>
    public void HostRequestCollisionSupportBox( int _movableObjectIdx, Vector2 _collisionPosition, int _playerId, string _buffName, int _weaponIdx )
    {
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                CCCMatchHostManager.Instance.SendHostCollisionSupportBox( _movableObjectIdx, _collisionPosition, _playerId, _buffName, _weaponIdx );
            }
        }
        else
        {
            CollisionSupportBoxReply( _movableObjectIdx, _collisionPosition, _playerId, _buffName, _weaponIdx );
        }
    }

    /// <summary>
    /// Applies a support box pickup: the named buff is activated with slot -1 (by name), the box
    /// object is deleted at the collision position and the reward sound plays.
    /// </summary>
    public void CollisionSupportBoxReply( int _collisionObjectIdx, Vector2 _collisionPosition, int _playerId, string _buffName, int _weaponIdx )
    {
        HostRequestActivateGeneralBuff( _playerId, _buffName, _weaponIdx, -1 );
        DeleteMovableObject( _collisionObjectIdx, _collisionPosition );

        if ( CAudioManager.Instance != null )
        {
            CAudioManager.Instance.Play( CCCGlobals.SoundGuiReward, PlayType.SFX );
        }
    }

    /// <summary>
    /// Activates a buff by name or by slot. In sync matches the request goes to the host manager
    /// when this peer hosts and is sent as a message otherwise. Outside sync the buff manager
    /// supplies the start position and the buff is activated at once.
    /// </summary>
    public override void HostRequestActivateGeneralBuff( int _playerId, string _buffName, int _weaponIdx, int _BuffSlotIdx )
    {
        // if sync match send buff activation for BuffSlotIdx = -1 (so -> it is useless now)
        // -> else send buff activation at buff slot idx
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            CCCPMMatchBuffInitRequest request = new CCCPMMatchBuffInitRequest();
            request.m_PlayerId = _playerId;
            request.m_buffIdx = _BuffSlotIdx;
            request.m_buffName = _buffName;
            request.m_weaponIdx = _weaponIdx;

            // The host feeds its own request into the host manager instead of sending it, since
            // host requests are routed through that manager.
            if ( ( MatchHost ) && ( CCCMatchHostManager.Instance != null ) )
            {
                CCCMatchHostManager.Instance.SendMatchBuffInit( request );
            }
            else
            {
                request.Send();
            }
        }
        else // if async or local match
        {
            // activate direct...
            if ( CCCBuffManager.Instance != null )
            {
                Vector2 buffPosition;
                // The start position comes from the buff manager and depends on the player and the
                // buff name.
                CCCBuffManager.Instance.GetBuffStartPosition( _playerId, _buffName, out buffPosition );
                // New buff objects use the next movable object index, except buffs whose name
                // contains "meteor" in any case, which take their index from the buff manager.
                int movableObjectIdx = MovableObjectTotalIdx;
                if(_buffName.ToLower().Contains("meteor"))
                {
                    movableObjectIdx = CCCBuffManager.Instance.GetMeteorMovableIndex();
                }
                
                // to support old buff system add "_BuffSlotIdx == -1"
                if ( _BuffSlotIdx == -1 )
                {
                    // Slot -1 means activation by name through ActivateGeneralBuff; any other slot
                    // goes to that player's controller, and nothing happens when no controller
                    // exists.
                    ActivateGeneralBuff( _playerId, _buffName, movableObjectIdx , buffPosition, _weaponIdx );
                }
                else // buffslot with parameter
                {
                    // get controller
                    PlayerType playerType = GetPlayerType( _playerId );
                    CCCController controller = GetController( playerType );

                    // just if controller ok
                    if ( controller != null )
                    {
                        controller.ActivateBuff( _BuffSlotIdx, movableObjectIdx, buffPosition, _weaponIdx );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Triggers the special function of a clicked projectile. Three movable object ids are prepared
    /// from the player's slot and the current object index. Outside sync the function is applied at
    /// once; in sync the request is only sent, and it takes effect when a message of this type is
    /// handled.
    /// </summary>
    public override void HostRequestActivateAmmoSpecialFunction( int _playerId, int _ammoIdx, Vector3 _tabPosition )
    {
        int[] movableObjectTotalIdx = new int[3];
        for (int i = 0; i < movableObjectTotalIdx.Length; ++i)
        {
            // Each id is (slot value + 1) * 10000 plus MovableObjectTotalIdx. For slot value 1 and
            // index 57 that gives 20057, so the ranges of the two slots stay apart as long as
            // indices stay below 10000.
            movableObjectTotalIdx[i] = ((int)GetPlayerType(_playerId) +1) * 10000 + MovableObjectTotalIdx; 
        }

        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            // Create request
            CCCPMMatchAmmoSpecialFunctionInit request = new CCCPMMatchAmmoSpecialFunctionInit();
            request.m_PlayerId = _playerId;
            request.m_ammoIdx = _ammoIdx;
            request.m_fXTabPosition = _tabPosition.x;
            request.m_fYTabPosition = _tabPosition.y;
            request.m_iMovableObjectIds = movableObjectTotalIdx;

            // Send request to other player
            request.Send();
        }
        else // if async or local match
        {
            ActivateAmmoSpecialFunction(_playerId, _ammoIdx, _tabPosition, movableObjectTotalIdx);
        }
    }

    /// <summary>
    /// Ends the match with a loser. The sync host computes the fight result and sends it, and its
    /// own SetMatchFinished runs when it handles that message. A sync client does nothing here.
    /// Outside sync the result is computed and applied at once.
    /// </summary>
    public void HostRequestMatchFinished( PlayerType _loser )
    {
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                SetFightEnd( _loser );

                CCCMatchHostManager.Instance.SendHostMatchFinished( _loser, m_Fight );
            }
        }
        else
        {
            SetFightEnd( _loser );
            SetMatchFinished( _loser );
        }
    }

    #region Wind

    /// <summary>
    /// Draws the next wind as a vector with only an x component. The first call uses plus or minus
    /// half of m_windMax; later calls stay within m_windMaxChange / 2 * m_windMax of the current
    /// wind, clamped to plus or minus m_windMax and limited by m_windDirection. It also resets the
    /// wind timer.
    /// </summary>
    public Vector2 GetRandomWind()
    {
		float fMin;
		float fMax;

        // first wind call at the beginning of the match without movement difference...
		if (m_bWindSet == false)
        {
            // First call: with m_windMax 10 the wind is drawn from -5 to 5.
            fMin = -m_windMax * 0.5f;
            fMax = m_windMax * 0.5f;
            m_bWindSet = true;
        } 
        else 
        {
            // reduce the range for a wind power based wind generation
            float windMaxChanged = m_windMaxChange * 0.5f;
            // Example: m_windMax 10, m_windMaxChange 0.4 and current wind 3 give a half range of
            // 0.2 * 10 = 2, so the range is 1 to 5.
            fMin = Mathf.Clamp(m_WindAcceleration.x - m_windMax * windMaxChanged, -m_windMax, m_windMax);
            // A RIGHT direction lifts the lower bound to 0 and a LEFT direction drops the upper
            // bound to 0; the RIGHT case in the example above becomes 0 to 5.
            if (m_windDirection == WindDirection.RIGHT) 
            {
                fMin = 0;
            }
            fMax = Mathf.Clamp(m_WindAcceleration.x + m_windMax * windMaxChanged, -m_windMax, m_windMax);
            if (m_windDirection == WindDirection.LEFT)
            {
                fMax = 0;
            }
        } 
		
        // Select a random value within tolerance
		float fValue = UnityEngine.Random.Range( fMin, fMax );
		
		// Resetting the timer here restarts the interval counting in OnUpdateManager, so only
		// peers that draw the wind get further changes from the timer.
		m_WindUpdateTimer = 0.0f;

		CDralaviaDebug.Log("Wind: " + fValue + "//// Min: " + fMin + " Max: " + fMax);
        
        return new Vector2(fValue, 0f);
    }

    /// <summary>
    /// The maximum is stored before the GUI is set up, because InitWindGuiElement hides the wind
    /// sock when the maximum is below 0.001.
    /// </summary>
    public void SetWindMaxAndInitWindGui(float windMax)
    {
        m_windMax = windMax;
        InitWindGuiElement();
    }

    /// <summary>
    /// Sets the interval that OnUpdateManager compares m_WindUpdateTimer against.
    /// </summary>
    public void SetWindTimer(float windInterval)
    {
        m_windUpdateInterval = windInterval;
    }

    /// <summary>
    /// Fraction of m_windMax that GetRandomWind may move the wind, split half to each side.
    /// </summary>
    public void SetWindMaxChangeValue(float _windMaxChange) {
        m_windMaxChange = _windMaxChange;
    }

    /// <summary>
    /// Restricts later random winds to one side.
    /// </summary>
    public void SetWindDirection(WindDirection _direction) {
        m_windDirection = _direction;
    }

    /// <summary>
    /// Turns the current angle towards the target at 10 degrees per second, never past it, and sets
    /// the wind sock's rotation about z to that angle. For example 0 to 45 degrees takes 4.5 s.
    /// </summary>
    void UpdateWindGuiElement(float _DeltaTime)
    {
        // Mathf.Approximately stops the rotation once the values are close enough, so the sock
        // does not jitter around the target.
        if ( Mathf.Approximately( m_fWindSockTargetAngle, m_fWindSockCurrentAngle ) == false )
        {
            if ( m_fWindSockCurrentAngle < m_fWindSockTargetAngle )
            {
                m_fWindSockCurrentAngle = Mathf.Min( m_fWindSockCurrentAngle + (_DeltaTime * 10.0f), m_fWindSockTargetAngle );
            }
            else
            if ( m_fWindSockCurrentAngle > m_fWindSockTargetAngle )
            {
                m_fWindSockCurrentAngle = Mathf.Max( m_fWindSockCurrentAngle - (_DeltaTime * 10.0f), m_fWindSockTargetAngle );
            }

            m_GuiWindIndicator.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, m_fWindSockCurrentAngle );
        }
    }

    /// <summary>
    /// Sets the new wind and updates the wind sock target angle.
    /// </summary>
    /// <param name="newWind"></param>
    public void ChangeWind(Vector2 newWind)
    {
        // Every movable object is reset at its current position before the wind changes, so its
        // later motion starts from there under the new wind.
        foreach( int key in this.MovableObjects.Keys ) 
        {
            //点弾道ではないため、線弾道の場合は、弾道予測が更新しないため、弾道予測がずれが生じる
			CCCMovableObject obj = this.MovableObjects[key];
			obj.MoveToCurrentPositionAndReset();
        }
    
		// The change is computed before the stored wind is replaced, and listeners receive it.
		Vector2 wind = newWind - m_WindAcceleration;
        m_WindAcceleration = newWind;

		//無風のステージだと、ゼロ除算して、wind sockアングルがNaNになるため、エラー処理加えた
		if ( m_windMax >= 0.001f )
		{
			float dir = ( m_LocalPlayerType == PlayerType.CAN2 ? -1.0f : 1.0f );
	        // The angle scales the wind to plus or minus 90 degrees: wind 5 at maximum 10 gives 45
	        // degrees, mirrored to -45 for a CAN2 player so the sock points the same way on both
	        // screens.
	        m_fWindSockTargetAngle = ( m_WindAcceleration.x * dir ) / m_windMax * 90f;
			
		}

		// The change sound plays only when the new wind is not zero.
		if( CAudioManager.Instance != null && newWind.magnitude != 0)
			CAudioManager.Instance.Play( "sfx_gui_windchange", PlayType.GUI );

        // broadcast the change
        if( OnWindChanged != null)
            OnWindChanged(wind);
    }

    /// <summary>
    /// Looks up the match GUI when needed and, the first time, finds the wind sock image in it. On
    /// levels with a maximum below 0.001 the sock and its parent are hidden.
    /// </summary>
    public void InitWindGuiElement()
    {
        if(m_GuiMatch == null)
        {
            m_GuiMatch = CLogicManager.Instance.GetLogic<CCCGuiMatch>();
        }

        if(m_GuiWindIndicator == null && m_GuiMatch != null)
        {
            m_GuiWindIndicator = (m_GuiMatch.GetGuiElementWind()).gameObject.FindScript<CGuiElement>("GuiImage_WindSock");
            if(m_windMax < 0.001f)
            {
                m_GuiWindIndicator.RenderActive=false;
                m_GuiWindIndicator.Parent.RenderActive=false;
            }
        }
    }

	/// <summary>
	/// The sync host draws a wind and sends it, and a non-host sync peer does nothing here. Outside
	/// sync the drawn wind is applied at once.
	/// </summary>
	public void HostRequestWindChange() {
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && MatchHost )
        {
            Vector2 newWind = GetRandomWind();
            CCCMatchHostManager.Instance.SendHostChangeWind(newWind);
        }
        else
        if ( CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer )
        {
            //Change wind of my self
            ChangeWind(GetRandomWind());
        }
	}

	#endregion Wind

    /// <summary>
    /// Creates m_Fight and one zeroed counter per slot for each statistic. Only non-sync matches
    /// and the sync host get them; a sync client keeps them null until the host sends the finished
    /// fight.
    /// </summary>
    private void InitFightData()
    {
        // Sync modus: Only the match host collects the Fight values
        if ( CGameManager.MatchModus != MatchType.SyncOnlineMultiplayer || ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer && m_bMatchHost ) )
        {
            // First hit and first destruction start at -1, so the first qualifying event is
            // recorded.
            m_Fight = new CCCBaseFight();
            m_Fight.FirstDestructionPlayerId = -1;
            m_Fight.FirstHitPlayerId = -1;

            m_FightPlayerTotalShots = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalShots.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalShots.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalShotsHit = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalShotsHit.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalShotsHit.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalAmmoHits = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalAmmoHits.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalAmmoHits.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalEnvironmentHits = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalEnvironmentHits.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalEnvironmentHits.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalEnvironmentDestructions = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalEnvironmentDestructions.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalEnvironmentDestructions.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalBonusObjects = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalBonusObjects.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalBonusObjects.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalFlyAwayObjects = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalFlyAwayObjects.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalFlyAwayObjects.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalHitsByEnvironment = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalHitsByEnvironment.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalHitsByEnvironment.Add( PlayerType.CAN2, 0 );

            m_FightPlayerTotalDestructions = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalDestructions.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalDestructions.Add( PlayerType.CAN2, 0 );

            m_FightPlayerDestructions = new Dictionary<PlayerType, List<CCCBaseComponent>>();
            m_FightPlayerDestructions.Add( PlayerType.CAN1, new List<CCCBaseComponent>() );
            m_FightPlayerDestructions.Add( PlayerType.CAN2, new List<CCCBaseComponent>() );

            m_FightPlayerTotalUfoDestructions = new Dictionary<PlayerType, int>();
            m_FightPlayerTotalUfoDestructions.Add( PlayerType.CAN1, 0 );
            m_FightPlayerTotalUfoDestructions.Add( PlayerType.CAN2, 0 );
        }
    }
        
	/// <summary>
	/// Sets the fight category from the match mode: campaign, async multiplayer as PVE, sync as
	/// PVP. Other modes leave the category unchanged.
	/// </summary>
	private void SetFightCategory() {
		if (m_Fight == null)
		{
			return;
		}
		
		switch (CGameManager.MatchModus)
		{
			case MatchType.Campaign:
				m_Fight.Category = FightCategory.CAMPAIGN;
				break;
			case MatchType.AsyncMultiplayer:
				m_Fight.Category = FightCategory.PVE;
				break;
			case MatchType.SyncOnlineMultiplayer:
				m_Fight.Category = FightCategory.PVP;
				break;
			default:
				return;
		}
	}
	
	/// <summary>
	/// Sets the fight first hit data for the specified playertype.
	/// </summary>
	/// <param name="_playerType"></param>
	public void SetFightFirstHit( PlayerType _playerType )
	{
		// Records the first hit only once: the local slot stores the local player's id, and the
		// other slot stores the opponent's id, or leaves it at -1 when there is no OtherPlayer.
		if (m_Fight == null)
		{
			return;
		}
		
		// Check value already set
		if (m_Fight.FirstHitPlayerId >= 0)
		{
			return;
		}

		if ( _playerType == m_LocalPlayerType )
		{
			// The first shot of player "1" on player "2" resulting in a shot/destruction hit
			m_Fight.FirstHitPlayerId = CGameManager.Instance.LocalPlayer.Id;
		}
		else if (CGameManager.Instance.OtherPlayer != null)
		{
			m_Fight.FirstHitPlayerId = CGameManager.Instance.OtherPlayer.Id;
		}
	}

	/// <summary>
	/// Sets the core destroyed fight state for shots of the winner.
	/// </summary>
	public void SetCoreDestroyed()
	{
		if (m_Fight == null)
		{
			return;
		}

		// SetFightEnd adds the XP_CORE reward to the winner only when this flag is set.
		m_Fight.WinnerDestroyedCore = true;
	}

	/// <summary>
	/// Builds the full fight result for a loser: end time, winner and loser ids and configurations,
	/// all counters, missed shots, rewards, medals, base XP and coins, treasure room bonus, honour
	/// and boost multipliers. It then saves the fight locally. It needs fight data, the local
	/// player and the local configuration; without them it returns early.
	/// </summary>
	private void SetFightEnd(PlayerType _Loser) {
		if (m_Fight == null)
		{
			return;
		}
		
		// Set end time
		m_Fight.EndTime = m_Fight.StartTime.AddSeconds(m_matchDuration);
		// End time is the start time plus the measured duration; the duration is reset and
		// counting stops, so a second call would add nothing.
		m_matchDuration = 0.0f;
		m_matchStarted = false;
		
		if (CGameManager.Instance.LocalPlayer == null || m_localPlayerConfiguration == null)
		{
			CDralaviaDebug.LogWarning("CCCMatchmanager: Fight Data Error", CDralaviaLogType.MATCH);
			return;
		}

        // In the base tutorial's campaign, ending level 1 or 2 records the matching funnel event,
        // whatever the result.
        if ( CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive() && CGameManager.MatchModus == MatchType.Campaign )
        {
            if ( CGameManager.Instance.Field.LevelIndex == 1 )
            {
                CCCKPIManager.Instance.AddFunnel( CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_WinsFirstFight );
            }
            else
                if ( CGameManager.Instance.Field.LevelIndex == 2 )
            {
                CCCKPIManager.Instance.AddFunnel( CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_WinsSecondFight );
            }
        }

		// Store player info
		int ownplayerid = -1;
		// Despite its name, ownplayerid holds the opponent's id, or -1 when there is none, as in
		// AI matches.
		if (CGameManager.Instance.OtherPlayer != null)
		{
			ownplayerid = CGameManager.Instance.OtherPlayer.Id;
		}
		int playerconfigid = -1;
		if (m_otherPlayerConfiguration != null)
		{
			playerconfigid = m_otherPlayerConfiguration.Id;
		}
		
		// The winner is the other slot of the loser, as in SetMatchFinished.
		PlayerType winner;
		if (_Loser == PlayerType.CAN1)
		{
			winner = PlayerType.CAN2;
		}
		else
		{
			winner = PlayerType.CAN1;
		}

		Vector3 offset = new Vector3(0, 80, -1);
		if (LocalPlayerType == winner) {
			this.ShowXPNumber(RewardType.INGAME_WON, GetFortressPosition(OtherPlayerType) + offset);
		} else {
			this.ShowXPNumber(RewardType.INGAME_LOST, GetFortressPosition(OtherPlayerType) + offset);
		}
		// The local side uses the local player's id and configuration; the opponent side uses the
		// values above, so in AI matches it can be -1.
		if (m_LocalPlayerType == _Loser)
		{
			m_Fight.LoserId = CGameManager.Instance.LocalPlayer.Id;
			m_Fight.LoserFortressConfigurationId = m_localPlayerConfiguration.Id;
			m_Fight.WinnerId = ownplayerid;
			m_Fight.WinnerFortressConfigurationId = playerconfigid;
		}
		else
		{
			m_Fight.LoserId = ownplayerid;
			m_Fight.LoserFortressConfigurationId = playerconfigid;
			m_Fight.WinnerId = CGameManager.Instance.LocalPlayer.Id;
			m_Fight.WinnerFortressConfigurationId = m_localPlayerConfiguration.Id;
		}
		
		// Ratings
		if ((m_FightPlayerTotalDestructions != null) && (m_FightPlayerTotalDestructions.ContainsKey(_Loser))
        && (m_FightPlayerTotalDestructions.ContainsKey(winner))
        )
        {
			// Each statistic is copied only when both slots exist in its dictionary; otherwise the
			// fight fields keep their previous values.
			m_Fight.WinnerTotalDestructions = m_FightPlayerTotalDestructions[winner];
			m_Fight.LoserTotalDestructions = m_FightPlayerTotalDestructions[_Loser];
		}
		if ((m_FightPlayerTotalAmmoHits != null) && (m_FightPlayerTotalAmmoHits.ContainsKey(_Loser))
        && (m_FightPlayerTotalAmmoHits.ContainsKey(winner))
        )
        {
			m_Fight.WinnerTotalAmmoHits = m_FightPlayerTotalAmmoHits[winner];
			m_Fight.LoserTotalAmmoHits = m_FightPlayerTotalAmmoHits[_Loser];
		}
		if ((m_FightPlayerTotalEnvironmentHits != null) && (m_FightPlayerTotalEnvironmentHits.ContainsKey(_Loser))
        && (m_FightPlayerTotalEnvironmentHits.ContainsKey(winner))
        )
        {
			m_Fight.WinnerEnvironmentHit = m_FightPlayerTotalEnvironmentHits[winner];
			m_Fight.LoserEnvironmentHit = m_FightPlayerTotalEnvironmentHits[_Loser];
		}
		if ((m_FightPlayerTotalEnvironmentDestructions != null) && (m_FightPlayerTotalEnvironmentDestructions.ContainsKey(_Loser))
        && (m_FightPlayerTotalEnvironmentDestructions.ContainsKey(winner))
        )
        {
			m_Fight.WinnerEnvironmentDestroyed = m_FightPlayerTotalEnvironmentDestructions[winner];
			m_Fight.LoserEnvironmentDestroyed = m_FightPlayerTotalEnvironmentDestructions[_Loser];
		}

		// Bonus, fly-away, UFO and environment-caused hit counts go into locals used only for
		// rewards, and they default to 0.
		int winnerBonusObjects = 0;
		int loserBonusObjects = 0;
		if ( ( m_FightPlayerTotalBonusObjects != null ) && ( m_FightPlayerTotalBonusObjects.ContainsKey( _Loser ) )
        && (m_FightPlayerTotalBonusObjects.ContainsKey(winner))
        )
        {
			winnerBonusObjects = m_FightPlayerTotalBonusObjects[ winner ];
			loserBonusObjects = m_FightPlayerTotalBonusObjects[ _Loser ];
		}

        int winnerFlyAwayObjects = 0;
        int loserFlyAwayObjects = 0;
        if ((m_FightPlayerTotalFlyAwayObjects != null) && (m_FightPlayerTotalFlyAwayObjects.ContainsKey(_Loser))
        && (m_FightPlayerTotalFlyAwayObjects.ContainsKey(winner))
        )
        {
            winnerFlyAwayObjects = m_FightPlayerTotalFlyAwayObjects[winner];
            loserFlyAwayObjects = m_FightPlayerTotalFlyAwayObjects[_Loser];
        }

        int winnerDestroyedUfos = 0;
        int loserDestroyedUfos = 0;
        if ((m_FightPlayerTotalUfoDestructions != null) && (m_FightPlayerTotalUfoDestructions.ContainsKey(_Loser))
        && (m_FightPlayerTotalUfoDestructions.ContainsKey(winner))
        )
        {
            winnerDestroyedUfos = m_FightPlayerTotalUfoDestructions[winner];
            loserDestroyedUfos = m_FightPlayerTotalUfoDestructions[_Loser];
        }

		int winnerHit = 0;
		int loserHit = 0;
		if ( ( m_FightPlayerTotalHitsByEnvironment != null ) && ( m_FightPlayerTotalHitsByEnvironment.ContainsKey( _Loser ) )
        && (m_FightPlayerTotalHitsByEnvironment.ContainsKey(winner))
        )
        {
			winnerHit = m_FightPlayerTotalHitsByEnvironment[ winner ];
			loserHit = m_FightPlayerTotalHitsByEnvironment[ _Loser ];
		}
		
		// Store destructions
		if ((m_FightPlayerDestructions != null) && (m_FightPlayerDestructions.ContainsKey(_Loser))
        && (m_FightPlayerDestructions.ContainsKey(winner))
        )
        {
			// Destroyed components recorded under the loser's slot become the winner's defect
			// elements, and the other way round.
			m_Fight.WinnerDefectElements = m_FightPlayerDestructions[_Loser].ToArray();
			m_Fight.LoserDefectElements = m_FightPlayerDestructions[winner].ToArray();
		}
		
		// Counts projectiles still in flight, split between the winner's slot and all other ammo,
		// so they count neither as hits nor as misses.
		int localPlayerAmmo = 0;
		int otherPlayerAmmo = 0;
		
		if (MovableObjects != null && MovableObjects.Count > 0)
		{
			foreach (int key in MovableObjects.Keys)
			{
				if (MovableObjects[key].GetType() == typeof(CCCAmmo))
				{
					CCCAmmo ammo = (CCCAmmo)MovableObjects[key];
					if (ammo.PlayerType == winner)
					{
						localPlayerAmmo++;
					}
					else
					{
						otherPlayerAmmo++;
					}
				}
			}
		}

		if ((m_FightPlayerTotalShots != null) && (m_FightPlayerTotalShots.ContainsKey(_Loser))
        && (m_FightPlayerTotalShots.ContainsKey(winner))
        )
        {
			// Ratings
			// Player shots/hits
			m_Fight.WinnerTotalShots = m_FightPlayerTotalShots[winner];
			m_Fight.LoserTotalShots = m_FightPlayerTotalShots[_Loser];
			
			if ((m_FightPlayerTotalShotsHit != null) && (m_FightPlayerTotalShotsHit.ContainsKey(_Loser))
            && (m_FightPlayerTotalShotsHit.ContainsKey(winner))
            )
            {
				m_Fight.LoserShotsHit = m_FightPlayerTotalShotsHit[_Loser];
				m_Fight.WinnerShotsHit = m_FightPlayerTotalShotsHit[winner];
				
				// Missed shots are total shots minus hits, environment hits, ammo hits and ammo
				// still in flight. For example 10 shots with 4 hits, 2 environment hits, 1 ammo
				// hit and 1 in flight leave 2 missed.
				m_Fight.WinnerShotsMissed = m_Fight.WinnerTotalShots - (m_Fight.WinnerShotsHit + m_Fight.WinnerEnvironmentHit + m_Fight.WinnerTotalAmmoHits + localPlayerAmmo);

				m_Fight.LoserShotsMissed = m_Fight.LoserTotalShots - (m_Fight.LoserShotsHit + m_Fight.LoserEnvironmentHit + m_Fight.LoserTotalAmmoHits + otherPlayerAmmo);
			}
			else
			{
				CDralaviaDebug.LogError("Fight Result Error", CDralaviaLogType.MATCH);
			}
		}
		{			
			// All reward entries are read from the configured fight rewards by type; a null entry
			// adds nothing in AddUserFightRewardValues.
			CCCBaseFightReward generalReward = CCCEditableFightReward.Manager.GetByType(RewardType.GENERAL).Base;
			CCCBaseFightReward wonReward = CCCEditableFightReward.Manager.GetByType(RewardType.INGAME_WON).Base;
			CCCBaseFightReward lostReward = CCCEditableFightReward.Manager.GetByType(RewardType.INGAME_LOST).Base;
			CCCBaseFightReward xpShotDestroyed = CCCEditableFightReward.Manager.GetByType(RewardType.XP_SHOT_DESTROYED).Base;
			CCCBaseFightReward xpFirstHit = CCCEditableFightReward.Manager.GetByType(RewardType.XP_FIRST_HIT).Base;
			CCCBaseFightReward xpFirstDestroyed = CCCEditableFightReward.Manager.GetByType(RewardType.XP_FIRST_DESTROYED).Base;
			CCCBaseFightReward xpMoreHits = CCCEditableFightReward.Manager.GetByType(RewardType.XP_MORE_HITS).Base;
			CCCBaseFightReward xpPerfectStrike = CCCEditableFightReward.Manager.GetByType(RewardType.XP_PERFECT_STRIKE).Base;
			CCCBaseFightReward xpShotHit = CCCEditableFightReward.Manager.GetByType(RewardType.XP_SHOT_HIT).Base;
			CCCBaseFightReward xpAmmoHit = CCCEditableFightReward.Manager.GetByType(RewardType.XP_AMMO_HIT).Base;
			CCCBaseFightReward xpCore = CCCEditableFightReward.Manager.GetByType(RewardType.XP_CORE).Base;
			CCCBaseFightReward xpEnvironmentHit = CCCEditableFightReward.Manager.GetByType(RewardType.XP_ENVIRONMENT_HIT).Base;
			CCCBaseFightReward xpEnvironmentDestroyed = CCCEditableFightReward.Manager.GetByType(RewardType.XP_ENVIRONMENT_DESTROYED).Base;
			CCCBaseFightReward xpUfo = CCCEditableFightReward.Manager.GetByType(RewardType.XP_UFO).Base;
			CCCBaseFightReward xpBonusObject = CCCEditableFightReward.Manager.GetByType(RewardType.XP_BONUSOBJECT).Base;
			CCCBaseFightReward xpFileAwayObject = CCCEditableFightReward.Manager.GetByType(RewardType.XP_FLYAWAY).Base;

			int wookaLevel = 1;
			int amountLevel = 1;

			// In both branches amountLevel ends up as the winner's level and wookaLevel as the
			// loser's level, with 1 when the opponent is unknown.
			if (m_LocalPlayerType == _Loser)
			{
				wookaLevel = CGameManager.Instance.LocalPlayer.Level;
				if (CGameManager.Instance.OtherPlayer != null) {
					amountLevel = CGameManager.Instance.OtherPlayer.Level;
				}
			}
			else
			{
				if (CGameManager.Instance.OtherPlayer != null)
				{
					wookaLevel = CGameManager.Instance.OtherPlayer.Level;
				}
				amountLevel = CGameManager.Instance.LocalPlayer.Level;
			}
			// Calculate general rewards			
			m_Fight.WinnerXp = 0;
			// The winner's XP, VC and RC start at 0 and collect the win reward plus each counter
			// times its reward. XP_SHOT_HIT is used twice, for shot hits and for hits caused by
			// the environment.
			m_Fight.WinnerVc = 0;
			m_Fight.WinnerRc = 0;
			AddUserFightRewardValues(wonReward, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);			
			AddUserFightRewardValues(xpShotDestroyed, m_Fight.WinnerTotalDestructions, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			AddUserFightRewardValues(xpShotHit, m_Fight.WinnerShotsHit, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			AddUserFightRewardValues(xpAmmoHit, m_Fight.WinnerTotalAmmoHits, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			AddUserFightRewardValues(xpEnvironmentHit, m_Fight.WinnerEnvironmentHit, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			AddUserFightRewardValues(xpEnvironmentDestroyed, m_Fight.WinnerEnvironmentDestroyed, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			AddUserFightRewardValues(xpShotHit, winnerHit, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
            AddUserFightRewardValues(xpUfo, winnerDestroyedUfos, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			
			if (m_Fight.WinnerDestroyedCore)
			{
				AddUserFightRewardValues(xpCore, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			}

			AddUserFightRewardValues( xpBonusObject, winnerBonusObjects, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc );
            AddUserFightRewardValues(xpFileAwayObject, winnerFlyAwayObjects, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
			// loser				
			m_Fight.LoserXp = 0;
			// The loser collects the same per-counter rewards, starting from the loss reward
			// instead of the win reward, and gets no core reward.
			m_Fight.LoserVc = 0;
			m_Fight.LoserRc = 0;
			AddUserFightRewardValues(lostReward, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
			AddUserFightRewardValues(xpShotDestroyed, m_Fight.LoserTotalDestructions, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
			AddUserFightRewardValues(xpShotHit, m_Fight.LoserShotsHit, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
			AddUserFightRewardValues(xpAmmoHit, m_Fight.LoserTotalAmmoHits, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
			AddUserFightRewardValues(xpEnvironmentHit, m_Fight.LoserEnvironmentHit, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
			AddUserFightRewardValues(xpEnvironmentDestroyed, m_Fight.LoserEnvironmentDestroyed, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
			AddUserFightRewardValues(xpShotHit, loserHit, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
            AddUserFightRewardValues(xpUfo, loserDestroyedUfos, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);

            AddUserFightRewardValues( xpBonusObject, loserBonusObjects, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc );
            AddUserFightRewardValues(xpFileAwayObject, loserFlyAwayObjects, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
			// Calculate special medal rewards			
			m_Fight.WinnerMedals = 0;
			m_Fight.LoserMedals = 0;
			
			// first hit/destroy
			if (m_Fight.FirstHitPlayerId == m_Fight.WinnerId)
			{
				// The first hit reward and medal go to the winner only when FirstHitPlayerId
				// equals WinnerId; any other value, including -1, credits the loser.
				AddUserFightRewardValues(xpFirstHit, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
				m_Fight.WinnerMedals |= CCCMedals.HIT_FIRST;
			}
			else
			{
				AddUserFightRewardValues(xpFirstHit, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
				m_Fight.LoserMedals |= CCCMedals.HIT_FIRST;
			}
			// First destruction follows the same rule as first hit.
			if (m_Fight.FirstDestructionPlayerId == m_Fight.WinnerId)
			{
				AddUserFightRewardValues(xpFirstDestroyed, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
				m_Fight.WinnerMedals |= CCCMedals.DESTROYED_FIRST;
			}
			else
			{
                AddUserFightRewardValues(xpFirstDestroyed, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
				m_Fight.LoserMedals |= CCCMedals.DESTROYED_FIRST;
			}
			// More Hits (or same) as enemy
			if (m_Fight.WinnerShotsHit >= m_Fight.LoserShotsHit)
			{
				// A tie in shot hits counts for the winner.
				AddUserFightRewardValues(xpMoreHits, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
				m_Fight.WinnerMedals |= CCCMedals.MORE_OR_SAME_HITS;
			}
			else
			{
                AddUserFightRewardValues(xpMoreHits, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
				m_Fight.LoserMedals |= CCCMedals.MORE_OR_SAME_HITS;
			}
			
			// Perfect match (no shot missed)
			if (m_Fight.WinnerShotsMissed == 0 && m_Fight.WinnerTotalShots != 0)
			{
				// A perfect strike needs at least one shot and zero missed shots; both sides can
				// earn it.
				AddUserFightRewardValues(xpPerfectStrike, ref m_Fight.WinnerXp, ref m_Fight.WinnerVc, ref m_Fight.WinnerRc);
				m_Fight.WinnerMedals |= CCCMedals.PERFECT_STRIKE;
			}
			if (m_Fight.LoserShotsMissed == 0 && m_Fight.LoserTotalShots != 0)
			{
                AddUserFightRewardValues(xpPerfectStrike, ref m_Fight.LoserXp, ref m_Fight.LoserVc, ref m_Fight.LoserRc);
				m_Fight.LoserMedals |= CCCMedals.PERFECT_STRIKE;
			}
			
			// Harakiri
			if (m_Fight.WinnerTotalAmmoHits > 0)
			{
                // The medal alone is set; ammo hits were already rewarded through XP_AMMO_HIT
                // above.
                m_Fight.WinnerMedals |= CCCMedals.HARAKIRI;
			}
			if (m_Fight.LoserTotalAmmoHits > 0)
			{
                m_Fight.LoserMedals |= CCCMedals.HARAKIRI;
			}
			
			// Calculate final score by the general reward factors
			m_Fight.WinnerXp = (int)(m_Fight.WinnerXp * generalReward.Xp);
            // Scales the collected rewards by the general reward factors, cutting fractions when
            // converting to int.
            m_Fight.LoserXp = (int)(m_Fight.LoserXp * generalReward.Xp);
			m_Fight.WinnerVc = (int)(m_Fight.WinnerVc * generalReward.Vc);
			m_Fight.LoserVc = (int)(m_Fight.LoserVc * generalReward.Vc);
			m_Fight.WinnerRc = (int)(m_Fight.WinnerRc * generalReward.Rc);
			m_Fight.LoserRc = (int)(m_Fight.LoserRc * generalReward.Rc);

			// Winner and loser component data are chosen from the local or the other side,
			// depending on who lost.
			CCCFullComponent winnerFullComponents, loserFullComponents;
			if (m_LocalPlayerType == _Loser)
			{
				winnerFullComponents = m_OtherPlayerFullComponent;
				loserFullComponents = m_LocalPlayerFullComponent;
			}
			else
			{
				winnerFullComponents = m_LocalPlayerFullComponent;
				loserFullComponents = m_OtherPlayerFullComponent;
			}
			CCCComponent[] winnerComponents = GetController(winner).Components;
			CCCComponent[] loserComponents = GetController(_Loser).Components;

			// The winner's extra XP and VC depend on the loser's castle strength and damage
			// factor, and the loser's on the winner's.
			float winnerCastleStrength = CGameManager.GetCastleStrength(loserFullComponents);
			float winnerTotalDamageFactor = CCCFortressEditorManager.GetTotalDamageFactor(loserComponents, false);
            float winnerLocalCastleStrength = CGameManager.GetCastleStrength(winnerFullComponents);
			float winnerTotalLocalDamageFactor = CCCFortressEditorManager.GetTotalDamageFactor(winnerComponents, false);
            float winnerBaseXp = CGameManager.GetBaseXpValue(amountLevel);
            float winnerLocalBaseXp = CGameManager.GetBaseXpValue(wookaLevel);			
			// Base XP comes from the winner's level for the winner and from the loser's level for
			// the loser, multiplied by the opponent's castle strength and damage factor.
			m_Fight.WinnerXp += (int)(winnerBaseXp * winnerCastleStrength * winnerTotalDamageFactor);
            m_Fight.LoserXp += (int)(winnerLocalBaseXp * winnerLocalCastleStrength * winnerTotalLocalDamageFactor);
			
			// Calculate player values by level
			// General
            m_Fight.LoserXp = (int)(m_Fight.LoserXp * CCCBaseConfiguration.Instance.XPAmountWhenLost);
			// Winner, local player
			m_Fight.WinnerXp = Mathf.Max(0, m_Fight.WinnerXp);
			// Loser, local or other player
			m_Fight.LoserXp = Mathf.Max(0, m_Fight.LoserXp);
			
			// multiplayer matches get the multiplayer multiplier
			if (CGameManager.MatchModus != MatchType.Campaign)
			{
				// Multiplayer Multiplier
				m_Fight.WinnerXp = (int)(m_Fight.WinnerXp * CCCBaseConfiguration.Instance.XPMultiplayerXpAmount);
                // Outside the campaign both XP values are multiplied again; this follows the loss
                // factor and the clamp to 0 in the lines above.
                m_Fight.LoserXp = (int)(m_Fight.LoserXp * CCCBaseConfiguration.Instance.XPMultiplayerXpAmount);
			}
			
            // VC follows the same formula as XP; the loss factor is applied, then the multiplayer
            // factor, and the clamp to 0 comes last.
            float winnerBaseVcValue = CGameManager.GetBaseVcValue(amountLevel);
            float winnerLocalBaseVcValue = CGameManager.GetBaseVcValue(wookaLevel);
			m_Fight.WinnerVc += (int)(winnerBaseVcValue * winnerCastleStrength * winnerTotalDamageFactor);
			m_Fight.LoserVc += (int)(winnerLocalBaseVcValue * winnerLocalCastleStrength * winnerTotalLocalDamageFactor);
			
			// General
			m_Fight.LoserVc = (int)(m_Fight.LoserVc * CCCBaseConfiguration.Instance.VCGoldAmountWhenLost);
			
			// Always recalculate by multiplayer data
			if (CGameManager.MatchModus != MatchType.Campaign)
			{
				// Multiplayer modus, multiplayer gold multiplier (buff, event)
				m_Fight.WinnerVc = (int)(m_Fight.WinnerVc * CCCBaseConfiguration.Instance.VCMultiplayerGoldAmount);
				m_Fight.LoserVc = (int)(m_Fight.LoserVc * CCCBaseConfiguration.Instance.VCMultiplayerGoldAmount);
			}
			m_Fight.WinnerVc = Mathf.Max(0, m_Fight.WinnerVc);
			m_Fight.LoserVc = Mathf.Max(0, m_Fight.LoserVc);
			
			// Treasure Room Bonus
			bool wRoomUsed, wRoomDestroyed, lRoomUsed, lRoomDestroyed;
			// Component arrays of the winner and the loser, used for the treasure room check.
			CCCComponent[] wComponents, lComponents;
			if (winner == LocalPlayerType) {
				wComponents = GetController(LocalPlayerType).Components;
				lComponents = GetController(OtherPlayerType).Components;
			} else {
				wComponents = GetController(OtherPlayerType).Components;
				lComponents = GetController(LocalPlayerType).Components;
			}

			// first: look for treasure rooms
			CCCComponent wTreasureRoom;
			CCCComponent lTreasureRoom;
			// Each side's own treasure room decides only that side's bonus.
			CheckSpecialRoom(ComponentCategory.TREASURE_ROOM, wComponents, out wRoomUsed, out wRoomDestroyed, out wTreasureRoom);
			CheckSpecialRoom(ComponentCategory.TREASURE_ROOM, lComponents, out lRoomUsed, out lRoomDestroyed, out lTreasureRoom);

			int wTreasureOwn=0;
			int lTreasureOwn=0;

			// treasurebonus is given if room is here and not destroyed
			if (wTreasureRoom != null)
			{
				float treasurebonus = CCCFortressManager.GetTreasureRoomBonusFactor(wTreasureRoom);
				if (wRoomUsed && !wRoomDestroyed)
				{
					// The bonus needs a treasure room that is present with none of its kind
					// destroyed; factor 0.1 and VC 200 give 20.
					wTreasureOwn += (int)(treasurebonus * m_Fight.WinnerVc);
				}
			}
			if (lTreasureRoom != null)
			{
				float treasurebonus = CCCFortressManager.GetTreasureRoomBonusFactor(lTreasureRoom);
				if (lRoomUsed && !lRoomDestroyed)
				{
					lTreasureOwn += (int)(treasurebonus * m_Fight.LoserVc);
				}
			}
			// add the bonus of the own treasure room
			m_Fight.WinnerVc += wTreasureOwn;
			// The bonus is added to VC and also stored separately, so the results can show it.
			m_Fight.LoserVc += lTreasureOwn;
			m_Fight.WinnerBonusVcTreasureRoom = wTreasureOwn;
			m_Fight.LoserBonusVcTreasureRoom = lTreasureOwn;

			if (CCCGlobals.bGeneralShowDebugInfos)
			{
				CDralaviaDebug.Log("Winner TreasureRoom OwnBonus: " + wTreasureOwn + "; TreasureRoom OtherBonus: feature removed", CDralaviaLogType.MATCH);
				CDralaviaDebug.Log("Loser TreasureRoom OwnBonus: " + lTreasureOwn + "; TreasureRoom OtherBonus: feature removed", CDralaviaLogType.MATCH);
			}
			
			// Honour calculation
			if (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer ||
			    CGameManager.Instance.OtherPlayer != null)
			{
				// Honour is computed from both players' honour and whether the local player won;
				// the results go into the fight's out fields.
				CGameManager.GetMatchResultHonorValue(CGameManager.Instance.LocalPlayer.Honour, CGameManager.Instance.OtherPlayer.Honour, (m_LocalPlayerType == winner), out m_Fight.WinnerHonour, out m_Fight.LoserHonour);
			}	

			// XP, VV and Honor Boost
			if (CCCBuffManager.Instance != null)
			{
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log("XP Winner: " + m_Fight.WinnerXp + " ; Loser: " + m_Fight.LoserXp);
				}
				// Buff manager boosts multiply XP, VC and honour per slot, with fractions cut when
				// converting to int; these are the last changes before saving.
				m_Fight.WinnerXp = (int)(m_Fight.WinnerXp * CCCBuffManager.Instance.GetFightBoostMultiplicator(winner, BoostBuffType.XP));
				m_Fight.LoserXp = (int)(m_Fight.LoserXp * CCCBuffManager.Instance.GetFightBoostMultiplicator(_Loser, BoostBuffType.XP));
				
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log("XP+Multiplicator Winner: " + m_Fight.WinnerXp + " ; Loser: " + m_Fight.LoserXp);
				}

				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log("VC Winner: " + m_Fight.WinnerVc + " ; Loser: " + m_Fight.LoserVc);
				}
				m_Fight.WinnerVc = (int)(m_Fight.WinnerVc * CCCBuffManager.Instance.GetFightBoostMultiplicator(winner, BoostBuffType.VC));
				m_Fight.LoserVc = (int)(m_Fight.LoserVc * CCCBuffManager.Instance.GetFightBoostMultiplicator(_Loser, BoostBuffType.VC));
				
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log("VC+Multiplicator Winner: " + m_Fight.WinnerVc + " ; Loser: " + m_Fight.LoserVc);
				}
				
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log("Honor Winner: " + m_Fight.WinnerHonour + " ; Loser: " + m_Fight.LoserHonour);
				}
				m_Fight.WinnerHonour = (int)(m_Fight.WinnerHonour * CCCBuffManager.Instance.GetFightBoostMultiplicator(winner, BoostBuffType.HONOR));
				m_Fight.LoserHonour = (int)(m_Fight.LoserHonour * CCCBuffManager.Instance.GetFightBoostMultiplicator(_Loser, BoostBuffType.HONOR));
				
				if (CCCGlobals.bGeneralShowDebugInfos)
				{
					CDralaviaDebug.Log("Honor+Multiplicator Winner: " + m_Fight.WinnerHonour + " ; Loser: " + m_Fight.LoserHonour);
				}
			}

			// Store data
			{
				// Async matches use the local player's id for the saved file; all other modes use
				// 0.
				int playerId = 0;

				// Get player Id for async modus (Player.Id) for Fight local filename
				if (CGameManager.MatchModus == MatchType.AsyncMultiplayer)
				{
					playerId = CGameManager.Instance.LocalPlayer.Id;
				}
				
				// Saves the finished fight locally after all values are final.
				CCCFightDataManager.Instance.SaveFightToLocalFile(m_Fight, playerId);
			}
		}
	}

    /// <summary>
    /// Checks whether the fortress components contain a special room of the given type and whether it is destroyed.
    /// </summary>
    /// <param name="_specialRoomType"></param>
    /// <param name="_fortressComponents"></param>
    /// <param name="_bRoomUsed"></param>
    /// <param name="_bRoomDestroyed"></param>
    /// <param name="_roomObject"></param>
    private void CheckSpecialRoom(ComponentCategory _specialRoomType, CCCComponent[] _fortressComponents, out bool _bRoomUsed, out bool _bRoomDestroyed, out CCCComponent _roomObject)
    {
        // Fills three outputs: whether the fortress has any room of the given category, whether
        // any of them is destroyed, and the first such room.
        _bRoomUsed = false;
        _bRoomDestroyed = false;
        _roomObject = null;

        List<CCCComponent> specialRoomList;
        // The list is filled by GetComponentCategoryCount; a count above zero marks the room as
        // used, and a single destroyed room marks it as destroyed.
        if ( CCCFortressEditorManager.GetComponentCategoryCount( _specialRoomType, _fortressComponents, out specialRoomList ) > 0 )
        {
            _bRoomUsed = true;
            foreach ( CCCComponent _specialRoom in specialRoomList )
            {
                if ( _specialRoom.ComponentStatus == ComponentStatus.DESTROYED )
                {
                    _bRoomDestroyed = true;
                }
            }
        }

		// The first room found is returned for the bonus factor lookup.
		if (specialRoomList.Count > 0) {
			_roomObject = specialRoomList[0];
		}
    }

    /// <summary>
    /// Adds a one-time reward, the same as a count of 1.
    /// </summary>
    private void AddUserFightRewardValues(CCCBaseFightReward _fightReward, ref int _userXP, ref int _userVC, ref int _userRC)
    {
        AddUserFightRewardValues( _fightReward, 1, ref _userXP, ref _userVC, ref _userRC );
    }

    /// <summary>
    /// Adds count times each reward value. A null reward adds nothing.
    /// </summary>
    private void AddUserFightRewardValues(CCCBaseFightReward _fightReward, int count, ref int _userXP, ref int _userVC, ref int _userRC)
    {
        if (_fightReward == null)
        {
            return;
        }

        // Each value is cut to int before it is multiplied: Xp 2.7 with count 3 gives 6, not 8.
        _userXP += ((int)_fightReward.Xp) * count;
        _userVC += ((int)_fightReward.Vc) * count;
        _userRC += ((int)_fightReward.Rc) * count;
    }

    public void ShowXPNumber(RewardType _fightReward, Vector3 _position) {
    }

    /// <summary>
    /// Requests the countdown start (from the match host in sync matches).
    /// </summary>
    public void HostRequestCountdownStart( PlayerType _playerType )
    {
        if ( CCCGlobals.bGeneralShowDebugInfos )
        {
            CDralaviaDebug.Log("HostRequestCountdownStart: PlayerType " + _playerType, CDralaviaLogType.MATCH );
        }

        // In sync matches the host adds its own slot's request to the host manager, while the
        // client sends the request with its slot. Outside sync the reply follows at once.
        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                CCCMatchHostManager.Instance.AddMatchStartCountdownRequest( m_LocalPlayerType );
            }
            else
            {
                CCCPMMatchStartCountdownRequest matchStartCountdownRequest = new CCCPMMatchStartCountdownRequest();
                matchStartCountdownRequest.m_PlayerType = (byte)_playerType;
                matchStartCountdownRequest.Send();
            }
        }
        else
        {
            // on private or async match simulate the reply
            StartCountdownReply();
        }
    }

    /// <summary>
    /// Starts the countdown reply.
    /// </summary>
    private void StartCountdownReply()
    {
        // Runs once: a new wind is drawn first, then the tutorial trigger fires, the countdown
        // starts, the scene start effect plays, and scrolling and zoom are turned back on.
        if ( !this.RunCountdown )
        {
            // Drawn before the countdown, so the first wind is set before play begins.
            this.HostRequestWindChange();

            CCCTutorialManager.ActivateTrigger("#PRE_COUNTDOWN#" );

            this.RunCountdown = true;

            if (CSceneManager.Instance != null && 
                CSceneManager.Instance.SceneControl != null)
            {
                CSceneManager.Instance.SceneControl.PlayStartEffect();
            }

			// Scrolling and zoom are turned off again by SetMatchFinished.
			CInputManager.Instance.EnableScrolling = true;
			CInputManager.Instance.EnableZoom = true;
        }
    }

    /// <summary>
    /// Same routing as the countdown request: host through the host manager, client by message, and
    /// outside sync the reply follows at once.
    /// </summary>
    public void HostRequestMatchStart(PlayerType _playerType) {
		
        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("HostRequestMatchStart: PlayerType " + _playerType, CDralaviaLogType.MATCH );
        }

        if ( CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer )
        {
            if ( m_bMatchHost )
            {
                CCCMatchHostManager.Instance.AddMatchStartRequest( m_LocalPlayerType );
            }
            else
            {
                CCCPMMatchStartRequest matchStartRequest = new CCCPMMatchStartRequest();
                matchStartRequest.m_PlayerType = (byte)_playerType;
                matchStartRequest.Send();
            }
        }
        else
        {
            StartMatchReply();
        }

	}

    /// <summary>
    /// Starts the match reply.
    /// </summary>
    private void StartMatchReply()
    {
        // The MatchStart setter plays the start sound, starts the status output and stamps the
        // fight start; guarding here keeps a repeated reply from doing anything.
        if (!this.MatchStart)
        {
            this.MatchStart = true;
        }
    }

    /// <summary>
    /// Add the training situation with AI - copy componets of fortress -> only wookas, build walls
    /// </summary>
    private void CreateTrainingSituation() 
    {
        //Create game object for all wooka
        m_TrainingWookas = new GameObject("TrainingWookas");
        // The training fortress stands at the other player's fortress position, made of three
        // child groups of wall base components.
        m_TrainingWookas.transform.position = GetFortressPosition( OtherPlayerType );

        //create three groups
		int groupamount = 3;
        // Wookas training places the groups at x -50, 0 and 50 with two components each; the walls
        // training places them at -20, 0 and 20 with one component each.
        for ( int i = 0; i < groupamount; i++)
        {
            GameObject group = new GameObject( "Group" + i );
            group.transform.parent = m_TrainingWookas.transform;

            if ( CCCTutorialManager.TrainingType == TrainingType.Wookas )
            {
                group.transform.localPosition = new Vector3( ( i * 50) - 50, 0, 0 );
            }
            else
            if ( CCCTutorialManager.TrainingType == TrainingType.WookasWithWalls )
            {
                group.transform.localPosition = new Vector3( ( i * 20) - 20, 0, 0 );
            }

			CCCComponent parentComponent = null;
            int componentLength = 1;
            if ( CCCTutorialManager.TrainingType == TrainingType.Wookas )
            {
                componentLength = 2;
            }

            for( int k = 0; k < componentLength ; k++ )
            {
				// Every piece is built from the same component, with its category changed to
				// BLANK.
				CCCFullComponent componentOrig = CCCFortressManager.Instance.CreateFullComponent( "Medieval_WallBase_00_A" );
                componentOrig.Base.Category = ComponentCategory.BLANK;

                // Each piece is built as an enemy fortress component and placed under its group.
                GameObject currentGO = CCCFortressManager.Instance.CreateComponent( componentOrig,false,false,false, FortressType.EnemyPlayer );
                currentGO.transform.parent = group.transform;
                if ( CCCTutorialManager.TrainingType == TrainingType.Wookas )
                {
                    //make tiny
                    componentOrig.CurrentHp = 1;
                    // X position in resp. wookas have y/z = 0 (for jumping WOOKAs)
                    float xposition = ( k * 8 ) - 8;
                    // Wookas pieces get 1 HP. Base x is -8 for the first and 0 for the second,
                    // then shifted randomly by up to 3 either way; z is random between 0 and 1.
                    if ( CGameManager.Rand.NextDouble() > 0.5 )
                    {
                        xposition += (float)CGameManager.Rand.NextDouble() * 3f;
                    }
                    else
                    {
                        xposition -= (float)CGameManager.Rand.NextDouble() * 3f;
                    }
                    currentGO.transform.localPosition = new Vector3( xposition, 0, (float)CGameManager.Rand.NextDouble() );

                    // The first piece of a group gets a ParentObject child as its
                    // ParentOrgaObject; the later pieces are moved under it with their colliders
                    // turned off, so hits go through the first piece.
                    if ( k == 0 )
                    {
                        parentComponent = currentGO.GetComponent<CCCComponent>();
                        if ( parentComponent != null )
                        {
                            // create on object as "root" parent object for all following components(wookas) because this object
                            // will be hidden from other components and duplicated at the "parentComponent"
                            GameObject parentObject = new GameObject( "ParentObject" );
                            parentObject.transform.parent = currentGO.transform;
                            // set parentObject for the typical components functionality
                            parentComponent.ParentOrgaObject = parentObject.transform;
                        }
                    }
                    else
                    {
                        if ( parentComponent != null )
                        {
                            currentGO.transform.parent = parentComponent.ParentOrgaObject;
                        }
                        
                        // remove collider of wooka because we have a construct with ParentOrgaObject
                        Collider[] colliderArray = currentGO.GetComponentsInChildren<Collider>();
                        if ( colliderArray != null )
                        {
                            foreach ( Collider currentCollider in colliderArray )
                            {
                                currentCollider.enabled = false;
                            }
                        }
                    }

                    if ( CCCTutorialManager.TrainingType == TrainingType.Wookas )
                    {
                        // In Wookas training the sprites of every piece are hidden.
                        CUnityUtils.SetGameObjectSpritesVisible( currentGO , false );
                    }
                }
                else
                if ( CCCTutorialManager.TrainingType == TrainingType.WookasWithWalls )
                {
                    // Walls training: the first group uses a left end sprite, the last a right end
                    // sprite and the middle one a middle sprite, so the three pieces join into one
                    // wall.
                    currentGO.transform.localPosition = Vector3.zero;
                    if(i==0) 
                    {
                        CCCFortressManager.Instance.SetFortressComponentSpritesType(currentGO, ComponentPositionType.EndLeftSidedSprite );
                    }
                    else
                    if (i==groupamount-1)
                    {
                        CCCFortressManager.Instance.SetFortressComponentSpritesType(currentGO, ComponentPositionType.EndRightSidedSprite );
                    }
                    else
                    {
                        CCCFortressManager.Instance.SetFortressComponentSpritesType(currentGO, ComponentPositionType.Middle );
                    }
                }
            }
        }

        // Registers the built object as the other fortress and gives it a controller without
        // buffs. Clearing the wait flag is one of the conditions for m_bControllerReady.
        m_OtherPlayerFortress = m_TrainingWookas;
		AddWeaponController(OtherPlayerType, OtherPlayerFortress, null);
		m_bWaitForOtherPlayerFortressConfiguration = false;
    }

    /// <summary>
    /// Returns the intro animation playing time.
    /// If no animation available, return 0.0f;
    /// </summary>
    private float IntroAnimationPlayingTime()
    {
        // Returns the longest remaining time of any intro animation state, or 0 when the scene has
        // no intro animations.
        if ((CSceneManager.Instance.SceneControl == null) || (CSceneManager.Instance.SceneControl.IntroAnimations == null))
        {
            return 0.0f;
        }

        float maxTime = 0.0f;

		foreach (Animation anim in CSceneManager.Instance.SceneControl.IntroAnimations) {
			foreach( AnimationState anims in anim) {
                if (anims.length - anims.time > maxTime)
                {
					maxTime = anims.length - anims.time;
                }			
			}
		}

        return maxTime;
    }

	// Is the loading screen shown or the intro animation is playing
	private bool isIntroAnimationPlaying()
	{
		// Returns false at once while CCCLoadingScreenManager.Instance is not null; only without
		// it are the animations checked.
		CCCLoadingScreenManager logic = CCCLoadingScreenManager.Instance;
		if(logic != null)
		{
			return false;
		}

        if ( ( CSceneManager.Instance.SceneControl == null ) || ( CSceneManager.Instance.SceneControl.IntroAnimations == null ) )
        {
            return false;
        }

        bool playing = false;
		// True when any animation state has not reached its length.
		foreach (Animation anim in CSceneManager.Instance.SceneControl.IntroAnimations) {
			foreach( AnimationState anims in anim) {
				if(anims.time < anims.length) {
					playing = true;
                }			
			}
		}
		
        return playing;
	}	

    /// <summary>
    /// True until the show-enemy timer drops below zero; at exactly zero the intro still counts as
    /// playing.
    /// </summary>
    private bool isCameraIntroPlaying()
    {
        if(m_fMatchCameraIntroShowEnemyTimer >= 0.0f)
        {
            return true;
        }
        return false;
    }  

    #region Match Handling
    public override void ShowAimingHandle(Vector3 _end, float _fPower)
    {
        base.ShowAimingHandle(_end, _fPower);
    }

    public override void HideAimingHandle()
    {
        base.HideAimingHandle();
    }

    /// <summary>
    /// A click on a projectile triggers its special function for the local player, using the
    /// projectile's index and position.
    /// </summary>
    protected override void DetectAmmoClick(CCCAmmo _clickedAmmo)
    {
        this.HostRequestActivateAmmoSpecialFunction(
                                            this.GetPlayerId(this.LocalPlayerType), 
                                            _clickedAmmo.MovableObjectIdx, 
                                            _clickedAmmo.transform.position);
    }

    /// <summary>
    /// Starts the fight record: the achievement flags are cleared, the start time is stamped and
    /// duration counting begins. It does nothing without fight data.
    /// </summary>
    private void SetFightStart()
    {
        if (m_Fight == null)
        {
            return;
        }

        // reset hit/destroy/use specialAmmoFlag for achievements
        m_usedSpecialAmmo = false;
        m_repairedDuringFight = false;

        // StartTime comes from CTimeManager, and SetFightEnd adds the measured duration to it for
        // the end time.
        m_Fight.StartTime = CTimeManager.GetTime();
        m_matchStarted = true;
        m_matchDuration = 0.0f;

        if ( CAudioManager.Instance != null )
        {
            CAudioManager.Instance.Play( "sfx_gui_battle_start", PlayType.GUI );
        }
    }

	#endregion Match Handling

}
