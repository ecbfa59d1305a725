using System;


/// <summary>
/// Fight reward object. Everything what gets rewarded as end of the fight.
/// </summary>
public class CCCBaseFightReward : CCIDeeplyCloneable<CCCBaseFightReward>
{
    /// <summary>
    /// Id of this object.
    /// </summary>
    public int Id
    {
        get;
        set;
    }

    /// <summary>
    /// Type of the reward (i.e. no reward or Vc reward) (see RewardType enum).
    /// </summary>
    public RewardType Type
    {
        get;
        set;
    }

    /// <summary>
    /// Reward value of this fight reward for the experiences.
    /// </summary>
    public float Xp
    {
        get;
        set;
    }

    /// <summary>
    /// Reward value of this fight reward for virtual currency.
    /// </summary>
    public float Vc
    {
        get;
        set;
    }

    /// <summary>
    /// Reward value of this fight reward for real currency.
    /// </summary>
    public float Rc
    {
        get;
        set;
    }

    #region IDeeplyCloneable<CCCBaseFightReward> Members

    /// <summary>
    /// Gets a deep clone of this object.
    /// </summary>
    public CCCBaseFightReward DeepClone ()
    {
        // All members are value types, so copying each one gives a clone that shares no state with
        // this object.
        CCCBaseFightReward clone = new CCCBaseFightReward ();

        clone.Id = Id;
        clone.Type = Type;
        clone.Xp = Xp;
        clone.Vc = Vc;
        clone.Rc = Rc;

        return clone;
    }

    #endregion

    #region - Comparer -

    /// <summary>
    /// Overriden to guarantee the matching of the hash code function to the specialized equals method.
    /// </summary>
    public override int GetHashCode ()
    {
        // The hash is the Id alone, matching Equals, which compares Id only; Type and the reward
        // values are ignored.
        return Id;
    }

    /// <summary>
    /// Specialized equals variant. Two cc base fight rewards are equals if their Id is equal.
    /// </summary>
    public override bool Equals ( object obj )
    {
        return obj is CCCBaseFightReward && obj != null && ( ( CCCBaseFightReward ) obj ).Id == Id;
    }

    /// <summary>
    /// Specialzied equality comparison operator.
    /// </summary>
    public static bool operator == ( CCCBaseFightReward left, CCCBaseFightReward right )
    {
        // When both sides are non-null, only the Ids are compared. Otherwise the result is
        // reference equality, so null == null is true and null against an object is false.
        return ( object ) left != null && ( object ) right != null ? left.Id == right.Id : object.ReferenceEquals ( left, right );
    }

    /// <summary>
    /// Specialzied unequality comparison operator.
    /// </summary>
    public static bool operator != ( CCCBaseFightReward left, CCCBaseFightReward right )
    {
        return ( object ) left != null && ( object ) right != null ? left.Id != right.Id : !object.ReferenceEquals ( left, right );
    }

    #endregion
}
