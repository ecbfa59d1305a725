/*
 * Shop item GUI element that tells a tap from a drag inside its enclosing scroll area. A press
 * arms WAIT_FOR_DRAG. ScreenUpdate then starts the drag while the button stays pressed and the
 * mouse check and tutorial allow it, marking the scroll area as held by this item. The drag ends
 * once Fire1 is released. Subclasses react through the empty hooks.
 */
using UnityEngine;

namespace CCMonoBehaviour
{
	[dralaviaCreateWrapper]
	public class CCCShopItemBase : CGuiElement
	{
		private CCCGuiScrollArea m_ParentScrollArea;

		public float m_fTimeDragBegin = 0.3f;

		private CCCShopItemBase.DragInfo m_DragInfo = new CCCShopItemBase.DragInfo();

		protected Vector3 m_vButtonDownPos;

		/// <summary>
		/// Walks up the parents to the first CCCGuiScrollArea and caches it; while none is found,
		/// the cache stays null and the search repeats on each access.
		/// </summary>
		private CCCGuiScrollArea ParentScrollArea
		{
			get
			{
				if (this.m_ParentScrollArea == null && base.gameObject.transform.parent != null)
				{
					GameObject gameObject = base.gameObject.transform.parent.gameObject;
					while (gameObject != null)
					{
						this.m_ParentScrollArea = gameObject.GetComponent<CCCGuiScrollArea>();
						if (this.m_ParentScrollArea != null)
						{
							break;
						}
						if (gameObject.transform.parent == null)
						{
							gameObject = null;
						}
						else
						{
							gameObject = gameObject.transform.parent.gameObject;
						}
					}
				}
				return this.m_ParentScrollArea;
			}
		}

		public override void Start()
		{
			base.Start();
			if (this.ParentScrollArea == null)
			{
				CDralaviaDebug.LogError("CCCShopItemBase: ParentScrollArea null", (CDralaviaLogType)4);
			}
		}

		public override void ScreenUpdate()
		{
			base.ScreenUpdate();
			if (!base.IsVisible() || !base.Enabled)
			{
				return;
			}
			// With the default CheckMousePos, the drag begins on the first visible frame after the
			// press, unless the tutorial blocks it.
			if (this.m_DragInfo.m_eDragState == CCCShopItemBase.DragState.WAIT_FOR_DRAG)
			{
				if (this.m_DragInfo.m_Button.m_eState == CStateObjects.EState.PRESSED && this.ParentScrollArea != null)
				{
					this.m_DragInfo.m_fTime += CUtils.DeltaTimeUnaffected;
					if (this.CheckMousePos(this.m_vButtonDownPos, CUnityUtils.GetMousePosNormalized()) && CCCTutorialManager.ActionAllowed("#BEGIN_DRAG#"))
					{
						this.ParentScrollArea.ChildButtonDragging = true;
						this.ParentScrollArea.PressedElement = this;
						this.OnBeginDrag(this.m_DragInfo.m_Button, this.m_DragInfo.m_Button.EventIdentifier);
						this.m_DragInfo.m_eDragState = CCCShopItemBase.DragState.DRAGGING;
					}
				}
				else
				{
					// If the button is no longer pressed or there is no scroll area, the pending
					// drag is dropped without calling OnEndDrag.
					this.m_DragInfo.m_eDragState = CCCShopItemBase.DragState.NONE;
					this.m_DragInfo.m_fTime = -1f;
				}
			}
			else if (this.m_DragInfo.m_eDragState == CCCShopItemBase.DragState.DRAGGING && !Input.GetButton("Fire1"))
			{
				// Undoes the scroll-area flags set when the drag began.
				CCCGuiScrollArea parentScrollArea = this.ParentScrollArea;
				if (parentScrollArea != null)
				{
					parentScrollArea.ChildButtonDragging = false;
					parentScrollArea.PressedElement = null;
				}
				this.OnEndDrag(this.m_DragInfo.m_Button, this.m_DragInfo.m_Button.EventIdentifier);
				this.m_DragInfo.m_fTime = -1f;
				this.m_DragInfo.m_eDragState = CCCShopItemBase.DragState.NONE;
			}
		}

		public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
		{
			CCCGuiScrollArea parentScrollArea = this.ParentScrollArea;
			// Button events are ignored entirely while the area scrolls.
			if (parentScrollArea != null && parentScrollArea.IsScrolling())
			{
				return;
			}
			// Runs on a change into PRESSED; the next branch runs on a change out of it.
			if (_eState == CStateObjects.EState.PRESSED && _Button.m_eState != CStateObjects.EState.PRESSED)
			{
				CCCGuiScrollArea parentScrollArea2 = this.ParentScrollArea;
				// A drag is armed only when no other child is already dragging; the press hook
				// runs either way.
				if (parentScrollArea2 != null && !parentScrollArea2.ChildButtonDragging)
				{
					this.m_DragInfo.m_Button = _Button;
					this.m_DragInfo.m_fTime = 0f;
					this.m_DragInfo.m_eDragState = CCCShopItemBase.DragState.WAIT_FOR_DRAG;
					this.m_vButtonDownPos = CUnityUtils.GetMousePosNormalized();
				}
				this.OnShopButtonPressed(_Button, _EventIdentifier);
			}
			else if (_eState != CStateObjects.EState.PRESSED && _Button.m_eState == CStateObjects.EState.PRESSED)
			{
				this.m_DragInfo.m_fTime = -1f;
				this.m_DragInfo.m_eDragState = CCCShopItemBase.DragState.NONE;
				this.m_DragInfo.m_Button = null;
				this.OnShopButtonReleased(_Button, _EventIdentifier);
				CCCTutorialManager.ActivateTrigger(_EventIdentifier);
			}
		}

		protected virtual void OnShopButtonPressed(CGuiButton _Button, string _EventIdentifier)
		{
		}

		protected virtual void OnShopButtonReleased(CGuiButton _Button, string _EventIdentifier)
		{
		}

		protected virtual void OnBeginDrag(CGuiButton _Button, string _EventIdentifier)
		{
		}

		protected virtual void OnEndDrag(CGuiButton _Button, string _EventIdentifier)
		{
		}

		/// <summary>
		/// Override to veto a drag by comparing the press position with the current normalized
		/// mouse position.
		/// </summary>
		public virtual bool CheckMousePos(Vector3 _vLastPos, Vector3 _vCurrentPos)
		{
			return true;
		}

		private class DragInfo
		{
			/// <summary>
			/// -1 after a reset, 0 on press, then grows by unscaled delta time while waiting.
			/// </summary>
			public float m_fTime;

			public CCCShopItemBase.DragState m_eDragState;

			public CGuiButton m_Button;
		}

		private enum DragState
		{
			NONE,
			WAIT_FOR_DRAG,
			DRAGGING
		}
	}
}
