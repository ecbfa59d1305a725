/// <summary>
/// Static fortress layout record made of an Id, a text id and a Components byte array. DeepClone
/// copies the three properties into a new instance. Hashing and equality use only Id, so
/// configurations with the same Id count as equal whatever their components. The == and !=
/// operators treat two nulls as equal and null against an instance as unequal; otherwise they
/// compare Id.
/// </summary>
public class CCCBaseStaticFortressConfiguration : CCIDeeplyCloneable<CCCBaseStaticFortressConfiguration>
{
    public int Id
    {
        get;
        set;
    }

    public int TextId
    {
        get;
        set;
    }

    public byte[] Components
    {
        get;
        set;
    }

    public CCCBaseStaticFortressConfiguration()
    {
    }

    public CCCBaseStaticFortressConfiguration DeepClone()
    {
        return new CCCBaseStaticFortressConfiguration()
        {
            Id = Id,
            TextId = TextId,
            Components = Components
        };
    }

    public override int GetHashCode()
    {
        return Id;
    }

    public override bool Equals(object obj)
    {
        return obj is CCCBaseStaticFortressConfiguration && obj != null && ((CCCBaseStaticFortressConfiguration)obj).Id == Id;
    }

    public static bool operator ==(CCCBaseStaticFortressConfiguration left, CCCBaseStaticFortressConfiguration right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id == right.Id;
        }
        return object.ReferenceEquals(left, right);
    }

    public static bool operator !=(CCCBaseStaticFortressConfiguration left, CCCBaseStaticFortressConfiguration right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id != right.Id;
        }
        return !object.ReferenceEquals(left, right);
    }
}
