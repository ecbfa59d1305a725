using System.Collections.Generic;

public class CCCInventoryBuffCollection : CCCInventoryCollection
{
	protected CCCBaseBuff m_Buff;
	
	/// <summary>
	/// Constructor of the CCCInventoryBuffCollection class. Initializes the m_Buff member.
	/// </summary>
	/// <param name="buff">the buff that is managed</param>
	public CCCInventoryBuffCollection(CCCBaseBuff buff) : base(buff.Id, GeneralobjectCategory.BUFF, buff.GameObjectName, Faction.NONE)
	{
        m_Buff = buff;
    }
	
	/// <summary>
	/// Returns the buff that is managed.
	/// </summary>
    public CCCBaseBuff Buff { get { return m_Buff; } }
	
	/// <summary>
	/// Creates a new CCCBasePlayerBuff using the CCCPlayerBuffManager.
	/// </summary>
    protected override CCCBaseInventoryItem _CreateNewItem()
    {
        // Add returns the new id, and the item is then fetched from the manager by that id.
        int ret = CCCPlayerBuffManager.Instance.Add(m_StaticId);
        return CCCPlayerBuffManager.Instance.GetById(ret);
    }
	
	/// <summary>
	/// Returns the managed buffs name defined by its textID.
	/// </summary>
    public override string GetName()
    {
        return CDralaviaLocaManager.GetInstance().Get(m_Buff.TextId);
    }
	
	/// <summary>
	/// Removes a CCCBasePlayerBuff from CCCPlayerBuffManager.
	/// </summary>
	/// <param name="id">the id of the item that should be removed</param>
    public override void RemoveItem(int id)
    {
        // The local sets are cleared first, then the manager drops the buff with the same id.
        base.RemoveItem(id);
        CCCPlayerBuffManager.Instance.Remove(id);
    }
}
