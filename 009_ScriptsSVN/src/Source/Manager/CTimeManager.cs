/*
 * Keeps server time as a base moment plus a stopwatch. Init or a server reply sets the base from
 * seconds since 1970, and GetTime adds the time elapsed since. Until a base exists, GetTime gives
 * the device's UTC clock. Callers waiting for the time are queued. A request goes out only while
 * the connection is up, is retried each update until it is sent, and every queued callback runs on
 * the next sync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using MinoMex.Server;

/// <summary>
/// The server's time: set by Init (from the version check) or asked with NetCmdServerTime, then carried on with a local
/// monotonic clock so that changing the device's clock changes nothing.
/// </summary>
public class CTimeManager : CDralaviaManagerBase
{
	public delegate void RequestFinishedHandler();

	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private static CTimeManager m_Instance;

	private bool m_bTimeAvailable;
	private bool m_bSynchronizationLost;
	private DateTime m_SyncTime;
	private Stopwatch m_SinceSync = new Stopwatch();
	private float m_fFrameDuration;
	/// <summary>
	/// Holds back a second request while one is outstanding; a reply or SynchronizationLost clears
	/// it.
	/// </summary>
	private bool m_bRequestSent;
	/// <summary>
	/// The reply handler is registered once and removed in OnRemoveManager.
	/// </summary>
	private bool m_bHandlerRegistered;
	private List<RequestFinishedHandler> m_Requests = new List<RequestFinishedHandler>();
	private Action m_OnSyncLost;
	private Action m_OnSyncRestored;

	public static CTimeManager Instance
	{
		get { return m_Instance; }
	}

	public static bool IsTimeAvailalbe()
	{
		return m_Instance != null && m_Instance.m_bTimeAvailable;
	}

	public static DateTime GetTime()
	{
		if (!IsTimeAvailalbe())
		{
			return DateTime.UtcNow;
		}
		// Example: synced to 1,000,000 s and 90 s later, this gives the epoch plus 1,000,090 s.
		return m_Instance.m_SyncTime + m_Instance.m_SinceSync.Elapsed;
	}

	/// <summary>
	/// Calls back with the time as soon as it is known.
	/// </summary>
	public static void GetTime(Action<DateTime> _Callback)
	{
		// With no manager, no request is possible, so the callback gets device time at once.
		if (IsTimeAvailalbe() || m_Instance == null)
		{
			_Callback(GetTime());
		}
		else
		{
			// Queued; it runs inside SetServerTime once a reply arrives.
			m_Instance.RequestDateTime(delegate { _Callback(GetTime()); });
		}
	}

	public static DateTime GetToday()
	{
		return GetTime().Date;
	}

	/// <summary>
	/// Milliseconds of GetTime() (times 10000 they are DateTime ticks).
	/// </summary>
	public long GetTimestamp()
	{
		// Example: 15,000,000 ticks become 1500 ms.
		return GetTime().Ticks / TimeSpan.TicksPerMillisecond;
	}

	public float GetFrameDuration()
	{
		return m_fFrameDuration;
	}

	/// <summary>
	/// Sets the server's time in seconds since 1970 (UTC).
	/// </summary>
	public void Init(long _ServerTime, Action _OnSyncLost, Action _OnSyncRestored)
	{
		m_OnSyncLost = _OnSyncLost;
		m_OnSyncRestored = _OnSyncRestored;
		SetServerTime(_ServerTime);
	}

	public void RequestDateTime(RequestFinishedHandler _Callback)
	{
		// Queued even when the time is already known; it then runs at the next sync.
		m_Requests.Add(_Callback);
		SendRequest();
	}

	public void SynchronizationLost()
	{
		// Lets the next update send a fresh request.
		m_bRequestSent = false;
		// Only the first loss after a sync reports; later losses stay silent until the time is
		// restored.
		if (m_bTimeAvailable && !m_bSynchronizationLost)
		{
			m_bSynchronizationLost = true;
			if (m_OnSyncLost != null)
			{
				m_OnSyncLost();
			}
		}
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		m_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		if (m_bHandlerRegistered && CConnectionManager.Instance != null)
		{
			CConnectionManager.Instance.RemoveServerTimeHandler(OnServerTimeReply);
		}
		if (m_Instance == this)
		{
			m_Instance = null;
		}
		base.OnRemoveManager();
	}

	protected override void OnUpdateManager(float _TimeElapsed)
	{
		m_fFrameDuration = _TimeElapsed;
		// Retries each frame while callbacks wait and nothing is outstanding.
		if (m_Requests.Count > 0 && !m_bRequestSent)
		{
			SendRequest();
		}
	}

	private void SendRequest()
	{
		CConnectionManager connection = CConnectionManager.Instance;
		if (m_bRequestSent || connection == null || connection.NetObject == null || !connection.IsConnected()
			|| connection.NetObject.ConnectionState != CNetObject.EConnectionState.CONNECTED)
		{
			return;
		}
		if (!m_bHandlerRegistered)
		{
			connection.AddServerTimeHandler(OnServerTimeReply);
			m_bHandlerRegistered = true;
		}
		// If sending fails, the flag stays false and the next update tries again.
		m_bRequestSent = connection.SendServerTimeRequest();
	}

	private void OnServerTimeReply(NetCmdServerTimeReply _Msg)
	{
		m_bRequestSent = false;
		SetServerTime(_Msg.m_serverTime);
	}

	private void SetServerTime(long _ServerTime)
	{
		m_SyncTime = EPOCH.AddSeconds(_ServerTime);
		m_SinceSync.Restart();
		m_bTimeAvailable = true;
		// A sync after a loss reports the restore once.
		if (m_bSynchronizationLost)
		{
			m_bSynchronizationLost = false;
			if (m_OnSyncRestored != null)
			{
				m_OnSyncRestored();
			}
		}
		// The queue is copied and cleared first, so a callback that asks again waits for the next
		// sync.
		List<RequestFinishedHandler> requests = new List<RequestFinishedHandler>(m_Requests);
		m_Requests.Clear();
		foreach (RequestFinishedHandler request in requests)
		{
			request();
		}
	}
}
