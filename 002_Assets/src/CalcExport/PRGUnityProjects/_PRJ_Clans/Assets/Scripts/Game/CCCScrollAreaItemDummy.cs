/*
 * A placeholder row that keeps a gap the height of another element. With auto fade on, it shrinks
 * the gap to zero at 4 per second and then removes itself from the scroll list. The gap is made by
 * moving the next list item down by the interpolated height.
 */
using UnityEngine;
using System.Collections.Generic;

class CCCScrollAreaItemDummy : CCCScrollAreaItemBase, IScreenUpdateReceiver
{
	CGuiElement m_Element;
	float m_fFadeValue = 1.0f;
	Vector2 m_vSizeBig;
	Vector2 m_vSizeSmall;
	bool m_bAutoFadeAway;
	CCMonoBehaviour.CCCGuiScrollAreaVertical m_ScollList;

	public override void Init( LinkedListNode<GameObject> _ListNode )
	{
		base.Init( _ListNode );
	}

	/// <summary>
	/// The fade starts at 1, so the next item first sits a full source height below.
	/// </summary>
	public void SetListAndSize(CCMonoBehaviour.CCCGuiScrollAreaVertical _List, CGuiElement _Element, CGuiElement _SizeFrom, bool _bAutoFadeAway)
	{
		m_ScollList = _List;
		m_bAutoFadeAway = _bAutoFadeAway;
		m_Element = _Element;
		m_Element.Size = _SizeFrom.Size;
		m_Element.ScreenUpdateReceiver = this;
		m_vSizeBig = _SizeFrom.Size;
		m_vSizeSmall = _SizeFrom.Size;
		m_vSizeSmall.y = 0.0f;
		OnUpdateAnim(Mathf.Clamp(m_fFadeValue, 0.0f, 1.0f));
	}

	public void ScreenUpdate()
	{
		// Does nothing until SetListAndSize has supplied the element that sends these updates.
		if (m_Element == null)
			return;

		// The removal happens on the update after the fade drops below zero, while the layout
		// itself is clamped at 0.
		if (m_fFadeValue < 0.0f)
		{
			m_ScollList.RemoveElementAndDestroy(gameObject);
		}

		if (m_bAutoFadeAway)
		{
			float fSpeedFactor = CUtils.DeltaTime * 4;
			m_fFadeValue -= fSpeedFactor;
			OnUpdateAnim(Mathf.Clamp(m_fFadeValue, 0.0f, 1.0f));
		}
	}
	
	public void OnUpdateAnim(float _fFadeValue)
	{
		Vector2 vSize;
		
		vSize = Vector2.Lerp(m_vSizeSmall, m_vSizeBig, _fFadeValue);
		
		GameObject objNext = GetNext();
		if (objNext != null)
		{
			objNext.transform.localPosition = new Vector3(0.0f, -vSize.y, 0.0f);
		}
	}
}
