/*
 * Tracks every owned instance of one shop object type, keyed by instance id, and sorts those ids
 * into an ok set, a defect set and per-slot in-use sets. Subclasses supply item creation and,
 * optionally, repair; this base handles buying (coin checks, deductions, spending report, sound),
 * registration, repair bookkeeping and removal. GetNextItemForEditor hands out the first ok item
 * not placed in any slot, falling back to a defect one. Slot membership changes only through
 * SetItemInUse, SetItemNoLongerInUse and RemoveItem.
 */
using System;
using System.Collections.Generic;

public abstract class CCCInventoryCollection
{
    /// <summary>
    /// Every registered item by its instance id; SetItemInUse refuses ids not stored here.
    /// </summary>
    protected Dictionary<int, CCCBaseInventoryItem> m_AllItems;
    /// <summary>
    /// Each id added by AddNewItemToInventory lands in exactly one of m_ItemsOk and m_ItemsDefect,
    /// and the move helpers keep it that way.
    /// </summary>
    protected HashSet<int> m_ItemsOk;
    protected HashSet<int> m_ItemsDefect;
    /// <summary>
    /// Maps a slot number to the ids placed in that slot; an item counts as in use if it appears in
    /// any slot's set. Slot entries are created on demand and never removed.
    /// </summary>
    protected Dictionary<int, HashSet<int>> m_ItemsInUse;
    protected int m_StaticId;
    protected GeneralobjectCategory m_GeneralObjectCategory;
    protected string m_GameObjectName;
    protected Faction m_Faction;
    /// <summary>
    /// The first editable shop item matching this category and static id, or null; when null,
    /// BuyNewItem returns null and GetLevelRequirement can fall back to 0.
    /// </summary>
    protected CCCBaseShopItem m_ShopItem;

    /// <summary>
    /// Cached level requirement: -1 means not looked up yet, -2 means this is not a component
    /// collection, so the shop item's level is used.
    /// </summary>
    private int m_CompRequLevel = -1;

    /// <summary>
    /// Called by BuyNewItem after payment; it must return an item whose Id is not yet registered,
    /// since AddNewItemToInventory uses Dictionary.Add.
    /// </summary>
    protected abstract CCCBaseInventoryItem _CreateNewItem();

    public CCCInventoryCollection(int staticId, GeneralobjectCategory category, string gameObject, Faction faction)
    {
        m_AllItems = new Dictionary<int, CCCBaseInventoryItem>();
        m_ItemsOk = new HashSet<int>();
        m_ItemsDefect = new HashSet<int>();
        m_ItemsInUse = new Dictionary<int, HashSet<int>>();

        m_StaticId = staticId;
        m_GeneralObjectCategory = category;
        m_GameObjectName = gameObject;
        m_Faction = faction;
		
		//Search for shop item
		foreach (CCCEditableShopItem om in CCCEditableShopItem.Manager.GetAll())
		{
			if (om.GeneralObjectCategory == category && om.GeneralObjectId == staticId)
			{
				m_ShopItem = om.Base;
				break;
			}
		}
	}

    #region Interface
    public int StaticId { get { return m_StaticId; } }
    public GeneralobjectCategory GeneralObjectCategory { get { return m_GeneralObjectCategory; } }
    public string GameObjectName { get { return m_GameObjectName; } }
    public Faction Faction { get { return m_Faction; } }
    public CCCBaseShopItem ShopItem { get { return m_ShopItem; } }

    /// <summary>
    /// Ok items are searched first, so a defect item is returned only when every ok item is already
    /// placed; the result is null with _bDefect false when none is free.
    /// </summary>
    public CCCBaseInventoryItem GetNextItemForEditor(int fortressSlot, out bool _bDefect)
    {
        _bDefect = false;
        int itemId;

        if (_GetFirstItemIdNotInUse(m_ItemsOk, out itemId))
        {
            return m_AllItems[itemId];
        }

        if (_GetFirstItemIdNotInUse(m_ItemsDefect, out itemId))
        {
            _bDefect = true;
            return m_AllItems[itemId];
        }

        return null;
    }

    public int CountAll()
    {
        return m_AllItems.Count;
    }

    public int CountOk()
    {
        return m_ItemsOk.Count;
    }

    public int CountDefect()
    {
        return m_ItemsDefect.Count;
    }

    /// <summary>
    /// Counts slot entries, not items; a slot emptied by SetItemNoLongerInUse, or created by an
    /// ignored SetItemInUse call, still counts.
    /// </summary>
    public int CountInUse()
    {
        return m_ItemsInUse.Count;
    }

    public int CountOkNotInUse()
    {
        return _CountItemsNotInUse(m_ItemsOk);
    }

    public int CountDefectNotInUse()
    {
        return _CountItemsNotInUse(m_ItemsDefect);
    }
    #endregion

    #region InventoryRegulating
    public void AddNewItemToInventory(CCCBaseInventoryItem inventoryItem)
    {
        // Dictionary.Add throws on a duplicate id, before the ok/defect sets are touched.
        m_AllItems.Add(inventoryItem.Id, inventoryItem);

        if (inventoryItem.IsDefect())
        {
            m_ItemsDefect.Add(inventoryItem.Id);
        }
        else
        {
            m_ItemsOk.Add(inventoryItem.Id);
        }
    }

    public void SetItemInUse(int id, int newSlot)
    {
        // The slot's set is created before validation, so even an ignored call leaves an empty
        // slot entry behind.
        if (!m_ItemsInUse.ContainsKey(newSlot))
        {
            m_ItemsInUse.Add(newSlot, new HashSet<int>());
        }

		// An id may sit in several slots at once; only a repeat within the same slot is refused.
		bool itemExists = m_AllItems.ContainsKey(id);
		if(itemExists && !m_ItemsInUse[newSlot].Contains(id))
		{
			m_ItemsInUse[newSlot].Add(id);
		}
		else if(!itemExists)
		{
			CDralaviaDebug.LogError("item not in inventory! ignore: id " + id + " slot" + newSlot);
		}
		else
		{
			CDralaviaDebug.Log("item already in use! ignore: id " + id + " slot" + newSlot);
		}
    }

    /// <summary>
    /// Only removes the id from that one slot; the possibly empty slot set stays in the dictionary.
    /// </summary>
    public void SetItemNoLongerInUse(int id, int oldSlot)
    {
        if (!m_ItemsInUse.ContainsKey(oldSlot) || !m_ItemsInUse[oldSlot].Contains(id))
        {
            CDralaviaDebug.LogWarning("Item Id: " + id + " in Slot: " + oldSlot + " not found!");
            return;
        }

        CDralaviaDebug.Assert(m_ItemsInUse.ContainsKey(oldSlot));
        CDralaviaDebug.Assert(m_ItemsInUse[oldSlot].Contains(id));

        m_ItemsInUse[oldSlot].Remove(id);
    }

    /// <summary>
    /// Moves a defect id to the ok set; an id not in the defect set stays where it is, and both
    /// sets are logged before asserting.
    /// </summary>
    public void SetItemHasBeenRepaired(int id)
    {
        if (m_ItemsDefect.Contains(id))
        {
            m_ItemsDefect.Remove(id);
            m_ItemsOk.Add(id);
        }
        else
        {
            CDralaviaDebug.LogError("Try to remove item id: " + id + " from m_ItemsDefect");

            string itemIdsLog = "m_ItemsDefect: \n";
            foreach (int itemId in m_ItemsDefect)
            {
                itemIdsLog += itemId + "\n"; 
            }
            itemIdsLog += "\n\nm_ItemsOk: \n";
            foreach (int itemId in m_ItemsOk)
            {
                itemIdsLog += itemId + "\n";
            }
            CDralaviaDebug.LogError(itemIdsLog);
            CDralaviaDebug.Assert(false);
        }
    }

    /// <summary>
    /// Used by CheckForDefectItems; HashSet Add and Remove leave an id already in the target set
    /// unaffected.
    /// </summary>
    private void SetItemDefect(int id)
    {
        m_ItemsDefect.Add(id);
        m_ItemsOk.Remove(id);
    }

    private void SetItemOK(int id)
    {
        m_ItemsDefect.Remove(id);
        m_ItemsOk.Add(id);
    }

    /// <summary>
    /// Rebuilds ok/defect membership from each item's current IsDefect result.
    /// </summary>
    public void CheckForDefectItems()
    {
        foreach (CCCBaseInventoryItem item in m_AllItems.Values)
        {
            if (item.IsDefect())
            {
                SetItemDefect(item.Id);
            }
            else
            {
                SetItemOK(item.Id);
            }
        }
    }
    #endregion

    #region ItemFactoryCalls
    /// <summary>
    /// Extern creation call
    /// </summary>
    /// <returns></returns>
    public CCCBaseInventoryItem BuyNewItem()
    {
        return BuyNewItem(false, true);
    }

    public CCCBaseInventoryItem BuyNewItem(bool ignoreCosts)
    {
        return BuyNewItem(ignoreCosts, true);
    }


    /// <summary>
    /// With costs and a shop item, coins are checked, deducted and reported and a sound plays, or
    /// null is returned if unaffordable. With ignoreCosts and sendKPI, a zero spending entry is
    /// reported. With no shop item, null is returned even when costs are ignored. Example:
    /// ignoreCosts true, sendKPI false and a shop item present matches no branch and creates the
    /// item without any report.
    /// </summary>
    public CCCBaseInventoryItem BuyNewItem(bool ignoreCosts, bool sendKPI)
    {
        if (!ignoreCosts && m_ShopItem != null)
        {
            if (CGameManager.Instance.CheckBuyConditions(m_ShopItem.PremiumCost, m_ShopItem.IngameCost))
            {
                CGameManager.Instance.IngameCoins -= m_ShopItem.IngameCost;
                CGameManager.Instance.PremiumCoins -= m_ShopItem.PremiumCost;

                if (CCCKPIManager.Instance != null)
                {
                    CCCBasePlayer owner = CDralaviaMasterManager.Instance.Get<CGameManager>().LocalPlayer;
                    if (CCCKPIManager.Instance != null)
                    {
                        CCCKPIManager.Instance.AddSpending(owner, m_ShopItem.GeneralObjectCategory, m_ShopItem.GeneralObjectId, m_ShopItem.PremiumCost, m_ShopItem.IngameCost);
                    }
                }

                if (CAudioManager.Instance != null)
                {
                    if (m_ShopItem != null && m_ShopItem.GeneralObjectCategory == GeneralobjectCategory.COMPONENT)
                    {
                        CAudioManager.Instance.Play(CCCGlobals.SoundGuiPaymentRepair);
                    }
                    else
                    {
                        CAudioManager.Instance.Play(CCCGlobals.SoundGuiPayment);
                    }
                }
            }
            else
            {
                return null;
            }
        }
        else if (ignoreCosts && sendKPI && m_ShopItem != null)
        {
            if (CCCKPIManager.Instance != null)
            {
                CCCBasePlayer owner = CDralaviaMasterManager.Instance.Get<CGameManager>().LocalPlayer;
                if (CCCKPIManager.Instance != null)
                {
                    CCCKPIManager.Instance.AddSpending(owner, m_ShopItem.GeneralObjectCategory, m_ShopItem.GeneralObjectId, 0, 0);
                }
            }
        }
        else if (m_ShopItem == null)
        {
            //no shop item -> no costs (nothing can be done/bought)
            CDralaviaDebug.LogWarning("No shop item available for this InventoryCollection. Coins will not be updated");
            return null;
        }

        // Reached only after payment or a free path; the item is registered, and the memory
        // database is flagged for autosave and component use counts.
        CCCBaseInventoryItem inventoryItem = _CreateNewItem();

        AddNewItemToInventory(inventoryItem);

        CCCMemoryDB.Dirty |= DirtyFlags.AUTOSAVE;
		CCCMemoryDB.Dirty |= DirtyFlags.COMPONENT_USECOUNT;
        return inventoryItem;
    }

    public virtual void RepairItem(int id)
    {
        RepairItem(id, false);
    }

    /// <summary>
    /// SetItemHasBeenRepaired runs only when the subclass reports success, but the achievement
    /// event fires on every call, even when nothing was repaired.
    /// </summary>
    public virtual void RepairItem(int id, bool _bForce)
    {
        if (_RepairItem(id, _bForce))
        {
            SetItemHasBeenRepaired(id);
        }

        if (CCCAchievementManager.Instance != null)
        {
            CCCAchievementManager.Instance.OnRelativeEvent("Repair", 1);
        }
    }

    /// <summary>
    /// HashSet.Remove ignores an id that is absent, so removing an id in neither set changes
    /// nothing there.
    /// </summary>
    public virtual void RemoveItem(int id)
    {
        m_AllItems.Remove(id);
        if (m_ItemsOk.Contains(id))
        {
            m_ItemsOk.Remove(id);
        }
        else
        {
            m_ItemsDefect.Remove(id);
        }

        // An item may sit in several slots, so every slot set is cleared of it; the slot entries
        // themselves remain.
        foreach (HashSet<int> itemsInUse in m_ItemsInUse.Values)
        {
            if (itemsInUse.Contains(id))
            {
                itemsInUse.Remove(id);
            }
        }

        CDralaviaDebug.Log("removed item id: " + id);
    }
    #endregion

    public virtual string GetName()
    {
        return m_GameObjectName;
    }


    #region PrivateHelpers
    /// <summary>
    /// Returns the first id, in the set's enumeration order, that appears in no slot; HashSet order
    /// is unspecified, so which free item is chosen is not defined. The cost is ids times slots.
    /// </summary>
    protected bool _GetFirstItemIdNotInUse(HashSet<int> itemIds, out int itemId)
    {
        foreach (int id in itemIds)
        {
            bool isInUse = false;
            foreach (HashSet<int> itemsInUse in m_ItemsInUse.Values)
            {
                if (itemsInUse.Contains(id))
                {
                    isInUse = true;
                    break;
                }
            }

            if (!isInUse)
            {
                itemId = id;
                return true;
            }
        }

        itemId = -1;
        return false;
    }

    protected int _CountItemsNotInUse(HashSet<int> itemIds)
    {
        // Starts from the set size and subtracts once per slot set containing each id; e.g. 3 ok
        // ids with one placed in slot 0 gives 2.
        int countNotInUse = itemIds.Count;

        foreach (int itemId in itemIds)
        {
            foreach (HashSet<int> itemsInUse in m_ItemsInUse.Values)
            {
                if (itemsInUse.Contains(itemId))
                {
                    countNotInUse--;
                }
            }
        }

        return countNotInUse;
    }

    /// <summary>
    /// Has to be overwritten in all repairable Inventorys
    /// </summary>
    /// <returns>false if unimplemented</returns>
    protected virtual bool _RepairItem(int id,bool _bForce)
    {
        // Base collections cannot repair, so RepairItem calls SetItemHasBeenRepaired only when a
        // subclass overrides this.
        return false;
    }
    #endregion

    public virtual int GetRepairCostsIngame()
    {
        // Zero unless a subclass overrides it.
        return 0;
    }

    public virtual int GetRepairCostsPremium()
    {
        return 0;
    }

    public int GetLevelRequirement()
    {
        // Component collections look up and cache the component's required level on the first
        // call; others cache -2 and then return the shop item's level or 0. Example: the first
        // call on a component with level 5 stores 5 and returns 5 without touching the shop item.
        if (m_CompRequLevel == -1 && this is CCCInventoryComponentCollection)
        {
            CCCEditableComponent targetComp = CCCEditableComponent.Manager.GetById(StaticId);
            m_CompRequLevel = targetComp.RequiredLevel;
        }
        else if (m_CompRequLevel == -1)
        {
            m_CompRequLevel = -2;
        }

        if (m_CompRequLevel >= 0)
        {
            return m_CompRequLevel;
        }

        return ShopItem != null ? ShopItem.RequiredLevel : 0;
    }

    public void Dump()
    {
        // Logs each item's id, static id and defect flag, then the ok and defect id lists, so the
        // sets can be compared by hand; in-use slots are not included.
        string log = "CCCInventoryCollection (" + GetName() + ") dump:\n";
        log += "m_AllItems:\n";
        int counter = 0;
        foreach (CCCBaseInventoryItem invItem in m_AllItems.Values)
        {
            log += "[" + counter + "]\t\t";
            log += invItem.Id + "\t\t";
            log += invItem.StaticId + "\t\t";
            log += invItem.IsDefect() + "\n";
            counter++;
        }
        log += "m_ItemsOk:\n";
        counter = 0;
        foreach (int invItem in m_ItemsOk)
        {
            log += "[" + counter + "]\t\t";
            log += invItem + "\n";
            counter++;
        }
        log += "m_ItemsDefect:\n";
        counter = 0;
        foreach (int invItem in m_ItemsDefect)
        {
            log += "[" + counter + "]\t\t";
            log += invItem + "\n";
            counter++;
        }
        CDralaviaDebug.Log(log);
    }
}
