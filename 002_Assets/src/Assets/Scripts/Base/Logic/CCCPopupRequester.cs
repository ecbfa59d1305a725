/*
 * Shows a message box scene with a headline, a message and a configurable set of OK, left OK,
 * cancel, close and buy buttons, and reports which button was released. The static factories fill
 * a CCCPopupRequesterParams and pass it to CLogicManager.AddLogicExclusive. OnParams stores those
 * params, may swap the GUI scene and flags error screens. OnStart then reads them to set texts,
 * button visibility and the sound. When BtnOk or BtnCancel is released, the result is stored, the
 * logic is removed and the optional callback gets true or false.
 */
using UnityEngine;
using System;

public class CCCPopupRequester : CCCLogicGuiTutorial
{
	//
	// Members
	//
	bool m_bIsErrorScreen = false;
	CGuiTextBox m_Headline;
	protected CGuiTextBox m_Message;
	/// <summary>
	/// Derived classes can assign a different sound before OnStart plays it through CAudioManager.
	/// </summary>
	protected string m_sSoundName = CCCGlobals.SoundGuiInfo;
	CGuiButton m_BtnOk;
	CGuiButton m_BtnOkLeft;
	CGuiButton m_BtnCancel;
	CGuiButton m_BtnClose;
	CGuiButton m_BtnBuy;
	/// <summary>
	/// Set by OnParams and read by OnStart and the release handler, so params must be supplied
	/// before the popup starts.
	/// </summary>
	protected CCCPopupRequesterParams m_Params;
	CGuiButton m_BtnHideOk;

	//
	// Constructors
	//
	public CCCPopupRequester()
	{
		GuiScene = "Scn_MessageBox";
		
		// background logic - no black background
		m_ShowLoadingScreen = false;
	}

	//
	// Properties
	//
	public bool IsErrorScreen
	{
		get
		{
			return m_bIsErrorScreen;
		}
	}

	/// <summary>
	/// Each button property looks up its scene element on first access and caches it. If the
	/// element is missing or not a CGuiButton, the field stays null and the lookup runs again on
	/// the next access.
	/// </summary>
	public CGuiButton BtnOk
	{
		get { 
			if(m_BtnOk == null) 
			{
				m_BtnOk = FindElement("BtnOkCenter") as CGuiButton;
			}
			return m_BtnOk;
		}
	}
	
	public CGuiButton BtnOkLeft
	{
		get { 
			if(m_BtnOkLeft == null) 
			{
				m_BtnOkLeft = FindElement("BtnOkLeft") as CGuiButton;
			}
			return m_BtnOkLeft;
		}
	}

	public CGuiButton BtnCancel
	{
		get { 
			if(m_BtnCancel == null) 
			{
				m_BtnCancel = FindElement("BtnCancelRight") as CGuiButton;
			}
			return m_BtnCancel;
		}
	}


	public CGuiButton BtnClose
	{
		get { 
			if(m_BtnClose == null) 
			{
				m_BtnClose = FindElement("BtnClose") as CGuiButton;
			}
			return m_BtnClose;
		}
	}

	public CGuiButton BtnBuy
	{
		get { 
			if(m_BtnBuy == null) 
			{
				m_BtnBuy = FindElement("BtnBuy") as CGuiButton;
			}
			return m_BtnBuy;
		}
	}

	public CCCPopupRequesterParams PopupRequesterParams
	{
		get { 
			return m_Params;
		}
	}


	//
	// Overloaded CCCLogicGui
	//
	public override void OnStart()
	{
		base.OnStart();

		if(m_bIsErrorScreen)
		{
			// Starts from -100, the lower clamp bound, and takes the highest depth among all
			// cameras found, inactive ones included. Each GUI camera of this popup is then placed
			// 0.1 above that, clamped to [-100, 100]. Example: cameras at depth 0 and 5 give 5.1;
			// with no cameras found the result is -99.9.
			float depthMax = -100;

			foreach(Camera c in Resources.FindObjectsOfTypeAll(typeof(Camera)))
			{
				Camera cCast = c as Camera;
				if(cCast.depth > depthMax)
					depthMax = cCast.depth;
			}

			foreach(CGuiScreen sc in this.GuiScreens)
			{
				sc.GuiCamera.depth = Mathf.Clamp(depthMax + 0.1f, -100, 100);
				CameraCombinerHandler.RegisterCamera(sc.GuiCamera);
			}
		}

		FindElement("GUIElement_ItemContainer").RenderActive = true;

		m_Headline = FindElement("GuiTextBox_MessageHeadline") as CGuiTextBox;
		if(m_Headline != null && m_Params != null)
		{
			// Null and empty both end up as an empty headline; the message below follows the same
			// rule.
			if(m_Params.m_PopupHeadline != null && m_Params.m_PopupHeadline != string.Empty)
			{
				m_Headline.Text = m_Params.m_PopupHeadline;
			}
			else
			{
				m_Headline.Text = string.Empty;
			}
		}

		m_Message = FindElement("GuiTextBox_MessageText") as CGuiTextBox;
		if(m_Message != null && m_Params != null)
		{
			m_Message.GetComponent<Renderer>().material = CCCGlobalMaterials.BlackTextMaterial;

			if(m_Params.m_PopupMessage != null && m_Params.m_PopupMessage != string.Empty)
			{
				m_Message.Text = m_Params.m_PopupMessage;
			}
			else
			{
				m_Message.Text = string.Empty;
			}
		}

		if(CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Play(m_sSoundName, PlayType.FX);
		}
		
		ShowOkButton(m_Params.m_bShowOK);
		SetOkButtonText(m_Params.m_PopupOK);
		
		ShowOkButtonLeft(m_Params.m_bShowOKLeft);
		SetOkButtonLeftText(m_Params.m_PopupOK);
		
		ShowCancelButton(m_Params.m_bShowCancel);
		SetCancelButtonText(m_Params.m_PopupCancel);
		
		ShowCloseButton(m_Params.m_bShowClose);

		// The hide-OK element ends up active only when neither cancel nor close is shown.
		if(!m_Params.m_bShowCancel && !m_Params.m_bShowClose)
		{
			ActivateOkHideButton(true);
		}
		else
		{
			ActivateOkHideButton(false);
		}
		
		ShowBuyButton(m_Params.m_bShowBuy);

		// Runs after visibility is set, so the swap's check that both buttons are enabled sees the
		// final state.
		if(m_Params.m_bSwitchPosition_BtnOkLeftAndBtnCancel)
		{
			SwitchPosition_OKLeftAndCancelRightButton(true);
		}

		CCCLoadingScreenManager.HideScreen(0f);
	}
	
	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);		

		if(_Params != null)
		{
			m_Params = _Params as CCCPopupRequesterParams;

			// A scene name in the params replaces the default scene set in the constructor.
			if(m_Params.m_SceneName != null)
			{
				GuiScene = m_Params.m_SceneName;
			}

			m_bIsErrorScreen = m_Params.m_bIsErrorScreen;
		}
	}

	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		// Result is stored before the logic is removed, and the callback runs after removal. Error
		// screens leave through RemoveSingleLogic, all others through RemoveLogic. Any other event
		// identifier is ignored.
		if(_EventIdentifier == "BtnOk")
		{
			Result = new CCCPopupRequesterResult(CCCPopupRequesterResult.EResult.OK, m_Params);
			
			if(this.IsErrorScreen)
				CLogicManager.Instance.RemoveSingleLogic(this);
			else
				CLogicManager.Instance.RemoveLogic(this);

			if(m_Params.m_Callback != null)
				m_Params.m_Callback(true);
		}
		else if (_EventIdentifier == "BtnCancel")
		{
			Result = new CCCPopupRequesterResult(CCCPopupRequesterResult.EResult.CANCEL, m_Params);

			if(this.IsErrorScreen)
				CLogicManager.Instance.RemoveSingleLogic(this);
			else
				CLogicManager.Instance.RemoveLogic(this);

			if(m_Params.m_Callback != null)
			{
				m_Params.m_Callback(false);
			}
		}
	}

	//
	// Interface
	//	
	public static CCCPopupRequester ShowInfo(string identifier, string message)
	{
		// All info overloads funnel into the five-argument ShowInfo. A missing headline becomes
		// empty, a missing callback becomes null and the error flag becomes false. ShowError is
		// the same call with the error flag true.
		return ShowInfo(identifier, string.Empty, message);
	}

	public static CCCPopupRequester ShowInfo(string identifier, string headline, string message)
	{
		return ShowInfo(identifier, headline, message, null);
	}

	public static CCCPopupRequester ShowError(string identifier, string headline, string message, System.Action<bool> _RequesterCallback = null)
	{
		return ShowInfo(identifier, headline, message, _RequesterCallback, true);
	}
	
	public static CCCPopupRequester ShowInfo(string identifier, string headline, string message, System.Action<bool> _RequesterCallback)
	{
		return ShowInfo(identifier, headline, message, _RequesterCallback, false);
	}
	
	/// <summary>
	/// Only OK is shown: cancel and left OK are turned off, and close and buy keep their default of
	/// off.
	/// </summary>
	public static CCCPopupRequester ShowInfo(string identifier, string headline, string message, System.Action<bool> _RequesterCallback, bool _IsError)
	{
		CDralaviaDebug.Log("ShowInfo: " + identifier);

		CCCPopupRequesterParams para = new CCCPopupRequesterParams();

		para.m_PopupMessage = message;
		para.m_PopupHeadline = headline;
		para.m_Identifier = identifier;
		para.m_bShowCancel = false;
		para.m_bShowOKLeft = false;
		para.m_bShowOK = true;
		para.m_Callback = _RequesterCallback;
		para.m_bIsErrorScreen = _IsError;

		return CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(para);
	}

	/// <summary>
	/// No result-reporting button is shown, so OnStart activates only the hide-OK element; the
	/// popup counts as an error screen.
	/// </summary>
	public static CCCPopupRequester ShowFatalError(string identifier, string headline, string message)
	{
		CDralaviaDebug.Log("ShowInfo: " + identifier);

		CCCPopupRequesterParams para = new CCCPopupRequesterParams();

		para.m_PopupMessage = message;
		para.m_PopupHeadline = headline;
		para.m_Identifier = identifier;
		para.m_bShowCancel = false;
		para.m_bShowOKLeft = false;
		para.m_bShowOK = false;
		para.m_Callback = null;
		para.m_bIsErrorScreen = true;
		
		return CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(para);
	}

	/// <summary>
	/// Like ShowInfo, but the close button is also shown, which keeps the hide-OK element off; no
	/// callback is attached.
	/// </summary>
	public static CCCPopupRequester ShowRequest(string identifier, string headline, string message)
	{
		CDralaviaDebug.Log("ShowInfo: " + identifier);
		
		CCCPopupRequesterParams para = new CCCPopupRequesterParams();
		
		para.m_PopupMessage = message;
		para.m_PopupHeadline = headline;
		para.m_Identifier = identifier;
		para.m_bShowCancel = false;
		para.m_bShowOKLeft = false;
		para.m_bShowOK = true;
		para.m_bShowClose = true;
        para.m_Callback = null;
		para.m_bIsErrorScreen = false;
				
		return CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(para);
	}

	/// <summary>
	/// Has no effect until OnStart has found the message text box.
	/// </summary>
	public void ChangeMessage(string _Message)
	{
		if(m_Message != null)
			m_Message.Text = _Message;
	}


	/// <summary>
	/// Showing the close or cancel button turns the hide-OK element off; hiding them leaves that
	/// element as it is.
	/// </summary>
	protected void ShowCloseButton(bool _bShow)
	{
		ShowButton(this.BtnClose, _bShow);

		if(_bShow)
		{
			this.ActivateOkHideButton(false);
		}
	}

	/// <summary>
	/// Visibility and input are switched together. On error screens the priority is set to 1000000
	/// whether the button is shown or hidden.
	/// </summary>
	private void ShowButton(CGuiButton _Button, bool _bShow)
	{
		if(_Button != null)
		{
			_Button.RenderActive = _bShow;
			_Button.Enabled = _bShow;

			if(m_bIsErrorScreen)
			{
				_Button.Priority = 1000000.0f;
			}
		}
	}
	
	protected void ShowCancelButton(bool _bShow)
	{
		ShowButton(this.BtnCancel, _bShow);

		if(_bShow)
		{
			this.ActivateOkHideButton(false);
		}
	}

	protected void ShowBuyButton(bool _bShow)
	{
		ShowButton(this.BtnBuy, _bShow);
	}

	protected void ShowOkButton(bool _bShow)
	{
		ShowButton(this.BtnOk, _bShow);
	}
	
	protected void ShowOkButtonLeft(bool _bShow)
	{
		ShowButton(this.BtnOkLeft, _bShow);
	}

	private void SetOkButtonText(string _Text)
	{
		SetButtonText(this.BtnOk, _Text);
	}

	private void SetOkButtonLeftText(string _Text)
	{
		SetButtonText(this.BtnOkLeft, _Text);
	}

	private void SetCancelButtonText(string _Text)
	{								   
		SetButtonText(this.BtnClose, _Text);
	}

	/// <summary>
	/// Null text leaves the label unchanged, so params without labels keep whatever the button
	/// already shows.
	/// </summary>
	private void SetButtonText(CGuiButton btn, string _Text)
	{
		if(btn != null && _Text != null)
		{
			CGuiTextComponent textComponent = btn.GetComponent<CGuiTextComponent>();
			
			if(textComponent != null)
			{
				textComponent.Text = _Text;
			}
		}
	}

	/// <summary>
	/// With _checkButtons true, the positions are swapped only when both buttons are enabled; with
	/// false, they swap whenever both exist. Calling it twice restores the original layout.
	/// </summary>
	private void SwitchPosition_OKLeftAndCancelRightButton(bool _checkButtons)
	{
		if(BtnOkLeft != null && BtnCancel != null)
		{
			// just switch if both buttons are enabled
			if(!_checkButtons || (BtnOkLeft.Enabled && BtnCancel.Enabled))
			{
				Vector3 tmp = BtnOkLeft.transform.position;
				
				BtnOkLeft.transform.position = BtnCancel.transform.position;
				BtnCancel.transform.position = tmp;
			}
		}
	}

	/// <summary>
	/// The element is fetched as CGuiBackButton. If it is missing or of another type, a warning is
	/// logged on every call.
	/// </summary>
	protected void ActivateOkHideButton(bool _active)
	{
		if(CCCGlobals.bGeneralShowDebugInfos) CDralaviaDebug.Log("ActivateOkHideButton: "+_active);

		if(m_BtnHideOk == null)
		{
			m_BtnHideOk = FindElement("BtnHideOK") as CGuiBackButton;
		}
		
		if(m_BtnHideOk != null)
		{	
			m_BtnHideOk.RenderActive = _active;
			m_BtnHideOk.Enabled = _active;
		}
		else
		{
			CDralaviaDebug.LogWarning("Hide button not exists!");
		}
	}
}
