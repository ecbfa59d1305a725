/*
 * Holds one environment entry: an Id, a Type string, Hp, Damage, Mass and SpeedFactor values, and
 * an EffectId. DeepClone copies these seven values into a new instance, and since they are numbers
 * and strings, the clone shares nothing that either side could change. Equals, GetHashCode and the
 * == and != operators compare only Id, so editing a value on a clone leaves it equal to its
 * source.
 */
using System;

public class CCCBaseEnvironment : CCIDeeplyCloneable<CCCBaseEnvironment>
{
	public int Id { get; set; }
	public string Type { get; set; }

	public float Hp { get; set; }
	public float Damage { get; set; }
	public float Mass { get; set; }
	public float SpeedFactor { get; set; }

	public int EffectId { get; set; }

	public CCCBaseEnvironment()
	{
	}

	/*****************************************
	 * Cloning:
	 ****************************************/
	public CCCBaseEnvironment DeepClone()
	{
		return new CCCBaseEnvironment()
		{
			Id = this.Id,
			Type = this.Type,
			Hp = this.Hp,
			Damage = this.Damage,
			Mass = this.Mass,
			SpeedFactor = this.SpeedFactor,
			EffectId = EffectId,
		};
	}

	/*****************************************
	 * Comparing:
	 ****************************************/
	public override int GetHashCode()
	{
		return Id;
	}

	public override bool Equals(object obj)
	{
		return obj is CCCBaseEnvironment && obj != null && ((CCCBaseEnvironment)obj).Id == this.Id;
	}

	public static bool operator ==(CCCBaseEnvironment left, CCCBaseEnvironment right)
	{
		if (!(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null)))
			return left.Id == right.Id;
		else
			return object.ReferenceEquals(left, right);
	}

	public static bool operator !=(CCCBaseEnvironment left, CCCBaseEnvironment right)
	{
		if (!(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null)))
			return !(left.Id == right.Id);
		else
			return !object.ReferenceEquals(left, right);
	}
}
