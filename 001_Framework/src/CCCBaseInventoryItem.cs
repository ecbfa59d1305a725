using System;
using System.IO;


/// <summary>
/// Abstract base class of a CCC inventory item.
/// </summary>
public abstract class CCCBaseInventoryItem
{
    #region - JITTING BUGFIX -

    /// <summary>
    /// Reference to the next magic number.
    /// </summary>
    private static int s_NextMagic;

    /// <summary>
    /// The magic number of this item.
    /// </summary>
    private int m_Magic;

    /// <summary>
    /// Constructor.
    /// </summary>
    public CCCBaseInventoryItem ()
    {
        // generate the constant
        m_Magic = s_NextMagic++;
    }

    #endregion

    /// <summary>
    /// Id of this object.
    /// </summary>
    public int Id;

    /// <summary>
    /// Static id of this object.
    /// </summary>
    public int StaticId;

    /// <summary>
    /// Generalobject Category of this object.
    /// </summary>
    public GeneralobjectCategory GeneralobjectCategory;

    #region - DEFECT -

    /// <summary>
    /// Gets if this item is marked as defect for the client.
    /// </summary>
    public virtual bool IsDefect ()
    {
        // The base item is never defect. Subclasses that support the flag must override both this
        // and SetDefect.
        return false;
    }

    /// <summary>
    /// Sets this item as a defect item during the shop rush event.
    /// </summary>
    public virtual void SetDefect ( bool _bDefect )
    {
        // The base implementation stores nothing and only logs a warning, so IsDefect still
        // returns false afterwards.
        CDralaviaDebug.LogWarning ( "Try to flag CCCBaseInventoryItem as defect! Should not happen" );
    }

    #endregion

    /// <summary>
    /// Read this object from the binary stream.
    /// </summary>
    public virtual void ReadFromStream ( MemoryStream ms )
    {
        // Only Id and StaticId cross the stream. GeneralobjectCategory is not read, yet it takes
        // part in Equals.
        Id = CUtils.ReadFromStreamInt ( ms );
        StaticId = CUtils.ReadFromStreamInt ( ms );
    }

    /// <summary>
    /// Write this object to the specified stream.
    /// </summary>
    public virtual void WriteToStream ( MemoryStream ms )
    {
        CUtils.WriteToStream ( ms, Id );
        CUtils.WriteToStream ( ms, StaticId );
    }

    #region - Comparer -

    /// <summary>
    /// Overriden to guarantee the mating of the hash function to the specialized equals method.
    /// </summary>
    public override int GetHashCode ()
    {
        return Id ^ StaticId;
    }

    /// <summary>
    /// Specialized equals variant.
    /// </summary>
    public override bool Equals ( object obj )
    {
        if ( obj is CCCBaseInventoryItem && obj != null )
        {
            CCCBaseInventoryItem inventoryItem = ( CCCBaseInventoryItem ) obj;

            // StaticId is not compared. Items match on Id and GeneralobjectCategory, whatever
            // their concrete type.
            return inventoryItem.Id == Id && inventoryItem.GeneralobjectCategory == GeneralobjectCategory;
        }

        return false;
    }

    /// <summary>
    /// Specialized equality comparison operator.
    /// </summary>
    public static bool operator == ( CCCBaseInventoryItem left, CCCBaseInventoryItem right )
    {
        if ( ( object ) left != null && ( object ) right != null )
        {
            // Equals is virtual, so an override in a subclass also changes the result of == and
            // !=.
            return left.Equals ( right );
        }

        // This is reached when either side is null, and it gives true only when both are null.
        return object.ReferenceEquals ( left, right );
    }

    /// <summary>
    /// Specialized unequality comparison operator.
    /// </summary>
    public static bool operator != ( CCCBaseInventoryItem left, CCCBaseInventoryItem right )
    {
        if ( ( object ) left != null && ( object ) right != null )
        {
            return !left.Equals ( right );
        }

        return !object.ReferenceEquals ( left, right );
    }

    #endregion
}
