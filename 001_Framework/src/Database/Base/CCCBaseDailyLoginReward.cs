/*
 * Holds one daily login reward record and can copy it field by field. Equality, hashing and the ==
 * and != operators all compare only Id, so two records with the same Id but different amounts
 * count as equal.
 */
using System;

public class CCCBaseDailyLoginReward : CCIDeeplyCloneable<CCCBaseDailyLoginReward>
{
    public CCCBaseDailyLoginReward()
    {
    }

    public int Id { get; set; }

    public int NumberOfDays { get; set; }

    public int Vc { get; set; }

    public int Rc { get; set; }

    public GeneralobjectCategory GeneralobjectCategory { get; set; }

    public int GeneralobjectId { get; set; }

    public int GeneralobjectAmount { get; set; }

    /// <summary>
    /// Builds a new instance and copies each of the seven properties into it.
    /// </summary>
    public CCCBaseDailyLoginReward DeepClone()
    {
        return new CCCBaseDailyLoginReward
        {
            Id = this.Id,
            NumberOfDays = this.NumberOfDays,
            Vc = this.Vc,
            Rc = this.Rc,
            GeneralobjectCategory = this.GeneralobjectCategory,
            GeneralobjectId = this.GeneralobjectId,
            GeneralobjectAmount = this.GeneralobjectAmount
        };
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public override bool Equals(Object obj)
    {
        // A null argument fails the is test, so Equals(null) returns false.
        return obj is CCCBaseDailyLoginReward && (obj != null && ((CCCBaseDailyLoginReward)obj).Id.Equals(this.Id));
    }

    public static bool operator ==(CCCBaseDailyLoginReward left, CCCBaseDailyLoginReward right)
    {
        // Compares Id only when both sides are non-null. Otherwise the result is true only if both
        // are null, so null == record is false.
        if(!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id == right.Id;
        }

        return object.ReferenceEquals(left, right);
    }

    public static bool operator !=(CCCBaseDailyLoginReward left, CCCBaseDailyLoginReward right)
    {
        // Mirrors ==, so for any pair exactly one of the two operators is true.
        if(!object.ReferenceEquals(left, null) && !object.ReferenceEquals(right, null))
        {
            return left.Id != right.Id;
        }

        return !object.ReferenceEquals(left, right);
    }
}
