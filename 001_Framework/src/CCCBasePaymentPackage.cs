/// <summary>
/// Payment package object.
/// </summary>
public class CCCBasePaymentPackage : CCIDeeplyCloneable<CCCBasePaymentPackage>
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
    /// Name of the GameObject in the game.
    /// </summary>
    public string GameObjectName
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the amount of premium coins provided by this package.
    /// </summary>
    public int PremiumCoins
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the value (amount of cash) of this package.
    /// </summary>
    public float CashValue
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the status of this reward package.
    /// </summary>
    public PaymentStatus Status
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the language text id of the name.
    /// </summary>
    public int TextId
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the id of the language text description.
    /// </summary>
    public int SubtitleTextId
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the id of the special text if this package is a special package.
    /// </summary>
    public int SpecialTextId
    {
        get;
        set;
    }

    #region IDeeplyCloneable<CCCBasePaymentPackage> Members

    /// <summary>
    /// Gets a deep clone of this object.
    /// </summary>
    public CCCBasePaymentPackage DeepClone ()
    {
        CCCBasePaymentPackage clone = new CCCBasePaymentPackage ();

        // Every member is a value type or a string. Strings cannot be changed, so sharing
        // GameObjectName does not tie the clone to this object.
        clone.Id = Id;
        clone.GameObjectName = GameObjectName;
        clone.PremiumCoins = PremiumCoins;
        clone.CashValue = CashValue;
        clone.Status = Status;
        clone.TextId = TextId;
        clone.SubtitleTextId = SubtitleTextId;
        clone.SpecialTextId = SpecialTextId;

        return clone;
    }

    #endregion

    #region - Comparer -

    /// <summary>
    /// Overriden to guarantee the matching of the hash code function to the specialized equals method.
    /// </summary>
    public override int GetHashCode ()
    {
        // The hash is the Id alone, matching Equals; the name, coins, cash value, status and text
        // ids play no part.
        return Id;
    }

    /// <summary>
    /// Specialized equals variant. Two cc base payment packages are equals if their Id is equal.
    /// </summary>
    public override bool Equals ( object obj )
    {
        // Two packages with the same Id are equal even if every other value differs.
        return obj is CCCBasePaymentPackage && obj != null && ( ( CCCBasePaymentPackage ) obj ).Id == Id;
    }

    /// <summary>
    /// Specialzied equality comparison operator.
    /// </summary>
    public static bool operator == ( CCCBasePaymentPackage left, CCCBasePaymentPackage right )
    {
        // When both sides are non-null, the Ids decide. Otherwise this is reference equality, so
        // two nulls are equal and null never equals a package.
        return ( object ) left != null && ( object ) right != null ? left.Id == right.Id : object.ReferenceEquals ( left, right );
    }

    /// <summary>
    /// Specialzied unequality comparison operator.
    /// </summary>
    public static bool operator != ( CCCBasePaymentPackage left, CCCBasePaymentPackage right )
    {
        // This gives the exact negation of == for every pair, nulls included.
        return ( object ) left != null && ( object ) right != null ? left.Id != right.Id : !object.ReferenceEquals ( left, right );
    }

    #endregion
}
