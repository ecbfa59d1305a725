/*
 * Player-owned component item with current HP, a defect flag and four shield-category unlock flags
 * keyed by AmmoCategory codes 1 to 4. Reading and writing append these after the base item data in
 * one fixed order.
 */
using System.IO;
using System.Collections.Generic;

public class CCCBasePlayerComponent : CCCBaseInventoryItem
{
    public int CurrentHp;
    bool Defect;
    /// <summary>
    /// Keys are created only in the constructor. Looking up an AmmoCategory whose int value is not
    /// 1, 2, 3 or 4 throws KeyNotFoundException.
    /// </summary>
    public Dictionary<int, bool> UnlockedShieldCategories;

    public CCCBasePlayerComponent()
    {
        this.GeneralobjectCategory = GeneralobjectCategory.Component;
        UnlockedShieldCategories = new Dictionary<int, bool>();
        UnlockedShieldCategories.Add(1, false);
        UnlockedShieldCategories.Add(2, false);
        UnlockedShieldCategories.Add(4, false);
        UnlockedShieldCategories.Add(3, false);
    }

    public override bool IsDefect()
    {
        return Defect;
    }

    public override void SetDefect(bool _bDefect)
    {
        Defect = _bDefect;
    }

    public bool IsUnlockedShieldCategory(AmmoCategory _ShieldCategory)
    {
        return UnlockedShieldCategories[(int)_ShieldCategory];
    }

    /// <summary>
    /// Returns true only when a category changes from locked to unlocked; unlocking it again
    /// returns false.
    /// </summary>
    public bool UnlockShieldCategory(AmmoCategory _ShieldCategory)
    {
        if (!UnlockedShieldCategories[(int)_ShieldCategory])
        {
            UnlockedShieldCategories[(int)_ShieldCategory] = true;
            return true;
        }
        return false;
    }

    public override void ReadFromStream(MemoryStream ms)
   {
       base.ReadFromStream(ms);
        CurrentHp = CUtils.ReadFromStreamInt(ms);

        Defect = CUtils.ReadFromStreamBool(ms);
        // Keys are read in the order 1, 2, 4, 3, and WriteToStream mirrors this; both must change
        // together.
        UnlockedShieldCategories[1] = CUtils.ReadFromStreamBool(ms);
        UnlockedShieldCategories[2] = CUtils.ReadFromStreamBool(ms);
        UnlockedShieldCategories[4] = CUtils.ReadFromStreamBool(ms);
        UnlockedShieldCategories[3] = CUtils.ReadFromStreamBool(ms);
   }

   public override void WriteToStream(MemoryStream ms)
    {
        base.WriteToStream(ms);
        CUtils.WriteToStream(ms, CurrentHp);

        CUtils.WriteToStream(ms, Defect);
        CUtils.WriteToStream(ms, UnlockedShieldCategories[1]);
        CUtils.WriteToStream(ms, UnlockedShieldCategories[2]);
        CUtils.WriteToStream(ms, UnlockedShieldCategories[4]);
        CUtils.WriteToStream(ms, UnlockedShieldCategories[3]);
    }
}
