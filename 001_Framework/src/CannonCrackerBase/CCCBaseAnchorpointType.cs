/// <summary>
/// Wraps a single AnchorpointType value; DeepClone copies it, and equality stays by reference.
/// </summary>
public class CCCBaseAnchorpointType : CCIDeeplyCloneable<CCCBaseAnchorpointType>
{

  public AnchorpointType Type { get; set; }


  public CCCBaseAnchorpointType() { }


  public CCCBaseAnchorpointType DeepClone()
  {
    return new CCCBaseAnchorpointType
    {
      Type = this.Type
    };
  }
}
