/// <summary>
/// Defines the payloads passed as the data argument of social gaming manager events. Every failure
/// payload derives from CSocialGamingActionFailed and carries only an error text, so a listener can
/// read ErrorMsg from any of them through the base type. Success payloads carry an identifier or a
/// loaded list.
/// </summary>
public class CSocialGamingActionFailed
{
    public string ErrorMsg;

    public CSocialGamingActionFailed(string msg)
    { 
        ErrorMsg = msg; 
    }
}

public class CSocialGamingAuthFailedData : CSocialGamingActionFailed 
{
    public CSocialGamingAuthFailedData(string msg) : base(msg)
    { 

    }
}

public class CSocialGamingReportAchievementFinishedData
{
    public string Identifier;

    public CSocialGamingReportAchievementFinishedData(string id)
    {
        Identifier = id;
    }
}

public class CSocialGamingReportAchievementFailedData : CSocialGamingActionFailed 
{
    public CSocialGamingReportAchievementFailedData(string msg)
        : base(msg)
    { 

    }
}

public class CSocialGamingLoadAchievementsFailedData : CSocialGamingActionFailed 
{
    public CSocialGamingLoadAchievementsFailedData(string msg)
        : base(msg)
    {

    }
}

public class CSocialGamingLoadAchievementsFinishedData
{
    /// <summary>
    /// Holds the caller's list reference as passed, so a listener that changes the list changes
    /// what later listeners see.
    /// </summary>
    public System.Collections.Generic.List<CRemoteAchievementData> RemoteAchievements;

    public CSocialGamingLoadAchievementsFinishedData(System.Collections.Generic.List<CRemoteAchievementData> achievements)
    {
        RemoteAchievements = achievements;
    }
}

public class CSocialGamingReportScoreFinishedData
{
    public string Identifier;

    public CSocialGamingReportScoreFinishedData(string id)
    {
        Identifier = id;
    }
}

public class CSocialGamingReportScoreFailedData : CSocialGamingActionFailed 
{
    public CSocialGamingReportScoreFailedData(string msg)
        : base(msg)
    { 

    }
}

public class CSocialGamingLoadLeaderboadFinishedData
{
    /// <summary>
    /// The base manager's own listener reads RemoteLeaderboard.Count from this payload on
    /// EVENT_LOAD_LEADERBOARD_FINISHED, so it should not be null.
    /// </summary>
    public System.Collections.Generic.List<CRemoteLeaderboardData> RemoteLeaderboard;

    public CSocialGamingLoadLeaderboadFinishedData(System.Collections.Generic.List<CRemoteLeaderboardData> leaderboard)
    {
        RemoteLeaderboard = leaderboard;
    }
}
