/*
 * Eager singleton over CCCMemoryDB.PlayerComponents that creates, removes and looks up stored
 * components. It builds full components from them through
 * CCCFortressConfigurationManager.CreateFullComponent. Create and Remove set the PLAYER_COMPONENTS
 * dirty flag; the lookups only read.
 */
using System.Collections.Generic;

public class CCCPlayerComponentManager
{
    private static CCCPlayerComponentManager m_Instance = new CCCPlayerComponentManager();

    public static CCCPlayerComponentManager Instance
    {
        get { return m_Instance; }
    }

    public CCCBasePlayerComponent Create(int _StaticId)
    {
        CCCBasePlayerComponent component = new CCCBasePlayerComponent();
        component.Id = CCCMemoryDB.NextId(CCCMemoryDB.PlayerComponents.GetType());
        component.StaticId = _StaticId;
        // A new component starts at the static definition's Hp, cast to int.
        component.CurrentHp = (int)CCCEditableComponent.Manager.GetById(_StaticId).Base.Hp;
        CCCMemoryDB.PlayerComponents.Add(component);
        CCCMemoryDB.Dirty |= DirtyFlags.PLAYER_COMPONENTS;
        return component;
    }

    public void Remove(int _Id)
    {
        CCCMemoryDB.PlayerComponents.RemoveAll(c => c.Id == _Id);
        CCCMemoryDB.Dirty |= DirtyFlags.PLAYER_COMPONENTS;
    }

    public List<CCCBasePlayerComponent> GetByComponentId(int _StaticId)
    {
        return CCCMemoryDB.PlayerComponents.FindAll(c => c.StaticId == _StaticId);
    }

    public CCCFullComponent GetFullComponentLocalPlayerComponents(int _Id)
    {
        CCCBasePlayerComponent component = CCCMemoryDB.PlayerComponents.Find(c => c.Id == _Id);
        return component == null ? null : CCCFortressConfigurationManager.Instance.CreateFullComponent(component.StaticId, component);
    }

    public List<CCCFullComponent> GetPlayerInventory()
    {
        // Each call builds fresh full components with all anchor points unattached, one per stored
        // component in list order.
        return CCCMemoryDB.PlayerComponents.ConvertAll(c => CCCFortressConfigurationManager.Instance.CreateFullComponent(c.StaticId, c));
    }
}
