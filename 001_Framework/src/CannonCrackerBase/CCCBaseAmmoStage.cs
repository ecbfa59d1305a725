/// <summary>
/// One stage's damage, mass and speed factor; with no Equals override, two stages compare by
/// reference, and DeepClone copies all four properties into a new instance.
/// </summary>
public class CCCBaseAmmoStage : CCIDeeplyCloneable<CCCBaseAmmoStage>
{

  public int Stage { get; set; }


  public float Damage { get; set; }


  public float Mass { get; set; }


  public float SpeedFactor { get; set; }


  public CCCBaseAmmoStage() { }


  public CCCBaseAmmoStage DeepClone()
  {
    return new CCCBaseAmmoStage
    {
      Stage = this.Stage,
      Damage = this.Damage,
      Mass = this.Mass,
      SpeedFactor = this.SpeedFactor
    };
  }
}
