/// <summary>
/// Holds a buff record with a TextId, a GameObjectName and a Faction; DeepClone copies all four
/// properties, the string by reference, which is harmless because strings are immutable, and
/// Equals, GetHashCode and both operators look only at Id, with two nulls equal and one null
/// unequal.
/// </summary>
public class CCCBaseBuff : CCIDeeplyCloneable<CCCBaseBuff>
{

  public int Id { get; set; }


  public int TextId { get; set; }


  public string GameObjectName { get; set; }


  public Faction Faction { get; set; }


  public CCCBaseBuff() { }


  public CCCBaseBuff DeepClone()
  {
    return new CCCBaseBuff
    {
      Id = this.Id,
      GameObjectName = this.GameObjectName,
      TextId = this.TextId,
      Faction = this.Faction
    };
  }

  public override int GetHashCode()
  {
    return Id;
  }


  public override bool Equals(object obj)
  {
    return (obj is CCCBaseBuff) && (obj != null) && (((CCCBaseBuff)obj).Id == this.Id);
  }


  public static bool operator ==(CCCBaseBuff left, CCCBaseBuff right)
  {
    if ((object)left != null && (object)right != null) return left.Id == right.Id;
    else return ((object)left == (object)right);
  }


  public static bool operator !=(CCCBaseBuff left, CCCBaseBuff right)
  {
    if ((object)left != null && (object)right != null) return left.Id != right.Id;
    else return ((object)left != (object)right);
  }
}
