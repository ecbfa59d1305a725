/// <summary>
/// Holds one AI parameter as a key, a growth type, values at level 1 and level 50, and minimum and
/// maximum bounds; DeepClone copies every property, while Equals, GetHashCode and both operators go
/// by Id alone, so records with equal Ids match even when their values differ.
/// </summary>
public class CCCBaseAiParam : CCIDeeplyCloneable<CCCBaseAiParam> 
{
  public int Id { get; set; }


  public CCCAIParam Key { get; set; }


  public CCCAIParamType GrowthType { get; set; }


  public float Level1Value { get; set; }


  public float Level50Value { get; set; }


  public float Minimum { get; set; }


  public float Maximum { get; set; }


  public CCCBaseAiParam() { }


  public CCCBaseAiParam DeepClone()
  {
    return new CCCBaseAiParam()
    {
      Id = this.Id,
      Key = this.Key,
      GrowthType = this.GrowthType,
      Level1Value = this.Level1Value,
      Level50Value = this.Level50Value,
      Minimum = this.Minimum,
      Maximum = this.Maximum
    };
  }

  public override int GetHashCode()
  {
    return Id;
  }


  public override bool Equals(object obj)
  {
    return (obj is CCCBaseAiParam) && (obj != null) && (((CCCBaseAiParam)obj).Id == this.Id);
  }


  public static bool operator ==(CCCBaseAiParam left, CCCBaseAiParam right)
  {
    // The casts to object keep this operator from calling itself; when either side is null, the
    // result is true only if both are null.
    if ((object)left != null && (object)right != null) return left.Id == right.Id;
    else return ((object)left == (object)right);
  }


  public static bool operator !=(CCCBaseAiParam left, CCCBaseAiParam right)
  {
    if ((object)left != null && (object)right != null) return left.Id != right.Id;
    else return ((object)left != (object)right);
  }

}
