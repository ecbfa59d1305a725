using System.Collections.Generic;

/// <summary>
/// Holds an anchor point record: a base type, an orientation, a ComponentId, an X and Y offset and
/// a list of AnchorpointType values. DeepClone copies the scalars and passes AttachTypes through
/// DeepCloneHelper.CloneList, not the DeepCloneList used for ammo stages. Equality, hashing and
/// both operators compare Id only, treating two nulls as equal.
/// </summary>
public class CCCBaseAnchorpoint : CCIDeeplyCloneable<CCCBaseAnchorpoint>
{

  public int Id { get; set; }


  public AnchorpointType BaseType { get; set; }


  public AnchorpointOrientation Orientation { get; set; }


  public int ComponentId { get; set; }


  public float OffsetX { get; set; }


  public float OffsetY { get; set; }


  /// <summary>
  /// A public field with no initializer, so it is null on a newly constructed instance until
  /// assigned.
  /// </summary>
  public List<AnchorpointType> AttachTypes;


  public CCCBaseAnchorpoint() { }


  public CCCBaseAnchorpoint DeepClone()
  {
    return new CCCBaseAnchorpoint
    {
      Id = this.Id,
      BaseType = this.BaseType,
      Orientation = this.Orientation,
      ComponentId = this.ComponentId,
      OffsetX = this.OffsetX,
      OffsetY = this.OffsetY,
      AttachTypes = DeepCloneHelper.CloneList<AnchorpointType>(this.AttachTypes)
    };
  }

  public override int GetHashCode()
  {
    return Id;
  }


  public override bool Equals(object obj)
  {
    return (obj is CCCBaseAnchorpoint) && (obj != null) && (((CCCBaseAnchorpoint)obj).Id == this.Id);
  }


  public static bool operator ==(CCCBaseAnchorpoint left, CCCBaseAnchorpoint right)
  {
    if ((object)left != null && (object)right != null) return left.Id == right.Id;
    else return ((object)left == (object)right);
  }


  public static bool operator !=(CCCBaseAnchorpoint left, CCCBaseAnchorpoint right)
  {
    if ((object)left != null && (object)right != null) return left.Id != right.Id;
    else return ((object)left != (object)right);
  }

}
