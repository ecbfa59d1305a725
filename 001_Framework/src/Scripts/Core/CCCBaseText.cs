/// <summary>
/// Text entry holding an Id, five strings Eng, Fre, Ger, Ita and Spa, and a Comment. DeepClone
/// copies all seven properties, and since they are ints and strings, the clone is independent.
/// Hashing and equality use only Id, so entries with different strings but the same Id count as
/// equal. The operators treat two nulls as equal and null against an instance as unequal; otherwise
/// they compare Id.
/// </summary>
public class CCCBaseText : CCIDeeplyCloneable<CCCBaseText>
{
    public int Id
    {
        get;
        set;
    }

    public string Eng
    {
        get;
        set;
    }

    public string Fre
    {
        get;
        set;
    }

    public string Ger
    {
        get;
        set;
    }

    public string Ita
    {
        get;
        set;
    }

    public string Spa
    {
        get;
        set;
    }

    public string Comment
    {
        get;
        set;
    }

    public CCCBaseText()
    {
    }

    public CCCBaseText DeepClone()
    {
        return new CCCBaseText()
        {
            Id = Id,
            Eng = Eng,
            Fre = Fre,
            Ger = Ger,
            Ita = Ita,
            Spa = Spa,
            Comment = Comment
        };
    }

    public override int GetHashCode()
    {
        return Id;
    }

    public override bool Equals(object obj)
    {
        return obj is CCCBaseText && obj != null && ((CCCBaseText)obj).Id == Id;
    }

    public static bool operator ==(CCCBaseText left, CCCBaseText right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id == right.Id;
        }
        return object.ReferenceEquals(left, right);
    }

    public static bool operator !=(CCCBaseText left, CCCBaseText right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id != right.Id;
        }
        return !object.ReferenceEquals(left, right);
    }
}
