/*
 * Scene definition record marked obsolete, with member-wise cloning and identity defined only by
 * Id.
 */
using System;

[System.Obsolete]
public class CCCBaseScene : CCIDeeplyCloneable<CCCBaseScene>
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

    public string GameObjectName
    {
        get;
        set;
    }

    public string SpriteName
    {
        get;
        set;
    }

    public float AirDensity
    {
        get;
        set;
    }

    public float Gravity
    {
        get;
        set;
    }

    public int NumScenarios
    {
        get;
        set;
    }

    public Faction Faction
    {
        get;
        set;
    }

    public float WindDefaultMax
    {
        get;
        set;
    }

    public float WindDefaultTimer
    {
        get;
        set;
    }

    public CCCBaseScene()
    {
    }

    /// <summary>
    /// Every property is a value type or string, so this member-wise copy gives an independent
    /// clone.
    /// </summary>
    public CCCBaseScene DeepClone()
    {
        return new CCCBaseScene()
        {
            Id = Id,
            TextId = TextId,
            GameObjectName = GameObjectName,
            SpriteName = SpriteName,
            AirDensity = AirDensity,
            Gravity = Gravity,
            NumScenarios = NumScenarios,
            Faction = Faction,
            WindDefaultMax = WindDefaultMax,
            WindDefaultTimer = WindDefaultTimer
        };
    }

    /// <summary>
    /// Hash and equality both use only Id. Two scenes with the same Id but different settings
    /// therefore count as equal in dictionaries and sets.
    /// </summary>
    public override int GetHashCode()
    {
        return Id;
    }

    public override bool Equals(object obj)
    {
        // The is test already fails for null, so a null argument returns false.
        return obj is CCCBaseScene && obj != null && ((CCCBaseScene)obj).Id == Id;
    }

    /// <summary>
    /// Two non-null scenes compare by Id, two nulls are equal, and null against non-null is not.
    /// ReferenceEquals avoids recursing into this operator.
    /// </summary>
    public static bool operator ==(CCCBaseScene left, CCCBaseScene right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id == right.Id;
        }
        return object.ReferenceEquals(left, right);
    }

    public static bool operator !=(CCCBaseScene left, CCCBaseScene right)
    {
        if (!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id != right.Id;
        }
        return !object.ReferenceEquals(left, right);
    }
}
