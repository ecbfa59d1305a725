/*
 * Connects the social gaming interface to Google Play Game Services through PlayGameServices calls
 * and GPGManager callbacks. OnAddManager subscribes handlers for sign-in, sign-out, achievement
 * unlock and increment, score submission and score loading, and OnRemoveManager removes the same
 * set. Requests return nothing; each result arrives later in a handler that dispatches the
 * matching event with a CSocialGaming payload. Achievement reports depend on m_achievementData,
 * which is filled only after a successful sign-in, so reports made before that are logged and
 * dropped.
 */
using System;
using System.Collections.Generic;

public class CGooglePlayGSManager : CSocialGamingManager
{
    /// <summary>
    /// Achievement metadata keyed by achievement id; null until OnAuthenticationSucceeded runs,
    /// then rebuilt on each successful sign-in.
    /// </summary>
    private Dictionary<string, GPGAchievementMetadata> m_achievementData;

    public CGooglePlayGSManager()
        : base()
    {
    }

    public override bool IsAvailable
    {
        get
        {
            return true;
        }
    }

    public override bool IsAuthenticated
    {
        get
        {
            // Asks the plugin on every read instead of caching sign-in state, so it follows
            // sign-outs without a handler.
            return PlayGameServices.isSignedIn();
        }
    }

    protected override void OnAddManager()
    {
        base.OnAddManager();
        // Each subscription here must have a matching removal in OnRemoveManager with the same
        // method, otherwise the plugin keeps calling handlers on a removed manager.
        GPGManager.AddAuthenticationFailedEvent(OnAuthenticationFailed);
        GPGManager.AddAuthenticationSucceededEvent(OnAuthenticationSucceeded);
        GPGManager.AddUserSignedOutEvent(OnUserSignedOut);

        GPGManager.AddUnlockAchievementFailedEvent(OnUnlockAchievementFailed);
        GPGManager.AddUnlockAchievementSucceededEvent(OnUnlockAchievementSucceeded);
        GPGManager.AddIncrementAchievementFailedEvent(OnIncrementAchievementFailed);
        GPGManager.AddIncrementAchievementSucceededEvent(OnIncrementAchievementSucceeded);

        GPGManager.AddSubmitScoreFailedEvent(OnSubmitScoreFailed);
        GPGManager.AddSubmitScoreSucceededEvent(OnSubmitScoreSucceeded);

        GPGManager.AddLoadScoresFailedEvent(OnLoadScoresForLeaderboardFailed);
        GPGManager.AddLoadScoresSucceededEvent(OnLoadScoresForLeaderboardSucceeded);
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        GPGManager.RemoveAuthenticationFailedEvent(OnAuthenticationFailed);
        GPGManager.RemoveAuthenticationSucceededEvent(OnAuthenticationSucceeded);
        GPGManager.RemoveUserSignedOutEvent(OnUserSignedOut);

        GPGManager.RemoveUnlockAchievementFailedEvent(OnUnlockAchievementFailed);
        GPGManager.RemoveUnlockAchievementSucceededEvent(OnUnlockAchievementSucceeded);
        GPGManager.RemoveIncrementAchievementFailedEvent(OnIncrementAchievementFailed);
        GPGManager.RemoveIncrementAchievementSucceededEvent(OnIncrementAchievementSucceeded);

        GPGManager.RemoveSubmitScoreFailedEvent(OnSubmitScoreFailed);
        GPGManager.RemoveSubmitScoreSucceededEvent(OnSubmitScoreSucceeded);

        GPGManager.RemoveLoadScoresFailedEvent(OnLoadScoresForLeaderboardFailed);
        GPGManager.RemoveLoadScoresSucceededEvent(OnLoadScoresForLeaderboardSucceeded);
    }

    public override void Authenticate()
    {
        if (IsAvailable)
        {
            // The outcome comes back later through OnAuthenticationSucceeded or
            // OnAuthenticationFailed, not as a return value; IsAvailable is always true here, so
            // the check never blocks.
            PlayGameServices.authenticate();
        }
    }

    public override void ReportAchievement(string _achievementId)
    {
        // Report single step achievement with no step count declared 
        ReportAchievement(_achievementId, 1);
    }

    public override void ReportAchievement(string _achievementId, int _totalSteps)
    {
        // Both step arguments are forced to 1, whatever _totalSteps is: ReportAchievement("a", 10)
        // becomes ReportAchievement("a", 1, 1), so an incremental achievement advances by one
        // step.
        ReportAchievement(_achievementId, 1, 1);
    }

    public override void ReportAchievement(string _achievementId, int _totalSteps, int _steps)
    {
        // Null until a successful sign-in; reports made earlier are dropped, not queued, and no
        // event is dispatched.
        if (m_achievementData == null)
        {
            CDralaviaDebug.Log("no achievement meta data");
            return;
        }

        GPGAchievementMetadata data = null;

        // Ids missing from the metadata loaded from the service are rejected with an error log and
        // no event.
        if(m_achievementData.ContainsKey(_achievementId))
        {
            data = m_achievementData[_achievementId];
        }
        else
        {
            CDralaviaDebug.LogError("Achievement not available.");
            return;
        }

        CDralaviaDebug.Log("Report Achievement: " + data.name + " type:" + data.type);

        // A metadata type of 0 unlocks the achievement in one call; any other type is advanced by
        // _steps. _totalSteps is used in neither branch.
        if (data.type == 0)
        {
            PlayGameServices.unlockAchievement(_achievementId, true);
        }
        else
        {
            PlayGameServices.incrementAchievement(_achievementId, _steps);
        }
    }

    public override void ShowAchievements()
    {
        PlayGameServices.showAchievements();
    }

    /// <summary>
    /// Does nothing, so EVENT_LOAD_ACHIEVEMENTS_FINISHED is never dispatched by this backend and
    /// listeners waiting for it get no reply.
    /// </summary>
    public override void LoadAchievements()
    {
    }

    public override void ReportScore(string leaderboardIdentifier, long score)
    {
        PlayGameServices.submitScore(leaderboardIdentifier, score);
    }

    public override void ShowLeaderboard(string leaderboardId)
    {
        // Always opens the all-time view of the given leaderboard.
        PlayGameServices.showLeaderboard(leaderboardId, GPGLeaderboardTimeScope.GPGLeaderboardTimeScopeAllTime);
    }

    public override void ShowLeaderboards(string _scopeLeaderboardId)
    {
        // The argument is not used; the plugin shows the list of all leaderboards.
        PlayGameServices.showLeaderboards();
    }

    public override void LoadLeaderboard(string leaderboardId)
    {
        // Requests all-time scores; the result arrives in OnLoadScoresForLeaderboardSucceeded or
        // OnLoadScoresForLeaderboardFailed.
        PlayGameServices.loadScoresForLeaderboard(leaderboardId, GPGLeaderboardTimeScope.GPGLeaderboardTimeScopeAllTime, false, false);
    }

    public override void LoadFriends()
    {
        CDralaviaDebug.Log("LoadFriends ToDo!");
    }

    public override string GetPlayerAlias()
    {
        if (m_sPlayerName == null)
        { 
            // Placeholder alias, stored once and returned on every later call.
            m_sPlayerName = "ToDo";
        }
        return m_sPlayerName;
    }

    // -----------------------------------------------

    private void OnAuthenticationSucceeded(string user_id)
    {
        CDralaviaDebug.Log("Authentication with google play game services succeeded; userid: " + user_id);

        // Recreated before loading, so if the load below throws, the map is empty but not null,
        // and later reports log "Achievement not available" rather than "no achievement meta
        // data".
        m_achievementData = new Dictionary<string, GPGAchievementMetadata>();

        // Any exception while reading metadata is caught and logged, such as a null list in the
        // foreach or a duplicate id in Dictionary.Add; entries added before the throw are kept.
        try
        {
            List<GPGAchievementMetadata> allAchievementMetadata = PlayGameServices.getAllAchievementMetadata();

            foreach (GPGAchievementMetadata metadata in allAchievementMetadata)
            {
                m_achievementData.Add(metadata.achievementId, metadata);
                CDralaviaDebug.Log("Achievement: " + metadata.name);
            }

            if (allAchievementMetadata != null)
                CDralaviaDebug.Log("Achievement metadata count: " + allAchievementMetadata.Count);
        }
        catch (Exception exception)
        {
            CDralaviaDebug.LogError("Create achievement list failed: " + exception.Message);
        }
        // Dispatched even when the metadata load threw, so a successful sign-in does not guarantee
        // that achievements can be reported.
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_AUTH_PLAYER_FINISHED);
    }

    private void OnAuthenticationFailed(string err)
    {
        CDralaviaDebug.Log("Authentication with google play game services failed; error: " + err);
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_AUTH_PLAYER_FAILED, new CSocialGamingAuthFailedData(err));
    }

    private void OnUserSignedOut()
    {
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_PLAYER_LOGGED_OUT);
    }

    private void OnUnlockAchievementFailed(string _achievementId, string error)
    {
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_REPORT_ACHIEVEMENT_FAILED, new CSocialGamingReportAchievementFailedData(error));
    }

    private void OnUnlockAchievementSucceeded(string _achievementId, bool unlocked)
    {
        // The unlocked flag from the plugin is not passed on; listeners receive only the id.
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_REPORT_ACHIEVEMENT_FINISHED, new CSocialGamingReportAchievementFinishedData(_achievementId));
    }

    private void OnIncrementAchievementFailed(string _achievementId, string error)
    {
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_REPORT_ACHIEVEMENT_FAILED, new CSocialGamingReportAchievementFailedData(error));
    }

    private void OnIncrementAchievementSucceeded(string _achievementId, bool unlocked)
    {
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_REPORT_ACHIEVEMENT_FINISHED, new CSocialGamingReportAchievementFinishedData(_achievementId));
    }

    private void OnSubmitScoreFailed(string identifier, string err)
    {
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_REPORT_SCORE_FAILED, new CSocialGamingReportScoreFailedData(err));
    }

    private void OnSubmitScoreSucceeded(string identifier, Dictionary<string,object> infos)
    {
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_REPORT_SCORE_FINISHED, new CSocialGamingReportScoreFinishedData(identifier));
    }

    private void OnLoadScoresForLeaderboardFailed(string identifier, string err)
    {
        // Reuses the score failure payload, so listeners read EVENT_LOAD_LEADERBOARD_FAILED data
        // as CSocialGamingReportScoreFailedData.
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_LOAD_LEADERBOARD_FAILED, new CSocialGamingReportScoreFailedData(err));
    }

    private void OnLoadScoresForLeaderboardSucceeded(List<GPGScore> result)
    {
        CDralaviaDebug.Log("OnLoadScoresForLeaderboardSucceeded");

        List<CRemoteLeaderboardData> RemoteLeaderboard = new List<CRemoteLeaderboardData>();
        foreach (GPGScore item in result)
        {
            CRemoteLeaderboardData data = new CRemoteLeaderboardData();
            data.Category = item.leaderboardId;
            data.DisplayName = item.displayName;
            data.FormattedRank = item.formattedRank;
            data.FormattedScore = item.formattedScore;
            data.Rank = (int)item.rank;
            // A float keeps about seven significant digits, so large scores can round;
            // FormattedScore holds the text for exact display.
            data.Value = (float)item.value;

            RemoteLeaderboard.Add(data);
        }

        CSocialGamingLoadLeaderboadFinishedData dataSGLD = new CSocialGamingLoadLeaderboadFinishedData(RemoteLeaderboard);
        // Dispatched after every entry has been converted, including with an empty list when the
        // service returned no scores.
        m_EventDispatcher.DispatchDralaviaEvent(EVENT_LOAD_LEADERBOARD_FINISHED, dataSGLD);
    }

}
