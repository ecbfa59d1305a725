/*
 * Runs named countdowns with the manager update. AddTimer puts a timer into the list. Each update
 * adds the elapsed time, and a timer that has run out leaves the list before its callback runs, so
 * each callback fires at most once.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Runs named timers with the manager update and calls each one's callback once when it runs out.
/// </summary>
public class CTimerManager : CDralaviaManagerBase
{
	/// <summary>
	/// The nested class has the same name as the base class, so the base must be named through
	/// global::.
	/// </summary>
	public class CTimer : global::CTimer
	{
		public readonly string m_Name;
		public readonly Action<CTimer> m_Callback;

		public CTimer(string _Name, float _Duration, Action<CTimer> _Callback) : base(_Duration)
		{
			m_Name = _Name;
			m_Callback = _Callback;
		}
	}

	private static CTimerManager m_Instance;

	private List<CTimer> m_Timers = new List<CTimer>();

	public static CTimerManager Instance
	{
		get { return m_Instance; }
	}

	public CTimer AddTimer(string _Name, float _Duration, Action<CTimer> _Callback)
	{
		CTimer timer = new CTimer(_Name, _Duration, _Callback);
		m_Timers.Add(timer);
		return timer;
	}

	public void RemoveTimer(CTimer _Timer)
	{
		m_Timers.Remove(_Timer);
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		m_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
		base.OnRemoveManager();
	}

	protected override void OnUpdateManager(float _TimeElapsed)
	{
		// A copy, since callbacks may add or remove timers during the loop.
		foreach (CTimer timer in m_Timers.ToArray())
		{
			timer.Update(_TimeElapsed);
			// Removal comes first. A timer that an earlier callback in this frame removed gets no
			// callback, and a null callback just drops the timer.
			if (timer.Check() && m_Timers.Remove(timer) && timer.m_Callback != null)
			{
				timer.m_Callback(timer);
			}
		}
	}
}
