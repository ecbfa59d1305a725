/// <summary>
/// Keeps one static timer that, unless disarmed within the given time, logs an error, hides the
/// loading screen and calls the connection-lost handler. Arming again first removes any pending
/// timer.
/// </summary>
class CCCWatchDog
{
	static CTimerManager.CTimer m_WatchDogTimer;

	public static void ArmWatchdog(float _MaxTime)
	{
		DisarmWatchdog();

		m_WatchDogTimer = CTimerManager.Instance.AddTimer("Watchdog", _MaxTime, OnWatchdogTimer);
	}

	public static void DisarmWatchdog()
	{
		if(m_WatchDogTimer!=null)
			CTimerManager.Instance.RemoveTimer(m_WatchDogTimer);
	}

	public static void OnWatchdogTimer(CTimerManager.CTimer _Timer)
	{
		CDralaviaDebug.LogError("Watchdog triggered!");

		// hide loading screen if it is still showing
		CCCLoadingScreenManager.HideScreen(0);

		CGameManager.ConnectionLostHandler();
	}
}
