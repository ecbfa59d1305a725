using System;
using System.Collections.Generic;

public class CCCFightDataManager
{
    private static CCCFightDataManager s_Instance;

    private Dictionary<int, CCCBaseFight> m_PendingFights = new Dictionary<int, CCCBaseFight>();
    private Dictionary<int, Action<int>> m_PendingCallbacks = new Dictionary<int, Action<int>>();
    private int m_NextRequestId = 0;

    public static CCCFightDataManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CCCFightDataManager();
            }
            return s_Instance;
        }
    }

    private CCCFightDataManager()
    {
        CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
    }

    /// <summary>
    /// Keeps the fight in the save data until it is sent to the server (id -1 = not on the server yet).
    /// </summary>
    public void SaveFightToLocalFile(CCCBaseFight _Fight, int _PlayerId)
    {
        _Fight.Id = -1;
        _Fight.PlayingPlayer = _PlayerId;
        CCCMemoryDB.Fights.AddLast(_Fight);
        CCCMemoryDB.Dirty |= DirtyFlags.FIGHTS;
    }

    public void SaveFightToServer(CCCBaseFight _Fight, Action<int> _Callback)
    {
        if (m_PendingFights.ContainsValue(_Fight))
        {
            return;
        }

        CCCAddFightRequest request = new CCCAddFightRequest();
        request.m_RequestId = m_NextRequestId++;
        request.m_Fight = _Fight;
        if (request.Send())
        {
            m_PendingFights[request.m_RequestId] = _Fight;
            m_PendingCallbacks[request.m_RequestId] = _Callback;
        }
    }

    private void PluginMessageHandler(CPluginMessage _Msg)
    {
        CCCAddFightReply reply = _Msg as CCCAddFightReply;
        Action<int> callback;
        if (reply != null && m_PendingCallbacks.TryGetValue(reply.m_RequestId, out callback))
        {
            m_PendingFights.Remove(reply.m_RequestId);
            m_PendingCallbacks.Remove(reply.m_RequestId);
            if (callback != null)
            {
                callback(reply.m_NewId);
            }
        }
    }
}
