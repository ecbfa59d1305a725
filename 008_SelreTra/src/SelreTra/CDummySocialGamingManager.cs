/*
 * Stands in for a social gaming backend that reports itself as neither available nor
 * authenticated, yet still answers the calls that listeners wait on. Authenticate,
 * LoadAchievements and ReportScore fire their "finished" events at once through the base class
 * dispatcher, so code waiting on them moves on. Achievement reports and ShowAchievements do
 * nothing, and the leaderboard and friends calls only log.
 */
using System.Collections.Generic;

public class CDummySocialGamingManager : CSocialGamingManager
{
    public CDummySocialGamingManager() : base()
    {
    }

    public override bool IsAvailable
    {
        get { return false; }
    }

    public override bool IsAuthenticated
    {
        get
        {
            return false;
        }
    }

    protected override void OnAddManager()
    {
        base.OnAddManager();
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
    }

    public override void Authenticate()
    {
        // Signals success even though IsAuthenticated stays false, so a listener must not expect
        // the flag to match this event.
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_AUTH_PLAYER_FINISHED);
    }

    public override void ReportAchievement(string _achievement)
    {
    }

    public override void ReportAchievement(string _achievementId, int _totalSteps)
    {
    }

    public override void ReportAchievement(string _achievementId, int _totalSteps, int _steps)
    {
    }

    public override void ShowAchievements()
    {
    }

    public override void LoadAchievements()
    {
        List<CRemoteAchievementData> remoteAchievements = new List<CRemoteAchievementData>();
        // An empty list is sent, so listeners get a non-null list with zero entries rather than
        // null.
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_LOAD_ACHIEVEMENTS_FINISHED, new CSocialGamingLoadAchievementsFinishedData(remoteAchievements));
    }

    public override void ReportScore(string leaderboardIdentifier, long score)
    {
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_REPORT_SCORE_FINISHED, new CSocialGamingReportScoreFinishedData(leaderboardIdentifier));
    }

    public override void ShowLeaderboard(string leaderboardId)
    {
        CDralaviaDebug.Log("ShowLeaderboards: "+ leaderboardId);
    }

    public override void ShowLeaderboards(string leaderboardId)
    {
        CDralaviaDebug.Log("ShowLeaderboards");
    }

    public override void LoadLeaderboard(string leaderboardId)
    {
        CDralaviaDebug.Log("LoadLeaderboard: " + leaderboardId);
    }

    public override void LoadFriends()
    {
        CDralaviaDebug.LogWarning("SocialGamingManager: dummy LoadPlayerFriends");
    }

    public override string GetPlayerAlias()
    {
        CDralaviaDebug.LogWarning("SocialGamingManager: dummy GetPlayerAlias");
        // The placeholder is stored on the first call and reused afterward, and a name already set
        // in m_sPlayerName is returned unchanged.
        if (m_sPlayerName == null)
        {
            m_sPlayerName = "DummyName";
        }
        return m_sPlayerName;
    }
}
