/*
 * Shows the local player's coupon status: the time left until expiry, and either the coupon code
 * with its level and value or a not-reached text with the level. OnStart finds the four text
 * boxes, makes them visible and fills them once. OnUpdate advances a one-second CTimer and
 * refreshes the texts each time it fires, so the countdown changes once per second. OK closes the
 * popup.
 */
using System;
using UnityEngine;



//------------------------------------------------------------------------------
// CCCPopupCouponLogic
//------------------------------------------------------------------------------
internal class CCCPopupCouponLogic : CCCLogicGuiTutorial
{
	private CGuiScreen m_guiScreen;
	private CGuiTextBox m_Headline;
	private CGuiTextBox m_Description;
	private CGuiTextBox m_TimeRemaining;
	private CGuiTextBox m_CouponCode;
	/// <summary>
	/// Fires once per second of accumulated frame time, so the texts are refreshed once per second
	/// rather than every frame.
	/// </summary>
	private CTimer		m_UpdateTimer;

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public CCCPopupCouponLogic()
	{
		m_ShowLoadingScreen = false;
		GuiScene 			= "Scn_Coupon_Popup";
		Result				= new CCCPopupCouponResult();
		m_UpdateTimer		= new CTimer(1.0f);
	}
	
	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnParams( CLogicParams _Params)
	{
		base.OnParams(_Params);
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnStart()
	{
		base.OnStart();

		foreach(CGuiScreen screen in GuiScreens)
		{
			if(screen.name.Equals(GuiScene)) {
				m_guiScreen = screen;
			}
		}	
		
		m_Headline = this.FindElement("GuiTextBox_CouponHeadline") as CGuiTextBox;
		m_Description = this.FindElement("GuiTextBox_Description") as CGuiTextBox;
		m_TimeRemaining = this.FindElement("GuiTextBox_TimeCoupon") as CGuiTextBox;
		m_CouponCode = this.FindElement("GuiTextBox_CouponCode") as CGuiTextBox;

		m_Headline.RenderActive = true;
		m_Description.RenderActive = true;
		m_TimeRemaining.RenderActive = true;
		m_CouponCode.RenderActive = true;
		// Fills the texts right away so the popup does not wait one second for its first refresh.
		UpdateTexts();
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnUpdate()
	{
		base.OnUpdate();
		m_UpdateTimer.Update(Time.deltaTime);
		if(m_UpdateTimer.CheckAndReset()) {
			UpdateTexts();
		}
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnEnd()
	{
		base.OnEnd();
	}

	//--------------------------------------------------------------------------
	//
	//--------------------------------------------------------------------------
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		if(_EventIdentifier.Equals("BtnOk"))
		{
			CLogicManager.Instance.RemoveLogic(typeof(CCCPopupCouponLogic));
		}
	}

	private void UpdateTexts() {
		// Nothing is written when there is no coupon data or the player is not a coupon user, so
		// the scene's default texts stay.
		if(null == CGameManager.Instance.LocalPlayerCouponData ||
			CGameManager.Instance.LocalPlayerCouponData.IsCouponUser == false) {
			return;
		}
		if(null == m_TimeRemaining) {
			return;
		}
			
		// Remaining time is expiry minus current time: 1 day 2 h 3 min 4 s left fills the
		// parameters 1, 2, 3, 4, and after expiry the parts are zero or negative.
		TimeSpan remaining = (CGameManager.Instance.LocalPlayerCouponData.ExpiryDate - CTimeManager.GetTime());
		m_TimeRemaining.SetTextParameters(remaining.Days, remaining.Hours, remaining.Minutes, remaining.Seconds);
		// When reached, the popup shows the code with localized entries 9 and 8 and fills the
		// description with level and value. Otherwise the code is cleared, entry 7 is shown in its
		// place, and entries 10 and 11 are used with only the level.
		if(CGameManager.Instance.LocalPlayerCouponData.Reached) {
			m_CouponCode.Text = CGameManager.Instance.LocalPlayerCouponData.Code;
			m_Headline.LocaId = 9;
			m_Description.LocaId = 8;
			m_Description.SetTextParameters(CGameManager.Instance.LocalPlayerCouponData.Level, CGameManager.Instance.LocalPlayerCouponData.Value);
		} else {
			m_CouponCode.Text = null;
			m_CouponCode.LocaId = 7;
			m_Headline.LocaId = 10;
			m_Description.LocaId = 11;
			m_Description.SetTextParameters(CGameManager.Instance.LocalPlayerCouponData.Level);
		}
	}
}
