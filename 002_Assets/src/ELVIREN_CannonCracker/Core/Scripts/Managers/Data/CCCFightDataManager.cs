/*
 * Stores fights either locally in CCCMemoryDB or by sending them to the server. SaveFightToServer
 * keeps each callback under a request id. The plugin message handler, registered on the first
 * server save, passes the new id from the matching CCCAddFightReply to that callback once.
 */
using System;
using System.Collections.Generic;

public class CCCFightDataManager
{
    private static CCCFightDataManager m_Instance = new CCCFightDataManager();
    private Dictionary<int, Action<int>> m_Requests = new Dictionary<int, Action<int>>();
    private int m_NextRequestId = 1;

    public static CCCFightDataManager Instance
    {
        get { return m_Instance; }
    }

    public void SaveFightToLocalFile(CCCBaseFight _Fight, int _PlayerId)
    {
        // Local fights get Id -1 and go to the end of CCCMemoryDB.Fights, setting the FIGHTS dirty
        // flag.
        _Fight.Id = -1;
        CCCMemoryDB.Fights.AddLast(_Fight);
        CCCMemoryDB.Dirty |= DirtyFlags.FIGHTS;
    }

    public void SaveFightToServer(CCCBaseFight _Fight, Action<int> _Callback)
    {
        if (m_NextRequestId == 1)
        {
            CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
        }
        CCCAddFightRequest request = new CCCAddFightRequest();
        request.m_Fight = _Fight;
        request.m_RequestId = m_NextRequestId++;
        m_Requests[request.m_RequestId] = _Callback;
        request.Send();
    }

    private void PluginMessageHandler(CPluginMessage _Msg)
    {
        CCCAddFightReply reply = _Msg as CCCAddFightReply;
        Action<int> callback;
        if (reply != null && m_Requests.TryGetValue(reply.m_RequestId, out callback))
        {
            m_Requests.Remove(reply.m_RequestId);
            callback(reply.m_NewId);
        }
    }
}
