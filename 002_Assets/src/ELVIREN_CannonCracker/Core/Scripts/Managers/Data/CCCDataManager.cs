/*
 * Keeps the in-memory game database saved and pushes locally created records to the backend.
 * Adding the manager sets the static instance, loads local storage and a minimal database, and
 * subscribes to late focus changes; LoadXmlFiles performs the full database init separately. Each
 * update saves the database. Every SyncWithServerInterval seconds it uploads unsynced fortress
 * configurations, fights and player info, as long as the player is logged in and outside a match.
 * Removal unsubscribes, saves and closes local storage, in that order.
 */
using System.Collections.Generic;


using UnityEngine;


public class CCCDataManager : CDralaviaManagerBase
{
    public static CCCDataManager s_Instance;

    public static float SyncWithServerInterval = 15.0f;
    /// <summary>
    /// Starts at float.MaxValue so the very first update already reaches the interval and syncs at
    /// once.
    /// </summary>
    private float m_TimeSinceLastSync = float.MaxValue;

    public static CCCDataManager Instance
    {
        get
        {
            return s_Instance;
        }
    }

    protected override void OnAddManager()
    {
        s_Instance = this;
        CCCLocalDataStorage.Instance.Load();
        CCCMemoryDB.LoadMinimalistic();
        CDralaviaMasterManager.Instance.OnLateApplicationFocusChanged += OnLateAppFocus;
    }

    public void LoadXmlFiles()
    {
        Profiler.BeginSample("XmlManager");
        CCCMemoryDB.Init();

        string key = "EnableOutput";
        // PlayerPrefs is written and saved only when the key is missing or holds a different value
        // than the configuration.
        if (!PlayerPrefs.HasKey(key) ||
            (PlayerPrefs.HasKey(key) &&
             PlayerPrefs.GetInt(key) != CCCBaseConfiguration.Instance.EnableOutput))
        {
            PlayerPrefs.SetInt(key, CCCBaseConfiguration.Instance.EnableOutput);
            PlayerPrefs.Save();
        }

		Profiler.EndSample();
	}

    protected override void OnRemoveManager()
    {
        // Unsubscribing first means OnLateAppFocus can no longer fire once this manager is
        // removed.
        CDralaviaMasterManager.Instance.OnLateApplicationFocusChanged -= OnLateAppFocus;
        CCCMemoryDB.SaveIntoFile(false, false);
        CCCLocalDataStorage.Instance.Close();
        s_Instance = null;
    }

    protected override void OnUpdateManager(float _fTimeElapsed)
    {
        CCCMemoryDB.SaveIntoFile();
        m_TimeSinceLastSync += _fTimeElapsed;
        if (m_TimeSinceLastSync >= SyncWithServerInterval)
        {
            SynchronizeLocalDataWithServer();
            // The timer resets even when SynchronizeLocalDataWithServer skips everything because
            // its conditions fail, so the next attempt waits a full interval.
            m_TimeSinceLastSync = 0f;
        }
    }

    private void OnLateAppFocus(bool _Focus)
    {
		// Only losing focus saves; regaining focus does nothing.
		if (!_Focus)
		{
        	CCCMemoryDB.SaveIntoFile(false, false);
		}
    }

    protected override void OnApplicationFocus(bool _Focus)
    {
    }

    protected override void OnLateUpdateManager()
    {
        base.OnLateUpdateManager();
    }

    public void ForceSyncWithServerNextFrame()
    {
        // Any value above the interval makes the next OnUpdateManager sync regardless of elapsed
        // time.
        m_TimeSinceLastSync = SyncWithServerInterval + 1.0f;
    }

    private void SynchronizeLocalDataWithServer()
    {
        if (CConnectionManager.Instance != null
            && CConnectionManager.Instance.IsConnected()
            && CCCMatchManager.Instance == null
            && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN)
        {
            int numSent = 0;

            // send fortress configuration data to the backend         
            if (CLogicManager.Instance.GetLogic<CCCGuiEditor>() == null)
            {
                foreach (var configuration in CCCMemoryDB.FortressConfigurations)
                {
                    var currentConfiguration = configuration;
                    // Id -1 marks a configuration that has no server id yet; of those, only ones
                    // flagged SyncWithServer are sent.
                    if (configuration.Id == -1 && configuration.SyncWithServer)
                    {
                        numSent++;
                        // send configuration
                        CCCFortressConfigurationManager.Instance.SendConfigurationToServer(configuration, (remoteId) =>
                        {
                            // The callback writes the server id into the captured copy and marks
                            // configurations dirty so the change gets saved.
                            currentConfiguration.Id = remoteId;
                            // Delete after sync if desired. 
                            // This is mainly done because sent configurations, which could not be modified before,
                            // stay in memory and could be overwritten by updated values, which introduces synchronisation conflicts.
                            if (currentConfiguration.DeleteAfterSync)
                            {
                                CCCMemoryDB.FortressConfigurations.Remove(currentConfiguration);
                            }
                            CCCMemoryDB.Dirty |= DirtyFlags.FORCONFLOADED;
                        });

                    }
                }

            }

            // Send Fight data to the backend         
            foreach (var fight in CCCMemoryDB.Fights)
            {
                var currentfight = fight;
                // A winner or loser id of 0 is filled with this user's id; the winner is checked
                // first, so at most one is filled per fight.
                if (fight.WinnerId == 0)
                {
                    fight.WinnerId = CConnectionManager.Instance.OwnUserId();
                }
				else if (fight.LoserId == 0)
                {
                    fight.LoserId = CConnectionManager.Instance.OwnUserId();
                }

                if (fight.Id == -1)
                {
                    numSent++;
                    // send fight
                    CCCFightDataManager.Instance.SaveFightToServer(fight, (newId) =>
                    {
                        // On success the fight leaves the local list; until that callback runs its
                        // Id stays -1, so it is sent again each interval.
                        currentfight.Id = newId;
                        CCCMemoryDB.Fights.Remove(currentfight);
                        CCCMemoryDB.Dirty |= DirtyFlags.FIGHTSLOADED;
                    });

                }
            }

            if (CGameManager.Instance != null)
            {
                CGameManager.Instance.SyncPlayerInfoWithServer();
            }

        }

    }

    #region Constructor
    public CCCDataManager() { }
    #endregion
}
