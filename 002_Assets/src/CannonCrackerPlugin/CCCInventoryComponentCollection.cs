using System.Collections.Generic;

public class CCCInventoryComponentCollection : CCCInventoryCollection
{
    protected CCCBaseComponent m_Component;

    /// <summary>
    /// Constructor of the CCCInventoryComponentCollection class. Initializes the m_Component member.
    /// </summary>
    /// <param name="baseComponent">the component that is managed</param>
    public CCCInventoryComponentCollection(CCCBaseComponent baseComponent) : base(baseComponent.Id, GeneralobjectCategory.COMPONENT, baseComponent.GameObjectName, baseComponent.Faction)
    {
        m_Component = baseComponent;
    }

    /// <summary>
    /// Returns the component that is managed.
    /// </summary>
    public CCCBaseComponent Component { get { return m_Component; } }
    #region ImplementationAPI
    /// <summary>
    /// Creates a new CCCBasePlayerComponent using the CCCPlayerComponentManager.
    /// </summary>
    protected override CCCBaseInventoryItem _CreateNewItem()
    {
        CCCBasePlayerComponent newComponent = CCCPlayerComponentManager.Instance.Create(StaticId);
        return newComponent;
    }

    /// <summary>
    /// Repairs the managed item in regard of the defect state and the current amount of hitpoints.
    /// </summary>
    /// <param name="id">the id of the item which should be repaired</param>
    /// <returns>repairing the item was a success (True) or the item wasn't managed or isn't defect (False)</returns>
    protected override bool _RepairItem(int id, bool _bForce)
    {
        if (!m_AllItems.ContainsKey(id))
        {
            CDralaviaDebug.LogWarning("key is not present in the inventory", CDralaviaLogType.DATABASE);
            return false;
        }

        CCCBasePlayerComponent item = (CCCBasePlayerComponent)m_AllItems[id];
        if (!_bForce && !item.IsDefect())
        {
            string msgDbg = "Item: Id: " + item.Id;
            msgDbg += " StaticId: " + item.StaticId;
            CDralaviaDebug.LogWarning(msgDbg + " is not defect", CDralaviaLogType.DATABASE);
            return false;
        }

        // Each balance must cover its own cost. For example, enough in-game coins but too few
        // premium coins still refuses.
        if (CGameManager.Instance.IngameCoins < m_Component.RepairCostIngame ||
            CGameManager.Instance.PremiumCoins < m_Component.RepairCostPremium)
        {
            return false;
        }

        // New HP is the component's base Hp plus the editor object's AdditionalHP. For example, Hp
        // 100 and AdditionalHP 20 give 120. This requires an editor entry for this id.
        item.CurrentHp = (int)m_Component.Hp + CCCFortressEditorManager.Instance.EditorObjectDict[id].ComponentScript.AdditionalHP;
        // The defect flag is cleared here, but the OK/defect sets are updated only by the caller
        // in RepairItem.
        item.SetDefect(false);
        CGameManager.Instance.IngameCoins -= m_Component.RepairCostIngame;
        CGameManager.Instance.PremiumCoins -= m_Component.RepairCostPremium;

        if (CCCKPIManager.Instance != null)
        {
            CCCKPIManager.Instance.AddRepair(CGameManager.Instance.LocalPlayer, m_ShopItem.GeneralObjectCategory, m_ShopItem.GeneralObjectId, m_Component.RepairCostPremium, m_Component.RepairCostIngame);
        }

        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(CCCGlobals.SoundGuiPaymentRepair, PlayType.DEFAULT_SFX_TYPE);
        }

        CCCMemoryDB.Dirty |= DirtyFlags.INVENTORY_COMPONENTS;
        CCCMemoryDB.Dirty |= DirtyFlags.AUTOSAVE;

        return true;
    }
	#endregion

    /// <summary>
    /// Returns the repair costs in in-game koins.
    /// </summary>
    public override int GetRepairCostsIngame()
    {
        return m_Component.RepairCostIngame;
    }

    /// <summary>
    /// Returns the repair costs in premium koins
    /// </summary>
    public override int GetRepairCostsPremium()
    {
        return m_Component.RepairCostPremium;
    }

	/// <summary>
	/// Returns the managed components name defined by its textID.
	/// </summary>
    public override string GetName()
    {
        return CDralaviaLocaManager.GetInstance().Get(m_Component.TextId);
    }

	/// <summary>
	/// Removes a CCCBasePlayerComponent from CCCPlayerComponentManager.
	/// </summary>
	/// <param name="id">the id of the item that should be removed</param>
    public override void RemoveItem(int id)
    {
        // The local sets are cleared first, then the manager drops the component with the same id.
        base.RemoveItem(id);
        CCCPlayerComponentManager.Instance.Remove(id);
    }
}
