/*
 * Builds and serves an in-memory inventory of item collections, one per editable component and one
 * per editable buff, each filled with the player's owned items and marked with the configuration
 * slots that use them. _InitInventory does the whole rebuild: it first gathers which player items
 * each local fortress configuration uses, then resets the per-stat min/max ranges, then creates
 * component collections while widening those ranges, and finally creates buff collections. The
 * lookup methods scan the shared m_Collections list, so they only see data from the last
 * _InitInventory call. OnAddManager must run first, since it creates the list and publishes the
 * static Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads and provides cannon cracker stats, sorted by collection (eg cannons, holders, defenses, wallpapers, etc)
/// </summary>
public class CCCInventoryManager : CDralaviaManagerBase
{
    /// <summary>
    /// Set by OnAddManager and cleared by OnRemoveManager, so Instance reads null outside that
    /// window.
    /// </summary>
    private static CCCInventoryManager m_Instance = null;
    /// <summary>
    /// Holds component collections first, then buff collections, in the order _InitInventory adds
    /// them.
    /// </summary>
    private List<CCCInventoryCollection> m_Collections = null;
    /// <summary>
    /// Stay null until _InitInventory runs, so GetMinValue, GetMaxValue and SetItemInfoValue throw
    /// NullReferenceException if called earlier.
    /// </summary>
    private Dictionary<CCCMenuItemInfoCategory, float> m_ItemInfoMinValues = null;
    private Dictionary<CCCMenuItemInfoCategory, float> m_ItemInfoMaxValues = null;

    public static CCCInventoryManager Instance
    {
        get
        {
            return m_Instance;
        }
    }

    protected override void OnAddManager()
    {
        // Publishing the instance here is what lets other code reach the manager through the
        // static Instance property.
        m_Instance = this;

        // default to empty list
        m_Collections = new List<CCCInventoryCollection>();
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
    }

    /// <summary>
    /// Returns the best value seen for the stat rather than the numeric maximum; for reload time
    /// the best is the smallest, so with reload times 2.0 and 5.0 this returns 2.0 and GetMinValue
    /// returns 5.0.
    /// </summary>
    public float GetMaxValue(CCCMenuItemInfoCategory category)
    {
        if (category == CCCMenuItemInfoCategory.Reloadtime)
        {
            return m_ItemInfoMinValues[category]; // lower is better with reload time
        }
        return m_ItemInfoMaxValues[category]; // usually higher is better
    }

    /// <summary>
    /// Mirror of GetMaxValue: returns the worst value seen, which for reload time is the largest. A
    /// stat never recorded still holds the sentinel from _InitInventory (float.MaxValue or
    /// float.MinValue).
    /// </summary>
    public float GetMinValue(CCCMenuItemInfoCategory category)
    {
        if (category == CCCMenuItemInfoCategory.Reloadtime)
        {
            return m_ItemInfoMaxValues[category]; // lower is better with reload time
        }
        return m_ItemInfoMinValues[category]; // usually higher is better
    }

    /// <summary>
    /// Linear scan that returns the first collection with a matching GameObjectName, or null when
    /// none matches.
    /// </summary>
    public CCCInventoryCollection GetCollection(string gameObjectName)
    {
        foreach (CCCInventoryCollection collection in m_Collections)
        {
            if (collection.GameObjectName == gameObjectName)
            {
                return collection;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the collection by its category and static id.
    /// </summary>
    /// <returns>The collection.</returns>
    /// <param name="category">Category.</param>
    /// <param name="staticId">Static identifier.</param>
    public CCCInventoryCollection GetCollection(GeneralobjectCategory category, int staticId)
    {
        // Linear scan; returns the first match on both category and static id, or null.
        foreach (CCCInventoryCollection collection in m_Collections)
        {
            if (collection.GeneralObjectCategory == category &&
                collection.StaticId == staticId)
            {
                return collection;
            }
        }

        return null;
    }

    public CCCInventoryCollection[] GetCoreCollections(int stageDef)
    {
        return _GetComponentCollections(ComponentCategory.Cannon, stageDef);
    }

    public CCCInventoryCollection[] GetWeaponCollections(int stageDef)
    {
        return _GetComponentCollections(ComponentCategory.Ammo, stageDef);
    }

    public CCCInventoryCollection[] GetVanityItemCollections(int stageDef)
    {
        return _GetComponentCollections(ComponentCategory.Vanity, stageDef);
    }

    /// <summary>
    /// Concatenates five category queries in a fixed order: holders, defenses, wallpapers, traps,
    /// decorations. With lengths 2, 1, 0, 3 and 1 the result has 7 entries, and the traps start at
    /// index 3.
    /// </summary>
    public CCCInventoryCollection[] GetHolderWallDefenseCollections(int stageDef)
    {
        CCCInventoryCollection[] holderCollections = _GetComponentCollections(ComponentCategory.Holder, stageDef);
        CCCInventoryCollection[] defenseCollections = _GetComponentCollections(ComponentCategory.Defense, stageDef);
        CCCInventoryCollection[] wallpaperCollections = _GetComponentCollections(ComponentCategory.Wallpaper, stageDef);
        CCCInventoryCollection[] trashCollections = _GetComponentCollections(ComponentCategory.Trap, stageDef);
        CCCInventoryCollection[] decorationCollections = _GetComponentCollections(ComponentCategory.Decoration, stageDef);
        CCCInventoryCollection[] combinedResult = new CCCInventoryCollection[
            holderCollections.Length + defenseCollections.Length 
            + wallpaperCollections.Length + trashCollections.Length
            + decorationCollections.Length];
        // idx advances by each source length, so each block is written right after the previous
        // one with no gaps or overlap.
        int idx = 0;
        holderCollections.CopyTo(combinedResult, idx);
        idx += holderCollections.Length;
        defenseCollections.CopyTo(combinedResult, idx);
        idx += defenseCollections.Length;
        wallpaperCollections.CopyTo(combinedResult, idx);
        idx += wallpaperCollections.Length;
        trashCollections.CopyTo(combinedResult, idx);
        idx += trashCollections.Length;
        decorationCollections.CopyTo(combinedResult, idx);

        return combinedResult;
    }

    /// <summary>
    /// Uses an exact type comparison, so a subclass of CCCInventoryBuffCollection would not be
    /// returned.
    /// </summary>
    public CCCInventoryCollection[] GetBuffCollections()
    {
        List<CCCInventoryCollection> buffCollections = new List<CCCInventoryCollection>();
        foreach (CCCInventoryCollection collection in m_Collections)
        {
            if (collection.GetType() == typeof(CCCInventoryBuffCollection))
            {
                buffCollections.Add(collection);
            }
        }

        return buffCollections.ToArray();
    }

    /// <summary>
    /// Keeps only collections whose type is exactly CCCInventoryComponentCollection and whose
    /// component matches both category and stage; list order is preserved and an empty array is
    /// returned when nothing matches.
    /// </summary>
    protected CCCInventoryCollection[] _GetComponentCollections(ComponentCategory category, int stageDef)
    {
        List<CCCInventoryCollection> coreCollections = new List<CCCInventoryCollection>();

        foreach (CCCInventoryCollection collection in m_Collections)
        {
            if (collection.GetType() == typeof(CCCInventoryComponentCollection))
            {
                CCCInventoryComponentCollection componentCollection = collection as CCCInventoryComponentCollection;
                if (componentCollection.Component.Category == category &&
                    componentCollection.Component.StageDef == stageDef)
                {
                    coreCollections.Add(collection);
                }
            }
        }

        return coreCollections.ToArray();
    }

    /// <summary>
    /// Called on load to set up the inventory for all "default" items
    /// </summary>
    public void _InitInventory()
    {
        // Every rebuild starts from an empty list, so repeated calls replace collections rather
        // than duplicate them; this requires OnAddManager to have created the list.
        m_Collections.Clear();

        // Key is component id, then configuration slot, then the player component ids placed in
        // that slot; it must be filled before the component loop, which reads it.
        Dictionary<int, Dictionary<int, List<int>>> currentlyUsedPlayerComponentIds = new Dictionary<int,Dictionary<int, List<int>>>();
        // Both the serialized components and the vanity items of each latest local configuration
        // feed the same in-use map.
        foreach (CCCBaseFortressConfiguration cfg in CCCFortressConfigurationManager.Instance.LocalLatestConfigurations().Values)
        {
            _GetUsedComponents(cfg.Components, cfg.Slot, ref currentlyUsedPlayerComponentIds);
            AddPlayerVanityIds(cfg.VanityItems, cfg.Slot, currentlyUsedPlayerComponentIds);
        }

        // Recreated on every call so ranges from an earlier build do not leak into this one.
        m_ItemInfoMaxValues = new Dictionary<CCCMenuItemInfoCategory, float>();
        m_ItemInfoMinValues = new Dictionary<CCCMenuItemInfoCategory, float>();

        // initialize each stat to a huge range so the first item value narrows it
        foreach (CCCMenuItemInfoCategory category in Enum.GetValues(typeof(CCCMenuItemInfoCategory)))
        {
            // Every enum value gets an entry here, which is what lets SetItemInfoValue and the
            // getters index the dictionaries without a key check.
            m_ItemInfoMinValues.Add(category, float.MaxValue);
            m_ItemInfoMaxValues.Add(category, float.MinValue);
        }
        // create the inventory based on the configuration and inventory from the player
        UnityEngine.Profiler.BeginSample("CreateInv");
        {
            List<CCCEditableComponent> allComponents = CCCEditableComponent.Manager.GetAll();
            foreach (CCCEditableComponent component in allComponents)
            {
                // One collection is created per editable component, even when the player owns none
                // of it.
                CCCInventoryComponentCollection newCollection = new CCCInventoryComponentCollection(component.Base);

                // Setting the stat info values
                if (component.Category != ComponentCategory.Vanity)
                {
                    SetItemInfoValue(CCCMenuItemInfoCategory.Defense, component.Hp);
                    if (component.Category == ComponentCategory.Cannon) // cannon core
                    {
                        IList<CCCEditableAnchorpoint> anchors = component.Anchorpoints;
                        SetItemInfoValue(CCCMenuItemInfoCategory.Buildslots, GetBuildSlots(component.Base));
                        SetItemInfoValue(CCCMenuItemInfoCategory.Anchorpoints, anchors.Count);
                    }

                    else if (component.Category == ComponentCategory.Ammo) // weapon / flare
                    {
                        SetItemInfoValue(CCCMenuItemInfoCategory.Attackpoints, GetAmmoDamage(component.Base));
                        SetItemInfoValue(CCCMenuItemInfoCategory.Reloadtime, component.Reloadtime);
                    }
                    else if (((int)component.Flags & 8192) == 8192)
                    {
                    }
                    else
                    {
                        // Components outside the cannon and ammo categories are expected to carry
                        // anchor points; a null list is logged and its anchor stat skipped instead
                        // of throwing.
                        if (component.Anchorpoints == null)
                        {
                            CDralaviaDebug.LogError("Anchorpoints null; " + (component.Category).ToString());
                        }
                        else
                        {
                            int numAnchors = component.Anchorpoints.Count;                      
                            SetItemInfoValue(CCCMenuItemInfoCategory.Anchorpoints, numAnchors);
                        }
                    }

                }


                // loop over all saved playerComponents to get instances of playerComponents, etc. to be added to inventory
                foreach(CCCBasePlayerComponent playerComp in CCCPlayerComponentManager.Instance.GetByComponentId(component.Id))
                {
                    // Adds every saved player component of this static component to the
                    // collection.
                    newCollection.AddNewItemToInventory(playerComp);
                }

                // Marks each recorded player component id as used in the slot it was found in; the
                // same id listed twice in one slot is passed to SetItemInUse twice.
                if (currentlyUsedPlayerComponentIds.ContainsKey(component.Id))
                {
                    foreach (int slot in currentlyUsedPlayerComponentIds[component.Id].Keys)
                    {
                        foreach (int playerCompId in currentlyUsedPlayerComponentIds[component.Id][slot])
                        {
                            newCollection.SetItemInUse(playerCompId, slot);
                        }
                    }
                }

                m_Collections.Add(newCollection);
            }
        }
        UnityEngine.Profiler.EndSample();


        // create all the buff collections directly from the config (not the inventory)
        {
            // Built from all owned player buffs and keyed by StaticId, which is later matched
            // against each editable buff's Id.
            Dictionary<int, List<CCCBasePlayerBuff>> buffsOwned = new Dictionary<int, List<CCCBasePlayerBuff>>();
            // loop over all configs
            {
                Dictionary<int, Dictionary<int, List<CCCBasePlayerBuff>>> currentlyUsedBuffs = new Dictionary<int, Dictionary<int, List<CCCBasePlayerBuff>>>();

                // 0. Cache all buffs owned, grouped by their static id
                foreach (CCCBasePlayerBuff buff in CCCPlayerBuffManager.Instance.GetAll())
                {
                    if (!buffsOwned.ContainsKey(buff.StaticId))
                    {
                        buffsOwned.Add(buff.StaticId, new List<CCCBasePlayerBuff>());
                    }
                    buffsOwned[buff.StaticId].Add(buff);
                }


                foreach (CCCBaseFortressConfiguration cfg in CCCFortressConfigurationManager.Instance.LocalLatestConfigurations().Values)
                {
                    // Configurations without a buff list and null entries inside one are skipped,
                    // so they mark nothing as in use.
                    if (cfg.Buffs == null)
                    {
                        continue;
                    }
                    // 1. A: Get all currently used buff ids for the config
                    foreach (CCCBasePlayerBuff buff in cfg.Buffs)
                    {
                        if (buff == null)
                        {
                            continue;
                        }
                        // A.1 get the staticIds (buffid)
                        // create the initial dicts if necessary.
                        if (!currentlyUsedBuffs.ContainsKey(buff.StaticId))
                        {
                            currentlyUsedBuffs.Add(buff.StaticId, new Dictionary<int, List<CCCBasePlayerBuff>>());
                        }

                        if (!currentlyUsedBuffs[buff.StaticId].ContainsKey(cfg.Slot))
                        {
                            currentlyUsedBuffs[buff.StaticId].Add(cfg.Slot, new List<CCCBasePlayerBuff>());
                        }
                        // Key is buff static id, then slot, then the buff instances placed there.
                        currentlyUsedBuffs[buff.StaticId][cfg.Slot].Add(buff);

                    }
                }

                // B: from all editable buffs, create the buff collection inventory items
                List<CCCEditableBuff> editableBuffs = CCCEditableBuff.Manager.GetAll();
                foreach (CCCEditableBuff editableBuff in editableBuffs)
                {
                    // create collection
                    CCCInventoryBuffCollection newCollection = new CCCInventoryBuffCollection(editableBuff.Base);

                    // add owned items
                    if (buffsOwned.ContainsKey(editableBuff.Id))
                    {
                        foreach (CCCBasePlayerBuff buff in buffsOwned[editableBuff.Id])
                        {
                            newCollection.AddNewItemToInventory(buff);
                        }
                    }

                    // add currently used items in configs
                    if (currentlyUsedBuffs.ContainsKey(editableBuff.Id))
                    {
                        foreach (int slot in currentlyUsedBuffs[editableBuff.Id].Keys)
                        {
                            foreach (CCCBasePlayerBuff buff in currentlyUsedBuffs[editableBuff.Id][slot])
                            {
                                // In-use marking uses the player buff's own Id, not its static id.
                                newCollection.SetItemInUse(buff.Id, slot);
                            }
                        }
                    }

                    m_Collections.Add(newCollection);
                }

            }
        }
    }


    /// <summary>
    /// Get LOCAL configurations used
    /// </summary>
    /// <param name="array">Serialized components of the configuration.</param>
    /// <param name="slot">Slot.</param>
    /// <param name="output">Key = component id, Value = (Key = Slot, Value = list of player component ids)</param>
    private void _GetUsedComponents(byte[] array, int slot, ref Dictionary<int, Dictionary<int, List<int>>> output)
    {
        // Reads consecutive 32-bit ints. The first record is a component id and a player component
        // id (8 bytes); after any recorded pair, trashCapacity is positive and the next read is a
        // 4-byte slot value first. A zero slot value skips 4 more bytes and decrements
        // trashCapacity; otherwise a 4-byte ammo value follows, and a zero ammo value discards
        // that entry.
        int idx = 0;
        int trashCapacity = 0;

        int arrayLen = array.Length;
        while (idx < arrayLen)
        {
            // Example: bytes holding 5, 12, 0, 0 then 7, 9 record 12 under component 5, skip the
            // zero-slot entry (trashCapacity goes from 1 to 0), then read 7 and 9 as a plain pair.
            if (trashCapacity > 0)
            {
                int slotDef = BitConverter.ToInt32(array, idx);
                idx += 4;
                if (slotDef == 0)
                {
                    --trashCapacity;
                    idx += 4;
                    continue;
                }
                else
                {
                    int ammoDef = (int)BitConverter.ToInt32(array, idx);
                    idx += 4;
                    if (ammoDef == 0)
                    {
                        continue;
                    }
                }
            }
            int compDef = BitConverter.ToInt32(array, idx);
            idx += 4;
            int ccId = BitConverter.ToInt32(array, idx);
            idx += 4;

            // Nested containers are created on first use, so one component id can collect ids from
            // several slots and several ids per slot.
            if (!output.ContainsKey(compDef))
            {
                output.Add(compDef, new Dictionary<int, List<int>>());
            }
            if (!output[compDef].ContainsKey(slot))
            {
                output[compDef].Add(slot, new List<int>());
            }
            output[compDef][slot].Add(ccId);
            // Counts recorded pairs; this counter decides whether the next entry starts with a
            // slot value.
            ++trashCapacity;
        }
    }

    /// <summary>
    /// Widens the recorded range for one stat; with fresh sentinels the first value becomes both
    /// min and max, e.g. hp 40 then 25 leaves min 25 and max 40.
    /// </summary>
    protected void SetItemInfoValue(CCCMenuItemInfoCategory category, float value)
    {
        if (m_ItemInfoMinValues[category] > value)
        {
            m_ItemInfoMinValues[category] = value;
        }

        if (m_ItemInfoMaxValues[category] < value)
        {
            m_ItemInfoMaxValues[category] = value;
        }
    }

    /// <summary>
    /// Takes damage from the standard ammo's stage whose Stage equals the component's StageOff. A
    /// zero stage damage falls back to the ammo default, and a zero default falls back to 1. If no
    /// stage matches, the ammo default or 1 is used.
    /// </summary>
    public float GetAmmoDamage(CCCBaseComponent component)
    {
        int stageOff = component.StageOff;
        int stageDef = component.StageDef;
        // GetById is used without a null check, so the component's StandardAmmoId must resolve to
        // an ammo entry.
        CCCBaseAmmo ammo = CCCEditableAmmo.Manager.GetById(component.StandardAmmoId).Base;


        foreach (CCCBaseAmmoStage stage in ammo.AmmoStages)
        {
            if (stage.Stage == stageOff)
            {
                if (stage.Damage != 0)
                {
                    return (float)stage.Damage;
                }
                else if (ammo.DefaultDamage != 0)
                {
                    return ammo.DefaultDamage;
                }
                else
                {
                    return 1;
                }
            }
        }

        if (ammo.DefaultDamage != 0)
        {
            return (float)ammo.DefaultDamage;
        }

        return 1;
    }

    /// <summary>
    /// Counts the anchor points of the component's BestId that face Right and have a nonzero
    /// OffsetX; e.g. three right-facing anchors with offsets 0, 2 and 4 give 2.
    /// </summary>
    public int GetBuildSlots(CCCBaseComponent component)
    {
        int buildSlotCount = 0;

        foreach (CCCEditableAnchorpoint editableAnchorpoint in CCCEditableAnchorpoint.Manager.GetByComponentId(component.BestId))
        {
            if (editableAnchorpoint.Orientation == AnchorpointOrientation.Right &&
                editableAnchorpoint.OffsetX != 0)
            {
                ++buildSlotCount;
            }
        }

        return buildSlotCount;
    }

    /// <summary>
    /// Generates all owned ids for components in a current configuration
    /// </summary>
    /// <param name="component">Component.</param>
    /// <param name="slot">Slot.</param>
    /// <param name="outDict">Out dict.</param>
    protected void RecursiveAddPlayerComponentIds(CCCFullComponent component, int slot, Dictionary<int, Dictionary<int, List<int>>> outDict)
    {
        if (component.PlayerComponent != null)
        {
            int compDef = component.Id;
            {
                if (!outDict.ContainsKey(compDef))
                {
                    outDict.Add(compDef, new Dictionary<int, List<int>>());
                }
                if (!outDict[compDef].ContainsKey(slot))
                {
                    outDict[compDef].Add(slot, new List<int>());
                }
                outDict[compDef][slot].Add(component.PlayerComponentId);
            }
        }

        foreach (CCCFullAnchorpoint anchor in component.Anchorpoints)
        {
            if (anchor.AttachedComponent != null)
            {
                RecursiveAddPlayerComponentIds(anchor.AttachedComponent, slot, outDict);
            }
        }
    }

    /// <summary>
    /// Records each non-null vanity item's Id under its StaticId and the given slot, so
    /// _InitInventory can match it against component ids; a null array adds nothing.
    /// </summary>
    protected void AddPlayerVanityIds(CCCBasePlayerComponent[] vanityItems, int slot, Dictionary<int, Dictionary<int, List<int>>> outDict)
    {
        if (vanityItems != null)
        {
            foreach (CCCBasePlayerComponent vanityItem in vanityItems)
            {
                if (vanityItem != null)
                {
                    int compDef = vanityItem.StaticId;
                    {
                        if (!outDict.ContainsKey(compDef))
                        {
                            outDict.Add(compDef, new Dictionary<int, List<int>>());
                        }
                        if (!outDict[compDef].ContainsKey(slot))
                        {
                            outDict[compDef].Add(slot, new List<int>());
                        }
                        outDict[compDef][slot].Add(vanityItem.Id);
                    }
                }
            }
        }
    }
}
