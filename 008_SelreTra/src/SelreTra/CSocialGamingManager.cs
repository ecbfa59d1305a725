/*
 * Abstract base for social gaming backends that holds the event ids, the static leaderboard and
 * achievement id lists, and a single static instance. InitSocialGaming stores the id lists,
 * registers a CGooglePlayGSManager with the master manager and can start authentication right
 * away. Each manager owns an event dispatcher: subclasses report results through it, and the
 * manager adds itself as a listener when it is added, so it can log its own events. Callers reach
 * the active backend through Instance, which the newest constructed manager sets and which is
 * cleared when that manager is removed.
 */
using System;
using System.Collections.Generic;

public abstract class CSocialGamingManager : CDralaviaManagerBase, IDralaviaEventListener
{
    /// <summary>
    /// Listeners tell events apart only by these numbers, so each value must stay distinct.
    /// </summary>
    public const int EVENT_AUTH_PLAYER_FINISHED = 0;
    public const int EVENT_AUTH_PLAYER_FAILED = 1;
    public const int EVENT_PLAYER_LOGGED_OUT = 2;
    public const int EVENT_REPORT_ACHIEVEMENT_FINISHED = 3;
    public const int EVENT_REPORT_ACHIEVEMENT_FAILED = 4;
    public const int EVENT_LOAD_ACHIEVEMENTS_FINISHED = 5;
    public const int EVENT_LOAD_ACHIEVEMENTS_FAILED = 6;
    public const int EVENT_REPORT_SCORE_FINISHED = 7;
    public const int EVENT_REPORT_SCORE_FAILED = 8;
    public const int EVENT_ACHIEVEMENT_COMPLETED = 9;
    public const int EVENT_LOAD_LEADERBOARD_FINISHED = 10;
    public const int EVENT_LOAD_LEADERBOARD_FAILED = 11;

    // INIT EXTERN DATA
    protected static List<string> m_Leaderboard_Ids_New;
    /// <summary>
    /// Static and shared by every manager; only InitSocialGaming sets it.
    /// </summary>
    protected static List<string> m_Achievement_Ids;

    // STANDARD DATA
    protected List<string> m_Friends;   // The friends data

    protected string m_sPlayerName;        // The player buddy name.

    /// <summary>
    /// The last constructed manager wins, so a second manager replaces the first as Instance.
    /// </summary>
    private static CSocialGamingManager m_instance;

    protected CDralaviaEventDispatcher m_EventDispatcher;

    //--------------------------------------------
    public CSocialGamingManager() : base()
    {
        m_instance = this;
        // Created in the constructor so the dispatcher exists before OnAddManager registers the
        // listener and before any subclass handler dispatches.
        m_EventDispatcher = new CDralaviaEventDispatcher(this);
    }

    public static CSocialGamingManager Instance
    {
        get { return m_instance; }
    }

    // SOCIAL GAMING SPECIFIC
    public static string[] GetLeaderboardIds()
    {
        if(m_Leaderboard_Ids_New != null)
            return m_Leaderboard_Ids_New.ToArray();

        return null;
    }

    // INIT SOCIAL GAMING
    public static void InitSocialGaming(List<string> _Leaderboard_Ids, bool _autoAuthenticate)
    {
        InitSocialGaming(_Leaderboard_Ids, null, _autoAuthenticate);
    }

    public static void InitSocialGaming(List<string> _Leaderboard_Ids, List<string> _Achievement_Ids, bool _autoAuthenticate)
    {
        if (_Leaderboard_Ids == null)
        {
            // Null ids are only logged and then stored, after which IsValidLeaderboardIdentifier
            // returns false for every id.
            CDralaviaDebug.Log("No Leaderboard Ids");
        }

        if (_Achievement_Ids == null)
        {
            CDralaviaDebug.Log("No Achievement Ids");
        }

        m_Leaderboard_Ids_New = _Leaderboard_Ids;
        m_Achievement_Ids = _Achievement_Ids;
        
        // Instance.Authenticate below relies on this registration having run the
        // CGooglePlayGSManager constructor, which sets m_instance.
        CDralaviaMasterManager.Instance.AddManager<CGooglePlayGSManager>("SocialGamingManager");

        if(_autoAuthenticate)
            Instance.Authenticate();
    }

    public List<string> GetFriends()
    {
        return m_Friends;
    }

    // Base Class Interface //
    protected override void OnAddManager()
    {
        base.OnAddManager();
        // Registers the manager with its own dispatcher, so OnDralaviaEvent sees every event this
        // manager dispatches.
        AddDralaviaEventListener(this);
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        // Cleared only if this manager is still the current one, so removing an older manager
        // leaves a newer one reachable.
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    public bool IsValidLeaderboardIdentifier(string _identifier)
    {
        // A null list and an unknown id both give false with a warning.
        if ((m_Leaderboard_Ids_New == null) || (!m_Leaderboard_Ids_New.Contains(_identifier)))
        {
            CDralaviaDebug.LogWarning("SocialGamingManager identifier for Leaderboard '" + _identifier + "' not found.");
            return false;
        }
        
        return true;
    }

    public void OnDralaviaEvent(object source, int eventId, object data)
    {
        // A reference comparison: events from any manager other than the current Instance are
        // ignored.
        if (source == Instance)
        {
            if (eventId == EVENT_REPORT_ACHIEVEMENT_FAILED)
            {
                CDralaviaDebug.LogWarning("EVENT_REPORT_ACHIEVEMENT_FAILED");
                return;
            }
            else if(eventId == EVENT_REPORT_ACHIEVEMENT_FINISHED)
            {
                CDralaviaDebug.Log("EVENT_REPORT_ACHIEVEMENT_FINISHED");
                return;
            }
            else if(eventId == EVENT_AUTH_PLAYER_FINISHED)
            { 
                CDralaviaDebug.Log("EVENT_AUTH_PLAYER_FINISHED"); 
                return; 
            }
            else if(eventId == EVENT_LOAD_ACHIEVEMENTS_FINISHED)
            {
                return;
            }
            else if (eventId == EVENT_LOAD_LEADERBOARD_FINISHED)
            {
                // Relies on the data being this payload type with a non-null list; with other
                // data, as gives null and the Count read throws.
                CSocialGamingLoadLeaderboadFinishedData lfdData = data as CSocialGamingLoadLeaderboadFinishedData;
                CDralaviaDebug.Log("EVENT_LOAD_LEADERBOARD_FINISHED count:" + lfdData.RemoteLeaderboard.Count);
                return;
            }
            
        }
    }

    public void AddDralaviaEventListener(IDralaviaEventListener aEventListener)
    {
        // Listeners are kept by this manager's dispatcher, so they stop hearing events once a new
        // manager replaces Instance.
        m_EventDispatcher.AddDralaviaEventListener(aEventListener);
    }
    public void RemoveDralaviaEventListener(IDralaviaEventListener aEventListener)
    {
        m_EventDispatcher.RemoveDralaviaEventListener(aEventListener);
    }


    //===========  V I R T U A L ===========
    public abstract bool IsAvailable
    { 
        get; 
    }

    public abstract bool IsAuthenticated
    { 
        get; 
    }

    public abstract void Authenticate();
    public abstract void LoadAchievements();
    public abstract void ShowAchievements();

    public abstract void ReportAchievement(string _achievement);
    public abstract void ReportAchievement(string _achievementId, int _totalSteps);
    /// <summary>
    /// Backends differ in their use of the step arguments; the Google Play one ignores _totalSteps
    /// and advances by _steps.
    /// </summary>
    public abstract void ReportAchievement(string _achievementId, int _totalSteps, int _steps);

    public abstract void ReportScore(string identifier, long score);
    public abstract void ShowLeaderboard(string identifier);
    public abstract void ShowLeaderboards(string _scopeLeaderboardId);
    public abstract void LoadLeaderboard(string leaderboardId);

    public abstract void LoadFriends();
    public abstract string GetPlayerAlias();
}
