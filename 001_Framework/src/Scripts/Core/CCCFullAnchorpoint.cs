/// <summary>
/// Groups an anchorpoint with an attached component and that component's anchorpoint, exactly as
/// passed to the constructor, with no checks.
/// </summary>
public class CCCFullAnchorpoint
{
    public CCCBaseAnchorpoint Anchorpoint;
    public CCCFullComponent AttachedComponent;
    public CCCBaseAnchorpoint AttachedAnchorpoint;

    public CCCFullAnchorpoint(CCCBaseAnchorpoint anchorpoint, CCCFullComponent component, CCCBaseAnchorpoint attached)
    {
        Anchorpoint = anchorpoint;
        AttachedComponent = component;
        AttachedAnchorpoint = attached;
    }
}
