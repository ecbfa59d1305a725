/*
 * Eager singleton over the shared CCCMemoryDB.PlayerBuffs list. New buffs take their ids from
 * CCCMemoryDB.NextId, and every add or remove sets the PLAYER_BUFFS dirty flag, even when nothing
 * matched.
 */
using System.Collections.Generic;

public class CCCPlayerBuffManager
{
    private static CCCPlayerBuffManager m_Instance = new CCCPlayerBuffManager();

    public static CCCPlayerBuffManager Instance
    {
        get { return m_Instance; }
    }

    public int Add(int _StaticId)
    {
        CCCBasePlayerBuff buff = new CCCBasePlayerBuff();
        buff.Id = CCCMemoryDB.NextId(CCCMemoryDB.PlayerBuffs.GetType());
        buff.StaticId = _StaticId;
        CCCMemoryDB.PlayerBuffs.Add(buff);
        CCCMemoryDB.Dirty |= DirtyFlags.PLAYER_BUFFS;
        return buff.Id;
    }

    public CCCBasePlayerBuff GetById(int _Id)
    {
        return CCCMemoryDB.PlayerBuffs.Find(b => b.Id == _Id);
    }

    public List<CCCBasePlayerBuff> GetAll()
    {
        // Callers get the stored list itself, so changes made through it do not set the dirty
        // flag.
        return CCCMemoryDB.PlayerBuffs;
    }

    public void Remove(int _Id)
    {
        CCCMemoryDB.PlayerBuffs.RemoveAll(b => b.Id == _Id);
        CCCMemoryDB.Dirty |= DirtyFlags.PLAYER_BUFFS;
    }
}
