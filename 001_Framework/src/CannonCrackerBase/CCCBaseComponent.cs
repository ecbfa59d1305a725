/// <summary>
/// Holds one component record: category and faction, level requirement, repair costs, stage
/// numbers, hit points, weapon and ammo settings, angle and power change speeds, flags and several
/// integer ids. DeepClone copies every declared property into a new instance, and since none is a
/// list, no helper is needed. Identity rests on Id alone.
/// </summary>
public class CCCBaseComponent : CCIDeeplyCloneable<CCCBaseComponent>
{

  public int Id { get; set; }


  public int TextId { get; set; }


  public string GameObjectName { get; set; }


  public Faction Faction { get; set; }


  public ComponentCategory Category { get; set; }


  public int RequiredLevel { get; set; }


  public int RepairCostIngame { get; set; }


  public int RepairCostPremium { get; set; }


  public int StageDef { get; set; }


  public int StageOff { get; set; }


  public float Hp { get; set; }


  public int NextLevelDefId { get; set; }


  public int NextLevelOffId { get; set; }


  public int NextLevelLinearId { get; set; }


  public int BestId { get; set; }


  public WeaponCategory WeaponCategory { get; set; }


  public AmmoCategory AmmoCategory { get; set; }


  public float Reloadtime { get; set; }


  public float Maxangle { get; set; }


  public float Minangle { get; set; }


  public float AngleChangeSpeed { get; set; }


  public float PowerChangeSpeed { get; set; }


  public int StandardAmmoId { get; set; }


  public int BoostedAmmoId { get; set; }


  public VanityItemCategory VanityitemCategory { get; set; }


  public ComponentFlags Flags { get; set; }


  public int CoinsPerShot { get; set; }


  public CCCBaseComponent() { }


  /// <summary>
  /// Each property is listed by hand; one added to the class but left out here will hold its
  /// default value in every clone, such as 0 for an int.
  /// </summary>
  public CCCBaseComponent DeepClone()
  {
    return new CCCBaseComponent
    {
      Id = this.Id,
      TextId = this.TextId,
      GameObjectName = this.GameObjectName,
      Faction = this.Faction,
      Category = this.Category,
      RequiredLevel = this.RequiredLevel,
      RepairCostIngame = this.RepairCostIngame,
      RepairCostPremium = this.RepairCostPremium,
      StageDef = this.StageDef,
      StageOff = this.StageOff,
      Hp = this.Hp,
      NextLevelDefId = this.NextLevelDefId,
      NextLevelOffId = this.NextLevelOffId,
      NextLevelLinearId = this.NextLevelLinearId,
      BestId = this.BestId,
      WeaponCategory = this.WeaponCategory,
      AmmoCategory = this.AmmoCategory,
      Reloadtime = this.Reloadtime,
      Maxangle = this.Maxangle,
      Minangle = this.Minangle,
      AngleChangeSpeed = this.AngleChangeSpeed,
      PowerChangeSpeed = this.PowerChangeSpeed,
      StandardAmmoId = this.StandardAmmoId,
      BoostedAmmoId = this.BoostedAmmoId,
      VanityitemCategory = this.VanityitemCategory,
      Flags = this.Flags,
      CoinsPerShot = this.CoinsPerShot,
    };
  }

  /// <summary>
  /// For an int, GetHashCode returns the value itself, so this matches the other records that
  /// return Id directly, and it stays consistent with Equals, which compares Id.
  /// </summary>
  public override int GetHashCode()
  {
    return Id.GetHashCode();
  }


  /// <summary>
  /// A component with the same Id but different stats counts as equal, so a HashSet or Dictionary
  /// keyed on components keeps only one of them.
  /// </summary>
  public override bool Equals(object obj)
  {
    return (obj is CCCBaseComponent) && (obj != null) && (((CCCBaseComponent)obj).Id == this.Id);
  }


  public static bool operator ==(CCCBaseComponent left, CCCBaseComponent right)
  {
    if ((object)left != null && (object)right != null) return left.Id == right.Id;
    else return ((object)left == (object)right);
  }


  /// <summary>
  /// Mirrors ==: with both sides non-null it compares Ids, otherwise references, so exactly one
  /// null gives true.
  /// </summary>
  public static bool operator !=(CCCBaseComponent left, CCCBaseComponent right)
  {
    if ((object)left != null && (object)right != null) return left.Id != right.Id;
    else return ((object)left != (object)right);
  }

}
