/*
 * Maps a plugin id and message type to a message class, creates instances of it, and keeps
 * per-message timing and size statistics. Register fills a two-level dictionary of types, and
 * CreateMessage looks a class up and instantiates it. RegisterPair also stores one CTimingInfo
 * under both the request and the reply class name. As a result, BeginRequest when the request is
 * sent and EndRequest when the reply arrives update the same record. Timing lookups take
 * s_TimingInfoLock.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Plugin message factory: find class via pluginId and message type and create instance for deserialization
/// </summary>
public class CPluginMessageFactory
{
    /// <summary>
    /// Round-trip statistics for one request/reply pair. Totals cover all samples; the LastInterval
    /// fields cover only the samples since the last ToStringAndResetInterval.
    /// </summary>
    public class CTimingInfo
    {
        public TimeSpan m_Total = TimeSpan.Zero;
        public TimeSpan m_TotalLastInterval = TimeSpan.Zero;
        public TimeSpan m_Average = TimeSpan.Zero;
        public TimeSpan m_AverageLastInterval = TimeSpan.Zero;
        /// <summary>
        /// Starts at MaxValue, so the first sample always becomes the minimum.
        /// </summary>
        public TimeSpan m_Min = TimeSpan.MaxValue;
        public TimeSpan m_Max = TimeSpan.Zero;
        public TimeSpan m_Last = TimeSpan.Zero;
        public int m_Count = 0;
        public int m_CountLastInterval = 0;
        public int m_UpdateCountStart = 0;
        public int m_LastUpdateCount = 0;
        public int m_UpdateCountMax = 0;
        public DateTime m_LastRequest = DateTime.UtcNow;

        private CConnectionManager m_ConnectionManager;

        internal CTimingInfo()
        {
        }

        /// <summary>
        /// A second call before EndRequest overwrites the start time, so only the latest request is
        /// measured.
        /// </summary>
        internal void BeginRequest(CConnectionManager _ConnectionManager)
        {
            m_ConnectionManager = _ConnectionManager;
            m_LastRequest = DateTime.UtcNow;
            m_UpdateCountStart = _ConnectionManager.UpdateCounter;
        }

        /// <summary>
        /// Measures the time since the last BeginRequest, or since construction if there was none.
        /// Example: samples of 10 ms and 30 ms give a total of 40 ms, a count of 2 and an average
        /// of 20 ms; the average divides whole ticks, so any remainder is dropped.
        /// </summary>
        internal void EndRequest()
        {
            m_Last = DateTime.UtcNow - m_LastRequest;
            // The update-count difference is computed only once BeginRequest has set a connection
            // manager; otherwise the previous value is kept.
            if (m_ConnectionManager != null)
                m_LastUpdateCount = m_ConnectionManager.UpdateCounter - m_UpdateCountStart;

            if (m_Last < m_Min) m_Min = m_Last;

            if (m_Last > m_Max)
            {
                m_Max = m_Last;
                // Keeps the update count of the slowest sample next to its time.
                m_UpdateCountMax = m_LastUpdateCount;
            }

            m_Total += m_Last;
            m_TotalLastInterval += m_Last;

            m_Count++;
            m_CountLastInterval++;
            if (m_Count > 0) m_Average = new TimeSpan(m_Total.Ticks / m_Count);
            if (m_CountLastInterval > 0) m_AverageLastInterval = new TimeSpan(m_TotalLastInterval.Ticks / m_CountLastInterval);
        }

        public override string ToString()
        {
            string str = string.Empty;

            str += "Min: " + m_Min.TotalMilliseconds;
            str += " Max: " + m_Max.TotalMilliseconds + " (u: " + m_UpdateCountMax + ")";
            str += " Avg: " + m_Average.TotalMilliseconds;
            str += " Total: " + m_Total.TotalMilliseconds;
            str += " Last: " + m_Last.TotalMilliseconds;
            str += " Cnt: " + m_Count;
            str += " IntrvAvg: " + m_AverageLastInterval.TotalMilliseconds;
            str += " IntrvTot: " + m_TotalLastInterval.TotalMilliseconds;
            str += " IntrvCnt: " + m_CountLastInterval;
            str += " UpdateCnt: " + m_LastUpdateCount;

            return str;
        }

        /// <summary>
        /// Resets only the interval fields; Min, Max, the totals and the count keep accumulating.
        /// </summary>
        public string ToStringAndResetInterval()
        {
            string str = ToString();
            m_TotalLastInterval = TimeSpan.Zero;
            m_AverageLastInterval = TimeSpan.Zero;
            m_CountLastInterval = 0;

            return str;
        }
    }

    /// <summary>
    /// Plugin id to a map from message type to message class.
    /// </summary>
    private Dictionary<Byte, Dictionary<int, Type>> m_RegisteredClasses;
    /// <summary>
    /// Accumulated byte counts keyed by "Send: " or "Recv: " plus the message description;
    /// DoLockedOnDebugInfos runs an action on it under s_TimingInfoLock.
    /// </summary>
    public Dictionary<string, int> s_DebugInfo = new Dictionary<string, int>(128);
    private Dictionary<string, CTimingInfo> s_TimingInfo = new Dictionary<string, CTimingInfo>(128);
    private object s_TimingInfoLock = new object();

    public CPluginMessageFactory()
    {
        m_RegisteredClasses = new Dictionary<byte, Dictionary<int, Type>>();
    } // Constructor

    /// <summary>
    /// Runs the optional action on the new instance, e.g. to register messages; a null action is
    /// skipped.
    /// </summary>
    public CPluginMessageFactory(Action<CPluginMessageFactory> _Action)
    {
        m_RegisteredClasses = new Dictionary<byte, Dictionary<int, Type>>();

        if (_Action != null)
            _Action(this);
    } // Constructor

    /// <summary>
    /// Store message to mapping array: for each id a type
    /// </summary>
    /// <param name="msg">Message to store</param>
    public void Register(CPluginMessage msg)
    {
        if (!m_RegisteredClasses.ContainsKey(msg.m_PluginId))
        {
            m_RegisteredClasses.Add(msg.m_PluginId, new Dictionary<int, Type>());
        }

        // Dictionary.Add throws when the same plugin id and type are registered twice. The
        // instance is used only for its ids and its class.
        m_RegisteredClasses[msg.m_PluginId].Add(msg.m_Type, msg.GetType());
    } // Register

    public void RegisterPair(CPluginMessage _Request, CPluginMessage _Reply)
    {
        Register(_Request);
        Register(_Reply);

        // Keys are the class names from ToShortString, so two message classes share statistics
        // only when registered as a pair.
        AddTimingInfo(_Request, _Reply);
    }

    /// <summary>
    /// Create message from registered messages
    /// </summary>
    /// <param name="_PluginId">Plugin id</param>
    /// <param name="_Type">Command id</param>
    /// <returns>Plugin message or null</returns>
    public CPluginMessage CreateMessage(byte _PluginId, int _Type)
    {
        Type type;
        if (m_RegisteredClasses.ContainsKey(_PluginId) && m_RegisteredClasses[_PluginId].TryGetValue(_Type, out type))
        {
            // Activator.CreateInstance needs a public parameterless constructor on the registered
            // class. An unknown id or type returns null.
            CPluginMessage msg = (CPluginMessage)Activator.CreateInstance(type);
            CDralaviaDebug.Log("Msg: " + msg.ToShortString());
            return msg;
        }

        return null;
    } // Create

    /// <summary>
    /// Runs the action with s_TimingInfoLock held, the same lock that the timing methods use.
    /// </summary>
    public void DoLockedOnDebugInfos(Action<Dictionary<string, int>> _Action)
    {
        lock (s_TimingInfoLock)
        {
            _Action(s_DebugInfo);
        }
    }

    public void DoLockedOnTimingInfos(Action<Dictionary<string, CTimingInfo>> _Action)
    {
        lock (s_TimingInfoLock)
        {
            _Action(s_TimingInfo);
        }
    }

    public void AddTimingInfo(CPluginMessage _Request, CPluginMessage _Reply)
    {
        AddTimingInfo(_Request.ToShortString(), _Reply.ToShortString());
    }

    /// <summary>
    /// Registering a name again replaces its entry with a fresh record, which discards that entry's
    /// statistics.
    /// </summary>
    public void AddTimingInfo(string _Request, string _Reply)
    {
        CTimingInfo timingInfo = new CTimingInfo();

        lock (s_TimingInfoLock)
        {
            if (s_TimingInfo != null)
            {
                s_TimingInfo[_Request] = timingInfo;
                s_TimingInfo[_Reply] = timingInfo;
            }
        }
    }

    public void BeginRequest(CPluginMessage _Request, CConnectionManager _ConnectionManager)
    {
        BeginRequest(_Request.ToShortString(), _ConnectionManager);
    }

    /// <summary>
    /// Names without a registered pair are ignored.
    /// </summary>
    public void BeginRequest(string _Request, CConnectionManager _ConnectionManager)
    {
        CTimingInfo timingInfo = null;

        lock (s_TimingInfoLock)
        {
            if (s_TimingInfo.TryGetValue(_Request, out timingInfo))
            {
                timingInfo.BeginRequest(_ConnectionManager);
            }
        }
    }

    public void EndRequest(CPluginMessage _Reply)
    {
        EndRequest(_Reply.ToShortString());
    }

    /// <summary>
    /// Request and reply share one record, so receiving either message ends the measurement; names
    /// that are not registered are ignored.
    /// </summary>
    public void EndRequest(string _Reply)
    {
        CTimingInfo timingInfo = null;

        lock (s_TimingInfoLock)
        {
            if (s_TimingInfo.TryGetValue(_Reply, out timingInfo))
            {
                timingInfo.EndRequest();
            }
        }
    }
} // CPluginMessageFactory
