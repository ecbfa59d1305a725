/*
 * Keeps the local player's attack reports received from the server, stores them in local data
 * storage, and confirms received reports back to the server. When the manager is added, it
 * registers a plugin message handler and loads the stored block. If no block exists, or the block
 * belongs to another user id, it resets to an empty state. Incoming complete-attack-report
 * messages are merged by attack id, which updates the unseen win and loss counters and the highest
 * newly added id. The update loop sends that id in a reply, records it as confirmed once sent, and
 * writes the block when dirty. The UI reads reports and counts, then calls SetAllShown to clear
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CCCAttackReportManager : CDralaviaManagerBase
{
    #region public_static static
    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager, so it is null outside that span.
    /// </summary>
    public static CCCAttackReportManager Instance
    {
        get { return s_Instance; }
    }
    #endregion

    #region AttackReportEntry
    /// <summary>
    /// Local copy of one server entry without its attack id, because the id is the key in
    /// m_Attacks.
    /// </summary>
    public class AttackReportEntry
    {
        public DateTime m_Time;
        public int m_EnemyId;
        public int m_EnemyLevel;
        public int m_HonourDiff;
        public string m_EnemyName;
        public bool m_WasWin;

        public AttackReportEntry(CCCompleteAttackReport.AttackReportEntry _Entry)
        {
            m_Time = _Entry.m_Time;
            m_EnemyId = _Entry.m_EnemyId;
            m_EnemyLevel = _Entry.m_EnemyLevel;
            m_HonourDiff = _Entry.m_HonourDiff;
            m_EnemyName = _Entry.m_EnemyName;
            m_WasWin = _Entry.m_WasWin;
        }

        public AttackReportEntry(MemoryStream _ms)
        {
            DeSerialize(_ms);
        }

        /// <summary>
        /// The write order (ticks as long, three ints, the name string, the bool) must match
        /// DeSerialize exactly. Adding a field changes the stored block layout.
        /// </summary>
        public void Serialize(MemoryStream _ms)
        {
            CUtils.WriteToStream(_ms, m_Time.Ticks);
            CUtils.WriteToStream(_ms, m_EnemyId);
            CUtils.WriteToStream(_ms, m_EnemyLevel);
            CUtils.WriteToStream(_ms, m_HonourDiff);
            CUtils.WriteToStream(_ms, m_EnemyName);
            CUtils.WriteToStream(_ms, m_WasWin);
        }

        public void DeSerialize(MemoryStream _ms)
        {
            // Only ticks are stored, so the restored DateTime has DateTimeKind.Unspecified
            // whatever kind it had before.
            m_Time = new DateTime(CUtils.ReadFromStreamLong(_ms));
            m_EnemyId = CUtils.ReadFromStreamInt(_ms);
            m_EnemyLevel = CUtils.ReadFromStreamInt(_ms);
            m_HonourDiff = CUtils.ReadFromStreamInt(_ms);
            m_EnemyName = CUtils.ReadFromStreamString(_ms);
            m_WasWin = CUtils.ReadFromStreamBool(_ms);
        }
    }
    #endregion

    /// <summary>
    /// Attack reports, first is attack id
    /// </summary>
    private Dictionary<int, AttackReportEntry>  m_Attacks = new Dictionary<int, AttackReportEntry>(16);
    private static CCCAttackReportManager       s_Instance;
    /// <summary>
    /// Compared with m_LastShownId in HasNewAttackReports and set only after a reply is sent
    /// successfully.
    /// </summary>
    private int                                 m_LastConfirmedId = -1; // the id that we last confirmed to the server
    /// <summary>
    /// Holds the highest attack id added since the last successful reply, or -1 when no reply is
    /// pending. It is not written by Serialize, so it is -1 after loading.
    /// </summary>
    private int                                 m_IdsToRemove = -1; // the id that we will send with the message to server
    /// <summary>
    /// Takes the value of m_LastConfirmedId when the user clears the list in SetAllShown.
    /// </summary>
    private int                                 m_LastShownId = -1;
    private int                                 m_Wins = 0; //new wins not seen yet
    private int                                 m_Looses = 0; //new looses not seen yet
    /// <summary>
    /// Compared with the connection's own user id on load to decide whether stored data is kept.
    /// </summary>
    private int                                 m_UserId = 0; // userid for wich this list is valid

    /// <summary>
    /// Set when state needs writing. SerializeManager clears it only after a write actually
    /// happens.
    /// </summary>
    private bool                                m_bDirty = false;

    
    #region public_methods
    /// <summary>
    /// Returns the live dictionary, so callers that modify it change the manager's state directly.
    /// </summary>
    public Dictionary<int, CCCAttackReportManager.AttackReportEntry> GetAttackReports()
    {
        return m_Attacks;
    }

    #endregion

    #region CDralaviaManagerBase_overrides

    /// <summary>
    /// The singleton is set before loading. The handler is registered so server reports can be
    /// merged from then on.
    /// </summary>
    protected override void OnAddManager()
    {
        s_Instance = this;

        CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
        // Null data means nothing has been stored yet, so the empty initial state is created and
        // saved.
        byte[] data = CCCLocalDataStorage.Instance.GetDataBlock(CCCLocalDataStorage.APFLAG_ATTACKREPORTS);
        if (data != null)
        {
            MemoryStream ms = new MemoryStream(data);
            DeSerialize(ms);
            if (!CheckValidForCurrentUser())
            {
                CreateInitialData();
            }
        }
        else
        {
            CreateInitialData();
        }
    }

    /// <summary>
    /// Checks target plugin, plugin id and message type before casting. A message that passes these
    /// checks but fails the cast is ignored.
    /// </summary>
    private void PluginMessageHandler(CPluginMessage _Msg)
    {
        if (_Msg.m_eTargetPlugin == ETargetPlugin.EPlugin_Game &&
            _Msg.m_PluginId == (int)letn.EGamePlugin.EPlugin_CannonCracker &&
            _Msg.m_Type == (int)EMessageType.CCCompleteAttackReport)
        {
            CCCompleteAttackReport ar = _Msg as CCCompleteAttackReport;
            if (ar != null)
            {
                CDralaviaDebug.Log("CCCAttackReportManager PluginMessageHandler()");
                MergeAttackReports(ar);
            }
        }
    }

    /// <summary>
    /// merges NewAttackReport into our list of attack reports
    /// </summary>
    /// <param name="_Msg"></param>
    private void MergeAttackReports(CCCompleteAttackReport _Msg)
    {
        // The server's honour value overwrites the local player's honour. This is skipped when
        // there is no game manager or local player.
        if (CGameManager.Instance != null && CGameManager.Instance.LocalPlayer != null)
        {
            CGameManager.Instance.LocalPlayer.Honour = _Msg.m_LatestHonour;
        }

        // Starts from the server's counts and subtracts entries that were already known. Example:
        // 3 wins, 1 loss and 4 entries, one of them a known win, gives newWins 2 and newLooses 1.
        int newLooses = _Msg.m_ReportLooses;
        int newWins = _Msg.m_ReportWins;

        for (int i=0;i<_Msg.m_Entries.Length;++i)
        {
            // only count entries that we really did add
            if (!AddAttackReportEntry(_Msg.m_Entries[i]))
            {
                if (_Msg.m_Entries[i].m_WasWin)
                    --newWins;
                else
                    --newLooses;
            }
        }

        // A negative count is logged but still added below, so it lowers the totals.
        if (newLooses < 0)
            CDralaviaDebug.LogError("Merge Attack reports error: looses mismatch");
        if (newWins < 0)
            CDralaviaDebug.LogError("Merge Attack reports error: wins mismatch");

        m_Wins += newWins;
        m_Looses += newLooses;
    }

    /// <summary>
    /// returns true if we added the entry, false if we did not add it
    /// </summary>
    /// <param name="_Entry">The entry to add</param>
    /// <returns>true if added, false otherwise</returns>
    private bool AddAttackReportEntry(CCCompleteAttackReport.AttackReportEntry _Entry)
    {
        // Only the first entry seen for an attack id is kept. The pending id tracks the highest
        // newly added key, so adding 7 then 5 leaves it at 7.
        int key = _Entry.m_AttackId;
        AttackReportEntry are;
        if (!m_Attacks.TryGetValue(key, out are))
        {
            m_Attacks.Add(key, new AttackReportEntry(_Entry));
            if (m_IdsToRemove < key)
                m_IdsToRemove = key;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads in the order Serialize writes: user id, confirmed id, shown id, wins, losses, count,
    /// then count pairs of key and entry. The dictionary is replaced rather than merged.
    /// </summary>
    public void DeSerialize(MemoryStream _ms)
    {
        m_UserId = CUtils.ReadFromStreamInt(_ms);
        m_LastConfirmedId = CUtils.ReadFromStreamInt(_ms);
        m_LastShownId = CUtils.ReadFromStreamInt(_ms);
        m_Wins = CUtils.ReadFromStreamInt(_ms);
        m_Looses = CUtils.ReadFromStreamInt(_ms);
        int num = CUtils.ReadFromStreamInt(_ms);
        m_Attacks = new Dictionary<int, AttackReportEntry>(16);
        for (int i = 0; i < num; ++i)
        {
            int key = CUtils.ReadFromStreamInt(_ms);
            AttackReportEntry are = new AttackReportEntry(_ms);
            m_Attacks.Add(key, are);
        }
    }

    /// <summary>
    /// The entry count precedes the pairs so DeSerialize knows how many key and entry pairs to
    /// read.
    /// </summary>
    public void Serialize(MemoryStream _ms)
    {
        CUtils.WriteToStream(_ms, m_UserId);
        CUtils.WriteToStream(_ms, m_LastConfirmedId);
        CUtils.WriteToStream(_ms, m_LastShownId);
        CUtils.WriteToStream(_ms, m_Wins);
        CUtils.WriteToStream(_ms, m_Looses);
        CUtils.WriteToStream(_ms, m_Attacks.Count);
        foreach (KeyValuePair<int, AttackReportEntry> pair in m_Attacks)
        {
            CUtils.WriteToStream(_ms, pair.Key);
            pair.Value.Serialize(_ms);
        }
    }

    protected override void OnRemoveManager()
    {
        // Callers of Instance see null from here on.
        s_Instance = null;
    }

    /// <summary>
    /// When an id is pending, a reply carrying it is sent. Only a successful Send moves it to
    /// m_LastConfirmedId and clears it; otherwise it is sent again next frame. Dirty is set either
    /// way, then the block is saved if allowed.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);
        if (m_IdsToRemove >= 0)
        {
            CDralaviaDebug.Log("Send CCCompleteAttackReportReply()");
            CCCompleteAttackReportReply msg = new CCCompleteAttackReportReply();
            msg.m_AttackIds = m_IdsToRemove;
            if (msg.Send())
            {
                // Moving the confirmed id past m_LastShownId makes HasNewAttackReports return
                // true.
                m_LastConfirmedId = m_IdsToRemove;
                m_IdsToRemove = -1;
            }
            m_bDirty = true;
        }
        SerializeManager();
    }

    private void SerializeManager()
    {
        // When saving is not allowed, m_bDirty stays set, so a later call writes the block.
        if (m_bDirty && CCCMemoryDB.SaveAllowed)
        {
            MemoryStream ms = new MemoryStream();
            Serialize(ms);
            CCCLocalDataStorage.Instance.WriteDataBlock(CCCLocalDataStorage.APFLAG_ATTACKREPORTS, ms.ToArray(), (int)ms.Length);
            m_bDirty = false;
        }
    }

    /// <summary>
    /// Resets to an empty state bound to the current user id, tries to save at once, and sets the
    /// attack report bit in the memory database's dirty flags.
    /// </summary>
    private void CreateInitialData()
    {
        m_Attacks = new Dictionary<int, AttackReportEntry>(16);
        m_LastConfirmedId = -1;
        m_IdsToRemove = -1;
        m_LastShownId = -1;
        m_Wins = 0;
        m_Looses = 0;
        // This id is what CheckValidForCurrentUser compares against on the next load.
        m_UserId = CConnectionManager.Instance.OwnUserId();
        m_bDirty = true;
        SerializeManager();
        CCCMemoryDB.Dirty |= DirtyFlags.AttackReportManager;
    }

    protected override void OnApplicationFocus(bool _Focus)
    {
        // Losing focus writes any changes the update loop has not yet saved.
        if (!_Focus) 
        {
            SerializeManager();
        }
    }
    #endregion

    #region debug code
    /// <summary>
    /// Debug text listing the confirmed and shown ids and each entry; counts and the pending id are
    /// not included.
    /// </summary>
    public string GetInfo()
    {
        string ret = "CCCAttackReportManager:\n";
        ret += "LastConfirmedId = " + m_LastConfirmedId + "\n";
        ret += "LastShownId = " + m_LastShownId + "\n";
        foreach (KeyValuePair<int, AttackReportEntry> pair in m_Attacks)
        {
            ret += pair.Key + ":\n";
            ret += " Id:\t" + pair.Value.m_EnemyId;
            ret += (" Name:\t" + pair.Value.m_EnemyName);
            ret += (" Honour:\t" + pair.Value.m_HonourDiff);
            ret += (" Time:\t" + pair.Value.m_Time) + "\n\n";
        }
        return ret;
    }
    #endregion

    #region public_methods


    /// <summary>
    /// returns true if we have a new attack report that the user has not seen yet
    /// </summary>
    /// <returns></returns>
    public bool HasNewAttackReports()
    {
        // Compares ids, not list contents. It is false initially (both -1), true after a reply is
        // confirmed, and false again once SetAllShown copies the confirmed id over.
        return (m_LastShownId != m_LastConfirmedId);
    }

    /// <summary>
    /// Sets all known attackreports as seen and clears them. This is called
    /// when the user closes the attack reports screen.
    /// </summary>
    public void SetAllShown()
    {
        // The cleared state is only marked dirty here. It is written on the next update or when
        // focus is lost.
        m_LastShownId = m_LastConfirmedId;
        m_Attacks.Clear();
        m_Wins = 0;
        m_Looses = 0;
        m_bDirty = true;
    }

    public int GetNumAttackReports()
    {
        if (m_Attacks != null)
            return m_Attacks.Count;
        return 0;
    }

    public int GetNumLooses()
    {
        return m_Looses;
    }

    public int GetNumWins()
    {
        return m_Wins;
    }

    /// <summary>
    /// Checks if the data that was serialzed last actually belongs to current CConnectionmanager userId
    /// </summary>
    /// <returns>true if valid</returns>
    private bool CheckValidForCurrentUser()
    {
        // Returns false when there is no connection manager instance.
        if (CConnectionManager.Instance != null &&
            m_UserId == CConnectionManager.Instance.OwnUserId())
        {
            return true;
        }
        return false;
    }

    #endregion
}
