/*
 * Central singleton manager for one game client: it holds the local player's state (name, slot and
 * faction, XP and level, both currencies), the opponents of the current match and the campaign
 * field picker, and it connects every currency or level change to achievements, KPI reporting, UI
 * refresh and the dirty flags that mark what needs saving. Player info flows to the server through
 * SyncPlayerInfoWithServer, and the reply returns through PluginMessageHandler, which also applies
 * manual currency changes. Purchases that fail for lack of coins are stored with
 * SetBuyActionSavedForConvertResult and are later replayed by DoBuyAction or dropped by
 * CancelBuyAction. OnAddManager must run before Instance is used, and OnUpdateManager checks for
 * level-ups on every tick once login has completed. The rest is static helpers: prefab
 * instantiation from Resources folders, explosion and flag effects, and formulas for currency
 * conversion, honor, stars, XP and castle strength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoMex.Server;
using UnityEngine;

/// <summary>
/// Manager registered through the base class hooks OnAddManager, OnRemoveManager and
/// OnUpdateManager. Most other code reaches it through the static Instance property, so that
/// property is null before registration and after removal.
/// </summary>
public class CGameManager : CDralaviaManagerBase
{
    /// <summary>
    /// Assigned in OnAddManager and cleared in OnRemoveManager. Static callers such as DoBuyAction
    /// do not go through it, but CheckBuyConditions and the lower-case reference in
    /// ChangeCoinsAndSendKPI do.
    /// </summary>
    private static CGameManager      instance;
    /// <summary>
    /// Static, so it survives changes of manager instance. GetLevelAndFieldId treats every value
    /// other than Campaign as online, and GameLeaveHandler sends a leave request only when the
    /// value is SyncOnlineMultiplayer.
    /// </summary>
    private static MatchType		 m_MatchModus;
    private CCCBasePlayerCouponData  m_playerCouponData = null;
    private bool                     m_NoMoreLevels = false;
    /// <summary>
    /// Raised by CheckLevelUp and cleared by ShowLevelUp, so the level-up popup is shown once for
    /// each detected level change.
    /// </summary>
    private bool                     m_LevelUp = false;
    /// <summary>
    /// Written only through the LocalPlayerSlot setter, which also derives the faction from this
    /// value.
    /// </summary>
    private int						 m_LocalPlayerCurrentSlot;
    private Faction					 m_LocalPlayerCurrentFaction = Faction.MedievalFort;
    private List<CCCBasePlayer>		 m_otherPlayer;//In the context must be only 1 player to add
    private int						 m_ScenarioId = -1; //FieldId
    /// <summary>
    /// Index into the filtered field list of the last field that GetLevelData picked in sequence.
    /// Any negative value, including the initial -1, makes the next pick random.
    /// </summary>
    public int						 LastLevel = -1;


    /// <summary>
    /// Identifier of a string-keyed AI opponent. AddAIPlayer(string) sets it and RemoveOtherPlayers
    /// resets it to empty.
    /// </summary>
    private string								m_AIPlayer;

    /// <summary>
    /// Set together with m_AILevel by AddAIPlayer(int, int) and reset to 0 by AddAIPlayer(string).
    /// </summary>
    private int								    m_AIFortressId;
    private int                                 m_AILevel;
    
    private string                              m_sMatchSceneName = string.Empty;
    private CCCBaseField                          m_sMatchField = null;
    /// <summary>
    /// Filled once in OnAddManager, always with the medieval faction, and read by
    /// GetRandomWookaExtraName.
    /// </summary>
    private List<string>                        m_WookaExtraGameObjectNames;
    /// <summary>
    /// Per-ammo-category prefab name lists, built in OnAddManager and sampled by
    /// GetRandomWookaWeaponName.
    /// </summary>
    private Dictionary<AmmoCategory, List<string>> m_WookaWeaponGameObjectNames;

    /// <summary>
    /// Static guard set by GameLeaveHandler once it has rebuilt the menu. While it is true, later
    /// leave messages return before the menu is rebuilt a second time.
    /// </summary>
    public static bool                          s_bLeavingToMenu = false;
    private CCCBasePlayer                       m_player = new CCCBasePlayer();
    /// <summary>
    /// One shared generator for every random helper here, such as level picks, delays, flight data
    /// and Wooka names, so all of them draw from one sequence.
    /// </summary>
    public static System.Random Rand = new System.Random();
    /// <summary>
    /// Active match manager. InitExplosion uses it to find cached effect prefabs and InitWhiteFlag
    /// reads the local player type from it. Either may be null outside a match.
    /// </summary>
    private static CCCMatchManagerBase m_activeMatchManager = null;

    /// <summary>
    /// One-shot event: MatchFinished invokes it and then clears it, so each handler must be
    /// registered again for every match.
    /// </summary>
    public event MatchFinishedDelegate OnMatchFinished;
    public SyncPlayerInfoFinishedDelegate OnSyncPlayerInfoFinished;

    /// <summary>
    /// Request under construction. SyncPlayerInfoWithServer sets this to null after sending and
    /// creates a new one on the next call, so the request stored as last-sent is never changed
    /// afterwards.
    /// </summary>
    CCCSetUserInfoRequest_V2 m_CurrentUserInfoRequest = new CCCSetUserInfoRequest_V2();
    /// <summary>
    /// Copy of the request that was sent last. New requests are compared against it to skip sends
    /// that would change nothing. The reply handler also overwrites its FacebookId.
    /// </summary>
    CCCSetUserInfoRequest_V2 m_LastUserInfoRequest    = new CCCSetUserInfoRequest_V2();
    /// <summary>
    /// Campaign field being attacked. OnHexMatchStarted sets it and OnHexMatchFinished reads it, so
    /// it is null until the first started match.
    /// </summary>
    private CCCBasePlayerField      m_MatchAgainstField = null;
    private bool                    m_bRematch = false;
    public bool Rematch { get { return m_bRematch; } set { m_bRematch = value; } }

    /// <summary>
    /// Guards reply handling: when player data changes while this is true,
    /// m_PlayerInfoChangedWhileWaiting is raised, and PluginMessageHandler then ignores the reply.
    /// </summary>
    private bool                m_WaitingForSyncReply = false;
    private bool                m_PlayerInfoChangedWhileWaiting = false;

    /// <summary>
    /// Identifiers handed to the not-enough-currency popups by CheckBuyConditions. Popup callers
    /// can tell which case opened them by this value.
    /// </summary>
    public const string NotEnoughRCIdentifier = "NotEnoughRC";
    public const string NotEnoughVCIdentifier = "NotEnoughVC";
    public const string ConvertVCToRCIdentifier = "VCToRC";
    /// <summary>
    /// Lazily built and cached by GetClientInfo, so the device information is read only once per
    /// run.
    /// </summary>
    private static ClientInfo m_clientInfo = null;
    /// <summary>
    /// Explicit numbers are the values of the enum itself. ChangeCoinsAndSendKPI branches on these
    /// four, and any other cast value is reported as "UnknownType".
    /// </summary>
    public enum CoinsChangeType
    {
        ComponentSell = 11,
        EnvironmentBonus = 40,
        BuySlot = 50,
        DailyLogin = 60,
    }
    public delegate void MatchFinishedDelegate(bool localPlayerWon, CCCBaseFight fight);
    public delegate void SyncPlayerInfoFinishedDelegate();

    /// <summary>
    /// Buy action waiting for a currency conversion. BuyItemType.None means nothing is pending.
    /// DoBuyAction() replays it.
    /// </summary>
    private static BuyItemType m_buyActionSavedForConvertResult = BuyItemType.None;
    /// <summary>
    /// Object that goes with the saved buy action. ResetBuyActionSavedForConvertResult clears only
    /// the type, so this reference stays readable through GetSavedLastRelevantObj after a reset.
    /// </summary>
    private static MonoBehaviour m_buyActionSavedLastRelevantObject = null;

    public static CCCMatchManagerBase MatchManager { get { return m_activeMatchManager; } set { m_activeMatchManager = value; } }
    public static CGameManager Instance { get { return instance; } }
    public static MatchType MatchModus { set { m_MatchModus = value; } get { return m_MatchModus; } }

    public CCCBasePlayer LocalPlayer { get { return m_player; } set { m_player = value; } }
    public CCCBasePlayerCouponData LocalPlayerCouponData { get { return m_playerCouponData; } set { m_playerCouponData = value; } }
    /// <summary>
    /// The setter acts only when the name really changes: it requests a server sync, marks the
    /// change as unsent if a reply is pending, stores the name and flags the local player dirty.
    /// </summary>
    public string                   LocalPlayerName
    {
        set
        {
            if (m_player.Name != value)
            {
                CCCMemoryDB.SyncPlayerInfoWithServer = true;

                // Raising this makes PluginMessageHandler ignore the reply that is still pending,
                // because that reply belongs to data older than the new name.
                if (m_WaitingForSyncReply)
                {
                    m_PlayerInfoChangedWhileWaiting = true;
                }

                m_player.Name = value;
                CCCMemoryDB.Dirty |= DirtyFlags.LocalPlayer;
            }
        }
        get
        {
            return m_player.Name;
        }
    }

    public bool                     NoMoreLevels
    {
        get
        {
            return m_NoMoreLevels;
        }
        set
        {
            m_NoMoreLevels = value;
        }
    }

    /// <summary>
    /// Setting the slot also derives the faction: slots 0 to 9 give MedievalFort and 10 or above
    /// give PiratesFort. For example slot 3 gives medieval and slot 12 gives pirates. A negative
    /// slot leaves the previous faction unchanged.
    /// </summary>
    public int                      LocalPlayerSlot
    {
        get
        {
            return m_LocalPlayerCurrentSlot;
        }
        set
        {
            // Returning early on an unchanged value keeps the derived faction as it is.
            if (m_LocalPlayerCurrentSlot == value)
                return;

            m_LocalPlayerCurrentSlot = value;

            if ((m_LocalPlayerCurrentSlot >= 0) && (m_LocalPlayerCurrentSlot < 10))
            {
                m_LocalPlayerCurrentFaction = Faction.MedievalFort;
            }
            else if (m_LocalPlayerCurrentSlot >= 10)
            {
                m_LocalPlayerCurrentFaction = Faction.PiratesFort;
            }
        }
    }

    public Faction			        LocalPlayerCurrentFaction { get { return m_LocalPlayerCurrentFaction; } }

    public List<CCCBasePlayer>        OtherPlayers { get { return m_otherPlayer; } set { m_otherPlayer = value; } }
    /// <summary>
    /// First entry of OtherPlayers, or null when the list is missing or empty.
    /// </summary>
    public CCCBasePlayer              OtherPlayer
    {
        get
        {
            if (OtherPlayers != null && OtherPlayers.Count > 0)
            {
                return OtherPlayers[0];
            }
            return null;
        }
    }
    public string                   AIPlayer { get { return m_AIPlayer; } }
    public int                      AIFortressId { get { return m_AIFortressId; } }
    public int                      AILevel { get { return m_AILevel; } }

    public int                        ScenarioId { get { return m_ScenarioId; } set { m_ScenarioId = value; } }

    public string                   SceneName { get { return m_sMatchSceneName; } set { m_sMatchSceneName = value; } }

    public CCCBaseField             Field { get { return m_sMatchField; } set { m_sMatchField = value; } }

    public CCCBasePlayerField       CurrentMatchAgainstField
    {
        get { return m_MatchAgainstField; }
    }

    public int						Level { get { return m_player.Level; } }
    public int						Xp { get { return m_player.Xp; } }
    public float					XpPercentageThisLevel { get { return m_player.XpPercentageThisLevel; } }

    /// <summary>
    /// The setter works out the change from the old balance. A drop is reported to achievements as
    /// spent coins, a gain plays the payment sound while the fortress editor and audio manager
    /// exist, and any change refreshes the player info UI.
    /// </summary>
    public int IngameCoins
    {
        get
        {
            return m_player.IngameCoins;
        }
        set
        {
            int iDiff = 0;
            // The difference is computed only inside this check. With no achievement manager iDiff
            // stays 0, so the sound and the UI refresh below are skipped as well.
            if (CCCAchievementManager.Instance != null)
            {
                // Example: balance 500 and new value 320 give iDiff -180, so OnVCSpend(180) is
                // called.
                iDiff = value - m_player.IngameCoins;
                if (iDiff < 0)
                {
                    CCCAchievementManager.Instance.OnVCSpend(-iDiff);
                }
            }

            m_player.IngameCoins = value;
            // Only gains play the payment sound, and only while the fortress editor is active.
            if (iDiff > 0 && CCCFortressEditorManager.Instance != null && CAudioManager.Instance != null)
            {
                CAudioManager.Instance.Play(CCCGlobals.SoundGuiPayment, PlayType.SimpleSFX);
            }
            if (iDiff != 0 && CCCMenuPlayerInfoLogic.GetInstance() != null)
            {
                CCCMenuPlayerInfoLogic.GetInstance().refreshUI();
            }
        }
    }
    /// <summary>
    /// Same flow as IngameCoins, but the stored value is unsigned and is cast to int for reading
    /// and for the difference, and spending is reported to the achievement manager as RC.
    /// </summary>
    public int PremiumCoins
    {
        get
        {
            return (int)m_player.PremiumCoins;
        }
        set
        {
            int iDiff = 0;
            if (CCCAchievementManager.Instance != null)
            {
                // Both sides are int here, so spending more than the balance gives a negative
                // difference. The cast to uint on the store below then wraps a negative value.
                iDiff = value - (int)m_player.PremiumCoins;
                if (iDiff < 0)
                {
                    CCCAchievementManager.Instance.OnRCSpend(-iDiff);
                }
            }

            m_player.PremiumCoins = (uint)value;
            if (iDiff > 0 && CCCFortressEditorManager.Instance != null && CAudioManager.Instance != null)
            {
                CAudioManager.Instance.Play(CCCGlobals.SoundGuiPayment, PlayType.SimpleSFX);
            }

            if (iDiff != 0 && CCCMenuPlayerInfoLogic.GetInstance() != null)
            {
                CCCMenuPlayerInfoLogic.GetInstance().refreshUI();
            }
        }
    }
    public float PremiumAmmos
    {
        get { return m_player.NumPremiumAmmo; }
        // The energy manager is shown the signed change before the new value is stored, so it can
        // display a gain or a loss.
        set
        {
            if (CCCEnergyManager.Instance != null)
            {
                CCCEnergyManager.Instance.ShowChangeValue(value - m_player.NumPremiumAmmo);
            }
            m_player.NumPremiumAmmo = value;
        }
    }
    public int PremiumFireOption
    {
        get { return m_player.NumPremiumFireOption; }
        set
        {
            m_player.NumPremiumFireOption = value;
        }
    }

    public bool                     HasLeveldUp
    {
        get
        {
            return m_LevelUp;
        }
        set
        {
            m_LevelUp = value;
        }
    }

    /// <summary>
    /// Non-forced call: clamping and the level-1 bonus both apply.
    /// </summary>
    public int AddXp(int _Xp)
    { 
        return AddXp(_Xp, false);
    }

    //adds Xp and returns how much Xp was added (could be different from _Xp due to clamping)
    public int AddXp(int _Xp, bool _bForce)
    {
        // A non-forced gain larger than the XP needed for this level is clamped to that amount.
        // Example: 150 XP with 100 needed adds 100.
        if (!_bForce && _Xp > m_player.XpNeededThisLevel)
        {
            CDralaviaDebug.LogWarning("Wanted to add xp: " + _Xp + " clamped to: " + m_player.XpNeededThisLevel);
            _Xp = m_player.XpNeededThisLevel;
        }
        //first level battle bonus
        else if (!_bForce && m_player.Level == 1)
        {
            int xpAdditional = (m_player.XpNeededThisLevel - m_player.XpThisLevel);
            _Xp = _Xp + xpAdditional;
            CDralaviaDebug.Log("Additional XP: " + xpAdditional);
        }

        int oldXp = Xp;
        // The sum is done in long so a gain near int.MaxValue cannot wrap. The result is then held
        // between 0 and int.MaxValue before it is narrowed back to int.
        long newXp = Xp;
        newXp += _Xp;

        // We check if we are close to an integer mismatch
        if (newXp > int.MaxValue)
        {
            newXp = int.MaxValue;
        }
        else if (newXp < 0)
        {
            newXp = 0;
        }

        m_player.Xp = (int)newXp;
        // Returns the change actually applied after both clamps, which can be smaller than the
        // requested amount or negative for negative input.
        return m_player.Xp - oldXp;
    }

    /// <summary>
    /// Called every update while logged in. It relies on CheckLevelUp of the player to compare
    /// against the total XP for the next level and to advance the level, so at most one level-up is
    /// handled per call.
    /// </summary>
    void CheckLevelUp()
    {
        // A negative total for the next level skips the check entirely.
        if (m_player != null && m_player.XpTotalNeededNextLevel >= 0 && m_player.CheckLevelUp(m_player.XpTotalNeededNextLevel))
        {
            if(CCCAchievementManager.Instance != null)
            {
                CCCAchievementManager.Instance.OnLevelUp(m_player.Level);
            }
            // Fires the triggers for every level reached so far, not only the new one.
            ActivateTutorialTriggers(m_player.Level);
            // Marks the sync as outdated if a reply is still pending, then requests a new sync and
            // raises the flag that ShowLevelUp reads.
            if (m_WaitingForSyncReply)
            {
                m_PlayerInfoChangedWhileWaiting = true;
            }
            CCCMemoryDB.SyncPlayerInfoWithServer = true;
            m_LevelUp = true;

            CCCMemoryDB.Dirty |= DirtyFlags.LocalPlayer;
            // KPI and energy managers are used without null checks here, unlike the achievement
            // manager above.
            CCCKPIManager.Instance.AddLevelUp(LocalPlayer, (m_player.Level - 1), m_player.Level);
            CCCEnergyManager.Instance.SetLevelUpRaiseValue();
        }
    }

    /// <summary>
    /// Fires "#LEVEL_REACHED#1" up to "#LEVEL_REACHED#n" for the player's current level n on every
    /// call.
    /// </summary>
    private void ActivateTutorialTriggers(int _Level)
    {
        for (int i = 1; i <= m_player.Level; i++)
        {
            CCCTutorialManager.ActivateTrigger("#LEVEL_REACHED#" + i);
        }
    }

    /// <summary>
    /// Goes through the coin properties, so achievements, sounds and UI refresh fire as for any
    /// other change. The coins change even when no KPI manager exists, and the return value only
    /// reports whether a KPI record was sent.
    /// </summary>
    public bool ChangeCoinsAndSendKPI(CoinsChangeType _type, int _addPremiumCoins, int _addInGameCoins, string _info = "")
    {
        // Zero amounts are skipped so the property setters are not run for currencies that do not
        // change.
        if (_addPremiumCoins != 0)
        {
            PremiumCoins += _addPremiumCoins;
        }
        if (_addInGameCoins != 0)
        {
            IngameCoins += _addInGameCoins;
        }

        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("ChangeCoins (Type " + _type + "): Premium " + _addPremiumCoins + " InGame " + _addInGameCoins);
        }
        CCCMemoryDB.Dirty |= DirtyFlags.LocalPlayerCoins;
        // Each known type maps to its own KPI call, and every other type goes to a generic balance
        // entry labelled "UnknownType".
        if (CCCKPIManager.Instance != null)
        {
            if (_type == CoinsChangeType.EnvironmentBonus)
            {
                CCCKPIManager.Instance.AddFightInGameBonus(Instance.LocalPlayer, _addPremiumCoins, _addInGameCoins);
            }
            else if (_type == CoinsChangeType.ComponentSell)
            {
                CCCKPIManager.Instance.AddSell(Instance.LocalPlayer, _addPremiumCoins, _addInGameCoins, _info);
            }
            else if (_type == CoinsChangeType.BuySlot)
            {
                CCCKPIManager.Instance.AddUserBalance("BuySlot", Instance.LocalPlayer, _addPremiumCoins, _addInGameCoins, null, null);
            }
            else if (_type == CoinsChangeType.DailyLogin)
            {
                CCCKPIManager.Instance.AddUserBalance("DailyLogin", instance.LocalPlayer, _addPremiumCoins, _addInGameCoins, null, null);
            }
            else
            {
                CCCKPIManager.Instance.AddUserBalance("UnknownType", Instance.LocalPlayer, _addPremiumCoins, _addInGameCoins, null, null);
            }
            return true;
        }
        return false;
    }

    #region App

    /// <summary>
    /// Registration order matters: the instance must be set before the plugin handler can receive
    /// replies, and the other-player list must exist before AddOtherPlayer runs.
    /// </summary>
    protected override void OnAddManager()
    {
        instance = this;
        m_otherPlayer = new List<CCCBasePlayer>();
        m_WookaExtraGameObjectNames = GetResourcesWookaPrefabNames(Faction.MedievalFort, "extra");
        m_WookaWeaponGameObjectNames = GetResourcesWookaWeaponPrefabNames(Faction.MedievalFort);

        // Server replies to the player info sync arrive through this handler, see
        // PluginMessageHandler.
        CConnectionManager.Instance.AddPluginMessageHandler(this.PluginMessageHandler);
    }

    protected override void OnRemoveManager()
    {
        instance = null;
    }

    /// <summary>
    /// Does nothing until the login manager reports the logged-in state, so level-ups are detected
    /// only after login. The rest is debug keyboard shortcuts that run only with debug infos
    /// enabled.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        if (CCCLoginManager.Instance == null ||
            CCCLoginManager.Instance.GetState() != CCELoginState.LOGGED_IN)
        {
            return;
        }

        // Runs every tick. CheckLevelUp is cheap when no level change is due.
        CheckLevelUp();

        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                // Key A opens the attack report popup exclusively.
                CLogicParams lParams = new CLogicParams();
                lParams.m_Identifier = "PopupReport";
                CCCMenuAttackReport lReport = CLogicManager.Instance.AddLogicExclusive<CCCMenuAttackReport>(lParams);
            }
            if (Input.GetKeyDown(KeyCode.M))
            {
                Resources.UnloadUnusedAssets();
            }
            if (Input.GetKeyDown(KeyCode.N))
            {
                System.GC.Collect();
                CDralaviaDebug.Log("GC.Collect()");
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                int level = Instance.Level;
                CCCPopupLevelUpParams lParams = new CCCPopupLevelUpParams(level);
                CLogicManager.Instance.AddLogicExclusive<CCCPopupLevelUpLogic>(lParams);
            }
            if (Input.GetKeyDown(KeyCode.P))
            {
                // Key P adds 111 premium coins, marks the coins dirty and records a test purchase
                // whose transaction id carries a random suffix so that each record is distinct.
                Instance.PremiumCoins += 111;
                CCCMemoryDB.Dirty |= DirtyFlags.LocalPlayerCoins;
                CCCKPIManager.Instance.AddPurchase(LocalPlayer, 1.11f, 111, "test.package", "123456.654321" + Rand.Next(), string.Empty);
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                Instance.PremiumAmmos = 0;
                CCCEnergyManager.Instance.UpdateGui();
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                // Key H logs winner and loser honor for four fixed pairs, each in both orders,
                // using the int overload of GetMatchResultHonorValue.
                int p1 = 0;
                int p2 = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        p1 = 85;
                        p2 = 914;
                    }
                    else if (i == 1)
                    {
                        p1 = 914;
                        p2 = 85;
                    }
                    else if (i == 2)
                    {
                        p1 = 63;
                        p2 = 1014;
                    }
                    else if (i == 3)
                    {
                        p1 = 1014;
                        p2 = 63;
                    }

                    CDralaviaDebug.LogError("Player1: " + p1 + "Player2: " + p2);
                    int winner;
                    int loser;
                    GetMatchResultHonorValue(p1, p2, true, out winner, out loser);
                    CDralaviaDebug.LogError("Player1 Wins:  Winner: " + winner + " Loser: " + loser);
                    GetMatchResultHonorValue(p1, p2, false, out winner, out loser);
                    CDralaviaDebug.LogError("Player2 Wins:  Winner: " + winner + " Loser: " + loser);
                }
            }
        }
    }
    #endregion

    #region VirtualCurrency_PremiumCurrency_Exchange
    /// <summary>
    /// Buys the requested in-game coins with premium coins at the rate for the player's level.
    /// Returns false and changes nothing when premium coins are short.
    /// </summary>
    public bool TryConvertRealCurrencyToVirtualCurrency(int _IngameCoins)
    {
        int iNeededPremiumCoins = GetConvertCurrencyValue(_IngameCoins);

        // The check is done before any deduction, so a failed attempt leaves both balances as they
        // were.
        if (PremiumCoins < iNeededPremiumCoins)
            return false;

        PremiumCoins -= iNeededPremiumCoins;
        // The player info UI is handed the final in-game total before the IngameCoins setter runs
        // its own refresh.
        if (CCCMenuPlayerInfoLogic.GetInstance() != null)
        {
            CCCMenuPlayerInfoLogic.GetInstance().setVirtualCurrencyHide(IngameCoins + _IngameCoins);
        }
        IngameCoins += _IngameCoins;

        if (CCCKPIManager.Instance != null)
        {
            CCCKPIManager.Instance.AddConvertRC(LocalPlayer, -iNeededPremiumCoins, _IngameCoins);
        }

        return true;
    }

    public int GetConvertCurrencyValue(int _IngameCoins)
    {
        return GetConvertCurrencyValue(_IngameCoins, LocalPlayer.Level);
    }

    /// <summary>
    /// Truncates coins times rate to an int with a floor of 1. Example: 500 coins at a rate of
    /// 0.001 gives 0.5, which truncates to 0 and becomes 1.
    /// </summary>
    public int GetConvertCurrencyValue(int _IngameCoins, int _playerLevel)
    {
        int iReturnValue = (int)(_IngameCoins * GetConvertRatioRCPerVC(_playerLevel));
        // Zero or negative results, including those from zero or negative input, are raised to 1.
        if (iReturnValue <= 0)
        {
            iReturnValue = 1;
        }
        return iReturnValue;
    }

    /// <summary>
    /// Builds a level-dependent term (level * RCSizeOfNumbers)^RCGrowthValueFactor +
    /// RCBaseInitRcValue, divides it by the same term at level 1, scales by RCBaseGoldRcRatio and
    /// returns the reciprocal. Example with size 1, growth 2, base 0 and ratio 100: level 1 gives
    /// 100, so 0.01; level 3 gives 900, so about 0.00111.
    /// </summary>
    public float GetConvertRatioRCPerVC(int _playerLevel)
    {
        // Reference value at level 1. Because of it, the level-1 result reduces to 1 /
        // RCBaseGoldRcRatio.
        float fGold100KonStart = Mathf.Pow(1f * CCCBaseConfiguration.Instance.RCSizeOfNumbers, CCCBaseConfiguration.Instance.RCGrowthValueFactor) + CCCBaseConfiguration.Instance.RCBaseInitRcValue;
        float fGoldFactorBerechnet = Mathf.Pow(_playerLevel * CCCBaseConfiguration.Instance.RCSizeOfNumbers, CCCBaseConfiguration.Instance.RCGrowthValueFactor) +CCCBaseConfiguration.Instance.RCBaseInitRcValue;
        float fDiamondPerGold = CCCBaseConfiguration.Instance.RCBaseGoldRcRatio / fGold100KonStart * fGoldFactorBerechnet;
        float fConvertValue = 1 / fDiamondPerGold;

        if (CCCGlobals.bGeneralShowDebugInfos)
        {
            CDralaviaDebug.Log("Diamond Per Gold: " + fConvertValue);
        }
        return fConvertValue;
    }
    
    #endregion

    #region BuyCoins
    /// <summary>
    /// Shows the message and discards the conversion flag.
    /// </summary>
    public bool CheckBuyConditions(int _buyPremiumCoins, int _buyIngameCoins)
    {
        bool dummy;
        return CheckBuyConditions(_buyPremiumCoins, _buyIngameCoins, out dummy);
    }

    public bool CheckBuyConditions(int _buyPremiumCoins, int _buyIngameCoins, out bool _waitForConvertResult)
    {
        return CheckBuyConditions(_buyPremiumCoins, _buyIngameCoins, true, out _waitForConvertResult);
    }

    public bool CheckBuyConditions(int _buyPremiumCoins, int _buyIngameCoins, bool _showMessage)
    {
        bool dummy;
        return CheckBuyConditions(_buyPremiumCoins, _buyIngameCoins, _showMessage, out dummy);
    }

    /// <summary>
    /// Checks premium coins first: when they are short, it returns false without looking at in-game
    /// coins. When only in-game coins are short and messages are on, it offers to convert the
    /// shortfall and reports through the out parameter that a conversion result is awaited.
    /// </summary>
    public bool CheckBuyConditions(int _buyPremiumCoins, int _buyIngameCoins, bool _showMessage, out bool _waitForConvertResult)
    {
        _waitForConvertResult = false;

        // Premium coins cannot be converted into, so this case only shows the not-enough popup and
        // never sets the wait flag.
        if (PremiumCoins < _buyPremiumCoins)
        {
            if (_showMessage)
            {
                CCCPopupNotEnoughCurrency.ShowInfoRC(NotEnoughRCIdentifier,
                                            CDralaviaLocaManager.GetInstance().Get(120), //TXT_CASHIERFAILED_
                                            CDralaviaLocaManager.GetInstance().Get(1000968), //TXT_GETMOREMONEY_TT
                                            false, _buyPremiumCoins, _buyIngameCoins);
            }
            return false;
        }
        if (IngameCoins < _buyIngameCoins)
        {
            if (_showMessage)
            {
                // Only the shortfall is priced. Example: cost 500 while holding 320 gives 180
                // coins to convert, priced by GetConvertCurrencyValue at the player's level.
                int iNeededIngameCoins = (_buyIngameCoins - IngameCoins);

                // Set only when the popup is shown. Without a message, callers get false with no
                // pending conversion.
                _waitForConvertResult = true;
                CCCPopupNotEnoughCurrency.ShowInfo(ConvertVCToRCIdentifier,
                                            CDralaviaLocaManager.GetInstance().Get(1000941), //TXT_VCSHOP
                                            CDralaviaLocaManager.GetInstance().Get(1000969, iNeededIngameCoins), //TXT_CURRENCYCONVERT_T
                                            true, instance.GetConvertCurrencyValue(iNeededIngameCoins), true, iNeededIngameCoins, false);
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// Replays the buy action stored earlier with SetBuyActionSavedForConvertResult, usually after
    /// a currency conversion.
    /// </summary>
    public static bool DoBuyAction()
    {
        return DoBuyAction(m_buyActionSavedForConvertResult);
    }

    /// <summary>
    /// Carries out the effect of a buy type through the fortress editor, the energy manager or the
    /// GUI editor. Types with no branch do nothing, and every path returns false.
    /// </summary>
    public static bool DoBuyAction(BuyItemType _buyItemType)
    {
        CDralaviaDebug.Log("Do check DoBuyAction!");

        // Component and buff purchases first restore the saved object as the editor selection,
        // then report the purchase to achievements, clear the saved type and snap the editor
        // trigger logic.
        if (_buyItemType == BuyItemType.BuyComponent || _buyItemType == BuyItemType.BuyBuff)
        {
            if (CCCFortressEditorManager.Instance != null)
            {
                // The exact type is compared, so subclasses of the movable editor object are not
                // selected again.
                if (m_buyActionSavedLastRelevantObject != null && m_buyActionSavedLastRelevantObject.GetType() == typeof(CCCFortressEditorObjectMovable))
                {
                    CCCFortressEditorManager.Instance.SelectedGeneralObjectScript = (CCCFortressEditorBase)m_buyActionSavedLastRelevantObject;
                }

                //Achievements
                if (CCCAchievementManager.Instance != null)
                {
                    CCCAchievementManager.Instance.OnBuyItem(m_buyActionSavedLastRelevantObject);
                }
                
                // Cleared before SnapTriggerLogic runs, so code it reaches sees no pending action.
                ResetBuyActionSavedForConvertResult();
                CCCFortressEditorManager.Instance.SnapTriggerLogic(true, false, false);
            }
            else
            {
                ResetBuyActionSavedForConvertResult();
            }
        }
        else if (_buyItemType == BuyItemType.RepairAll)
        {
            if (CCCFortressEditorManager.Instance == null)
            {
                CDralaviaDebug.LogError("FortressEditorManager null");
                return false;
            }

            //should occur before repair cooldown is started, because RepairCostsRaw depends on repair time
            CCCFortressEditorManager.Instance.RepairAllItems();
            ResetBuyActionSavedForConvertResult();
        }
        else if (_buyItemType == BuyItemType.BuyAmmoCoins)
        {
            if (CCCEnergyManager.Instance == null)
            {
                CDralaviaDebug.LogError("EnergyManager null");
                return false;
            }
            // Unlike the other branches, refilling energy leaves the saved buy type as it is.
            CCCEnergyManager.Instance.RefillEnergy(true);
        }
        else if (_buyItemType == BuyItemType.RepairComponent)
        {
            CCCGuiEditor guiEditor = CCCGuiEditor.GetInstance();
            if (guiEditor != null)
            {
                guiEditor.RepairActiveComponent(false);
            }
        }
        else if (_buyItemType == BuyItemType.UpgradeComponent)
        {
            CCCGuiEditor guiEditor = CCCGuiEditor.GetInstance();
            if (guiEditor != null)
            {
                guiEditor.UpgradeActiveComponent();
            }
        }
        else if (_buyItemType == BuyItemType.SetShieldModeCatapult)
        {
            CCCGuiEditor guiEditor = CCCGuiEditor.GetInstance();
            if (guiEditor != null)
            {
                guiEditor.ActivateSelectedShieldMode();
            }
        }
        else if (_buyItemType == BuyItemType.SetShieldModeDragon)
        {
            CCCGuiEditor guiEditor = CCCGuiEditor.GetInstance();
            if (guiEditor != null)
            {
                guiEditor.ActivateSelectedShieldMode();
            }
        }
        else if (_buyItemType == BuyItemType.SetShieldModeMage)
        {
            CCCGuiEditor guiEditor = CCCGuiEditor.GetInstance();
            if (guiEditor != null)
            {
                guiEditor.ActivateSelectedShieldMode();
            }
        }
        else if (_buyItemType == BuyItemType.SetShieldModeNone)
        {
            CCCGuiEditor guiEditor = CCCGuiEditor.GetInstance();
            if (guiEditor != null)
            {
                guiEditor.ActivateSelectedShieldMode();
            }
        }

        return false;
    }

    /// <summary>
    /// Undoes a pending component or buff purchase by selecting the saved object again and snapping
    /// with a different flag set than DoBuyAction. Other pending types stay saved.
    /// </summary>
    public static void CancelBuyAction()
    {
        if (m_buyActionSavedForConvertResult == BuyItemType.BuyComponent || m_buyActionSavedForConvertResult == BuyItemType.BuyBuff)
        {
            if (CCCFortressEditorManager.Instance != null)
            {
                if (m_buyActionSavedLastRelevantObject != null && m_buyActionSavedLastRelevantObject.GetType() == typeof(CCCFortressEditorObjectMovable))
                {
                    CCCFortressEditorManager.Instance.SelectedGeneralObjectScript = (CCCFortressEditorBase)m_buyActionSavedLastRelevantObject;
                }

                CCCFortressEditorManager.Instance.SnapTriggerLogic(true, true, false);
            }
            ResetBuyActionSavedForConvertResult();
        }
    }

    /// <summary>
    /// Saves a buy type with no related object.
    /// </summary>
    public static void SetBuyActionSavedForConvertResult(BuyItemType _buyItemType)
    {
        SetBuyActionSavedForConvertResult(_buyItemType, null);
    }

    /// <summary>
    /// Only one pending action is kept: a new one overwrites an unprocessed previous one and only
    /// logs a warning.
    /// </summary>
    public static void SetBuyActionSavedForConvertResult(BuyItemType _buyItemType, MonoBehaviour _relevantObject)
    {
        if (m_buyActionSavedForConvertResult != BuyItemType.None)
        {
            CDralaviaDebug.LogWarning("last saved buy action not processed", CDralaviaLogType.Shop);
        }
        m_buyActionSavedForConvertResult = _buyItemType;
        m_buyActionSavedLastRelevantObject = _relevantObject;
    }

    /// <summary>
    /// Clears only the type. The object reference stays until the next save.
    /// </summary>
    public static void ResetBuyActionSavedForConvertResult()
    {
        m_buyActionSavedForConvertResult = BuyItemType.None;
    }

    /// <summary>
    /// Still returns the last object after a reset, see the reset method.
    /// </summary>
    public static MonoBehaviour GetSavedLastRelevantObj()
    {
        return m_buyActionSavedLastRelevantObject;
    }

    #endregion

    #region Shield
    //Only for mode category
    public static void GetShieldModeCosts(AmmoCategory _shieldModeCat, out int _vc, out int _rc)
    {
        // Both outputs start at zero, so callers get 0/0 when no shop item exists.
        _vc = 0;
        _rc = 0;

        // For the current mapping the id is never negative, so the early return only matters if
        // the static ids change.
        int shieldMode = GetShieldModeId(_shieldModeCat);
        if (shieldMode < 0)
            return;

        CCCInventoryCollection inventory = null;
        // Shield modes are looked up as fortress inventory collections keyed by the shield static
        // id.
        inventory = CCCInventoryManager.Instance.GetCollection(GeneralobjectCategory.Fortress, shieldMode);
        
        if (inventory.ShopItem != null)
        {
            _vc = inventory.ShopItem.IngameCost;
            _rc = inventory.ShopItem.PremiumCost;
        }
        else
        {
            CDralaviaDebug.LogError("ShopItem not exists: " + inventory.GameObjectName);
        }
    }    

    /// <summary>
    /// Maps Catapult, Dragon and Mage to their shield ids. Every other category, including None,
    /// falls through to the cannon shield id.
    /// </summary>
    public static int GetShieldModeId(AmmoCategory _shieldModeCat)
    {
        int res = -1;

        if (_shieldModeCat == AmmoCategory.Catapult)
        {
            res = CCCGlobals.ShieldCategoryCatapultStaticId;
        }
        else if (_shieldModeCat == AmmoCategory.Dragon)
        {
            res = CCCGlobals.ShieldCategoryDragonStaticId;
        }
        else if (_shieldModeCat == AmmoCategory.Mage)
        {
            res = CCCGlobals.ShieldCategoryMageStaticId;
        }
        else
        {
            res = CCCGlobals.ShieldCategoryCannonStaticId;
        }
    
        return res;
    }

    #endregion

    public void GetLevelAndFieldId(out string _sLevelScene, out int _iLevelFieldId)
    {
        // Every match type other than Campaign counts as online here, and the pick is sequential,
        // not random.
        GetLevelAndFieldId(out _sLevelScene, out _iLevelFieldId, MatchModus != MatchType.Campaign, false);
    }

    public void GetLevelAndFieldId(out string _sLevelScene, out int _iLevelFieldId, bool _onlineModus, bool _bRandom)
    {
        CCCBaseField lock_LevelCCCBaseField;
        // GetLevelData never returns null, so the scene name and id here always come from either a
        // real field or the forest fallback.
        Instance.GetLevelData(out lock_LevelCCCBaseField, _onlineModus, _bRandom);
        _sLevelScene = lock_LevelCCCBaseField.NameScene;
        _iLevelFieldId = lock_LevelCCCBaseField.Id;
    }


    public void GetLevelData(out CCCBaseField _LevelScene, bool _onlineModus)
    {
        GetLevelData(out _LevelScene, _onlineModus, false);
    }

    /// <summary>
    /// Filters all editable fields down to Wooka fields plus the online or campaign fields for the
    /// mode, then picks one either randomly or in sequence. If nothing is found, a field with id 0
    /// and scene "Scn_Forest" is returned instead.
    /// </summary>
    public void GetLevelData(out CCCBaseField _LevelScene, bool _onlineModus, bool _bRandom)
    {
        _LevelScene = null;

        IList<CCCEditableField> EditableFieldList = CCCEditableField.Manager.GetAll();
        CCCEditableField lock_CCCEditableField = null;
        if (EditableFieldList != null && EditableFieldList.Count > 0)
        {
            List<CCCEditableField> fieldList = new List<CCCEditableField>();
            foreach (CCCEditableField eField in EditableFieldList)
            {
                // Wooka fields are included in both modes, and in each mode only one of Online and
                // Campaign is added.
                if (eField.Category == FieldCategory.Wooka || (_onlineModus && eField.Category == FieldCategory.Online)
                    || (!_onlineModus && eField.Category == FieldCategory.Campaign))
                {
                    fieldList.Add(eField);
                }
            }

            if (fieldList != null && fieldList.Count > 0)
            {
                // A random pick does not update LastLevel, so later sequential picks continue from
                // the old index.
                if (_bRandom || Instance.LastLevel < 0)
                {
                    lock_CCCEditableField = fieldList[Rand.Next(fieldList.Count)];
                }
                else
                {
                    // Moves to the next index and wraps to 0 at the end. Example: 3 fields and
                    // LastLevel 2 give index 0. A LastLevel beyond the list after it shrinks also
                    // restarts at 0.
                    int nextLevelIdx = 0;
                    if (Instance.LastLevel < (fieldList.Count - 1))
                    {
                        nextLevelIdx = Instance.LastLevel + 1;
                    }
                    lock_CCCEditableField = fieldList[nextLevelIdx];
                    Instance.LastLevel = nextLevelIdx;
                }
            }

            if (lock_CCCEditableField != null)
            {
                _LevelScene = lock_CCCEditableField.Base;
            }
            else
            {
                CDralaviaDebug.LogError("GetLevelAndScenario: Editable Field null");
            }
        }
        else
        {
            CDralaviaDebug.LogError("GetLevelAndScenario: Editable Field List empty");
        }

        // Fallback for an empty list, no matching category or a field with no base.
        if (_LevelScene == null)
        {
            _LevelScene = new CCCBaseField();
            _LevelScene.Id = 0;
            _LevelScene.NameScene = "Scn_Forest";
        }
    }

    public static AmmoCategory GetShieldCategory(CCCFullComponent _component)
    {
        CCCFullComponent lock_CategoricVanityObject = null;
        return GetShieldCategory(_component, out lock_CategoricVanityObject);
    }

    /// <summary>
    /// Only fortress components have a shield category. The first vanity attachment whose static id
    /// matches one of the four shield ids decides the category and is returned through the out
    /// parameter. No match returns None.
    /// </summary>
    public static AmmoCategory GetShieldCategory(CCCFullComponent _component, out CCCFullComponent _categoryVanityObject)
    {
        _categoryVanityObject = null;
        if (_component == null ||
            _component.Category != ComponentCategory.Fortress)
        {
            return AmmoCategory.None;
        }

        // Anchorpoints are scanned in order, so with several shield attachments the earliest one
        // wins.
        foreach (CCCFullAnchorpoint anchorpoint in _component.Anchorpoints)
        {
            if (anchorpoint.AttachedComponent != null &&
                anchorpoint.AttachedComponent.Category == ComponentCategory.Vanity)
            {
                // add here the new shield categories and get the corresponding weapon category
                if (anchorpoint.AttachedComponent.PlayerComponent.StaticId == CCCGlobals.ShieldCategoryCannonStaticId)
                {
                    _categoryVanityObject = anchorpoint.AttachedComponent;
                    return AmmoCategory.Cannon;
                }
                if (anchorpoint.AttachedComponent.PlayerComponent.StaticId == CCCGlobals.ShieldCategoryCatapultStaticId)
                {
                    _categoryVanityObject = anchorpoint.AttachedComponent;
                    return AmmoCategory.Catapult;
                }
                if (anchorpoint.AttachedComponent.PlayerComponent.StaticId == CCCGlobals.ShieldCategoryDragonStaticId)
                {
                    _categoryVanityObject = anchorpoint.AttachedComponent;
                    return AmmoCategory.Dragon;
                }
                if (anchorpoint.AttachedComponent.PlayerComponent.StaticId == CCCGlobals.ShieldCategoryMageStaticId)
                {
                    _categoryVanityObject = anchorpoint.AttachedComponent;
                    return AmmoCategory.Mage;
                }
            }
        }
        return AmmoCategory.None;
    }

    /// <summary>
    /// True for exactly the four shield-mode static ids used by GetShieldCategory and
    /// GetShieldModeId.
    /// </summary>
    public static bool IsShieldModeObject(int _staticId)
    {
        if (_staticId == CCCGlobals.ShieldCategoryCannonStaticId ||
            _staticId == CCCGlobals.ShieldCategoryCatapultStaticId ||
            _staticId == CCCGlobals.ShieldCategoryDragonStaticId ||
            _staticId == CCCGlobals.ShieldCategoryMageStaticId)
        {
            return true;
        }
        return false;
    }

    #region OtherPlayer

    /// <summary>
    /// The lower of the two player ids is chosen, so both clients pick the same host without
    /// talking to each other.
    /// </summary>
    public int GetHostPlayerId(int player1, int player2)
    {
        return player1 < player2 ? player1 : player2;
    }
    #endregion


    #region random
    public static float GetRandomDelay(float _maxSec)
    { 
        // Truncates the maximum to an int and returns a random value in [0, n). Example: 3.7 gives
        // Next(3) + 1, a multiplier of 1 to 3. Values below 1 give [0, 1), and negative values
        // make Random.Next throw.
        return (float)Rand.NextDouble() * (Rand.Next((int)_maxSec) + 1);
    }

    /// <summary>
    /// Same shape as GetRandomDelay, scaled by 0.01. Example: 5 gives a value below 0.05.
    /// </summary>
    public float GetRandomSpeedVariance(float _maxSpeedVariance)
    {
        return 0.01f * (float)Rand.NextDouble() * (Rand.Next((int)_maxSpeedVariance) + 1);
    }

    #endregion

    #region match

    /// <summary>
    /// Synchronized locks on the instance. Removing before adding makes sure one delegate is
    /// registered at most once.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddMatchFinishedHandler(MatchFinishedDelegate matchFinishedDelegate)
    {
        OnMatchFinished -= matchFinishedDelegate;
        OnMatchFinished += matchFinishedDelegate;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveMatchFinishedHandler(MatchFinishedDelegate matchFinishedDelegate)
    {
        OnMatchFinished -= matchFinishedDelegate;
    }

    /// <summary>
    /// Notifies all handlers and then drops them all, so registrations last for one match only.
    /// OnHexMatchStarted and OnHexMatchReStarted register again for that reason.
    /// </summary>
    public void MatchFinished(bool localPlayerWon, CCCBaseFight fight)
    {
        if (OnMatchFinished != null)
        {
            OnMatchFinished(localPlayerWon, fight);
            OnMatchFinished = null;
        }
    }

    /// <summary>
    /// Registers the leave handler and the game message handler together. RemoveGameLeaveHandler
    /// undoes both.
    /// </summary>
    public void AddGameLeaveHandler()
    {
        CConnectionManager.Instance.AddGameLeaveHandler(GameLeaveHandler);

        CConnectionManager.Instance.AddGameMessageHandler(GameMessageHandler); // handle offline matches
    }

    public void RemoveGameLeaveHandler()
    {
        CConnectionManager.Instance.RemoveGameLeaveHandler(GameLeaveHandler);
        CConnectionManager.Instance.RemoveGameMessageHandler(GameMessageHandler);
    }

    /// <summary>
    /// Runs when a game is left or a player is kicked. In sync online play it first answers with a
    /// leave request. If the match is still running, it aborts the match, replaces every logic with
    /// the editor menu set, shows the opponent-left popup and sets the leaving flag.
    /// </summary>
    public void GameLeaveHandler(CGameInfo _GameInfo, NetCmdGameLeaveReply _Msg, NetCmdGameKick _KickMsg)
    {
        if (Instance != null && MatchModus == MatchType.SyncOnlineMultiplayer)
        {
            CConnectionManager.Instance.SendLeaveGameRequest();
        }

        if (CCCMatchManager.Instance != null && CCCMatchManager.Instance.MatchFinished == false)
        {
            CDralaviaDebug.Log("GameLeaveHandler() Msg: " + _Msg);

            // A second leave while already returning to the menu returns here, before the handler
            // unregisters itself at the end.
            if (s_bLeavingToMenu == true)
            {
                return;
            }

            CCCMatchManager.Instance.MatchAbort();

            // All logics are removed before the editor, background, player info and GUI editor
            // logics are added again, so no match UI stays behind the popup.
            CLogicManager.Instance.RemoveAllLogics();

            CCCCMenuEditorLogicParams lLogicParams = new CCCCMenuEditorLogicParams(CGameManager.Instance.LocalPlayerSlot);
            CLogicManager.Instance.AddLogic<CCCLogicEditor>(lLogicParams);
            CLogicManager.Instance.AddLogic<CCCMenuBackground>();
            CLogicManager.Instance.AddLogic<CCCMenuPlayerInfoLogic>();
            CLogicManager.Instance.AddLogic<CCCGuiEditor>();

            CCCPopupRequesterParams lLogicPopupOpponentLeftParams = new CCCPopupRequesterParams();
            lLogicPopupOpponentLeftParams.m_Identifier = "PopupEnemyLeft";
            lLogicPopupOpponentLeftParams.m_bShowOKLeft = false;
            lLogicPopupOpponentLeftParams.m_bShowOK = true;
            lLogicPopupOpponentLeftParams.m_bShowCancel = false;
            lLogicPopupOpponentLeftParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(60005);
            lLogicPopupOpponentLeftParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(60006);
            CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(lLogicPopupOpponentLeftParams);

            // Set before MatchAbortByEnemy so code called from there sees that the menu is already
            // being restored.
            s_bLeavingToMenu = true;
            if (CCCMatchManager.Instance != null)
            {
                CCCMatchManager.Instance.MatchAbortByEnemy();
            }
        }
        // Runs after a normal leave, so the handlers act once for each AddGameLeaveHandler call.
        RemoveGameLeaveHandler();
    }

    /// <summary>
    /// Three cases: during the base tutorial the match is aborted and the login manager disconnects
    /// fatally. While logged in, the match is aborted and the editor menu is rebuilt unless a GUI
    /// editor exists or is being created, and then the login manager handles the loss. In every
    /// other case only the login manager handles it.
    /// </summary>
    public static void ConnectionLostHandler()
    {
        if (CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive())
        {
            if (CCCMatchManager.Instance != null)
            {
                CCCMatchManager.Instance.MatchAbort();
            }
            CCCLoginManager.Instance.FatalDisconnect();
        }
        else if (CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN)
        {
            if (CCCMatchManager.Instance != null)
            {
                CCCMatchManager.Instance.MatchAbort();
            }
            // The check for a logic still in creation prevents a second editor set from being
            // built while one is on its way.
            if (CLogicManager.Instance.GetLogic<CCCGuiEditor>() == null && CLogicManager.Instance.IsLogicInCreation<CCCGuiEditor>() == false)
            {
                CLogicManager.Instance.RemoveAllLogics();
                CCCCMenuEditorLogicParams lParams = new CCCCMenuEditorLogicParams(Instance.LocalPlayerSlot);
                CLogicManager.Instance.AddLogic<CCCLogicEditor>(lParams);
                CLogicManager.Instance.AddLogic<CCCMenuBackground>();
                CLogicManager.Instance.AddLogic<CCCMenuPlayerInfoLogic>();
                CLogicManager.Instance.AddLogic<CCCGuiEditor>();
                CCCLoginManager.Instance.ConnectionLostHandler();
            }
            else
            {
                CCCLoginManager.Instance.ConnectionLostHandler();
            }
        }
        else
        {
            CCCLoginManager.Instance.ConnectionLostHandler();
        }
    }

    /// <summary>
    /// Only a game message of type 180 is acted on, by sending a leave request. All other types are
    /// ignored.
    /// </summary>
    public void GameMessageHandler(NetCmdGameMsg _Msg)
    {
        if (_Msg.m_type == 180)
        {
            CConnectionManager.Instance.SendLeaveGameRequest();
        }
    }

    /// <summary>
    /// shows popups = Bonus and messages
    /// returns true, if something shown
    /// </summary>
    /// <returns></returns>
    public bool CheckBonusEventsAndMessages()
    {
        bool returnValue = false;

        // Popups are shown only when no exclusive logic is open and the base tutorial is not
        // running. The level-up popup is the only event checked right now.
        if (CLogicManager.Instance.NumExclusiveLogics == 0)
        {
            if (CCCTutorialManager.Instance == null || (CCCTutorialManager.Instance != null && CCCTutorialManager.Instance.IsBaseTutorialActive() == false))
            { 
                if (returnValue == false && CGameManager.Instance.HasLeveldUp)
                {
                    Instance.ShowLevelUp();
                    returnValue = true;
                }
            }
        }
        
        return returnValue;
    }

    /// <summary>
    /// The flag is cleared after the popup is queued, so a level-up is shown once and later calls
    /// return early.
    /// </summary>
    public void ShowLevelUp()
    {
        if (CGameManager.Instance.HasLeveldUp == false)
        {
            return;
        }
        CCCPopupLevelUpParams lParams = new CCCPopupLevelUpParams(CGameManager.Instance.Level);
        CLogicManager.Instance.AddLogicExclusive<CCCPopupLevelUpLogic>(lParams);
        CGameManager.Instance.HasLeveldUp = false;
    }

    /// <summary>
    /// Creates a player with start money and uses the same object for both the memory database's
    /// last player and the local player, then creates the initial data and clears the first-start
    /// flag.
    /// </summary>
    public void OnFirstStart()
    {
        CCCMemoryDB.LastPlayer = new CCCBasePlayer();
        CGameManager.Instance.LocalPlayer = CCCMemoryDB.LastPlayer;
        CGameManager.Instance.LocalPlayer.setStartMoney();

        CCCMemoryDB.CreateInitialData();

        CCCMemoryDB.FirstStart = false;
        // OR-ing the complement sets every dirty flag except LoginData, so everything else is
        // marked for saving.
        CCCMemoryDB.Dirty |= ~DirtyFlags.LoginData;
    }


    /// <summary>
    /// Does nothing while disconnected. Otherwise it fills a request with level, XP, name, campaign
    /// stars and progress, achievement count, both currencies, language, an optional Facebook id
    /// and tutorial state, and sends it only if it differs from the last sent request.
    /// </summary>
    public void SyncPlayerInfoWithServer()
    {
        if (CConnectionManager.Instance != null &&
            CConnectionManager.Instance.IsConnected())
        {
            int XpThisLevelWithEvent = Xp;

            // After a send the current request is null, so a new object is created and the
            // last-sent one is not modified.
            if (m_CurrentUserInfoRequest == null)
            {
                m_CurrentUserInfoRequest = new CCCSetUserInfoRequest_V2();
            }

            m_CurrentUserInfoRequest.m_Level = Level;
            m_CurrentUserInfoRequest.m_Xp = XpThisLevelWithEvent;
            m_CurrentUserInfoRequest.m_Name = m_player.Name;
            // Computed against the last sent name, so a name change is reported only until a
            // request with the new name has gone out.
            m_CurrentUserInfoRequest.m_NameChanged = m_LastUserInfoRequest.m_Name != m_player.Name;
            m_CurrentUserInfoRequest.m_Stars = CalcCampaignStars();
            m_CurrentUserInfoRequest.m_Achievements = (int)CCCAchievementManager.Instance.NumFinished();
            m_CurrentUserInfoRequest.m_CampaignProgress = CalcCampaignProgress();
            m_CurrentUserInfoRequest.m_VC = m_player.IngameCoins;
            m_CurrentUserInfoRequest.m_RC = (int)m_player.PremiumCoins;
            m_CurrentUserInfoRequest.m_Language = m_player.Country;
            // The Facebook id is added only while the player asks for it, and PluginMessageHandler
            // turns that request off after a reply.
            if (m_player.SyncFacebookId)
            {
                m_CurrentUserInfoRequest.m_FacebookId = m_player.FacebookId;
            }

            if (CCCTutorialManager.Instance != null)
            {
                m_CurrentUserInfoRequest.m_BaseTutorialDone = !CCCTutorialManager.Instance.IsBaseTutorialActive();
            }
            else
            {
                m_CurrentUserInfoRequest.m_BaseTutorialDone = true;
            }

            // Unchanged data is not sent again, so calling this often does not cause network
            // traffic.
            if (!m_CurrentUserInfoRequest.IsEqual(m_LastUserInfoRequest))
            {
                m_CurrentUserInfoRequest.Send();
                m_LastUserInfoRequest = m_CurrentUserInfoRequest;
                m_CurrentUserInfoRequest = null;
                CDralaviaDebug.Log("SyncPlayerInfoWithServer");
            }
        }
    }

    /// <summary>
    /// Counts campaign fields (LevelIndex above 0) with at least one star, in list order, and stops
    /// at the first one without stars. Non-campaign fields are skipped. Example: stars 3, 2, 0, 1
    /// give 2.
    /// </summary>
    public static int CalcCampaignProgress()
    {
        int fieldsFinished = 0;
        for (int i = 0; i < CCCMemoryDB.PlayerFields.Count; i++)
        {
            if (CCCMemoryDB.PlayerFields[i].BaseField.LevelIndex > 0)
            {                        
                if (CCCMemoryDB.PlayerFields[i].Stars > 0)
                {
                    fieldsFinished++;
                }
                else
                {
                    // Stopping here means a finished field after a gap is not counted.
                    break;
                }
            }
        }
        return fieldsFinished;
    }

    /// <summary>
    /// Sums stars over every campaign field with LevelIndex above 0, with no stop at gaps, unlike
    /// CalcCampaignProgress.
    /// </summary>
    public static int CalcCampaignStars()
    {
        int stars = 0;
        for (int i = 0; i < CCCMemoryDB.PlayerFields.Count; i++)
        {
            if (CCCMemoryDB.PlayerFields[i].BaseField.LevelIndex > 0)
            {                        
                stars += CCCMemoryDB.PlayerFields[i].Stars;
            }
        }
        return stars;
    }
        
    /// <summary>
    /// Handles only the plugin reply named in the check, and only when no player data changed while
    /// it was pending. It clears the Facebook sync request, applies manual currency changes with a
    /// new id, stores a coupon that has been reached and then calls the sync-finished callback.
    /// </summary>
    public void PluginMessageHandler(CPluginMessage msg)
    {
        if (msg != null)
        {
            if (msg.m_PluginId == 101 && msg.m_Type == -98 &&			// This is the reply from the SetPlayerInfoRequest
				!m_PlayerInfoChangedWhileWaiting)
            {
                CCCSetUserInfoReply_V2 replyMsg = msg as CCCSetUserInfoReply_V2;

                // After this, the stored last request no longer matches the player's Facebook id.
                m_LastUserInfoRequest.m_FacebookId = long.MinValue;
                
                // needed, becouse, if we wait for a reply to post an old FacebookId in a new changed request can cause problems
                if(m_player != null)
                {
                    // Stops later requests from sending the Facebook id again.
                    m_player.SyncFacebookId = false;
                }

                // check if there is Admin action
				if(replyMsg.m_ManualID > CCCMemoryDB.ManualCurrencyUpdateId )
				{
				    // Reached only when the reply carries a manual id above the stored one. The
				    // amounts are added straight to the player fields, so the coin properties and
				    // their achievement, sound and UI side effects are skipped.
				    bool bDidChange = false;
				    if (replyMsg.m_ManualRC != 0)
				    {
				        int newValueRC = (int)( m_player.PremiumCoins + replyMsg.m_ManualRC );
				        m_player.PremiumCoins = (uint)( newValueRC );	// Only set RC, if we injected RC or took RC from the user
				        bDidChange = true;
					}
					
				    if (replyMsg.m_ManualVC != 0)
				    {
						int newValueVC = m_player.IngameCoins + replyMsg.m_ManualVC;
				        m_player.IngameCoins = (int)( newValueVC );		// Only set VC if we injected VC or took VC from the user
				        bDidChange = true;
					}

					// Stored even when both amounts are zero, so any manual id is processed at
					// most once.
					CCCMemoryDB.ManualCurrencyUpdateId = replyMsg.m_ManualID; // avoid getting the same set of money twice
					if (bDidChange)
					{
						// Only when something changed: report the support change, turn off the
						// pending sync flags and mark player and coins dirty for saving.
						CCCKPIManager.Instance.AddSupportChangeCoins(LocalPlayer, replyMsg.m_ManualRC, replyMsg.m_ManualVC, replyMsg.m_ManualID);
						CCCMemoryDB.SyncPlayerInfoWithServer = false;
						m_WaitingForSyncReply = false;
						CCCMemoryDB.Dirty |= DirtyFlags.LocalPlayer;
						CCCMemoryDB.Dirty |= DirtyFlags.LocalPlayerCoins;
					}
				}
				

                // The coupon code is copied only when the server reports it was reached now and
                // coupon data exists locally.
                if(LocalPlayerCouponData != null)
                {
                    if (replyMsg.m_CouponReachedNow)
                    {
                        LocalPlayerCouponData.Reached = true;
                        LocalPlayerCouponData.Code = replyMsg.m_CouponCode;
                    }
                }

                if(OnSyncPlayerInfoFinished != null)
                {
                    OnSyncPlayerInfoFinished();
                }
            }
        }
    }
    #endregion

    #region OtherPlayer

    void Awake()
    {
        // for some reason we need to have a method named Awake
    }

    /// <summary>
    /// Adds one entry for each id except the local player's own id. Null input adds nothing.
    /// </summary>
    public void AddOtherPlayers(int[] _playerIds)
    {
        if (_playerIds != null)
        {
            foreach (int plId in _playerIds)
            {
                if (plId != LocalPlayer.Id)
                {
                    AddOtherPlayer(plId);
                }
            }
        }
    }

    /// <summary>
    /// Creates a player record that carries only the id and appends it to OtherPlayers. Duplicates
    /// are not checked.
    /// </summary>
    public void AddOtherPlayer(int _id)
    {
        CCCBasePlayer player = new CCCBasePlayer();
        player.Id = _id;
        OtherPlayers.Add(player);
    }
    
    public void SetAILevel(int level)
    {
        m_AILevel = level;
    }

    /// <summary>
    /// Sets the fortress id and level of a fortress-based AI, and leaves m_AIPlayer as it is.
    /// </summary>
    public void AddAIPlayer(int _id, int level)
    {
        m_AIFortressId = _id;
        m_AILevel = level;
    }

    /// <summary>
    /// A string-keyed AI resets level and fortress id to 0.
    /// </summary>
    public void AddAIPlayer(string _id)
    {
        m_AIPlayer = _id;
        m_AILevel = 0;
        m_AIFortressId = 0;
    }
    
    /// <summary>
    /// Clears the AI name and the other players, but keeps AI fortress id and level.
    /// </summary>
    public void RemoveOtherPlayers()
    {
        m_AIPlayer = string.Empty;
        OtherPlayers.Clear();
    }

    #endregion OtherPlayer
    /// <summary>
    /// Without a position the object is placed at x 3000 with the default rotation.
    /// </summary>
    public static void GetGameObjectInstance(string _gameObjectName, Faction _faction, out GameObject _object)
    {
        GetGameObjectInstance(_gameObjectName, _faction, out _object, false, Vector3.zero, default(Quaternion));
    }
    public static void GetGameObjectInstance(string _gameObjectName, Faction _faction, out GameObject _object,
                                            Vector3 _position, Quaternion _rotation)
    {
        GetGameObjectInstance(_gameObjectName, _faction, out  _object, true, _position, _rotation);
    }

    /// <summary>
    /// Loads the prefab "&lt;faction folder&gt;/&lt;name&gt;" from Resources and instantiates it.
    /// An empty name or the pirates faction while pirates are disabled returns a new empty
    /// "ErrorObject" instead of null.
    /// </summary>
    private static void GetGameObjectInstance(string _gameObjectName, Faction _faction, out GameObject _object, bool _RegardPosNRot, Vector3 _position, Quaternion _rotation)
    {
        if (_gameObjectName == string.Empty || (_faction == Faction.PiratesFort && CCCGlobals.bActivatePirates == false))
        {
            _object = new GameObject("ErrorObject");
            return;
        }

        // Factions without a case keep an empty folder, which gives the path "/<name>".
        string folder = string.Empty;
        switch (_faction)
        {
            case Faction.SteampunkFort:
                folder = "Faction_Steampunk/Prefabs";
                break;
            case Faction.MedievalFort:
                folder = "Faction_Medieval/Prefabs";
                break;
            case Faction.PiratesFort:
                folder = "Faction_Pirates/Prefabs";
                break;
            case Faction.Sandbox:
                folder = "Effects";
                break;
        }

        folder = folder + "/" + _gameObjectName;

        if (folder != string.Empty)
        {
            try
            {
                // Objects without an explicit position are created at x 3000, away from the scene
                // origin.
                if (_RegardPosNRot == false)
                {
                    _object = (GameObject)Instantiate(Resources.Load(folder, typeof(GameObject)),
                                                        new Vector3(3000, 0, 0), _rotation);
                }
                else
                {
                    _object = (GameObject)Instantiate(Resources.Load(folder, typeof(GameObject)),
                                                        _position, _rotation);
                }
            }
            catch (Exception e)
            {
                // If the prefab cannot be loaded, Instantiate throws. The object is then null and
                // the error and path are logged.
                _object = null;
                CDralaviaDebug.LogError(e.Message);
                CDralaviaDebug.LogError(folder);
            }
        }
        else
        {
            _object = null;
        }
    }

    /// <summary>
    /// Path-based version shared by the effect, buff and payment helpers. It returns null for an
    /// empty path or when loading or instantiating throws.
    /// </summary>
    private static GameObject GetGameObjectInstance(string _gameObjectPath, bool _RegardPosNRot, Vector3 _position, Quaternion _rotation)
    {
        if (_gameObjectPath != string.Empty)
        {
            try
            {
                if (_RegardPosNRot == false)
                {
                    return (GameObject)Instantiate(Resources.Load(_gameObjectPath, typeof(GameObject)),
                                                        new Vector3(3000, 0, 0), _rotation);
                }
                else
                {
                    return (GameObject)Instantiate(Resources.Load(_gameObjectPath, typeof(GameObject)),
                                                        _position, _rotation);
                }
            }
            catch (Exception e)
            {
                CDralaviaDebug.LogError(e.Message);
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    #region Effects
    public static GameObject GetEffectObjectInstance(string _gameObjectName)
    {
        return GetEffectObjectInstance(_gameObjectName, false,
                                            Vector3.zero, new Quaternion());
    }
    public static GameObject GetEffectObjectInstance(string _gameObjectName, Vector3 _position, Quaternion _rotation)
    {
        return GetEffectObjectInstance(_gameObjectName, true, _position, _rotation);
    }
    /// <summary>
    /// Effects are loaded from the "Effects" folder, the same one the Sandbox faction maps to.
    /// </summary>
    private static GameObject GetEffectObjectInstance(string _gameObjectName, bool _RegardPosNRot, Vector3 _position, Quaternion _rotation)
    {
        string folder = "Effects/" + _gameObjectName;
        return GetGameObjectInstance(folder, _RegardPosNRot, _position, _rotation);
    }
    /// <summary>
    /// Behaves exactly like GetEffectObjectInstance with the same arguments.
    /// </summary>
    public static GameObject GetEffectNumberObjectInstance(string _gameObjectName)
    {
        return GetEffectObjectInstance(_gameObjectName, false,
                                            Vector3.zero, new Quaternion());
    }
    public static GameObject GetEffectNumberObjectInstance(string _gameObjectName, Vector3 _position, Quaternion _rotation)
    {
        return GetEffectObjectInstance(_gameObjectName, true, _position, _rotation);
    }

    //returns effect object with CAutoDestruct Script
    public static GameObject InitEffectNumberObject(string _gameObjectName, Vector3 _position, bool _flippedCamera)
    {
        // The object gets CAutoDestruct attached. When the camera is flipped, the sprite hierarchy
        // is mirrored horizontally.
        GameObject lockedObject = GetEffectObjectInstance(_gameObjectName, true, _position, default(Quaternion));
        lockedObject.AddComponent<CAutoDestruct>();
        if (_flippedCamera)
        {
            CUnityUtils.FlipHorizontalSpriteObject(lockedObject.transform, true);
        }
        return lockedObject;
    }

    #endregion
    #region Buffs
    /// <summary>
    /// Buff prefabs come from "Buffs/&lt;name&gt;". A failed load gives null.
    /// </summary>
    public static GameObject GetBuffObjectInstance(string _gameObjectName)
    {
        return GetBuffObjectInstance(_gameObjectName, false,
                                            Vector3.zero, new Quaternion());
    }
    public static GameObject GetBuffObjectInstance(string _gameObjectName, Vector3 _position, Quaternion _rotation)
    {
        return GetBuffObjectInstance(_gameObjectName, true, _position, _rotation);
    }
    private static GameObject GetBuffObjectInstance(string _gameObjectName, bool _RegardPosNRot, Vector3 _position, Quaternion _rotation)
    {
        string folder = "Buffs/" + _gameObjectName;
        return GetGameObjectInstance(folder, _RegardPosNRot, _position, _rotation);
    }
    #endregion
    #region Payment
    /// <summary>
    /// Payment prefabs come from "Payment/&lt;name&gt;". A failed load gives null.
    /// </summary>
    public static GameObject GetPaymentObjectInstance(string _gameObjectName)
    {
        return GetPaymentObjectInstance(_gameObjectName, false,
                                            Vector3.zero, new Quaternion());
    }
    public static GameObject GetPaymentObjectInstance(string _gameObjectName, Vector3 _position, Quaternion _rotation)
    {
        return GetPaymentObjectInstance(_gameObjectName, true, _position, _rotation);
    }
    private static GameObject GetPaymentObjectInstance(string _gameObjectName, bool _RegardPosNRot, Vector3 _position, Quaternion _rotation)
    {
        string folder = "Payment/" + _gameObjectName;
        return GetGameObjectInstance(folder, _RegardPosNRot, _position, _rotation);
    }
    #endregion

    /// <summary>
    /// Places the explosion at the parent's position, or at the origin when the parent is null.
    /// </summary>
    public static GameObject InitExplosion(string _effectName, Transform _parentObj, string _soundEffect)
    {
        return InitExplosion(_effectName, _parentObj, 1, false, Vector3.zero, _soundEffect);
    }

    public static GameObject InitExplosion(string _effectName, Transform _parentObj, Vector3 _position, string _soundEffect)
    {
        return InitExplosion(_effectName, _parentObj, 1, true, _position, _soundEffect);
    }

    /// <summary>
    /// Picks the position: the explicit one when flagged valid, otherwise the parent's position,
    /// otherwise the origin. Then it hands over to the position overload.
    /// </summary>
    public static GameObject InitExplosion(string _effectName, Transform _parentObj, float _duration, bool _validPosition, Vector3 _position, string _soundEffect)
    {
        float scale = 1f;
        if (_parentObj != null)
        {
            scale = _parentObj.localScale.x * 0.5f;
            if (_parentObj.localScale.y > scale)
            {
                scale = _parentObj.localScale.y;
            }
        }
        Vector3 objPos = Vector3.zero;
        if (_validPosition)
        {
            objPos = _position;
        }
        else if(_parentObj != null)
        { 
            objPos = _parentObj.position;
        }
        return InitExplosion(_effectName, objPos, _soundEffect);
    }


    public static GameObject InitExplosion(string _effectName, Vector3 _position, string _soundEffect)
    {
        Vector3 vBuildPosition = _position;
        // Depth is fixed at -30 whatever the input z.
        vBuildPosition.z = -30f;
        GameObject lockedEffectObject;
        // A prefab cached by the active match manager under this name is preferred, and the
        // Resources effects folder is the fallback.
        if (MatchManager != null && MatchManager.m_EffectGameObjects != null && MatchManager.m_EffectGameObjects.ContainsKey(_effectName))
        {
            lockedEffectObject = (GameObject)Instantiate(MatchManager.m_EffectGameObjects[_effectName]);
        }
        else
        {
            GetGameObjectInstance(_effectName, Faction.Sandbox, out lockedEffectObject);
        }

        // Detached so the effect stays where it is, independent of any parent transform.
        lockedEffectObject.transform.parent = null;
        lockedEffectObject.transform.position = vBuildPosition;
        // A null sound means silent and an empty string means the default explosion sound.
        if (_soundEffect != null)
        {
            if (_soundEffect == string.Empty)
            {
                _soundEffect = "sfx_explosion";
            }
            if (CAudioManager.Instance != null)
            {
                CAudioManager.Instance.Play(_soundEffect, PlayType.SimpleSFX, true);
            }
        }
        

        //Show Particle Effects
        ParticleSystem effectParticleEmitter = lockedEffectObject.GetComponent<ParticleSystem>();
        // Only a ParticleSystem on the root object is started here.
        if (effectParticleEmitter != null)
        {
            effectParticleEmitter.Play();
        }
        // Every explosion gets CAutoDestruct attached.
        lockedEffectObject.AddComponent<CAutoDestruct>();
        return lockedEffectObject;
    }

    #region WhiteFlag
    /// <summary>
    /// Instantiates the waving flag effect and sets its text from the localization manager. The
    /// text is mirrored along x when the local player is the CPU player, and Commit applies the
    /// text mesh changes.
    /// </summary>
    public static GameObject InitWhiteFlag(Vector3 _position)
    {
        GameObject lockedEffectObject = GetEffectObjectInstance("WhiteFlag_Wave", _position, default(Quaternion));
        tk2dTextMesh tMesh = lockedEffectObject.GetComponentInChildren<tk2dTextMesh>();

        tMesh.text = CDralaviaLocaManager.GetInstance().Get(1002140);

        if (MatchManager != null && MatchManager.LocalPlayerType == PlayerType.CPUPlayer)
        {
            tMesh.scale = new Vector3(tMesh.scale.x * -1, tMesh.scale.y, tMesh.scale.z);
        }
        tMesh.Commit();
        
        return lockedEffectObject;
    }
    #endregion

    /// <summary>
    /// Builds one name list each for the Cannon and Catapult keys. Other categories get no entry,
    /// so GetRandomWookaWeaponName returns an empty string for them.
    /// </summary>
    public static Dictionary<AmmoCategory, List<string>> GetResourcesWookaWeaponPrefabNames(Faction _faction)
    {
        Dictionary<AmmoCategory, List<string>> lReturnValue = new Dictionary<AmmoCategory, List<string>>();
        lReturnValue.Add(AmmoCategory.Cannon, GetResourcesWookaPrefabNames(_faction, AmmoCategory.Cannon.ToString().ToLower()));
        lReturnValue.Add(AmmoCategory.Catapult, GetResourcesWookaPrefabNames(_faction, AmmoCategory.Cannon.ToString().ToLower()));
        return lReturnValue;
    }

    /// <summary>
    /// The category string "cannon" and "extra" each give a one-element list. Any other string
    /// gives an empty list.
    /// </summary>
    public static List<string> GetResourcesWookaPrefabNames(Faction _faction, string _category)
    {
        List<string> lReturnValue = new List<string>();

        if (_category == AmmoCategory.Cannon.ToString().ToLower())
        {
            lReturnValue.Add("Medieval_WookaCannon");
        }
        else if (_category == "extra")
        {
            lReturnValue.Add("Medieval_WookaExtra");
        }

        return lReturnValue;
    }

    /// <summary>
    /// Random entry of the extra names, or an empty string when the list is missing or empty.
    /// </summary>
    public string GetRandomWookaExtraName()
    {
        if (m_WookaExtraGameObjectNames != null && m_WookaExtraGameObjectNames.Count > 0)
        {
            int iRandomIndex = Rand.Next(m_WookaExtraGameObjectNames.Count);
            return m_WookaExtraGameObjectNames[iRandomIndex];
        }
        return string.Empty;
    }

    /// <summary>
    /// Missing categories return an empty string. A present key is indexed with a random value
    /// below its list count.
    /// </summary>
    public string GetRandomWookaWeaponName(AmmoCategory _ammocategory)
    {
        if (m_WookaWeaponGameObjectNames != null && m_WookaWeaponGameObjectNames.Count > 0 && m_WookaWeaponGameObjectNames.ContainsKey(_ammocategory))
        {
            int iRandomIndex = Rand.Next(m_WookaWeaponGameObjectNames[_ammocategory].Count);
            return m_WookaWeaponGameObjectNames[_ammocategory][iRandomIndex];
        }
        return string.Empty;
    }

    /// <summary>
    /// Removes the first component of type T. Unity's Destroy takes effect at the end of the frame,
    /// so the component remains until then. Returns whether one was found.
    /// </summary>
    public bool DestroyScript<T>(GameObject _object) where T : MonoBehaviour
    {
        bool bReturnValue = false;
        T script = _object.GetComponent<T>();
        if (script != null)
        {
            bReturnValue = true;
            Destroy(script);
        }
        return bReturnValue;
    }

    /// <summary>
    /// The master manager shuts down before the application quits, so managers clean up first.
    /// </summary>
    public void ApplicationExit()
    {
        CDralaviaMasterManager.Instance.OnApplicationQuit();

        CUnityUtils.ApplicationQuit();
    }

    public void RemoveHexHandler()
    {
        RemoveMatchFinishedHandler(OnHexMatchFinished);
    }

    /// <summary>
    /// Stores the attacked campaign field and registers the finish handler once, since
    /// MatchFinished drops all handlers after each match.
    /// </summary>
    public void OnHexMatchStarted(CCCBasePlayerField field)
    {
        m_MatchAgainstField = field;
        RemoveMatchFinishedHandler(OnHexMatchFinished);
        AddMatchFinishedHandler(OnHexMatchFinished);
    }

    /// <summary>
    /// A restart keeps the stored field and only registers the handler again.
    /// </summary>
    public void OnHexMatchReStarted()
    {
        RemoveMatchFinishedHandler(OnHexMatchFinished);
        AddMatchFinishedHandler(OnHexMatchFinished);
    }

    /// <summary>
    /// Applies a campaign match result. A win unlocks the player field at the index given by the
    /// field id and fires tutorial and achievement events. Stars are computed, the field status is
    /// updated and stars only ever increase. Player fields are always marked dirty.
    /// </summary>
    public void OnHexMatchFinished(bool won, CCCBaseFight fight)
    {
        if (won)
        {
            // unlock the level we won against
            int playerfieldDataIndex = (int)m_MatchAgainstField.BaseField.Id; // Watch out, this is dirty and works only, if the database is sorted by id and persisted at least one time!
            // Ids at or beyond the list length skip the unlock.
            if (playerfieldDataIndex < CCCMemoryDB.PlayerFields.Count)
            {
                CCCBasePlayerField playerField = CCCMemoryDB.PlayerFields[playerfieldDataIndex];
                if (playerField.Status == FieldStatus.locked)
                {
                    playerField.Status = FieldStatus.unlocked;
                    // Level indices 13 and 25 each record a funnel event on unlock.
                    if (playerField.BaseField.LevelIndex == 13)
                    {
                        CCCKPIManager.Instance.AddFunnel(LocalPlayer, FunnelEvent.Player_UnlocksIceWorld);
                    }
                    else if (playerField.BaseField.LevelIndex == 25)
                    {
                        CCCKPIManager.Instance.AddFunnel(LocalPlayer, FunnelEvent.Player_UnlocksIceWorld);
                    }
                }
            }

            CCCTutorialManager.ActivateTrigger("#CAMPAIGN_LEVEL_DONE#" + m_MatchAgainstField.FieldId);

            //Achievement Info
            if (CCCAchievementManager.Instance != null)
            {
                CCCAchievementManager.Instance.OnAbsoluteEvent("DoneLevel", m_MatchAgainstField.FieldId);
            }
        }

        // A loss yields 0, so the stars update below is skipped after a loss.
        int stars = CalculateStars(won, fight);

        if (won)
        {
            // The quest KPI is recorded only the first time a field is completed.
            if (m_MatchAgainstField.Status != FieldStatus.completed)
            {
                CCCKPIManager.Instance.AddUserInteractionQuest(Instance.LocalPlayer, "Campaign_" + m_MatchAgainstField.BaseField.LevelIndex, m_MatchAgainstField.BaseField.LevelIndex);
            }
            m_MatchAgainstField.Status = FieldStatus.completed;
            m_MatchAgainstField.PlayAnimation = true; // success animation
        }
        else
        {
            // A loss never downgrades a completed field.
            if (m_MatchAgainstField.Status != FieldStatus.completed)
            {
                m_MatchAgainstField.Status = FieldStatus.attacked;
            }
        }

        // Stars are only raised. The total over all player fields is then recomputed for the
        // achievement.
        if (m_MatchAgainstField.Stars < stars)
        {
            m_MatchAgainstField.Stars = stars; //add stars
            int starsInUserData = 0;
            for (int i = 0; i < CCCMemoryDB.PlayerFields.Count; i++)
            {
                starsInUserData += (int)CCCMemoryDB.PlayerFields[i].Stars;
            }

            //Achievement Info
            if (CCCAchievementManager.Instance != null)
            {
                CCCAchievementManager.Instance.OnAbsoluteEvent("ReachedStars", starsInUserData);
            }
        }
        CCCMemoryDB.Dirty |= DirtyFlags.PlayerFields;

    }

    /// <summary>
    /// Calculates the stars time to beat.
    /// </summary>
    /// <returns>milliseconds</returns>
    /// <param name="star">Star.</param>
    /// <param name="fight">Fight.</param>
    public int CalculateStarsTimeToBeat(int star, CCCBaseFight fight)
    {
        return CalculateStarsTimeToBeat(star, fight.LoserFortressAp);
    }

	/// <summary>
	/// ap/3 + ap/1.5 equals ap, so k is sqrt(ap)/2. Example: ap 400 gives k 10, a 3-star limit of
	/// 10000 ms and a 2-star limit of 20000 ms. From 4 stars up the limit is zero or negative.
	/// </summary>
	public int CalculateStarsTimeToBeat(int star, int loserFortressAp)
	{
		float k = Mathf.Sqrt(loserFortressAp / 3f + loserFortressAp / 1.5f) / 2;
		return (int)((4000f - (float)star*1000f) * k);
	}

    public int CalculateStars(bool won, CCCBaseFight fight)
    {
        if (won == false)
        {
            return 0;
        }
        else
        {
            // Fight duration in milliseconds, from the tick difference between end and start time.
            int timebonus = (int)((fight.EndTime.Ticks / TimeSpan.TicksPerMillisecond) - (fight.StartTime.Ticks / TimeSpan.TicksPerMillisecond));

			// Both sides are compared as whole seconds by integer division. Example: 10.9 s
			// against a 10000 ms limit compares 10 <= 10 and earns 3 stars.
			if (timebonus / 1000 <= CalculateStarsTimeToBeat(3, fight) / 1000)
			{
				return 3;
			}
			else if (timebonus / 1000 <= CalculateStarsTimeToBeat(2, fight) / 1000)
			{
				return 2;
			}
			else
			{
				return 1;
			}
        }
    }

    public bool IsOnlineModeAllowed()
    {
		return true;
    }

    /// <summary>
    /// Levels 4 and below return true.
    /// </summary>
    public bool IsLimitedToMountainless()
    {
        if (LocalPlayer.Level <= 4)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grows the uniform x/y scale towards the target by lerping with the elapsed time as factor,
    /// and never shrinks it. Rotation around z is angle times elapsed time.
    /// </summary>
    public static void UpdateFlight(Transform _transform, float _fFlightScale, float _fFlightRotationAngle, float _elapsedTime)
    {
        if (_transform.localScale.x < _fFlightScale)
        {
            float scaleX = _transform.localScale.x;
            scaleX = Mathf.Lerp(scaleX, _fFlightScale, _elapsedTime);
            _transform.localScale = new Vector3(scaleX, scaleX, 1f);
        }
        _transform.Rotate(Vector3.forward, _fFlightRotationAngle * _elapsedTime);
    }

    /// <summary>
    /// The defaults are overwritten right away. Angle is 40 to 79, or 130 to 169 with 50% chance.
    /// Power is 40 to 59. Rotation is 0.5 to 5.5 with random sign.
    /// </summary>
    public static void GetFlightRandomData(float origScaleValue, out float flightAngle, out float flightPower, out float flightRotation, out float flightScale)
    {
        flightAngle = 45f;
        flightPower = 50f;
        flightRotation = 0f;
        flightScale = 2f;

        flightAngle = Rand.Next(40) + 40;
        if (Rand.NextDouble() > 0.5)
        {
            flightAngle += 90;
        }
        flightPower = Rand.Next(20) + 40;

        flightRotation = Rand.Next(6) + 0.5f;
        if (Rand.NextDouble() > 0.5)
        {
            flightRotation *= -1;
        }

        // With 30% chance the scale is a random value in [0, 2) times the original. Otherwise it
        // is exactly twice the original.
        if (Rand.NextDouble() < 0.3f)
        {
            flightScale = origScaleValue * (float)Rand.NextDouble() * 2f;
        }
        else
        {
            flightScale = origScaleValue * 2f;
        }
    }

    public static void SetAreaDamage(PlayerType _playerType, int _damage, float _range, Vector2 _explosionPosition,
                                                AmmoCategory _explosionCategory, Vector2 _direction, Vector2 _ammoPosition, int _ammoMovaIdx = -1)
    {
    }

    /// <summary>
    /// True only for an existing component controlled by a different player type.
    /// </summary>
    protected static bool IsOtherComponentCollision(CCCMatchComponent _component, PlayerType _playerType)
    {
        if (_component != null && _component.Controller.Player != _playerType)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs the float honor calculation and returns either the winner's or the loser's change, as
    /// int values widened to float.
    /// </summary>
    public static float GetMatchResultHonorValue(float _currentHonorWinner, float _currentHonorLoser, bool _resultValueWinner)
    {
        int winner, loser;
        bool bResult = GetMatchResultHonorValue(_currentHonorWinner, _currentHonorLoser, out winner, out loser);
        if (_resultValueWinner)
        {
            return winner;
        }
        else
        {
            return loser;
        }
    }

    /// <summary>
    /// Maps local and other player to winner and loser according to the flag, then uses the float
    /// calculation.
    /// </summary>
    public static bool GetMatchResultHonorValue(int _currentHonorLocalPlayer, int _currentHonorOtherPlayer, bool _bLocalPlayerWinner, out int _honorForWinner, out int _honorForLoser)
    {
        int winnerHonor = 0;
        int loserHonor = 0;
        if (_bLocalPlayerWinner)
        {
            winnerHonor = _currentHonorLocalPlayer;
            loserHonor = _currentHonorOtherPlayer;
        }
        else
        {
            winnerHonor = _currentHonorOtherPlayer;
            loserHonor = _currentHonorLocalPlayer;
        }


        return GetMatchResultHonorValue(winnerHonor, loserHonor, out _honorForWinner, out _honorForLoser);
    }

    //returns true on success
    public static bool GetMatchResultHonorValue(float _currentHonorWinner, float _currentHonorLoser, out int _honorForWinner, out int _honorForLoser)
    {
        // The multiplier moves the reward away from HonourAverage: a higher-rated winner gets a
        // positive value that lowers the reward, an upset gets a negative one that raises it, and
        // a zero divisor gives 0. Equal honor gives 0, so the reward is the average.
        float lockMultiplier;

        // Calculate multiplier
        if (_currentHonorWinner > _currentHonorLoser)
        {
            // Example with average 20, falloff 1, minimum gain 5: winner 900 and loser 100 give a
            // multiplier of 1 - 100/900 = 0.889, so 20 - 17.78 = 2.22, raised to the minimum 5.
            if (_currentHonorWinner != 0)
            // You|Your mom|Your dog should be rewarded more
            {
                lockMultiplier = 1.0f - Mathf.Pow(_currentHonorLoser / _currentHonorWinner, CCCBaseConfiguration.Instance.HonourFalloff);
            }
            else
            {
                lockMultiplier = 0;
            }
        }
        else
        {
            // Example with the same settings: winner 100 against loser 900 gives a multiplier of
            // -0.889, so 20 + 17.78 = 37.78, rounded up to 38 and then capped at
            // HonourMaxInBattle.
            if (_currentHonorLoser != 0)
            {
                // Loser is rewarded more than the winner
                lockMultiplier = -(1.0f - Mathf.Pow(_currentHonorWinner / _currentHonorLoser, CCCBaseConfiguration.Instance.HonourFalloff));
            }
            else {
                lockMultiplier = 0;
            }
        }

        // Honor addition to the winner
        _honorForWinner = (int)Mathf.Ceil(
                            Mathf.Max((CCCBaseConfiguration.Instance.HonourAverage - (lockMultiplier * CCCBaseConfiguration.Instance.HonourAverage)), CCCBaseConfiguration.Instance.HonorMinGainWhenWon)
                            );

        // No attacking fraud
        if (_honorForWinner > CCCBaseConfiguration.Instance.HonourMaxInBattle)
        {
            _honorForWinner = CCCBaseConfiguration.Instance.HonourMaxInBattle;
        }

        // Players with low Honor shouldn't be penalized for a lost attack
        if (_currentHonorLoser > 1)
        {
            // Calculate honor loss of the loser
            // Take either the calculated loss or a certain percentage of the total honor, whether it is smaller
            if ((CCCBaseConfiguration.Instance.HonourAmountLoss * _honorForWinner) < (CCCBaseConfiguration.Instance.HonourMaxLoss * _currentHonorLoser))
            {
                // The loser loses the smaller of two values: HonourAmountLoss times the winner's
                // gain, or HonourMaxLoss times the loser's honor, rounded up and negated. Example:
                // 0.5 * 38 = 19 against 0.1 * 900 = 90 gives -19. Losers with honor 1 or below
                // lose nothing.
                _honorForLoser = (int)(-1.0f * Mathf.Ceil(CCCBaseConfiguration.Instance.HonourAmountLoss * _honorForWinner));
            }
            else
            {
                _honorForLoser = (int)(-1.0f * Mathf.Ceil(CCCBaseConfiguration.Instance.HonourMaxLoss * _currentHonorLoser));
            }
        }
        else
        {
            _honorForLoser = 0;
        }
        return true;
    }

    public static float GetBaseXpValue()
    {
        return GetBaseXpValue(Instance.LocalPlayer.Level);
    }

    /// <summary>
    /// (level * XPSizeOfNumbers) raised to XPGrowthXpFactor, with no base term, unlike
    /// GetBaseVcValue.
    /// </summary>
    public static float GetBaseXpValue(int _playerLevel)
    {
        return Mathf.Pow(_playerLevel * CCCBaseConfiguration.Instance.XPSizeOfNumbers, CCCBaseConfiguration.Instance.XPGrowthXpFactor);
    }

    /// <summary>
    /// Sum of total HP and AP from the fortress configuration, times CastleStrengthFactor, with a
    /// floor of 0. A null fortress gives 0.
    /// </summary>
    public static float GetCastleStrength(CCCFullComponent _fortress)
    {
        if (_fortress == null)
        {
            return 0;
        }

		float fHpObjeke = (float)CCCFortressConfigurationManager.Instance.GetTotalHp(_fortress);
        float fApObjeke = (float)CCCFortressConfigurationManager.Instance.GetTotalAp(_fortress);

        float fRohSchlagkraftObjeke = (fHpObjeke + fApObjeke) * CCCBaseConfiguration.Instance.CastleStrengthFactor;

        fRohSchlagkraftObjeke = Mathf.Max(0, fRohSchlagkraftObjeke);

        return fRohSchlagkraftObjeke;
    }

    /// <summary>
    /// (level * VCSizeOfNumbers)^VCGrowthIncome plus VCBaseIncome, the same shape as the conversion
    /// term.
    /// </summary>
    public static float GetBaseVcValue(int _playerLevel)
    {
        return Mathf.Pow(_playerLevel * CCCBaseConfiguration.Instance.VCSizeOfNumbers, CCCBaseConfiguration.Instance.VCGrowthIncome) + CCCBaseConfiguration.Instance.VCBaseIncome;
    }

	/// <summary>
	/// Collects the weapon's tk2d sprites, with "ChildComponents" and "EffectParent" passed as
	/// excludes, and moves every sprite without "wooka" in its name under a new SpriteParent. For
	/// catapults each sprite gets its own AniParent with a copy of the shot clip. The selection
	/// animation is then added to SpriteParent.
	/// </summary>
	public static Animation AddSelectionAnimation(CCCWeapon _weapon, ref Animation _ShotAnimation)
	{
		List<string> lExcludes = new List<string>();
		lExcludes.Add("ChildComponents");
		lExcludes.Add("EffectParent");
		List<tk2dSprite> lSprites = CUnityUtils.GetScripts<tk2dSprite>(_weapon.transform, lExcludes);

		GameObject lSpriteParent = new GameObject("SpriteParent");
		lSpriteParent.transform.parent = _weapon.transform;   
		lSpriteParent.transform.localPosition = Vector3.zero;

		foreach (tk2dSprite lSprite in lSprites)
		{
			if (lSprite.name.ToLower().Contains("wooka") == false)
			{
				AmmoCategory lAmmoCategory;
				// The ref parameter is replaced by the newest AniParent animation, so with several
				// catapult sprites the caller ends up with the last one.
				if (_weapon.GetAmmoCategory(out lAmmoCategory) && lAmmoCategory == AmmoCategory.Catapult)
				{   // Catapult shot animations

					GameObject lAniParent = new GameObject("AniParent");
					lAniParent.transform.parent = lSpriteParent.transform;
					lSprite.transform.parent = lAniParent.transform;
					Animation lShotAnimation = lAniParent.AddComponent<Animation>();
					lShotAnimation.AddClip(_ShotAnimation.clip, _ShotAnimation.clip.name);
					lShotAnimation.clip = _ShotAnimation.clip;
					_ShotAnimation = lShotAnimation;
				}
				else
				{
					lSprite.transform.parent = lSpriteParent.transform;
				}
			}
		}

		// SpriteParent never has an Animation at this point, so the clip always goes onto it when
		// the dummy supplies one.
		return AddSelectionAnimation(lSpriteParent, null);
	}

	/// <summary>
	/// Copies the clip of the "Dummy_SelectWeapon" prefab onto the object, or onto the gun sprite
	/// if the object already has an Animation. The temporary dummy is destroyed afterwards. Returns
	/// null when no animation could be attached.
	/// </summary>
	public static Animation AddSelectionAnimation(GameObject _object, GameObject _GunSprite)
	{
		Animation lSelectionAnimation = null;

		GameObject lDummy;
		// Loaded as a medieval prefab and used only as the source of the clip.
		GetGameObjectInstance("Dummy_SelectWeapon", Faction.MedievalFort, out lDummy);

		if (lDummy)
		{
			Animation lDummyAnimation = lDummy.GetComponentInChildren<Animation>();
			if (lDummyAnimation != null)
			{
				if (_object.GetComponent<Animation>() == null)
				{
					lSelectionAnimation = _object.AddComponent<Animation>();

					lSelectionAnimation.AddClip(lDummyAnimation.clip, lDummyAnimation.clip.name);
					lSelectionAnimation.clip = lDummyAnimation.clip;
				}
				else if (_GunSprite != null)
				{
					lSelectionAnimation = _GunSprite.AddComponent<Animation>();
					lSelectionAnimation.AddClip(lDummyAnimation.clip, lDummyAnimation.clip.name);
					lSelectionAnimation.clip = lDummyAnimation.clip;
				}
			}
			if (lSelectionAnimation != null)
			{
				// Playback is left to the caller, so the selection animation does not start when
				// added.
				lSelectionAnimation.playAutomatically = false;
			}
			Destroy(lDummy);
		}

		return lSelectionAnimation;
	}

    /// <summary>
    /// Keeps only the part before the first '@'. Example: "name@host" becomes "name", and names
    /// without '@' are returned unchanged.
    /// </summary>
    public static string ClampUsername(string _username)
    {
        if (_username.Contains("@"))
        {
            return _username.Split(new char[] { '@' })[0];
        }
        else
        {
            return _username;
        }
    }

    /// <summary>
    /// Recognizes Android, iPhone and the Windows editor, player and web player. Every other
    /// runtime returns the default unknown value.
    /// </summary>
    public static UserDevicePlatform GetDevicePlatform()
    {
        UserDevicePlatform retPlatform = UserDevicePlatform.DefaultPlatformUnknown;
        if (Application.platform == RuntimePlatform.Android)
        {
            retPlatform = UserDevicePlatform.AndroidPlatform;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            retPlatform = UserDevicePlatform.iOSPlatform;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor ||
                 Application.platform == RuntimePlatform.WindowsPlayer ||
                 Application.platform == RuntimePlatform.WindowsWebPlayer)
        {
            retPlatform = UserDevicePlatform.WindowsPlatform;
        }
        return retPlatform;
    }

    /// <summary>
    /// Built once and cached: the device id, with the local player id as fallback if reading it
    /// throws, a client type by platform and the device model or "Unknown". Unknown platforms keep
    /// the default client type.
    /// </summary>
    public static ClientInfo GetClientInfo()
    {
        if (m_clientInfo == null)
        {
            m_clientInfo = new ClientInfo();

            try
            {
                m_clientInfo.clientId = SystemInfo.deviceUniqueIdentifier;
            }
            catch (Exception)
            {
                m_clientInfo.clientId = CGameManager.Instance.LocalPlayer.Id.ToString();
            }

            if (CGameManager.GetDevicePlatform() == UserDevicePlatform.AndroidPlatform)
            {
                m_clientInfo.clientType = 4; // CLIENT_TYPE_ANDROID
            }
            else if (CGameManager.GetDevicePlatform() == UserDevicePlatform.iOSPlatform)
            {
                m_clientInfo.clientType = 3; // CLIENT_TYPE_IOS
            }
            else if (CGameManager.GetDevicePlatform() == UserDevicePlatform.WindowsPlatform)
            {
                m_clientInfo.clientType = 0; // CLIENT_TYPE_WINDOWS
            }
            else if (CGameManager.GetDevicePlatform() == UserDevicePlatform.AmazonPlatform)
            {
                m_clientInfo.clientType = 7; // CLIENT_TYPE_AMAZON
            }

            // Empty or null model strings are replaced so the device name is never empty.
            if ((SystemInfo.deviceModel != null) && (SystemInfo.deviceModel != string.Empty))
            {
                m_clientInfo.deviceName = SystemInfo.deviceModel;
            }
            else
            {
                m_clientInfo.deviceName = "Unknown";
            }
        }
        return m_clientInfo;
    }

    /// <summary>
    /// Hides the loading screen, moves the loading indicator and plays the full-screen opening
    /// video, which the player can cancel with input. Unity pauses during handheld movie playback,
    /// so the callback runs after the video ends.
    /// </summary>
    public static void ShowOpeningMovie(CCCVideoLogic.OnVideoFinished _callback)
    {
        CCCLoadingScreenManager.HideScreen(0);
        CDralaviaHelper.SetLoadingIndicatorPos(-0.5f, -0.5f);

        Handheld.PlayFullScreenMovie("OPENING.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
        if (_callback != null)
        {
            _callback();
        }
    }


    /// <summary>
    /// Returns false when the plugin is disabled by configuration or the social gaming manager
    /// already exists. Otherwise it registers the achievement id map, collects leaderboard and
    /// achievement ids and initializes social gaming if either list is non-empty. Returns true in
    /// that case even if both lists are empty.
    /// </summary>
    public static bool InitGooglePlayGames(bool _autoAuthenticate)
    {
        if (CCCAppHelper.IsEnabledPlugin(CCCBaseConfiguration.Instance.EnableOutput, CCCAppHelper.PluginType.PlayGames) == false)
        {
            CDralaviaDebug.Log("BD: Disabled Play Games");
            return false; // Disabled via config file for this build
        }

        if (CSocialGamingManager.Instance != null)
        {
            return false; // PlayGames already Initialized!
        }

        // Initialize Achievements (Register Google/GameCenter Ids)
        CCCGlobals.Achievements.Add(EAchievement.achievementWinningNature, "ACHIEVEMENT_ID_01");
        CCCGlobals.Achievements.Add(EAchievement.achievementNomenEstOmen, "ACHIEVEMENT_ID_02");
        CCCGlobals.Achievements.Add(EAchievement.achievementLetsGo5, "ACHIEVEMENT_ID_03");
        CCCGlobals.Achievements.Add(EAchievement.achievementLetsGo25, "ACHIEVEMENT_ID_04");
        CCCGlobals.Achievements.Add(EAchievement.achievementLetsGo50, "ACHIEVEMENT_ID_05");
        CCCGlobals.Achievements.Add(EAchievement.achievementLetsGo75, "ACHIEVEMENT_ID_06");
        CCCGlobals.Achievements.Add(EAchievement.achievementLetsGo100, "ACHIEVEMENT_ID_07");
        CCCGlobals.Achievements.Add(EAchievement.achievementEveryoneLosesOneTime, "ACHIEVEMENT_ID_08");
        CCCGlobals.Achievements.Add(EAchievement.achievementBattlingBature10, "ACHIEVEMENT_ID_09");
        CCCGlobals.Achievements.Add(EAchievement.achievementBattlingNature150, "ACHIEVEMENT_ID_10");
        CCCGlobals.Achievements.Add(EAchievement.achievementBattlingNature500, "ACHIEVEMENT_ID_11");
        CCCGlobals.Achievements.Add(EAchievement.achievementBattlingNature10k, "ACHIEVEMENT_ID_12");
        CCCGlobals.Achievements.Add(EAchievement.achievementBattlingNature100k, "ACHIEVEMENT_ID_13");
        CCCGlobals.Achievements.Add(EAchievement.achievementInTheLongRun, "ACHIEVEMENT_ID_14");
        CCCGlobals.Achievements.Add(EAchievement.achievementInTheLongRun50, "ACHIEVEMENT_ID_15");
        CCCGlobals.Achievements.Add(EAchievement.achievementInTheLongRun500, "ACHIEVEMENT_ID_16");
        CCCGlobals.Achievements.Add(EAchievement.achievementItsFullOfStars10, "ACHIEVEMENT_ID_17");
        CCCGlobals.Achievements.Add(EAchievement.achievementItsFullOfStars45, "ACHIEVEMENT_ID_18");
        CCCGlobals.Achievements.Add(EAchievement.achievementItsFullOfStars108, "ACHIEVEMENT_ID_19");
        CCCGlobals.Achievements.Add(EAchievement.achievementItllBeBetter, "ACHIEVEMENT_ID_20");
        CCCGlobals.Achievements.Add(EAchievement.achievementItllBeBetter100, "ACHIEVEMENT_ID_21");
        CCCGlobals.Achievements.Add(EAchievement.achievementItllBeBetter10k, "ACHIEVEMENT_ID_22");
        CCCGlobals.Achievements.Add(EAchievement.achievementItllBeBetter100k, "ACHIEVEMENT_ID_23");
        CCCGlobals.Achievements.Add(EAchievement.achievementItllBeBetter500k, "ACHIEVEMENT_ID_24");
        CCCGlobals.Achievements.Add(EAchievement.achievementFirstStrike, "ACHIEVEMENT_ID_25");
        CCCGlobals.Achievements.Add(EAchievement.achievementOneonone, "ACHIEVEMENT_ID_26");
        CCCGlobals.Achievements.Add(EAchievement.achievementRealCool, "ACHIEVEMENT_ID_27");
        CCCGlobals.Achievements.Add(EAchievement.achievementGoldDonkey10k, "ACHIEVEMENT_ID_28");
        CCCGlobals.Achievements.Add(EAchievement.achievementGoldDonkey1m, "ACHIEVEMENT_ID_29");
        CCCGlobals.Achievements.Add(EAchievement.achievementGoldDonkey100m, "ACHIEVEMENT_ID_30");
        CCCGlobals.Achievements.Add(EAchievement.achievementGoldDonkey250m, "ACHIEVEMENT_ID_31");
        CCCGlobals.Achievements.Add(EAchievement.achievementGoldDonkey750m, "ACHIEVEMENT_ID_32");
        CCCGlobals.Achievements.Add(EAchievement.achievementRealHot, "ACHIEVEMENT_ID_33");
        CCCGlobals.Achievements.Add(EAchievement.achievementMagnificentLevel3, "ACHIEVEMENT_ID_34");
        CCCGlobals.Achievements.Add(EAchievement.achievementMagnificentLevel6, "ACHIEVEMENT_ID_35");
        CCCGlobals.Achievements.Add(EAchievement.achievementMagnificentLevel9, "ACHIEVEMENT_ID_36");
        CCCGlobals.Achievements.Add(EAchievement.achievementPrincipal10, "ACHIEVEMENT_ID_37");
        CCCGlobals.Achievements.Add(EAchievement.achievementPrincipal20, "ACHIEVEMENT_ID_38");
        CCCGlobals.Achievements.Add(EAchievement.achievementPrincipal30, "ACHIEVEMENT_ID_39");
        CCCGlobals.Achievements.Add(EAchievement.achievementPrincipal40, "ACHIEVEMENT_ID_40");
        CCCGlobals.Achievements.Add(EAchievement.achievementPrincipal50, "ACHIEVEMENT_ID_41");
        CCCGlobals.Achievements.Add(EAchievement.achievementDiamondVein100, "ACHIEVEMENT_ID_42");
        CCCGlobals.Achievements.Add(EAchievement.achievementDiamondVein1k, "ACHIEVEMENT_ID_43");
        CCCGlobals.Achievements.Add(EAchievement.achievementDiamondVein10k, "ACHIEVEMENT_ID_44");
        CCCGlobals.Achievements.Add(EAchievement.achievementTowerPower, "ACHIEVEMENT_ID_45");
        CCCGlobals.Achievements.Add(EAchievement.achievementGetThemAll, "ACHIEVEMENT_ID_46");
        CCCGlobals.Achievements.Add(EAchievement.achievementFengShui, "ACHIEVEMENT_ID_47");
        CCCGlobals.Achievements.Add(EAchievement.achievementProtector, "ACHIEVEMENT_ID_48");
        CCCGlobals.Achievements.Add(EAchievement.achievementMyTreasure, "ACHIEVEMENT_ID_49");
        CCCGlobals.Achievements.Add(EAchievement.achievementCoronation50, "ACHIEVEMENT_ID_50");
        CCCGlobals.Achievements.Add(EAchievement.achievementCoronation550, "ACHIEVEMENT_ID_51");
        CCCGlobals.Achievements.Add(EAchievement.achievementCoronation1200, "ACHIEVEMENT_ID_52");
        CCCGlobals.Achievements.Add(EAchievement.achievementCompletelyDone, "ACHIEVEMENT_ID_53");
        CCCGlobals.Achievements.Add(EAchievement.achievementCrownCollector100, "ACHIEVEMENT_ID_54");
        CCCGlobals.Achievements.Add(EAchievement.achievementCrownCollector150, "ACHIEVEMENT_ID_55");
        CCCGlobals.Achievements.Add(EAchievement.achievementCrownCollector500, "ACHIEVEMENT_ID_56");
        CCCGlobals.Achievements.Add(EAchievement.achievementUsurper10, "ACHIEVEMENT_ID_57");
        CCCGlobals.Achievements.Add(EAchievement.achievementUsurper100, "ACHIEVEMENT_ID_58");
        CCCGlobals.Achievements.Add(EAchievement.achievementUsurper1k, "ACHIEVEMENT_ID_59");
        CCCGlobals.Achievements.Add(EAchievement.achievementMasterOfTheDuel50, "ACHIEVEMENT_ID_60");
        CCCGlobals.Achievements.Add(EAchievement.achievementMasterOfTheDuel275, "ACHIEVEMENT_ID_61");
        CCCGlobals.Achievements.Add(EAchievement.achievementMasterOfTheDuel5500, "ACHIEVEMENT_ID_62");
        CCCGlobals.Achievements.Add(EAchievement.achievementBullseye25, "ACHIEVEMENT_ID_63");
        CCCGlobals.Achievements.Add(EAchievement.achievementBullseye500, "ACHIEVEMENT_ID_64");
        CCCGlobals.Achievements.Add(EAchievement.achievementBullseye5k, "ACHIEVEMENT_ID_65");

        // Achievements and Leaderboards
        List<string> lLeaderboardIds = null;
        // The ids are copied out of the dictionaries as lists. A null list means that kind of id
        // is absent, and both missing deactivates initialization.
        if (CCCGlobals.Leaderboards != null && CCCGlobals.Leaderboards.Count > 0)
        {
            lLeaderboardIds = new List<string>();
            foreach (string id in CCCGlobals.Leaderboards.Values)
            {
                lLeaderboardIds.Add(id);
            }
        }
        List<string> lAchievementIds = null;
        if (CCCGlobals.Achievements != null && CCCGlobals.Achievements.Count > 0)
        {
            lAchievementIds = new List<string>();
            foreach (string id in CCCGlobals.Achievements.Values)
            {
                lAchievementIds.Add(id);
            }
        }

        if (lLeaderboardIds != null || lAchievementIds != null)
        {
            CSocialGamingManager.InitSocialGaming(lLeaderboardIds, lAchievementIds, _autoAuthenticate);
            CDralaviaDebug.Log("GPGS/Gamecenter Init: " +
                ((lLeaderboardIds == null) ? string.Empty : ("leaderboards: " + lLeaderboardIds.Count)) +
                ((lAchievementIds == null) ? string.Empty : ("achievements: " + lAchievementIds.Count)));
        }
        else
        {
            CDralaviaDebug.Log("GPGS/Gamecenter deactivated!");
        }

        return true;
    }
}
