using System.Collections.Generic;

/// <summary>
/// Describes one ammunition record, with per-stage values in AmmoStages next to its default damage,
/// mass and speed factor. DeepClone builds a new instance, copying the scalar and string properties
/// directly and passing the stage list through DeepCloneHelper.DeepCloneList. Identity is the Id:
/// Equals, GetHashCode and the == and != operators ignore every other member.
/// </summary>
public class CCCBaseAmmo : CCIDeeplyCloneable<CCCBaseAmmo>
{

  public int Id { get; set; }


  public int TextId { get; set; }


  public string GameObjectName { get; set; }


  public Faction Faction { get; set; }


  /// <summary>
  /// Unlike the other members this is a public field with no initializer, and the constructor is
  /// empty, so it is null on a new instance until something assigns it.
  /// </summary>
  public List<CCCBaseAmmoStage> AmmoStages;


  public AmmoCategory AmmoCategory { get; set; }


  public float DefaultDamage { get; set; }


  public float DefaultMass { get; set; }


  public int EffectId { get; set; }


  public float DefaultSpeedFactor { get; set; }


  public CCCBaseAmmo() { }


  public CCCBaseAmmo DeepClone()
  {
    return new CCCBaseAmmo
    {
      Id = this.Id,
      TextId = this.TextId,
      GameObjectName = this.GameObjectName,
      Faction = this.Faction,
      AmmoCategory = this.AmmoCategory,
      DefaultDamage = this.DefaultDamage,
      DefaultMass = this.DefaultMass,
      EffectId = this.EffectId,
      DefaultSpeedFactor = this.DefaultSpeedFactor,
      AmmoStages = DeepCloneHelper.DeepCloneList<CCCBaseAmmoStage>(this.AmmoStages)
    };
  }

  public override int GetHashCode()
  {
    return Id;
  }


  public override bool Equals(object obj)
  {
    return (obj is CCCBaseAmmo) && (obj != null) && (((CCCBaseAmmo)obj).Id == this.Id);
  }


  public static bool operator ==(CCCBaseAmmo left, CCCBaseAmmo right)
  {
    if ((object)left != null && (object)right != null) return left.Id == right.Id;
    else return ((object)left == (object)right);
  }


  public static bool operator !=(CCCBaseAmmo left, CCCBaseAmmo right)
  {
    if ((object)left != null && (object)right != null) return left.Id != right.Id;
    else return ((object)left != (object)right);
  }
}
