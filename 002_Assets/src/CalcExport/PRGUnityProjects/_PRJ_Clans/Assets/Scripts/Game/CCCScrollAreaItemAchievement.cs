/*
 * Drives one achievement row in a scrollable list. Init finds the child widgets and registers this
 * object for button callbacks and per-frame updates. SetGameReward fills the texts and progress
 * bar and picks a starting layout. Button events either toggle the info panel or claim a reward.
 * ScreenUpdate runs expand and collapse as a state machine that moves m_fFadeValue between 0 and
 * 1, and OnUpdateAnim resizes the background, rotates the arrow and pushes the next list item down
 * to match. Opening one row asks every other achievement row in the same list to close. Init must
 * run before SetGameReward or SetInitialState, because both use the widgets it finds.
 */
using UnityEngine;
using System.Collections.Generic;

class CCCScrollAreaItemAchievement : CCCScrollAreaItemBase, IGuiCallbackReceiver, IScreenUpdateReceiver
{
	/// <summary>
	/// The START_ states last a single ScreenUpdate, which turns them into OPENING or CLOSING and
	/// applies the current fade once. OpenInfo ignores requests while the row is in a START_ state.
	/// </summary>
	public enum EState
	{
		IN_PROGRESS_INFO_CLOSED,
		IN_PROGRESS_INFO_START_OPENING,
		IN_PROGRESS_INFO_OPENING,
		IN_PROGRESS_INFO_OPENED,
		IN_PROGRESS_INFO_START_CLOSING,
		IN_PROGRESS_INFO_CLOSING,
		DONE_READY_TO_CLAIM,
	}

	CGuiImageSliced m_Background;
	CGuiElement m_Header;
	CGuiElement m_Expand;
	/// <summary>
	/// Animation progress from 0 (collapsed) to 1 (expanded). It is clamped to exactly 0 or 1 when
	/// a close or open finishes.
	/// </summary>
	float m_fFadeValue;
	/// <summary>
	/// The collapsed and expanded scales of the sliced background sprite. They differ only in y,
	/// which Init sets to 1.15 and 3.30.
	/// </summary>
	Vector3 m_vBackgroundSizeSmall;
	Vector3 m_vBackgroundSizeBig;
	Vector2 m_vBtnExpandSizeSmall;
	Vector2 m_vBtnExpandSizeBig;
	CGuiButton m_BtnShowInfo;
	CGuiButton m_BtnClaim;
	CCCAchievement m_GameReward;
	CGuiTextBox m_TBTitle;
	CGuiTextBox m_TBDescription;
	CGuiTextBox m_TBRewardRC;
	CGuiElement m_EleRotate;
	CCCMenuAchievements m_ParentLogic;
	CProgressBar m_ProgressBar;
	CGuiImage m_AchievementIcon;

	Vector2 m_vRootBaseSize;
	Vector2 m_vBackgroundBaseSize;

	EState m_eState;
	/// <summary>
	/// The pointer position at the moment the info button was pressed, compared on release to tell
	/// a tap from a scroll drag.
	/// </summary>
	Vector3 m_vBtnInfoClickBeginPos;
	float m_fClickBegin;
	CGuiTextBox m_TBProgress;
	CGuiImageSliced m_ImgProgressRoot;
	CGuiImage m_FillBarElement;

	CGuiElement m_RootElement;

	/// <summary>
	/// The root height minus the background height, measured in Init. It is added back when placing
	/// the next row, so the gap below the background stays the same as the row grows.
	/// </summary>
	float m_SizeDiff;

	/// <summary>
	/// Set after a successful claim, so the next ScreenUpdate decides again whether the claim
	/// button stays visible.
	/// </summary>
	bool m_bRecentlyClaimed = false;


	public override void Init( LinkedListNode<GameObject> _ListNode )
	{
		base.Init( _ListNode );


		// The info button is looked up by name. Its expanded size keeps the width and only raises
		// the height to 200.
		m_BtnShowInfo = CUnityUtils.FindScript<CGuiButton>(gameObject, "GUIButton_ShrinkInfo");
		if (m_BtnShowInfo)
		{
			m_BtnShowInfo.GuiCallbackReceiver = this;
			m_vBtnExpandSizeSmall = m_BtnShowInfo.Size;
			m_vBtnExpandSizeBig = m_BtnShowInfo.Size;
			m_vBtnExpandSizeBig.y = 200.0f;
		}


		// Init dereferences the root element and the background without checking them, so both
		// must exist on the row.
		m_RootElement = GetComponent<CGuiElement>();
		m_vRootBaseSize = m_RootElement.Size;

		m_Background = CUnityUtils.FindScript<CGuiImageSliced>(gameObject, "SlicedImage_Container_EditorItem_Extend");
		m_Background.ScreenUpdateReceiver = this;
		// Example: a root height of 120 with a background height of 100 gives m_SizeDiff 20.
		m_SizeDiff = m_RootElement.Size.y - m_Background.Size.y;
		m_vBackgroundBaseSize = m_Background.Size;
		m_vBackgroundSizeSmall = m_Background.SlicedSprite.scale;
		m_vBackgroundSizeSmall.y = 1.15f;
		m_vBackgroundSizeBig = m_Background.SlicedSprite.scale;
		m_vBackgroundSizeBig.y = 3.30f;

		// InstantiateMesh is called on every sliced image in the row before any animation rescales
		// the background.
		foreach (var item in gameObject.GetComponentsInChildren<CGuiImageSliced>()) 
		{
			if (item != null)
			{
				item.InstantiateMesh();
			}
		}



		m_Expand = CUnityUtils.FindScript<CGuiElement>(m_Background.gameObject, "GuiElement_Expand");

		m_BtnClaim = CUnityUtils.FindScript<CGuiButton>(gameObject, "GUIButton_Claim");
		if (m_BtnClaim)
		{
			m_BtnClaim.GuiCallbackReceiver = this;
		}

		m_TBTitle = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_Achievement_Name");
		m_TBDescription = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_Achievement_Description");
		m_TBRewardRC = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_Reward_RC");
		m_EleRotate = CUnityUtils.FindScript<CGuiElement>(gameObject, "GuiElement_Rotate");
		m_ImgProgressRoot = CUnityUtils.FindScript<CGuiImageSliced>(gameObject, "SlicedImage_Bar_Big_Background");
		// The fill image is searched under the progress background, and the progress text under
		// the fill image, so these lookups depend on that child hierarchy.
		m_FillBarElement = CUnityUtils.FindScript<CGuiImage>(m_ImgProgressRoot.gameObject, "Image_Bar_Fill_Progress");
		m_ProgressBar = new CProgressBar();
		m_ProgressBar.Init(m_FillBarElement.Sprite, false, EUVMode.CROP, EVertMode.MID_TO_BOT);
		m_TBProgress = CUnityUtils.FindScript<CGuiTextBox>(m_FillBarElement.gameObject, "GuiTextBox_Progress");
		m_AchievementIcon = CUnityUtils.FindScript<CGuiImage>(gameObject, "Image_Symbol_Achievement");
	}

	/// <summary>
	/// Shows or hides the claim button, the info button and the progress bar, and sets the fade
	/// value. It never writes m_eState and does not call OnUpdateAnim, so the size only catches up
	/// on the next OnUpdateAnim. DONE_READY_TO_CLAIM leaves m_fFadeValue unchanged, and any other
	/// value does nothing.
	/// </summary>
	public void SetInitialState(EState _InitialState)
	{
		switch (_InitialState)
		{
		case EState.IN_PROGRESS_INFO_CLOSED:
			m_BtnClaim.Enabled = false;
			m_BtnClaim.RenderActive = false;
			m_BtnShowInfo.Enabled = true;
			m_BtnShowInfo.RenderActive = true;
			m_ImgProgressRoot.RenderActive = true;
			m_fFadeValue = 0.0f;
			break;
		case EState.IN_PROGRESS_INFO_OPENED:
			m_BtnClaim.Enabled = false;
			m_BtnClaim.RenderActive = false;
			m_BtnShowInfo.Enabled = true;
			m_BtnShowInfo.RenderActive = true;
			m_ImgProgressRoot.RenderActive = true;
			m_fFadeValue = 1.0f;
			break;
		case EState.DONE_READY_TO_CLAIM:
			m_BtnClaim.Enabled = true;
			m_BtnClaim.RenderActive = true;
			m_BtnShowInfo.Enabled = false;
			m_BtnShowInfo.RenderActive = false;
			m_ImgProgressRoot.RenderActive = false;
			break;
		}
	}

	/// <summary>
	/// Passes generic GUI events on to a CGuiCallbackReceiver on the parent GameObject, if there is
	/// one.
	/// </summary>
	public void OnGuiEvent( string _EventName, bool _bEventStart )
	{
		if (gameObject.transform != null &&
		    gameObject.transform.parent != null &&
		    gameObject.transform.parent.gameObject != null)
		{
			CGuiCallbackReceiver itemReceiver = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
			if(itemReceiver != null)
			{
				itemReceiver.OnGuiEvent(_EventName, _bEventStart);
			}
		}
	}
	
	/// <summary>
	/// A press is when the reported state becomes ACTIVE while the button is not yet ACTIVE. A
	/// release is the reverse, and only counts while the pointer is still over the button. The info
	/// toggle fires only if the pointer moved less than 0.1 in normalized screen units (a squared
	/// distance below 0.01), so a scroll drag does not toggle it. The claim button has no movement
	/// check.
	/// </summary>
	public void OnGuiButtonEvent( CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier )
	{
		if (_eState == CStateObjects.EState.ACTIVE && _Button.m_eState != CStateObjects.EState.ACTIVE)
		{
			if (_EventIdentifier == "BtnInfo")
			{
				m_vBtnInfoClickBeginPos = CUnityUtils.GetMousePosNormalized();
				m_fClickBegin = 0.0f;
			}
		}
		else if (_eState != CStateObjects.EState.ACTIVE && _Button.m_eState == CStateObjects.EState.ACTIVE && _Button.GetMouseOver())
		{
			if (_EventIdentifier == "BtnInfo")
			{
				if ((m_vBtnInfoClickBeginPos - CUnityUtils.GetMousePosNormalized()).sqrMagnitude < 0.01f )
				{
					CAudioManager.Instance.Play(CGuiButton.SfxPressDefault);
					OpenInfo(!IsInfoOpened());
				}
			}
			else if (_EventIdentifier == "BtnClaim")
			{
				CAudioManager.Instance.Play(CGuiButton.SfxPressDefault);
				TryClaimReward();
			}
		}
	}

	/// <summary>
	/// Does nothing until the parent menu is set and reports IsReady. Only the first claimable
	/// sub-achievement is claimed. On success the coins and premium coins are added to the game
	/// manager and the RC value goes through AddXp.
	/// </summary>
	void TryClaimReward()
	{
		if (m_ParentLogic == null || m_ParentLogic.IsReady == false)
		{
			return;
		}

		CCCSubAchievement claimable = m_GameReward.FirstClaimable();
		int coins = 0, premiumCoins = 0, RC = 0;
		if (claimable != null && claimable.Claim(out coins, out premiumCoins, out RC))
		{
			CGameManager.Instance.IngameCoins += coins;
			CGameManager.Instance.PremiumCoins += premiumCoins;
			CGameManager.Instance.AddXp(RC);
			
			if (CCCKPIManager.Instance != null)
			{
				// The bonus label is the condition string joined to the priority's string form.
				// The achievement record gets the priority as an int.
				CCCKPIManager.Instance.AddBonus(CGameManager.Instance.LocalPlayer, premiumCoins, coins, claimable.m_Condition + claimable.m_Priority.ToString());
				CCCKPIManager.Instance.AddAchievement(CGameManager.Instance.LocalPlayer, claimable.m_Condition, (int)claimable.m_Priority);
			}

			CCCMemoryDB.Dirty |= DirtyFlags.ACHIVEMENTS;

			// The widget refresh is put off until ScreenUpdate through the flag, and the parent
			// menu is asked to rebuild its entry list.
			m_bRecentlyClaimed = true;
			m_ParentLogic.TriggerUpdateEntryList();
		}
	}
	
	/// <summary>
	/// States that are still opening count as open, so a click during opening starts closing
	/// instead of opening again.
	/// </summary>
	private bool IsInfoOpened()
	{
		if (m_eState == EState.IN_PROGRESS_INFO_OPENED ||
		    m_eState == EState.IN_PROGRESS_INFO_OPENING ||
		    m_eState == EState.IN_PROGRESS_INFO_START_OPENING)
		{
			return true; 
		}
		return false;
	}

	/// <summary>
	/// Closing from OPENING starts from the current fade value rather than jumping to 1, and
	/// opening from CLOSING works the same way in reverse. Requests made in START_ states or
	/// DONE_READY_TO_CLAIM are ignored.
	/// </summary>
	private void OpenInfo(bool _bOpen)
	{
		switch (m_eState)
		{
		case EState.IN_PROGRESS_INFO_OPENING:
		case EState.IN_PROGRESS_INFO_OPENED:
			if (!_bOpen)
			{
				SetState(EState.IN_PROGRESS_INFO_START_CLOSING);
			}
			break;
		case EState.IN_PROGRESS_INFO_CLOSED:
		case EState.IN_PROGRESS_INFO_CLOSING:
			if (_bOpen)
			{
				SetState(EState.IN_PROGRESS_INFO_START_OPENING);
				// Only opening collapses the other rows. OpenInfo(false) never calls OpenOthers,
				// so the walk through the list does not recurse.
				OpenOthers(false);
			}
			break;
		}
	}

	/// <summary>
	/// Walks back from this node and then forward, calling OpenInfo on each neighbour that has an
	/// achievement component. Separators and other row types are skipped.
	/// </summary>
	private void OpenOthers(bool _bOpen)
	{
		for (LinkedListNode<GameObject> iter = ListNode.Previous; iter != null; iter = iter.Previous)
		{
			CCCScrollAreaItemAchievement myItem = iter.Value.GetComponent<CCCScrollAreaItemAchievement>();
			if( myItem != null)
			{
				myItem.OpenInfo(_bOpen);
			}
		}
		
		for (LinkedListNode<GameObject> iter = ListNode.Next; iter != null; iter = iter.Next)
		{
			CCCScrollAreaItemAchievement myItem = iter.Value.GetComponent<CCCScrollAreaItemAchievement>();
			if (myItem != null)
			{
				myItem.OpenInfo(_bOpen);
			}
		}
	}

	/// <summary>
	/// Logs and assigns only when the state actually changes.
	/// </summary>
	private void SetState(EState _eNextState)
	{
		if (m_eState != _eNextState)
		{
			CDralaviaDebug.Log("SetState " + m_eState.ToString() + " -> " + _eNextState.ToString());
			m_eState = _eNextState;
		}
	}

	/// <summary>
	/// At a speed factor of 5 per second, a full open or close takes about 0.2 s. At 60 fps each
	/// frame adds about 0.083, so OPENING reaches 1 after 12 frames.
	/// </summary>
	public void ScreenUpdate()
	{
		float fSpeedFactor = CUtils.DeltaTime * 5;
		m_fClickBegin += CUtils.DeltaTime;
		switch (m_eState)
		{
		case EState.IN_PROGRESS_INFO_START_OPENING:
			SetState(EState.IN_PROGRESS_INFO_OPENING);
			OnUpdateAnim(m_fFadeValue);
			break;
		case EState.IN_PROGRESS_INFO_OPENING:
			m_fFadeValue += fSpeedFactor;
			if (m_fFadeValue >= 1.0f)
			{
				m_fFadeValue = 1.0f;
				SetState(EState.IN_PROGRESS_INFO_OPENED);
			}
			OnUpdateAnim(m_fFadeValue);
			break;
		case EState.IN_PROGRESS_INFO_OPENED:
			break;
		case EState.IN_PROGRESS_INFO_START_CLOSING:
			SetState(EState.IN_PROGRESS_INFO_CLOSING);
			OnUpdateAnim(m_fFadeValue);
			break;
		case EState.IN_PROGRESS_INFO_CLOSING:
			m_fFadeValue -= fSpeedFactor;
			if (m_fFadeValue <= 0.0f)
			{
				m_fFadeValue = 0.0f;
				SetState(EState.IN_PROGRESS_INFO_CLOSED);
			}
			OnUpdateAnim(m_fFadeValue);
			break;
		case EState.IN_PROGRESS_INFO_CLOSED:
			break;
		}

		// This check runs on the first update after a claim. It shows the claim button again if
		// another sub-achievement can already be claimed, and otherwise shows the closed
		// in-progress layout.
		if(m_bRecentlyClaimed)
		{
			// Check if i have new achievements to claim
			if(m_GameReward.FirstClaimable() != null)
			{
				SetInitialState(EState.DONE_READY_TO_CLAIM);
			}
			else
			{
				SetInitialState(EState.IN_PROGRESS_INFO_CLOSED);
			}
			
			m_bRecentlyClaimed = false;
		}
	}

	/// <summary>
	/// Interpolates the background scale, then recalculates its size so the Size read below matches
	/// the new scale. The next row is placed just under this one at the background height plus
	/// m_SizeDiff; a background of 300 with a diff of 20 puts it at y -320. The root grows by as
	/// much as the background has grown past its base size.
	/// </summary>
	private void OnUpdateAnim(float _fFadeValue)
	{
		Vector3 vCurrentBackgroundSize;
		vCurrentBackgroundSize = Vector3.Lerp(m_vBackgroundSizeSmall, m_vBackgroundSizeBig, _fFadeValue);
		m_Background.SlicedSprite.scale = vCurrentBackgroundSize;
		m_Background.RecalculateSize(); 

		// The expand element's vertical scale equals the fade value, so it goes from flat to full
		// height.
		m_Expand.transform.localScale = new Vector3(1.0f, _fFadeValue, 1.0f);
		
		GameObject objNext = GetNext();
		if (objNext != null)
		{
			objNext.transform.localPosition = new Vector3(0.0f, -(m_Background.Size.y + m_SizeDiff), 0.0f);
		}
		
		// The arrow turns from 0 to 90 degrees as the fade goes from 0 to 1.
		m_EleRotate.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f * m_fFadeValue);

		m_BtnShowInfo.Size = Vector2.Lerp(m_vBtnExpandSizeSmall, m_vBtnExpandSizeBig, _fFadeValue);

		m_RootElement.Size = new Vector2 (m_vRootBaseSize.x, m_vRootBaseSize.y + (m_Background.Size.y - m_vBackgroundBaseSize.y));
	}
	/// <summary>
	/// Finished achievements, and ones with nothing to claim, start with the closed layout;
	/// otherwise the claim button is shown. The texts come from the active sub-achievement, or from
	/// the last one when none is active.
	/// </summary>
	public void SetGameReward(CCCAchievement _Reward)
	{
		m_GameReward = _Reward;

		if (m_GameReward.IsFinished())
		{
			SetInitialState(EState.IN_PROGRESS_INFO_CLOSED);
		}
		else if (m_GameReward.FirstClaimable() != null)
		{
			SetInitialState(EState.DONE_READY_TO_CLAIM);
		}
		else
		{
			SetInitialState(EState.IN_PROGRESS_INFO_CLOSED);
		}

		CUnityUtils.ChangeSpriteSameCollection(m_AchievementIcon.Sprite, _Reward.IconName);

		m_TBTitle.LocaId = m_GameReward.NameId;
		CCCSubAchievement subAch = m_GameReward.GetActiveSubAchievement();
		if (subAch == null)
		{
			subAch = m_GameReward.GetLastSubAchievement();
		}

		if (subAch != null)
		{
			m_TBDescription.Text = subAch.GetDescriptionText();

			m_TBRewardRC.Text = subAch.m_RewardRC.ToString();;

			// The bar runs from 0 to the target, so a current value of 3 against a target of 10
			// fills it 30% and shows "3/10".
			m_ProgressBar.SetBorders(0, subAch.m_Value);
			m_ProgressBar.SetValue(subAch.m_CurrentValue);
			m_TBProgress.Text = subAch.m_CurrentValue + "/" + subAch.m_Value;
			// The scale is reset before FitToSize, so each refresh fits from the same starting
			// scale.
			m_TBProgress.Scale = new Vector3(2, 2, 1);
			m_TBProgress.FitToSize();
		}

		// Applies the layout for the current fade value, so the next row's position matches this
		// row's height.
		OnUpdateAnim(m_fFadeValue);
	}
	
	public CCCAchievement GetGameReward()
	{
		return m_GameReward;
	}
	
	/// <summary>
	/// TryClaimReward does nothing until this has been set.
	/// </summary>
	public void SetParentLogic(CCCMenuAchievements _ParentLogic)
	{
		m_ParentLogic = _ParentLogic;
	}
}
