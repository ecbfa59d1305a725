using System;

// Fesgelegt in CEditorAttributes liegen die Custom Inspektoren (SingeltonsEditor, SkeletonEditor ...)
// Wenn es das Attribute gibt ist die Klasse ein Custom Manager
/// <summary>
/// Dralavia custom manager editor.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false,Inherited=false)]
public class dralaviaCustomManagerEditorAttributes : Attribute
{
	private Type m_IsEditorFor;
	
	/// <summary>
	/// isEditorFor is the type this custom manager editor serves. The property can replace it
	/// later.
	/// </summary>
	public dralaviaCustomManagerEditorAttributes(Type isEditorFor)
	{
		m_IsEditorFor = isEditorFor;
	}
	
	public Type IsEditorFor
	{
		get
		{
			return m_IsEditorFor;
		}
		
		set
		{
			m_IsEditorFor = value;
		}
	}
}
