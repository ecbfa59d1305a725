/// <summary>
/// Pairs an editor object with an anchor point. Equals accepts only exact SnapAnchorPoint
/// instances, not subclasses, and only when both Object and Anchorpoint compare equal with ==.
/// </summary>
public class SnapAnchorPoint
{
	public CCCFortressEditorObject Object;
	public CCCFullAnchorpoint Anchorpoint;

	public SnapAnchorPoint(CCCFortressEditorObject _Object, CCCFullAnchorpoint _Anchorpoint)
	{
		Object = _Object;
		Anchorpoint = _Anchorpoint;
	}

	public override bool Equals(object obj)
	{ 
		if (obj == null || obj.GetType() != typeof(SnapAnchorPoint))
		{
			return false;
		}
		else if(Object == (obj as SnapAnchorPoint).Object && Anchorpoint == (obj as SnapAnchorPoint).Anchorpoint)
		{
			return true;
		}

		return false;
	}
};
