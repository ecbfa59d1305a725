/*
 * Keeps a table of achievements keyed by id, built from an XML definition file, and routes game
 * events to them by name. Absolute events set a value and relative events add to it; any
 * achievement that accepts an event marks the manager dirty. On startup it reads saved progress
 * from local storage block 12. Version 1 and 2 data is upgraded by loading the old definitions,
 * re-serializing, then reloading the current definitions and reading that stream back by id.
 * SaveState writes pending changes in every late update, on removal and on focus loss, and the
 * manager also tracks crowns earned per day and the best single day.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Dralavia.Xml;

public class CCCAchievementManager : CDralaviaManagerBase
{
    public static CCCAchievementManager Instance
    {
        get{ return m_Instance; }
    }
    
    public void SetDirty()
    {
        m_bDirty = true;
    }
    
    /// <summary>
    /// Counts achievements that have at least one claimable sub-achievement, not the number of
    /// claimable sub-achievements; an achievement with three claimable steps adds one.
    /// </summary>
    public int GetNumAchievementsReadyToClaim()
    {
        int ret = 0;
        foreach (CCCAchievement value in m_Achievements.Values) {
            if (value.FirstClaimable() != null) {
                ret ++;
            }
        }

        return ret;
    }
    
    /// <summary>
    /// Returns a new list, so callers can change it without touching the table, though the
    /// achievement objects themselves are shared.
    /// </summary>
    public List<CCCAchievement> GetAllRewards()
    {
        List<CCCAchievement> ret = new List<CCCAchievement>(m_Achievements.Values);
        return ret;
    }
    public int GetTotalRewardsCount()
    {
        List<CCCAchievement> allRewards = GetAllRewards();
        
        int rewardCount = 0;
        // With a social gaming manager present every sub-achievement counts as a reward, e.g.
        // achievements with 4, 2 and no sub-achievements give 6; otherwise each achievement counts
        // once.
        if (CSocialGamingManager.Instance != null) {
            foreach (CCCAchievement ach in allRewards) {
                CCCSubAchievement[] subAchs = ach.GetSubAchievements();
                if (subAchs != null) {
                    foreach (CCCSubAchievement subAch in subAchs) {
                        rewardCount++;
                    }
                }
            }
        } else {
            rewardCount = allRewards.Count;
        }
        return rewardCount;
    }
    
    public int GetTotalFinishedCount()
    {
        List<CCCAchievement> allRewards = GetAllRewards();
        
        int finishedCount = 0;
        // Same split as GetTotalRewardsCount: finished sub-achievements when a social gaming
        // manager exists, finished achievements otherwise.
        if (CSocialGamingManager.Instance != null) {
            foreach (CCCAchievement ach in allRewards) {
                CCCSubAchievement[] subAchs = ach.GetSubAchievements();
                if (subAchs != null) {
                    foreach (CCCSubAchievement subAch in subAchs) {
                        if (subAch.IsFinished()) {
                            finishedCount++;
                        }
                    }
                }
            }
        } else {
            finishedCount = NumFinished();
        }    
        return finishedCount;
    }
    
    public CCCAchievement[] GetAllFinished()
    {
        List<CCCAchievement> aList = new List<CCCAchievement>(m_Achievements.Count);
        
        foreach (CCCAchievement value in m_Achievements.Values) {
            if (value.IsFinished()) {
                aList.Add(value);
            }
        }
        
        return aList.ToArray();
    }
    
    public int NumFinished()
    {
        int i = 0;
        foreach (CCCAchievement value in m_Achievements.Values) {
            if (value.IsFinished()) {
                i++;
            }
        }
        return i;
    }
    
    /// <summary>
    /// The level itself is sent as an absolute value, not a step of one.
    /// </summary>
    public void OnLevelUp(int newLevel)
    {
        OnAbsoluteEvent("PlayerLevel", newLevel);
    }
    
    public virtual void OnBuyItem(MonoBehaviour item)
    {
        // Only fortress editor objects count; any other item, or a missing editor manager, records
        // nothing, and categories other than the three listed are ignored.
        if (CCCFortressEditorManager.Instance != null && item != null) {
            CCCFortressEditorObject sceneComp = item as CCCFortressEditorObject;
            if (sceneComp != null) {
                if (sceneComp.ComponentScript.ComponentFull.Category == ComponentCategory.SHIELD){
                    Instance.OnRelativeEvent("Bought:Shield", 1);
                } else if (sceneComp.ComponentScript.ComponentFull.Category == ComponentCategory.TREASURE_ROOM) {
                    Instance.OnRelativeEvent("Bought:TreasureRoom", 1);
                } else if (sceneComp.ComponentScript.ComponentFull.Category == ComponentCategory.WEAPON_ROOM) {
                    Instance.OnRelativeEvent("Bought:WeaponRoom", 1);
                }
            }
        }
    }
    
    public bool OnAbsoluteEvent(string _EventName, int _Value)
    {
        bool retBool = false;
        // The non-short-circuit |= makes every achievement receive the event even after one has
        // accepted it.
        foreach (CCCAchievement value in m_Achievements.Values) {
            retBool |= value.OnAbsoluteEvent(_EventName, _Value);
        }
        // Events no achievement accepts are dropped with only a warning.
        if (!retBool) {
            CDralaviaDebug.LogWarning("CCCAchievementManager.OnAbsoluteEvent(): No receiver for: EventName: " + _EventName + " With value: " + _Value);
        }
        
        // Only an accepted event makes the state dirty, so unmatched events never cause a save.
        m_bDirty |= retBool;
        return retBool;
    }
    
    public bool OnRelativeEvent(string _EventName)
    {
        // Counts a single occurrence.
        return OnRelativeEvent(_EventName, 1);   
    }
    
    public bool OnRelativeEvent(string _EventName, int _Value)
    {
        bool retBool = false;
        foreach (CCCAchievement value in m_Achievements.Values) {
            retBool |= value.OnRelativeEvent(_EventName, _Value);
        }
        if (!retBool) {
            CDralaviaDebug.LogWarning("CCCAchievementManager.OnRelativeEvent(): No receiver for: EventName: " + _EventName + " With value: " + _Value);
        }                
        
        m_bDirty |= retBool;
        return retBool;
    }
    
    public virtual void OnNewFight(CCCBaseFight fight, bool repairedDuringFight, bool usedSpecialAmmo)
    {
        // Local multiplayer fights feed only the Offline counters; every other mode feeds the
        // Online counters and, for async or sync modes, their own counters too, so one online win
        // can raise three win counters.
        if (CGameManager.MatchModus == MatchType.LocalMultiplayerport) {
            if (fight.WinnerId == CGameManager.Instance.LocalPlayer.Id)
                OnRelativeEvent("OfflineWins", 1);
            else
                OnRelativeEvent("OfflineLosses", 1);

            OnRelativeEvent("OfflineTotalFights", 1);
        } else {
            if (fight.WinnerId == CGameManager.Instance.LocalPlayer.Id)
                OnRelativeEvent("OnlineWins", 1);
            else
                OnRelativeEvent("OnlineLosses", 1);

            OnRelativeEvent("OnlineTotalFights", 1);

            if (CGameManager.MatchModus == MatchType.AsyncMultiplayer) {
                if (fight.WinnerId == CGameManager.Instance.LocalPlayer.Id)
                    OnRelativeEvent("AsyncWins", 1);
                else
                    OnRelativeEvent("AsyncLosses", 1);

                OnRelativeEvent("AsyncTotalFights", 1);
            }
            if (CGameManager.MatchModus == MatchType.SyncOnlineMultiplayer) {
                if (fight.WinnerId == CGameManager.Instance.LocalPlayer.Id)
                    OnRelativeEvent("SyncWins", 1);
                else
                    OnRelativeEvent("SyncLosses", 1);

                OnRelativeEvent("SyncTotalFights", 1);
            }
        }

        // Streaks are kept as a pair: a win sets DefeatsInRow back to 0 with an absolute event and
        // adds one to VictoriesInRow, and a loss does the reverse, in every match mode.
        if (fight.WinnerId == CGameManager.Instance.LocalPlayer.Id) {
            OnAbsoluteEvent("DefeatsInRow", 0);
            OnRelativeEvent("VictoriesInRow", 1);
            OnRelativeEvent("TotalWins");
        } else {
            OnRelativeEvent("DefeatsInRow", 1);
            OnAbsoluteEvent("VictoriesInRow", 0);
            OnRelativeEvent("TotalLosses");
        }      

        // Counted for every fight, local ones included.
        OnRelativeEvent("TotalFights", 1);
        
        if (repairedDuringFight) {
            OnRelativeEvent("FightUsedRepair", 1);
        }
    }  
    
    public virtual void OnVCSpend(int delta)
    {
        OnRelativeEvent("VCSpend", delta);
    }  
    
    public virtual void OnRCSpend(int delta)
    {
        OnRelativeEvent("RCSpend", delta);
    }  

    protected override void OnAddManager()
    {
        base.OnAddManager();
        // Set before loading so that code reached during loading can already use Instance.
        m_Instance = this;

        // The same block id is written by SaveState.
        byte databaseID = 12;
        var buffer = CCCLocalDataStorage.Instance.GetDataBlock(databaseID, false);
        var version = CCCLocalDataStorage.Instance.GetDataBlockVersion(databaseID);
        // No stored block means a first start: the current definitions are loaded and marked dirty
        // so they get saved.
        if (buffer != null) {
            MemoryStream ms = new MemoryStream(buffer);
            switch (version) {
            case 0:
                CreateInitialData();
                break;
            // Version 1 data is positional, so it can only be read against the old definition
            // file.
            case 1: 
                // create achievements the old way to get initial values
                CreateAchievements(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/achievements.xml");

                // deserialize V1 using the newly loaded achievements
                DeSerialize_V1(ms);
                // set dirty and save so everything is in a uniform format
                m_bDirty = true;
                // SaveState writes the upgraded block tagged as version 3 when saving is allowed,
                // so the next start takes case 3.
                SaveState();
                // Serialize leaves the stream at its end; resetting Position to 0 lets
                // DeSerialize_V3 read what was just written.
                ms = new MemoryStream();
                Serialize(ms);
                ms.Position = 0;
            
                // now create and load V3 achievements
                CreateAchievements(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/achievements_v3.xml");
                // Entries are matched to the reloaded table by id, so achievements that exist only
                // in the new file keep their initial values.
                DeSerialize_V3(ms);
                break;                
            // Version 2 differs from version 1 only by the daily crown header at the start of the
            // stream.
            case 2:
                // create achievements the old way to get initial values
                CreateAchievements(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/achievements.xml");
            
                // deserialize V2 using the newly loaded achievements
                DeSerialize_V2(ms);
                // set dirty and save so everything is in a uniform format
                m_bDirty = true;
                SaveState();
                ms = new MemoryStream();
                Serialize(ms);
                ms.Position = 0;
            
                // now create and load V3 achievements
                CreateAchievements(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/achievements_v3.xml");
                DeSerialize_V3(ms);
                break;
            case 3: 
                CreateAchievements(CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/achievements_v3.xml");
                DeSerialize_V3(ms);
                break;
            }

        } else {
            CreateInitialData();
        }
        
        // Builds one log message listing each achievement that has an active sub-achievement.
        string msgActiveAchs = "Active achievements: ";
        foreach (CCCAchievement achievement in m_Achievements.Values) {
            if (achievement.GetActiveSubAchievement() != null) {
                msgActiveAchs += "\n" + achievement.ToString();
            }
        }                
        CDralaviaDebug.Log(msgActiveAchs);        
    }
    
    public void PostAdd()
    {
        
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        
        SaveState();
    }
    
    protected override void OnLateUpdateManager()
    {
        base.OnLateUpdateManager();
        
        // Runs every frame, but SaveState returns at once unless something changed and saving is
        // allowed.
        SaveState();
    }

    /// <summary>
    /// Replaces the whole table; if the file yields no document or no root element, the table is
    /// left empty.
    /// </summary>
    void CreateAchievements(string _Filename)
    {
        m_Achievements.Clear();
        XmlDocument doc;
        try
        {
            // In the editor the full path is used; elsewhere only the file name is passed to the
            // file manager.
            if (CDralaviaAppInfo.IsInEditor())
            {
                doc = CSingleton<CDralaviaFileLoader>.GetInstance().LoadXmlFile(_Filename, false);
            }
            else
            {
                doc = CCCFileManager.Instance.GetXmlDocument(Path.GetFileName(_Filename));
            }
        }
        catch (Exception)
        {
            doc = new XmlDocument(_Filename);
        }

        XmlElement root = null;
        if (doc != null)
        {
            root = doc.DocumentElement;
        }

        if (root != null)
        {
            // Sized to the number of child nodes; only element nodes named achievement become
            // entries, and a repeated Id makes Dictionary.Add throw.
            m_Achievements = new Dictionary<int, CCCAchievement>(root.ChildNodes.Count);
            foreach (XmlNode xnode in root.ChildNodes)
            {
                if (xnode.NodeType == XmlNodeType.Element &&
                    xnode.Name == "achievement")
                {
                    CCCAchievement achievement = new CCCAchievement(xnode);
                    m_Achievements.Add(achievement.Id, achievement);
                }
            }
        }
    }

    public void CreateInitialData ()
    {
        CreateAchievements (CSingleton<CDralaviaFileLoader>.GetInstance().GetAbsoluteResourcesPath() + "Xml/achievements_v3.xml");
        SetDirty ();
    }
    
    /// <summary>
    /// Version 1 data has no ids and no header: each achievement, in the table's enumeration order,
    /// reads its part in turn. If the stream runs out early, the remaining achievements keep their
    /// XML values and an error is logged for each one, unless the stream was empty.
    /// </summary>
    public void DeSerialize_V1(MemoryStream ms)
    {
        foreach (CCCAchievement achievement in m_Achievements.Values) {
            if (ms.Position < ms.Length) {
                achievement.DeSerialize_V1(ms);
            } else if (ms.Length != 0) {
                CDralaviaDebug.LogError("DeSerialize Achievement data SIZE MISMATCH!!!");
            }
        }
        
        // clear the daily crowns as they are new
        m_CrownsOneDayMax = 0;
        m_CrownsToday = 0;
        // The daily window restarts, ending one day after CTimeManager.GetToday().
        m_TodayEnd = CTimeManager.GetToday() + TimeSpan.FromDays(1d);
    }                   
    
    public void DeSerialize_V2(MemoryStream ms)
    {
        // Header: the end of the current day as DateTime ticks, then today's crowns, then the best
        // day's crowns.
        long todayEndTicks = CUtils.ReadFromStreamLong(ms);
        m_TodayEnd = new System.DateTime(todayEndTicks);
        
        m_CrownsToday = CUtils.ReadFromStreamInt(ms);
        m_CrownsOneDayMax = CUtils.ReadFromStreamInt(ms);        
        
        foreach (CCCAchievement achievement in m_Achievements.Values) {
            if (ms.Position < ms.Length) {
                achievement.DeSerialize_V1(ms);
            } else if (ms.Length != 0) {
                CDralaviaDebug.LogError("DeSerialize Achievement data SIZE MISMATCH!!!");
            }
        }
    }               

    /// <summary>
    /// Layout: the same header as version 2, then a count and, per entry, an id followed by that
    /// achievement's data.
    /// </summary>
    public void DeSerialize_V3(MemoryStream ms)
    {       
        long todayEndTicks = CUtils.ReadFromStreamLong(ms);
        m_TodayEnd = new System.DateTime(todayEndTicks);
        
        m_CrownsToday = CUtils.ReadFromStreamInt(ms);
        m_CrownsOneDayMax = CUtils.ReadFromStreamInt(ms);
        
        int size = CUtils.ReadFromStreamInt(ms);
        for (int i = 0; i < size; ++i) {
            int serializedId = CUtils.ReadFromStreamInt(ms);
            CCCAchievement achievement = GetAchievement(serializedId);
            
            if (achievement != null) {
                achievement.DeSerialize_V3(ms);
            } else {
                // Ids missing from the current definitions are passed over with Skip_V3 so the
                // following entries stay aligned.
                CCCAchievement.Skip_V3(ms);
            }
        }
    }     
    
    /// <summary>
    /// Writes the layout that DeSerialize_V3 reads, with the entries preceded by their count.
    /// </summary>
    public void Serialize(MemoryStream ms)
    {        
        CUtils.WriteToStream(ms, m_TodayEnd.Ticks); // long
        CUtils.WriteToStream(ms, (int)m_CrownsToday);
        CUtils.WriteToStream(ms, (int)m_CrownsOneDayMax);        
                
        List<CCCAchievement> saveableAchievements = new List<CCCAchievement>(m_Achievements.Values);
        
        int size = saveableAchievements.Count;
        CUtils.WriteToStream(ms, saveableAchievements.Count);
        for (int i = 0; i < saveableAchievements.Count; ++i) {
            saveableAchievements[i].Serialize(ms);
        }
    }

    public void SaveState ()
    {
        // When a change is pending but CCCMemoryDB forbids saving, m_bDirty stays set so a later
        // call still writes it.
        if (m_bDirty && CCCMemoryDB.SaveAllowed) {
            var ms = new MemoryStream();
            Serialize (ms);
            // The block is tagged with m_CurrentDataVersion, which OnAddManager uses to pick the
            // reader.
            CCCLocalDataStorage.Instance.WriteDataBlock ((byte)12, ms.ToArray (), (int)ms.Length, m_CurrentDataVersion);
            // Captured before the achievements flag is added: DisableSync ends true if it already
            // was or if no other CCCMemoryDB flag was set.
            bool disableSyncValue = CCCMemoryDB.DisableSync || CCCMemoryDB.Dirty == DirtyFlags.NONE;
            CCCMemoryDB.Dirty |= DirtyFlags.DB_ACHIEVEMENTS;
            CCCMemoryDB.DisableSync = disableSyncValue;
            m_bDirty = false;
        }
    }

    protected override void OnApplicationFocus (bool _Focus)
    {
        if (!_Focus) {
            SaveState ();
        }
    }
    
    /// <summary>
    /// Example: with 30 crowns today, adding 20 gives 50 and raises the best day to 50; once
    /// m_TodayEnd has passed, adding 10 starts a new day at 10 while the best stays 50.
    /// </summary>
    public void AddCrownsToday(int _Crowns)
    {
        if (CTimeManager.GetTime() <= m_TodayEnd) {  //Still today?
            m_CrownsToday += _Crowns;
        } else {
            m_CrownsToday = _Crowns;
            m_TodayEnd = CTimeManager.GetToday() + TimeSpan.FromDays(1d);
        }
        if (m_CrownsToday > m_CrownsOneDayMax) {
            m_CrownsOneDayMax = m_CrownsToday;
        }
        // The event carries the best day's total, not today's.
        OnAbsoluteEvent("DailyCrowns", m_CrownsOneDayMax);
    }
    
    /// <summary>
    /// Returns null for an unknown id or a missing table.
    /// </summary>
    private CCCAchievement GetAchievement(int id)
    {
        if (m_Achievements != null)
        {
            CCCAchievement ach = null;
            if (m_Achievements.TryGetValue(id, out ach))
            {
                return ach;
            }
        }
        return null;
    }

    static CCCAchievementManager m_Instance;
    
    protected Dictionary<int, CCCAchievement> m_Achievements = new Dictionary<int, CCCAchievement>();
    
    /// <summary>
    /// Starts one day after CTimeManager.GetToday(); loading version 2 or 3 data replaces it with
    /// the saved value.
    /// </summary>
    protected DateTime m_TodayEnd = CTimeManager.GetToday() + TimeSpan.FromDays(1d);
    protected int m_CrownsToday = 0;
    private bool m_bDirty = false;
    private int m_CrownsOneDayMax = 0;
    /// <summary>
    /// Version stored with each save; 3 is the version OnAddManager reads directly against the
    /// current definitions.
    /// </summary>
    private static readonly int m_CurrentDataVersion = 3;
}
