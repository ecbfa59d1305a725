/*
 * Draggable buff item in the fortress editor. StartDragAndDrop lifts it out of its buff slot onto
 * the standalone parent and marks it selected. Update then makes it follow the mouse each frame,
 * and releasing the click drops it through StopDragAndDrop.
 */
using UnityEngine;

public class CCCFortressEditorBuff : CCCFortressEditorBase
{
	private bool m_selected = false;
	private bool Selected
	{
		get{return m_selected;}
		set
		{ 
			m_selected = value; 
			if(value)
			{
				Vector3 tmpPos = transform.position;
				// Selecting pins depth to z = 1, and Update keeps that depth while dragging.
				tmpPos.z = 1.0f;
				transform.position = tmpPos;
			}
		}
	}
	
	private CCCBuff m_Buff;
	
	public CCCBuff Buff
	{
		get{return m_Buff;}
		set{m_Buff = value;}
	}
	
	public Camera m_Camera;

	private void Update()
	{	
		if(m_selected)
		{
			Vector3 tmpPos = CUnityUtils.GetMousePosInWorldspace(m_Camera);
			tmpPos.z = transform.position.z;	
			// While held, the position is the mouse point plus the manager's shared drag offset.
			transform.position = tmpPos + CCCFortressEditorManager.Instance.OffsetDragNDrop ;

			if(!CInputManager.Instance.InputClick)
			{
				StopDragAndDrop();
				// On release the offset is dropped, so the item lands exactly on the mouse point.
				transform.position = tmpPos;
			}
		}
	}
	
	public bool HitTest(Vector3 _clickPosition)
	{
		return CUnityUtils.HitTest(transform,_clickPosition, "ChildComponents" ,m_Camera);
	}
	
	public void StartDragAndDrop()
	{
		Selected = true;
		CCCFortressEditorManager.Instance.RemoveEditorBuffFromBuffSlot(this);
		transform.parent = CCCFortressEditorManager.Instance.StandaloneParentObject.transform;
		if(CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Play(CCCGlobals.SoundGuiPickItem, PlayType.SFX);
		}
	}
	public void StopDragAndDrop()
	{
		Selected = false;
		if(CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Play(CCCGlobals.SoundGuiPlaceItem, PlayType.SFX);
		}
	}
}
