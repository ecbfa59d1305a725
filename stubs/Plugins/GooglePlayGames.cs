// Stand-in for Prime31's Google Play Game Services plug-in (PlayGameServices, GPGManager events, GPGScore,
// GPGAchievementMetadata, GPGLeaderboardTimeScope): there is no Google account here, so the player is never signed in;
// sign-in, achievements, scores and leaderboards answer at once with their failed events, and no UI is shown.
using System;
using System.Collections.Generic;

public enum GPGLeaderboardTimeScope { GPGLeaderboardTimeScopeAllTime }

public class GPGScore
{
	public string leaderboardId;
	public string displayName;
	public string formattedRank;
	public string formattedScore;
	public long rank;
	public long value;
}

public class GPGAchievementMetadata
{
	public string achievementId;
	public string name;
	public int type;
}

public static class GPGManager
{
	internal static Action<string> s_AuthenticationFailed, s_AuthenticationSucceeded;
	internal static Action s_UserSignedOut;
	internal static Action<string, string> s_UnlockAchievementFailed, s_IncrementAchievementFailed, s_SubmitScoreFailed, s_LoadScoresFailed;
	internal static Action<string, bool> s_UnlockAchievementSucceeded, s_IncrementAchievementSucceeded;
	internal static Action<string, Dictionary<string, object>> s_SubmitScoreSucceeded;
	internal static Action<List<GPGScore>> s_LoadScoresSucceeded;

	public static void AddAuthenticationFailedEvent(Action<string> _Handler) { s_AuthenticationFailed += _Handler; }
	public static void RemoveAuthenticationFailedEvent(Action<string> _Handler) { s_AuthenticationFailed -= _Handler; }
	public static void AddAuthenticationSucceededEvent(Action<string> _Handler) { s_AuthenticationSucceeded += _Handler; }
	public static void RemoveAuthenticationSucceededEvent(Action<string> _Handler) { s_AuthenticationSucceeded -= _Handler; }
	public static void AddUserSignedOutEvent(Action _Handler) { s_UserSignedOut += _Handler; }
	public static void RemoveUserSignedOutEvent(Action _Handler) { s_UserSignedOut -= _Handler; }
	public static void AddUnlockAchievementFailedEvent(Action<string, string> _Handler) { s_UnlockAchievementFailed += _Handler; }
	public static void RemoveUnlockAchievementFailedEvent(Action<string, string> _Handler) { s_UnlockAchievementFailed -= _Handler; }
	public static void AddUnlockAchievementSucceededEvent(Action<string, bool> _Handler) { s_UnlockAchievementSucceeded += _Handler; }
	public static void RemoveUnlockAchievementSucceededEvent(Action<string, bool> _Handler) { s_UnlockAchievementSucceeded -= _Handler; }
	public static void AddIncrementAchievementFailedEvent(Action<string, string> _Handler) { s_IncrementAchievementFailed += _Handler; }
	public static void RemoveIncrementAchievementFailedEvent(Action<string, string> _Handler) { s_IncrementAchievementFailed -= _Handler; }
	public static void AddIncrementAchievementSucceededEvent(Action<string, bool> _Handler) { s_IncrementAchievementSucceeded += _Handler; }
	public static void RemoveIncrementAchievementSucceededEvent(Action<string, bool> _Handler) { s_IncrementAchievementSucceeded -= _Handler; }
	public static void AddSubmitScoreFailedEvent(Action<string, string> _Handler) { s_SubmitScoreFailed += _Handler; }
	public static void RemoveSubmitScoreFailedEvent(Action<string, string> _Handler) { s_SubmitScoreFailed -= _Handler; }
	public static void AddSubmitScoreSucceededEvent(Action<string, Dictionary<string, object>> _Handler) { s_SubmitScoreSucceeded += _Handler; }
	public static void RemoveSubmitScoreSucceededEvent(Action<string, Dictionary<string, object>> _Handler) { s_SubmitScoreSucceeded -= _Handler; }
	public static void AddLoadScoresFailedEvent(Action<string, string> _Handler) { s_LoadScoresFailed += _Handler; }
	public static void RemoveLoadScoresFailedEvent(Action<string, string> _Handler) { s_LoadScoresFailed -= _Handler; }
	public static void AddLoadScoresSucceededEvent(Action<List<GPGScore>> _Handler) { s_LoadScoresSucceeded += _Handler; }
	public static void RemoveLoadScoresSucceededEvent(Action<List<GPGScore>> _Handler) { s_LoadScoresSucceeded -= _Handler; }
}

public static class PlayGameServices
{
	const string NOT_SIGNED_IN = "not signed in";

	public static bool isSignedIn() { return false; }
	public static void authenticate() { if (GPGManager.s_AuthenticationFailed != null) GPGManager.s_AuthenticationFailed(NOT_SIGNED_IN); }
	/// <summary>
	/// Always a new empty list, where the plug-in returns metadata for the game's achievements.
	/// </summary>
	public static List<GPGAchievementMetadata> getAllAchievementMetadata() { return new List<GPGAchievementMetadata>(); }
	public static void unlockAchievement(string _AchievementId, bool _ShowsCompletionNotification) { if (GPGManager.s_UnlockAchievementFailed != null) GPGManager.s_UnlockAchievementFailed(_AchievementId, NOT_SIGNED_IN); }
	public static void incrementAchievement(string _AchievementId, int _Steps) { if (GPGManager.s_IncrementAchievementFailed != null) GPGManager.s_IncrementAchievementFailed(_AchievementId, NOT_SIGNED_IN); }
	public static void submitScore(string _LeaderboardId, long _Score) { if (GPGManager.s_SubmitScoreFailed != null) GPGManager.s_SubmitScoreFailed(_LeaderboardId, NOT_SIGNED_IN); }
	/// <summary>
	/// The time scope, social and personal-window arguments are ignored and only the leaderboard id
	/// reaches the failed handlers, where the plug-in uses them to choose which scores load.
	/// </summary>
	public static void loadScoresForLeaderboard(string _LeaderboardId, GPGLeaderboardTimeScope _TimeScope, bool _IsSocial, bool _PersonalWindow) { if (GPGManager.s_LoadScoresFailed != null) GPGManager.s_LoadScoresFailed(_LeaderboardId, NOT_SIGNED_IN); }
	public static void showAchievements() { }
	public static void showLeaderboard(string _LeaderboardId, GPGLeaderboardTimeScope _TimeScope) { }
	public static void showLeaderboards() { }
}
