/*
 * Keeps the player's saved game state in static fields and lists and moves it to and from a
 * block-based local store, CCCLocalDataStorage, where each kind of data lives in its own numbered
 * block. Init wires an XML-backed manager to each CCCEditable type, either from documents fetched
 * through CCCFileManager or from files under a given folder, and loads the global configuration.
 * LoadFromFile first checks the header block and wipes the store when its version differs from
 * FILE_VERSION, then reads each block into memory; LoadMinimalistic reads only the header, info
 * and player blocks. Code that changes state sets bits in Dirty, and SaveIntoFile queues a write
 * for each dirty block, clears the flags, may start a server sync and flushes the store. NextId
 * hands out per-type sequential ids whose counters are saved in their own block.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Dralavia.Xml;

public static class CCCMemoryDB
{
    /// <summary>
    /// Version written into the header block. CheckFileVersion erases any stored data whose header
    /// holds a different number, so raising this value discards all saved player data on the next
    /// start.
    /// </summary>
    public const int FILE_VERSION = 210;
    
    /// <summary>
    /// When false, SaveIntoFile skips every block except KPI data, and the skipped flags stay set
    /// in Dirty so a later save can still write them.
    /// </summary>
    public static bool SaveAllowed = true;
    /// <summary>
    /// Read only by the parameterless SaveIntoFile to suppress the server sync. Any assignment to
    /// Dirty, including the compound |= and &amp;= forms, sets it back to false, so it must be set
    /// after the last change to Dirty to take effect.
    /// </summary>
    public static bool DisableSync = false;
    /// <summary>
    /// Bit set of blocks changed since the last save; NONE makes SaveIntoFile return at once
    /// without writing, syncing or flushing.
    /// </summary>
    static DirtyFlags _Dirty = DirtyFlags.NONE;
    public static DirtyFlags Dirty
    {
        get {return _Dirty;}
        set
        {
            _Dirty = value;
            DisableSync = false;
        }
        
    }
    /// <summary>
    /// Version last read from or written to the header, or -1 when no header exists. SaveIntoFile
    /// compares it with FILE_VERSION to decide whether the header block must be queued again.
    /// </summary>
    private static int m_VersionOfFile = -1;
    
    /// <summary>
    /// Stamped with CTimeManager time on each save that passes the time check and stored in the
    /// info block as ticks; a missing info block loads it as 1 January 1970.
    /// </summary>
    public static DateTime DateOfData;
    public static bool FirstStart;
    /// <summary>
    /// Set by LoadLastPlayerFromFile when some player-info data exists in storage but
    /// GetMemoryStreamForBlock gives no stream for it; the fresh player then receives start money.
    /// </summary>
    public static bool PlayerInfoBlockOutdated;
    public static bool IsRegistered;
    public static bool SyncPlayerInfoWithServer;
    
    /// <summary>
    /// Each of these lists is restored from its own block as back-to-back records with no count
    /// prefix, so its load loop reads records until the stream position reaches the end. A record
    /// that reads more or fewer bytes than it wrote shifts every record after it.
    /// </summary>
    public static List<CCCBaseFortressConfiguration> FortressConfigurations = new List<CCCBaseFortressConfiguration>();
    public static List<CCCBasePlayerComponent> PlayerComponents = new List<CCCBasePlayerComponent>();
    public static List<CCCBasePlayerBuff> PlayerBuffs = new List<CCCBasePlayerBuff>();
    /// <summary>
    /// LoadFightsFromFile appends with AddLast, so fights come back in the order they were saved.
    /// </summary>
    public static CDralaviaLinkedList<CCCBaseFight> Fights = new CDralaviaLinkedList<CCCBaseFight>();
    public static List<CCCBasePlayerField> PlayerFields = new List<CCCBasePlayerField>();
    
    /// <summary>
    /// Saved in the info block; -1 is the value used when no info block exists.
    /// </summary>
    public static int ManualCurrencyUpdateId = -1;
    
    public static bool SaveCompletelyDisabled = false;
    
    /// <summary>
    /// Kept in the game-starts block. Both dates are stored with the time of day cut off, so only
    /// the calendar day survives a save and load.
    /// </summary>
    public static int DailyLoginCount = 0;
    public static DateTime DailyLoginDate;
    public static bool AppRatingActive = true;
    public static DateTime AppRatingDate;
    
    /// <summary>
    /// Saved as a count, then that many objects, then KPIInstalledVersion. When no KPI block exists
    /// the list is emptied but KPIInstalledVersion keeps its current value.
    /// </summary>
    public static List<CCCKpiObject> KPIObjects = new List<CCCKpiObject>();
    public static string KPIInstalledVersion = String.Empty;
    public static CCCKPIPlayer KPIPlayer;
    public static string Language;
    public static int ResX, ResY, Refresh;
    
    /// <summary>
    /// Replaced with a new instance on every LoadLastPlayerFromFile. When it is null,
    /// SaveLastPlayerIntoFile writes both player blocks empty, and an empty block loads back as a
    /// fresh player.
    /// </summary>
    public static CCCBasePlayer LastPlayer = new CCCBasePlayer();
    
    /// <summary>
    /// Maps a Type to the next id NextId will return. On save only the runtime types of the three
    /// player lists get their block id as marker; any other key is written with marker 255.
    /// </summary>
    static Dictionary<Type, int> _IdCounter = new Dictionary<Type, int>();
    
    /// <summary>
    /// Must run before LoadFromFile, because LoadPlayerFieldsFromFile looks fields up through
    /// CCCEditableField.Manager. Each manager here gets an already parsed document from
    /// CCCFileManager. Only the static fortress configuration manager also gets an absolute XmlFile
    /// path under the resources folder. The whole setup is timed under one stopwatch label, so
    /// Start and Stop must keep the same string.
    /// </summary>
    public static void Init()
    {
        CDralaviaStopWatch.Start("CCCMemoryDB.Init()");
        XmlComponentManager componentManager = new XmlComponentManager();
        componentManager.Document = CCCFileManager.Instance.GetXmlDocument("components.xml");
        CCCEditableComponent.Manager = componentManager;
        
        XmlAmmoManager ammoManager = new XmlAmmoManager();
        ammoManager.Document = CCCFileManager.Instance.GetXmlDocument("ammos.xml");
        CCCEditableAmmo.Manager = ammoManager;
        
        XmlEnvironmentManager environmentManager = new XmlEnvironmentManager();
        environmentManager.Document = CCCFileManager.Instance.GetXmlDocument("environments.xml");
        CCCEditableEnvironment.Manager = environmentManager;
        
        XmlEffectManager effectManager = new XmlEffectManager();
        effectManager.Document = CCCFileManager.Instance.GetXmlDocument("effects.xml");
        CCCEditableEffect.Manager = effectManager;
        
        XmlAnchorpointManager anchorpointManager = new XmlAnchorpointManager();
        anchorpointManager.Document = CCCFileManager.Instance.GetXmlDocument("anchorpoints.xml");
        CCCEditableAnchorpoint.Manager = anchorpointManager;
        
        XmlShopItemManager shopItemManager = new XmlShopItemManager();
        shopItemManager.Document = CCCFileManager.Instance.GetXmlDocument("shop_items.xml");
        CCCEditableShopItem.Manager = shopItemManager;
        
        XmlBuffManager buffManager = new XmlBuffManager();
        buffManager.Document = CCCFileManager.Instance.GetXmlDocument("buffs.xml");
        CCCEditableBuff.Manager = buffManager;
        
        XmlSceneManager sceneManager = new XmlSceneManager();
        sceneManager.Document = CCCFileManager.Instance.GetXmlDocument("scenes.xml");
        CCCEditableScene.Manager = sceneManager;
        
        XmlFieldManager fieldManager = new XmlFieldManager();
        fieldManager.Document = CCCFileManager.Instance.GetXmlDocument("fields.xml");
        CCCEditableField.Manager = fieldManager;
        
        XmlPaymentPackageManager paymentPackageManager = new XmlPaymentPackageManager();
        paymentPackageManager.Document = CCCFileManager.Instance.GetXmlDocument("payment_packages.xml");
        CCCEditablePaymentPackage.Manager = paymentPackageManager;
        
        XmlStaticFortressConfigurationManager staticFortressConfigurationManager = new XmlStaticFortressConfigurationManager();
        staticFortressConfigurationManager.Document = CCCFileManager.Instance.GetXmlDocument("static_fortress_configurations.xml");
        staticFortressConfigurationManager.XmlFile = CDralaviaFileLoader.GetInstance().GetAbsoluteResourcesPath() + "Xml/static_fortress_configurations.xml";
        CCCEditableStaticFortressConfiguration.Manager = staticFortressConfigurationManager;
        
        XmlFightRewardManager fightRewardManager = new XmlFightRewardManager();
        fightRewardManager.Document = CCCFileManager.Instance.GetXmlDocument("fight_rewards.xml");
        CCCEditableFightReward.Manager = fightRewardManager;
        
        XmlAiParamManager aiParamManager = new XmlAiParamManager();
        // This overload reads ai_params_v2.xml, while Init(folder) reads ai_params.xml.
        aiParamManager.Document = CCCFileManager.Instance.GetXmlDocument("ai_params_v2.xml");
        CCCEditableAiParam.Manager = aiParamManager;
        
        XmlDailyLoginRewardManager dailyLoginRewardManager = new XmlDailyLoginRewardManager();
        dailyLoginRewardManager.Document = CCCFileManager.Instance.GetXmlDocument("daily_login_rewards.xml");
        CCCEditableDailyLoginReward.Manager = dailyLoginRewardManager;
        
        // Load global configuration
        CCCConfiguration.LoadConfiguration(CCCFileManager.Instance.GetXmlDocument("global_configuration.xml"));
        
        CDralaviaStopWatch.Stop("CCCMemoryDB.Init()");
    }
    
    /// <summary>
    /// Gives each manager a file path instead of a loaded document, and loads the global
    /// configuration straight from folder rather than through CCCFileManager. Paths are built by
    /// plain concatenation, so folder must end with a directory separator: "Data/" yields
    /// "Data/components.xml", while "Data" would yield "Datacomponents.xml".
    /// </summary>
    public static void Init(string folder)
    {
        XmlComponentManager componentManager = new XmlComponentManager();
        componentManager.XmlFile = folder + "components.xml";
        CCCEditableComponent.Manager = componentManager;
        
        XmlAmmoManager ammoManager = new XmlAmmoManager();
        ammoManager.XmlFile = folder + "ammos.xml";
        CCCEditableAmmo.Manager = ammoManager;
        
        XmlEnvironmentManager environmentManager = new XmlEnvironmentManager();
        environmentManager.XmlFile = folder + "environments.xml";
        CCCEditableEnvironment.Manager = environmentManager;
        
        XmlEffectManager effectManager = new XmlEffectManager();
        effectManager.XmlFile = folder + "effects.xml";
        CCCEditableEffect.Manager = effectManager;
        
        XmlAnchorpointManager anchorpointManager = new XmlAnchorpointManager();
        anchorpointManager.XmlFile = folder + "anchorpoints.xml";
        CCCEditableAnchorpoint.Manager = anchorpointManager;
        
        XmlShopItemManager shopItemManager = new XmlShopItemManager();
        shopItemManager.XmlFile = folder + "shop_items.xml";
        CCCEditableShopItem.Manager = shopItemManager;
        
        XmlBuffManager buffManager = new XmlBuffManager();
        buffManager.XmlFile = folder + "buffs.xml";
        CCCEditableBuff.Manager = buffManager;
        
        XmlFieldManager fieldManager = new XmlFieldManager();
        fieldManager.XmlFile = folder + "fields.xml";
        CCCEditableField.Manager = fieldManager;
        
        XmlPaymentPackageManager paymentPackageManager = new XmlPaymentPackageManager();
        paymentPackageManager.XmlFile = folder + "payment_packages.xml";
        CCCEditablePaymentPackage.Manager = paymentPackageManager;
        
        XmlStaticFortressConfigurationManager staticFortressConfigurationManager = new XmlStaticFortressConfigurationManager();
        staticFortressConfigurationManager.XmlFile = folder + "static_fortress_configurations.xml";
        CCCEditableStaticFortressConfiguration.Manager = staticFortressConfigurationManager;
        
        XmlFightRewardManager fightRewardManager = new XmlFightRewardManager();
        fightRewardManager.XmlFile = folder + "fight_rewards.xml";
        CCCEditableFightReward.Manager = fightRewardManager;
        
        XmlAiParamManager aiParamManager = new XmlAiParamManager();
        aiParamManager.XmlFile = folder + "ai_params.xml";
        CCCEditableAiParam.Manager = aiParamManager;
        
        XmlSceneManager sceneManager = new XmlSceneManager();
        sceneManager.XmlFile = folder + "scenes.xml";
        CCCEditableScene.Manager = sceneManager;
        
        XmlDailyLoginRewardManager dailyLoginRewardManager = new XmlDailyLoginRewardManager();
        dailyLoginRewardManager.XmlFile = folder + "daily_login_rewards.xml";
        CCCEditableDailyLoginReward.Manager = dailyLoginRewardManager;
        
        XmlDocument doc = new XmlDocument();
        doc.Load(folder + "global_configuration.xml");
        CCCConfiguration.LoadConfiguration(doc);
    }
    
    /// <summary>
    /// Reads only the header, info and last-player blocks, each timed under its own label.
    /// CheckFileVersion runs first because it may erase the store the other two read from.
    /// </summary>
    public static void LoadMinimalistic()
    {
		CDralaviaStopWatch.Start("CheckFileVersion");
        CheckFileVersion();
		CDralaviaStopWatch.Stop("CheckFileVersion");
       
		CDralaviaStopWatch.Start("LoadInfoFromFile");
        LoadInfoFromFile();
		CDralaviaStopWatch.Stop("LoadInfoFromFile");
		
		CDralaviaStopWatch.Start("LoadLastPlayerFromFile");
        LoadLastPlayerFromFile();
		CDralaviaStopWatch.Stop("LoadLastPlayerFromFile");
    }
    
    /// <summary>
    /// CheckFileVersion must stay first: on a version mismatch it empties the store, and every
    /// later loader then finds its block missing and falls back to defaults. Each list loader
    /// clears its list before reading, so calling this again replaces data rather than appending to
    /// it. LoadPlayerFieldsFromFile needs the field manager set by Init.
    /// LoadSoundManagerDataFromFile only logs an error when no CAudioManager exists.
    /// </summary>
    public static void LoadFromFile()
    {
        CheckFileVersion();
        LoadInfoFromFile();
        LoadLastPlayerFromFile();
        LoadIdCounterFromFile();
        LoadPlayerComponentsFromFile();
        LoadPlayerBuffsFromFile();
        LoadFortressConfigurationsFromFile();
        LoadFightsFromFile();
        LoadPlayerFieldsFromFile();
        LoadSoundManagerDataFromFile();
        LoadKPIDataFromFile();
        LoadGameStartsFromFile();
    }
    
    /// <summary>
    /// Derives both arguments from current state: the sync runs unless DisableSync is set, and
    /// forceSync comes from the FORCE_SYNC bit. Both are read before the inner method assigns
    /// Dirty, because that assignment resets DisableSync.
    /// </summary>
    public static void SaveIntoFile()
    {
        bool forceSync = (Dirty & DirtyFlags.FORCE_SYNC) != 0;
        SaveIntoFile(!DisableSync, forceSync);
    }
    
    /// <summary>
    /// Blocks are written only when saving is allowed and CTimeManager can supply a time. Otherwise
    /// every flag except KPI_DATA stays set for a later call. Each set flag queues one block write.
    /// anythingImportant records whether any write was queued, so Flush runs only then.
    /// </summary>
    public static void SaveIntoFile(bool syncWithServer, bool forceSync)
    {
        // dont save if there is nothing to save (indicated with Dirty==None)
        if(Dirty == DirtyFlags.NONE) return;
        
        bool anythingImportant = false;
        
        if(SaveAllowed && CTimeManager.Instance != null && CTimeManager.IsTimeAvailalbe())
        {
            DateOfData = CTimeManager.GetTime();
            // When Dirty is exactly ONLY_SYNC the info block is skipped, so nothing is queued
            // unless the header is due, and the call amounts to a server sync. Any other
            // combination also rewrites the info block, which stores the new DateOfData.
            if(Dirty != DirtyFlags.ONLY_SYNC)
            {
                Dirty |= DirtyFlags.INFO;
            }
       
            CDralaviaDebug.Log("Saving dynamic data into local data file", CDralaviaLogType.LocalDataStorage);
            
            // True after a fresh or wiped store, where m_VersionOfFile is -1 or the old version.
            // The header is then queued once and skipped on later saves.
            if(m_VersionOfFile != FILE_VERSION)
            {
                WriteFileVersionIntoFile(FILE_VERSION);
                m_VersionOfFile = FILE_VERSION;
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.INFO) != 0)
            {
                SaveInfoIntoFile();
                anythingImportant = true;
                
            }
            
            if((Dirty & DirtyFlags.LAST_PLAYER) != 0)
            {
                SaveLastPlayerIntoFile();
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.ID_COUNTER) != 0)
            {
                SaveIdCounterIntoFile();
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.PLAYER_COMPONENTS) != 0)
            {
                SavePlayerComponentsIntoFile();
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.PLAYER_BUFFS) != 0)
            {
                SavePlayerBuffsIntoFile();
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.FORTRESS_CONFIGURATIONS) != 0)
            {
                SaveFortressConfigurationsIntoFile();
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.FIGHTS) != 0)
            {
                SaveFightsIntoFile();
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.PLAYER_FIELDS) != 0)
            {
                SavePlayerFieldsIntoFile();
                anythingImportant = true;
            }
            
            if((Dirty & DirtyFlags.SOUND_MANAGER) != 0)
            {
                SaveSoundManagerDataIntoFile();
                anythingImportant = true;
            }

            if((Dirty & DirtyFlags.GAME_STARTS) != 0)
            {
                SaveGameStartsIntoFile();
                anythingImportant = true;
            }

            if ((Dirty & DirtyFlags.KPI_DATA) != 0)
            {
                SaveKPIDataIntoFile();
                anythingImportant = true;
            }
			
            // Cleared before the sync starts. This assignment also sets DisableSync back to false,
            // so a DisableSync set earlier applies to this one save only.
            Dirty = DirtyFlags.NONE;

            // A sync only follows a save that passed the time check, so a save skipped for lack of
            // time does not sync either.
            if(syncWithServer)
            {
                if(forceSync)
                {
                    CDralaviaDebug.Log("Forcing sync with server", CDralaviaLogType.LocalDataStorage);
                }
                CCCLocalDataStorageSync.Init();
                CCCLocalDataStorageSync.SendToServer(forceSync);
            }
        }
        
        // These KPI data gets saved without requesting the global time. 
        // So no "local" servertime can interfere the KPI dateTime
        if ((Dirty & DirtyFlags.KPI_DATA) != 0)
        {
            // Reached only when the branch above was skipped, because that branch sets Dirty to
            // NONE. It keeps KPI data saved when no time is available or SaveAllowed is false.
            SaveKPIDataIntoFile();
            Dirty &= ~DirtyFlags.KPI_DATA;
            anythingImportant = true;
        }
        
        // Because the branch above sets Dirty to NONE, FORCE_WRITE forces a flush only when that
        // branch was skipped.
        if(anythingImportant || (Dirty & DirtyFlags.FORCE_WRITE) != 0)
        {
            CCCLocalDataStorage.Instance.Flush();
        }
    }
    
    /// <summary>
    /// Reads the header from block id 0 as a single int. A missing header, or one whose version
    /// differs from FILE_VERSION, empties the whole store and reloads it. Example: a stored 209
    /// wipes the store and leaves m_VersionOfFile at 209, so the next SaveIntoFile queues 210 as
    /// the header. A missing header leaves -1 and has the same effect.
    /// </summary>
    private static void CheckFileVersion()
    {
        byte blockId = (byte)0;
        byte[] fileHeader = CCCLocalDataStorage.Instance.GetDataBlock(blockId);
        if(fileHeader != null)
        {
            MemoryStream fileHeaderStream = new MemoryStream(fileHeader);
            m_VersionOfFile = CUtils.ReadFromStreamInt(fileHeaderStream);
            
            if(m_VersionOfFile != FILE_VERSION)
            {
                CCCLocalDataStorage.Instance.OverwriteCompleteData(new byte[0]);
                CCCLocalDataStorage.Instance.Reload();
            }
        }
        else
        {
            m_VersionOfFile = -1;
            CCCLocalDataStorage.Instance.OverwriteCompleteData(new byte[0]);
            CCCLocalDataStorage.Instance.Reload();
        }
    }
    
    /// <summary>
    /// Returns null both for a missing block and for a zero-length block, so every loader that uses
    /// it treats an empty block as absent. A non-null stream starts at position 0 and covers the
    /// whole block.
    /// </summary>
    internal static MemoryStream GetMemoryStreamForBlock(CCCLocalDataStorageBlocks block)
    {
        byte blockId = (byte)block;
        
        byte[] data = CCCLocalDataStorage.Instance.GetDataBlock(blockId);
        MemoryStream stream = null;
        
        if(data != null && data.Length != 0)
        {
            stream = new MemoryStream(data);
        }
        
        return stream;
    }
    
    ////////////// LOAD ALL INFORMATION FROM DISC //////////////
    
    private static void LoadInfoFromFile()
    {
        MemoryStream infoBlockStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.INFO);
        
        // No info block is taken as a first start: the player is unregistered and a player-info
        // sync with the server is requested.
        if(infoBlockStream == null)
        {
            FirstStart = true;
            IsRegistered = false;
            SyncPlayerInfoWithServer = true;     
            DateOfData = new DateTime(1970, 1, 1);
            ManualCurrencyUpdateId = -1;
        }
        else
        {
            // Read order must match SaveInfoIntoFile exactly: three bools, the date ticks as a
            // double, then the int.
            FirstStart = CUtils.ReadFromStreamBool(infoBlockStream);
            IsRegistered = CUtils.ReadFromStreamBool(infoBlockStream);
            SyncPlayerInfoWithServer = CUtils.ReadFromStreamBool(infoBlockStream);
            // Ticks were written as a double and are cast back to long here.
            DateOfData = new DateTime((long) CUtils.ReadFromStreamDouble(infoBlockStream));
            ManualCurrencyUpdateId = CUtils.ReadFromStreamInt(infoBlockStream);
        }
    }
    
    /// <summary>
    /// Always replaces LastPlayer with a new instance. The account-info block is read only when a
    /// player-info stream exists, so an account block on its own is ignored.
    /// </summary>
    private static void LoadLastPlayerFromFile()
    {
        MemoryStream playerInfoStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.PLAYER_INFO);
        MemoryStream accountInfoStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.ACCOUNT_INFO);
        // a stored player-info block that failed the version check
        PlayerInfoBlockOutdated = playerInfoStream == null && CCCLocalDataStorage.Instance.GetDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_INFO, false) != null;
        
        if(playerInfoStream == null)
        {
            LastPlayer = new CCCBasePlayer();
			
			// Start money is granted only when some player-info data was stored but gave no
			// stream, not when the block is absent altogether.
			if(PlayerInfoBlockOutdated) 
			{
				LastPlayer.setStartMoney();
			}

            return;
        }
        
        LastPlayer = new CCCBasePlayer();
        LastPlayer.ReadFromStream(playerInfoStream);
        
        if(accountInfoStream != null)
        {
            LastPlayer.ReadAccountInfoFromStream(accountInfoStream);
        }
    }
    
    /// <summary>
    /// Entries are a marker byte followed by an int counter, read until the stream ends. Each
    /// recognised marker restores a counter under the runtime type of one of the three lists, so
    /// only NextId calls passing that same Type continue a restored sequence. The dictionary is
    /// cleared first because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private static void LoadIdCounterFromFile()
    {
        _IdCounter.Clear();
        MemoryStream idCounterStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.ID_COUNTER);
        
        if(idCounterStream != null)
        {
            while(idCounterStream.Position < idCounterStream.Length)
            {
                byte blockTypeId = CUtils.ReadFromStreamByte(idCounterStream);
                switch(blockTypeId)
                {
                    case 6:
                        _IdCounter.Add(FortressConfigurations.GetType(), CUtils.ReadFromStreamInt(idCounterStream));
                        break;
                    case 5:
                        _IdCounter.Add(PlayerComponents.GetType(), CUtils.ReadFromStreamInt(idCounterStream));
                        break;
                    case 10:
                        _IdCounter.Add(PlayerBuffs.GetType(), CUtils.ReadFromStreamInt(idCounterStream));
                        break;
                }
            }
        }
    }
    
    private static void LoadPlayerComponentsFromFile()
    {
        PlayerComponents.Clear();
        MemoryStream playerComponentsStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.PLAYER_COMPONENTS);
        
        if(playerComponentsStream != null)
        {
            while(playerComponentsStream.Position < playerComponentsStream.Length)
            {
                CCCBasePlayerComponent component = new CCCBasePlayerComponent();
                component.ReadFromStream(playerComponentsStream);
                // Components with Id 0 are logged but still kept in the list.
                if(component.Id == 0)
                    CDralaviaDebug.LogWarning("LoadPlayerComponentsFromFile PlayerCompId: " + component.Id +"; staticId: " + component.StaticId);
                PlayerComponents.Add(component);
                
            }
        }
    }
    
    private static void LoadPlayerBuffsFromFile()
    {
        PlayerBuffs.Clear();
        MemoryStream playerBuffsStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.PLAYER_BUFFS);
        
        if(playerBuffsStream != null)
        {
            while(playerBuffsStream.Position < playerBuffsStream.Length)
            {
                CCCBasePlayerBuff playerBuff = new CCCBasePlayerBuff();
                playerBuff.ReadFromStream(playerBuffsStream);
                PlayerBuffs.Add(playerBuff);
            }
        }
    }
    
    private static void LoadFortressConfigurationsFromFile()
    {
        FortressConfigurations.Clear();
        MemoryStream fortressConfigurationsStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.FORTRESS_CONFIGURATIONS);
        
        if(fortressConfigurationsStream != null)
        {
            while(fortressConfigurationsStream.Position < fortressConfigurationsStream.Length)
            {
                CCCBaseFortressConfiguration fortressConfiguration = new CCCBaseFortressConfiguration();
                fortressConfiguration.ReadFromStream(fortressConfigurationsStream);
                FortressConfigurations.Add(fortressConfiguration);
            }
        }
    }
    
    private static void LoadPlayerFieldsFromFile()
    {
        PlayerFields.Clear();
        MemoryStream playerFieldsStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.PLAYER_FIELDS);
        
        if(playerFieldsStream != null)
        {
            while(playerFieldsStream.Position < playerFieldsStream.Length)
            {
                CCCBasePlayerField playerField = new CCCBasePlayerField();
                playerField.ReadFromStream(playerFieldsStream);
                // A field whose FieldId lookup throws NotFoundException is dropped. Because
                // PlayerFields then lacks it, the next PLAYER_FIELDS save removes it from storage
                // as well.
                try
                {
                    playerField.BaseField = CCCEditableField.Manager.GetById(playerField.FieldId).Base;
                }
                catch(NotFoundException)
                {
                    continue;
                }
                PlayerFields.Add(playerField);
            }
        }
    }
    
    // Sound-Manager
    public static void LoadSoundManagerDataFromFile()
    {
        // Reads the block directly instead of through GetMemoryStreamForBlock, so a zero-length
        // block still reaches DeSerialize. Afterwards, a stream position that differs from the
        // stream length is logged as a size mismatch.
        if(CAudioManager.Instance != null)
        {
            byte blockID = (byte)CCCLocalDataStorageBlocks.SOUNDMANAGER_DATA;
            byte[] data = CCCLocalDataStorage.Instance.GetDataBlock(blockID);
            
            if(data == null)
            {
                return;
            }
            
            MemoryStream stream = new MemoryStream(data);

            CAudioManager.Instance.DeSerialize(stream);

            // Potential Error-check:
            if(stream.Position != stream.Length)
            {
                CDralaviaDebug.LogError("Size of SOUNDMANAGER_DATA-Datablock does not match the savegame!", CDralaviaLogType.Audio);
            }
        }
        else
        {
            CDralaviaDebug.LogError("There is no sound manager instance yet!", CDralaviaLogType.Audio);
        }
    }
    
    private static void LoadFightsFromFile()
    {
        Fights.Clear();
        MemoryStream fightsStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.FIGHTS);
        if(fightsStream != null)
        {
            while(fightsStream.Position < fightsStream.Length)
            {
                CCCBaseFight tmpFight = new CCCBaseFight();
                tmpFight.ReadFromStream(fightsStream);
                Fights.AddLast(tmpFight);
            }
        }
    }
    
    /// <summary>
    /// Unlike the other list blocks, this one has a count prefix, so the loop reads exactly that
    /// many objects and the version string follows the last one.
    /// </summary>
    public static void LoadKPIDataFromFile()
    {
        KPIObjects.Clear();

        MemoryStream memStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.KPI_DATA);
        if(memStream != null)
        {
            int nrOfKpiObjects = CUtils.ReadFromStreamInt(memStream);
            
            for(int i = 0; i < nrOfKpiObjects; i++)
            {
                CCCKpiObject kpiObject = new CCCKpiObject();
                kpiObject.ReadFromStream(memStream);
                KPIObjects.Add(kpiObject);
            }

            KPIInstalledVersion = CUtils.ReadFromStreamString(memStream);
        }
    }

    /// <summary>
    /// Without a stored block, the login count resets and rating is active. Both dates become today
    /// when CTimeManager has a time. Otherwise they start at 1 January 1970, and an asynchronous
    /// time request lets SetDailyLoginDate overwrite them with today later.
    /// </summary>
    public static void LoadGameStartsFromFile()
    {          
        MemoryStream memStream = GetMemoryStreamForBlock(CCCLocalDataStorageBlocks.GAME_STARTS);
        if(memStream != null)
        {
            DailyLoginCount = CUtils.ReadFromStreamInt(memStream);
            DailyLoginDate = new DateTime((long)CUtils.ReadFromStreamDouble(memStream));
			AppRatingActive = CUtils.ReadFromStreamBool(memStream);
            AppRatingDate = new DateTime((long)CUtils.ReadFromStreamDouble(memStream));
        }
        else
        {
            CDralaviaDebug.Log("LoadGameStartsFromFile: Init!");
            DailyLoginCount = 0;
            AppRatingActive = true;
            if(CTimeManager.IsTimeAvailalbe())
            {
                DailyLoginDate = CTimeManager.GetToday();
                AppRatingDate = CTimeManager.GetToday();
            }
            else
            {
                CDralaviaDebug.Log("time request!");
                // The handler is created once and cached in h, so repeated calls pass the same
                // delegate instance to RequestDateTime.
                if(h == null)
                {
                    h = new CTimeManager.RequestFinishedHandler(SetDailyLoginDate);
                }
                CTimeManager.Instance.RequestDateTime(h);
                DailyLoginDate = new DateTime(1970, 1, 1);
                AppRatingDate = new DateTime(1970, 1, 1);
            }
        }
    }

    /// <summary>
    /// Callback for the time request made in LoadGameStartsFromFile. It sets both dates but does
    /// not set DirtyFlags.GAME_STARTS, so the dates are written only when some later change sets
    /// that flag.
    /// </summary>
    public static void SetDailyLoginDate()
    {
        CDralaviaDebug.Log("time callback!");
        DailyLoginDate = CTimeManager.GetToday();
        AppRatingDate = CTimeManager.GetToday();
    }


    private static CTimeManager.RequestFinishedHandler h;
    
    ////////////// SAVE ALL INFORMATION INTO DISC //////////////
    delegate void BaseDelegate( );
    
    /// <summary>
    /// Queues the header as the four bytes from CUtils.ToBigEndianArray; CheckFileVersion reads it
    /// back with CUtils.ReadFromStreamInt.
    /// </summary>
    public static void WriteFileVersionIntoFile(int _FileVersion)
    {
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.FILE_HEADER, CUtils.ToBigEndianArray(_FileVersion), 4);
    }
    
    /// <summary>
    /// Serialises the five info fields into one block, with the stream's byte length passed as the
    /// block size.
    /// </summary>
    private static void SaveInfoIntoFile()
    {
        MemoryStream infoStream = new MemoryStream();
        
        CUtils.WriteToStream(infoStream, FirstStart);
        CUtils.WriteToStream(infoStream, IsRegistered);
        CUtils.WriteToStream(infoStream, SyncPlayerInfoWithServer);
        CUtils.WriteToStream(infoStream, (double)DateOfData.Ticks);
        CUtils.WriteToStream(infoStream, ManualCurrencyUpdateId);
        
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.INFO, infoStream.ToArray(), (int)infoStream.Length);
    }
    
    private static void SaveLastPlayerIntoFile()
    {
        if(LastPlayer == null)
        {
            CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_INFO, new byte[] {}, 0);
            CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.ACCOUNT_INFO, new byte[] {}, 0);
            
            return;
        }
        
        MemoryStream playerInfoStream = new MemoryStream();
        MemoryStream accountInfoStream = new MemoryStream(128);
        
        LastPlayer.WriteToStream(playerInfoStream);
        LastPlayer.WriteAccountInfoToStream(accountInfoStream);
        
        int streamSize = (int) playerInfoStream.Length;
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_INFO, playerInfoStream.ToArray(), streamSize);
        
        streamSize = (int) accountInfoStream.Length;
        
        // An empty account stream queues nothing, so any ACCOUNT_INFO block written earlier stays
        // in storage and is read back with the player.
        if(streamSize > 0)
        {
            CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.ACCOUNT_INFO, accountInfoStream.ToArray(), streamSize);
        }
    }
    
    /// <summary>
    /// The block size is computed as Count * 5 rather than taken from the stream, counting one
    /// marker byte and a four-byte counter per entry. With three counters that gives 15.
    /// </summary>
    private static void SaveIdCounterIntoFile()
    {
        MemoryStream idCounterStream = new MemoryStream();
        
        foreach(KeyValuePair<Type, int> idCounter in _IdCounter)
        {
            // Markers are the enum values of the matching data blocks. A key that is none of the
            // three list types gets 255.
            if(idCounter.Key == FortressConfigurations.GetType())
            {
                CUtils.WriteToStream(idCounterStream, (byte) CCCLocalDataStorageBlocks.FORTRESS_CONFIGURATIONS);
            }
            else if(idCounter.Key == PlayerComponents.GetType())
            {
                CUtils.WriteToStream(idCounterStream, (byte) CCCLocalDataStorageBlocks.PLAYER_COMPONENTS);
            }
            else if(idCounter.Key == PlayerBuffs.GetType())
            {
                CUtils.WriteToStream(idCounterStream, (byte) CCCLocalDataStorageBlocks.PLAYER_BUFFS);
            }
            else
            {
                CUtils.WriteToStream(idCounterStream, (byte) 255);                
            }
            
            CUtils.WriteToStream(idCounterStream, (int) idCounter.Value);
        }
        
        int streamSize = _IdCounter.Count * 5;
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.ID_COUNTER, idCounterStream.ToArray(), streamSize);
    }
    
    private static void SavePlayerComponentsIntoFile()
    {
        MemoryStream playerComponentsStream = new MemoryStream();
        
        foreach(CCCBasePlayerComponent component in PlayerComponents)
        {
            // Id 0 entries are logged here, as on load, but still written.
            if(component.Id == 0)
                CDralaviaDebug.LogWarning("SavePlayerComponentsIntoFile PlayerCompId: " + component.Id +"; staticId: " + component.StaticId);
            component.WriteToStream(playerComponentsStream);
        }
        
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_COMPONENTS, playerComponentsStream.ToArray(), (int) playerComponentsStream.Length);
    }
    
    private static void SavePlayerBuffsIntoFile()
    {
        MemoryStream playerBuffsStream = new MemoryStream();
        
        foreach(CCCBasePlayerBuff playerBuff in PlayerBuffs)
        {
            playerBuff.WriteToStream(playerBuffsStream);
        }
        
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_BUFFS, playerBuffsStream.ToArray(), (int) playerBuffsStream.Length);
    }
    
    private static void SaveFortressConfigurationsIntoFile()
    {
        // The 1000 bytes per configuration is only the initial capacity. The stream grows as
        // needed, and the block size comes from its actual length.
        MemoryStream fortressConfigurationsStream = new MemoryStream(FortressConfigurations.Count * 1000);
        
        foreach(CCCBaseFortressConfiguration fortressConfiguration in FortressConfigurations)
        {
            fortressConfiguration.WriteToStream(fortressConfigurationsStream);
        }
        
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.FORTRESS_CONFIGURATIONS, fortressConfigurationsStream.ToArray(), (int) fortressConfigurationsStream.Length);
    }
    
    private static void SaveFightsIntoFile()
    {
        MemoryStream fightsStream = new MemoryStream();
        
        foreach(CCCBaseFight fight in Fights)
        {
            fight.WriteToStream(fightsStream);
        }
        
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.FIGHTS, fightsStream.ToArray(), (int) fightsStream.Length);
    }
    
    public static void SavePlayerFieldsIntoFile()
    {
        MemoryStream playerFieldsStream = new MemoryStream();
        
        foreach(CCCBasePlayerField playerField in PlayerFields)
        {
            playerField.WriteToStream(playerFieldsStream);
        }
        
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.PLAYER_FIELDS, playerFieldsStream.ToArray(), (int) playerFieldsStream.Length);
    }
    
    // Sound-Manager
    public static void SaveSoundManagerDataIntoFile()
    {
        // With no audio manager nothing is queued, and the stored block keeps its previous
        // contents.
        if(CAudioManager.Instance != null)
        {
            MemoryStream stream = new MemoryStream();
            CAudioManager.Instance.Serialize(stream);
            
            byte blockID = (byte)CCCLocalDataStorageBlocks.SOUNDMANAGER_DATA;
            byte[] data = stream.ToArray();
            int size = data.Length;

            CCCLocalDataStorage.Instance.QueueWriteDataBlock(blockID, data, size);
        }
        else
        {
            CDralaviaDebug.LogError("There is no sound-manager instance yet!", CDralaviaLogType.Audio);
        }
    }
    
    /// <summary>
    /// Writes the count prefix that LoadKPIDataFromFile relies on. SaveIntoFile calls it from two
    /// places, one inside and one outside the time check.
    /// </summary>
    public static void SaveKPIDataIntoFile()
    {
        MemoryStream memStream = new MemoryStream();
        CUtils.WriteToStream(memStream, KPIObjects.Count);
        
        foreach(CCCKpiObject kpiObject in KPIObjects)
        {
            kpiObject.WriteToStream(memStream);
        }
        
        CUtils.WriteToStream(memStream, KPIInstalledVersion);
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.KPI_DATA, memStream.ToArray(), (int) memStream.Length);
    }

    public static void SaveGameStartsIntoFile()
    {
        MemoryStream memStream = new MemoryStream();
        // Field order must match LoadGameStartsFromFile: int, date, bool, date.
        CUtils.WriteToStream(memStream, DailyLoginCount);
        CUtils.WriteToStream(memStream, (double)DailyLoginDate.Date.Ticks);
		CUtils.WriteToStream(memStream, AppRatingActive);
        CUtils.WriteToStream(memStream, (double)AppRatingDate.Date.Ticks);
        CCCLocalDataStorage.Instance.QueueWriteDataBlock((byte)CCCLocalDataStorageBlocks.GAME_STARTS, memStream.ToArray(), (int) memStream.Length);
    }
    
    /// <summary>
    /// ID generator
    /// </summary>
    /// <param name="type">any object as identifier for an id-sequence</param>
    /// <returns>Next sequential id</returns>
    public static int NextId(Type type)
    {
        // If the _IdCounter does not yet contain the given type, start its sequence at 1.
        if(!_IdCounter.ContainsKey(type))
        {
            // Post-increment returns the stored value and then raises it: for a new type the first
            // call returns 1 and leaves 2, and the next call returns 2.
            _IdCounter.Add(type, 1);
        }
        
        // Marking ID_COUNTER dirty on every call lets the next save store the raised counter, so
        // ids are not reissued after a reload. Assigning Dirty also resets DisableSync.
        Dirty |= DirtyFlags.ID_COUNTER;
        return _IdCounter[type]++;
    }
    
    /// <summary>
    /// Create initial data as soon as the player does not have set any playerData yet!
    /// The client can not react appropriate if there is no initial fortress!
    /// (-> There WILL be many crashes due too not initialized members!)
    /// </summary>
    public static void CreateInitialData()
    {
        // Builds the starting fortress from static configuration 1. Its component bytes are turned
        // into a component tree, every node gets a player component, and the result is added as
        // configuration 0 under its localised name. Dirty is then set to ALL, so the next save
        // writes every block.
        CDralaviaStopWatch.Start("Create Fortress");
        CCCEditableStaticFortressConfiguration staticConfiguration = CCCEditableStaticFortressConfiguration.Manager.GetById(1);
        CCCFullComponent fullComponent = CCCFortressConfigurationManager.Instance.FromBytesLocalPlayerComponents(staticConfiguration.Components);
        RecursiveCreatePlayerComponents(fullComponent);
        CCCFortressConfigurationManager.Instance.AddConfiguration(0, CDralaviaLocaManager.GetInstance().Get(staticConfiguration.TextId), fullComponent, null, null, true, true);
        CDralaviaStopWatch.Stop("Create Fortress");
        Dirty |= DirtyFlags.ALL;
    }
    
    /// <summary>
    /// Works depth-first, parent before children: a node's player component is created before those
    /// of its attached components. Anchor points with nothing attached are skipped. Recursion goes
    /// as deep as the attachment tree.
    /// </summary>
    public static void RecursiveCreatePlayerComponents(CCCFullComponent fullComponent)
    {
        fullComponent.PlayerComponent = CCCPlayerComponentManager.Instance.Create(fullComponent.Id);
        
        foreach(CCCFullAnchorpoint anchorPoint in fullComponent.Anchorpoints)
        {
            if(anchorPoint.AttachedComponent != null)
            {
                RecursiveCreatePlayerComponents(anchorPoint.AttachedComponent);
            }
        }
    }
}
