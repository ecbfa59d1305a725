/*
 * Shop offer with costs, a required level and an availability window. Costs and level sit in a
 * CProtectedIntArray and the start and end times in a CProtectedLongArray. Each of those
 * properties reads or writes one fixed index, and the rest are plain auto-properties. Equality and
 * hashing go by Id alone.
 */
using System;

public class CCCBaseShopItem : CCIDeeplyCloneable<CCCBaseShopItem>
{
    public int Id
    {
        get;
        set;
    }

    public int GeneralObjectId
    {
        get;
        set;
    }

    public GeneralobjectCategory GeneralObjectCategory
    {
        get;
        set;
    }

    public int SubtitleTextId
    {
        get;
        set;
    }

    public int SpecialTextId
    {
        get;
        set;
    }

    /// <summary>
    /// The index constants below pick the slot: VC for IngameCost, RC for PremiumCost and LEVEL for
    /// RequiredLevel.
    /// </summary>
    private CProtectedIntArray m_Values = new CProtectedIntArray(4);
    private CProtectedLongArray m_LongValues = new CProtectedLongArray(4);
    private const int VC = 0;
    private const int RC = 1;
    private const int LEVEL = 2;

    public int IngameCost
    {
        get { return m_Values.GetValue(VC); }
        set { m_Values.SetValue(VC, value); }
    }

    public int PremiumCost
    {
        get { return m_Values.GetValue(RC); }
        set { m_Values.SetValue(RC, value); }
    }

    public int RequiredLevel
    {
        get { return m_Values.GetValue(LEVEL); }
        set { m_Values.SetValue(LEVEL, value); }
    }

    public int Amount
    {
        get;
        set;
    }

    /// <summary>
    /// START and END index m_LongValues for StartTime and EndTime respectively.
    /// </summary>
    private const int START = 0;
    private const int END = 1;

    public Int64 StartTime
    {
        get { return m_LongValues.GetValue(START); }
        set { m_LongValues.SetValue(START, value); }
    }

    public Int64 EndTime
    {
        get { return m_LongValues.GetValue(END); }
        set { m_LongValues.SetValue(END, value); }
    }

    public CCCBaseShopItem()
    {
    }

    /// <summary>
    /// Copies through the property setters, so the clone fills its own protected arrays instead of
    /// sharing the source's arrays.
    /// </summary>
    public CCCBaseShopItem DeepClone()
    {
        return new CCCBaseShopItem()
        {
            Id = Id,
            GeneralObjectId = GeneralObjectId,
            GeneralObjectCategory = GeneralObjectCategory,
            SubtitleTextId = SubtitleTextId,
            SpecialTextId = SpecialTextId,
            IngameCost = IngameCost,
            PremiumCost = PremiumCost,
            RequiredLevel = RequiredLevel,
            Amount = Amount,
            StartTime = StartTime,
            EndTime = EndTime,
        };
    }

    public override int GetHashCode()
    {
        return Id;
    }

    public override bool Equals(object obj)
    {
        return obj is CCCBaseShopItem && obj != null && ((CCCBaseShopItem)obj).Id == Id;
    }

    /// <summary>
    /// Two non-null items compare by Id, two nulls are equal, and null against an instance is not.
    /// ReferenceEquals avoids recursing into this operator.
    /// </summary>
    public static bool operator ==(CCCBaseShopItem left, CCCBaseShopItem right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id == right.Id;
        }
        return object.ReferenceEquals(left, right);
    }

    public static bool operator !=(CCCBaseShopItem left, CCCBaseShopItem right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id != right.Id;
        }
        return !object.ReferenceEquals(left, right);
    }
}
