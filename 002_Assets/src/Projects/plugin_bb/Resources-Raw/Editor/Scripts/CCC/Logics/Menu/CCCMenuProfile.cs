/*
 * Runs a two-step email-and-password login inside a single-input popup. A private state moves from
 * WAIT_FOR_START (email entry) to WAIT_FOR_PASSWORD once the email is valid. It moves to
 * WAIT_FOR_LOGIN when DoLogin passes both values to the login manager with OnEmailLogin as the
 * callback. Input validity is recomputed on every change and read by IsInputValid, and the
 * password box is masked and capped at 16 characters. Every exit goes through ChangeLogic, which
 * stores a CCCMenuProfileResult for the parent logic and removes this one.
 */
using UnityEngine;

public class CCCMenuProfile : CCCPopupChangePlayerProp
{
    private enum EState
    {
        WAIT_FOR_START,
        WAIT_FOR_PASSWORD,
        WAIT_FOR_LOGIN,
        INVALID
    }
	
	/// <summary>
	/// The input, continue and cancel handlers all branch on this; in WAIT_FOR_LOGIN, cancel does
	/// nothing and IsInputValid returns false.
	/// </summary>
	private EState m_State;
	
	private bool m_EmailIsValid;
	private bool m_PasswordIsValid;
	/// <summary>
	/// Set when a "NetworkProblems" popup is confirmed; OnUpdate consumes it on the next frame and
	/// calls DoLogin again.
	/// </summary>
	private bool m_bRetryLogin;
	
	private string m_Email;
	private string m_Password;
	
	public CCCMenuProfile()
	{
	}
    
    public override void OnStart()
    {
        base.OnStart();
		
		// A player with no login method starts with an empty email box. Otherwise the box shows
		// the player's email, and m_Email is taken from the last stored player record and treated
		// as valid, so continue works without retyping.
		if (CGameManager.Instance.LocalPlayer.LoginMethod == CCELoginMethod.NONE)
		{			
			SwitchScreen(m_SingleInputScreen, 128, 172, 0, 173, 0, string.Empty, null);
			m_Email = string.Empty;
			m_EmailIsValid = false;
		}
        else
        {
            SwitchScreen(m_SingleInputScreen, 128, 172, 0, 0, 0, CGameManager.Instance.LocalPlayer.Email, null);
			m_Email = CCCMemoryDB.LastPlayer.Email;
			m_EmailIsValid = true;
        }   
		
		m_State = EState.WAIT_FOR_START;
		m_PasswordIsValid = false;
		m_bRetryLogin = false;
		// Opens the keyboard on the email box straight away.
		OnTextBoxChangeRequest(m_SingleInputA);
	}
	
	public override void OnUpdate ()
	{
		base.OnUpdate ();
		if (m_bRetryLogin)
		{
			m_bRetryLogin = false;
			DoLogin();
		}
	}  
	
    protected override string GetVisibleInput(string rawInput, CGuiTextBox textBox)
    {
        // Only the single input box is rendered. In the email state the text is lowercased; in any
        // other state each character becomes one asterisk, so "abc12" shows as "*****".
        if (textBox == m_SingleInputA)
        {
            if (m_State == EState.WAIT_FOR_START)
            { 
                return rawInput.ToLowerInvariant();
            }
            else
            {
                string password = string.Empty;
                for (int charCounter=0; charCounter<rawInput.Length; charCounter++)
                {
                    password += "*";
                }
                return password;
            }
        }
        return string.Empty;
    }
	
	private string GetEmail()
	{
        return m_SingleInputA.Text.ToLowerInvariant().Trim();
	}
	
    protected override void OnTextBoxChangeRequest(CGuiTextBox nextTextBox)
    {
		if (nextTextBox == m_SingleInputA)
        {
            if (m_State == EState.WAIT_FOR_START)
			{
				// The email keyboard opens with the current text, while the password keyboard
				// always starts empty.
				StartTextFieldModification(nextTextBox, m_SingleInputA.Text, TouchScreenKeyboardType.EmailAddress, false, false);
			}
			else
			{
				StartTextFieldModification(nextTextBox, string.Empty, TouchScreenKeyboardType.Default, true, false);
			}
        } 
    }
	
    protected override void OnContinueRequest()
    {
		if (m_State == EState.WAIT_FOR_START)
		{
			// In the email state, continue works only on a valid email; it stores the email,
			// clears any earlier password and switches the screen to password entry.
			if (m_EmailIsValid)
			{	
				m_Email = GetEmail();
				
				m_State = EState.WAIT_FOR_PASSWORD;
				m_PasswordIsValid = false;
				m_Password = string.Empty;
				SwitchScreen(m_SingleInputScreen, 137, 1001094, 0, 0, 0, string.Empty, string.Empty);
				OnTextBoxChangeRequest(m_SingleInputA);
			}
		}
		else
		{
	        // In any other state, continue logs an analytics event and starts the login once the
	        // password is valid.
	        if (m_PasswordIsValid)
	        {
				CGoogleAnalyticsManager.LogEvent("Client", "LoginAccount", CCCAppInfo.BuildNumber, 0);
	            DoLogin();
	        }
		}
    }
	
    protected override void OnResetPasswordRequest()
    {
		// The reset uses the stored m_Email rather than the current box text, and happens only
		// when the email was validated.
		if (m_EmailIsValid)
		{
            CDralaviaDebug.Log("Requesting password reset for: " + m_Email);
            CCCLoginManager.Instance.DoPasswordForgottenRequest(m_Email, null);
		}
    }
	
    protected override void OnCancelRequest()
    {
		// Cancel on the email step closes the popup with an all-false result. On the password step
		// it returns to the email screen prefilled with m_Email. During login it does nothing.
		if (m_State == EState.WAIT_FOR_START)
		{
			ChangeLogic(false, false, false, false);
		}
		else if (m_State == EState.WAIT_FOR_PASSWORD)
		{
			SwitchScreen(m_SingleInputScreen, 128, 172, 0, 0, 0, m_Email, null);
			m_State = EState.WAIT_FOR_START;
			OnTextBoxChangeRequest(m_SingleInputA);
		}
    }
	
    protected override void OnInputChanged(CGuiTextBox textBox)
    {
        if (textBox == m_SingleInputA)
        {
			if (m_State == EState.WAIT_FOR_START)
			{
				m_EmailIsValid = CUtils.IsValidEmail(GetEmail());
			}
			else if (m_State == EState.WAIT_FOR_PASSWORD)
			{
                //Correct length
                if (textBox.Text.Length > 16)
                {
                    //For the current game process
                    textBox.Text = textBox.Text.Substring(0, 16);
                    //For the next time the keyboard is opened (toggle hidden input will crash if we set carret position greater than the text length)
                    string fixedInput = CInputManager.Instance.KeyboardText.Substring(0, 16);
                    StartTextFieldModification(textBox, textBox.Text, TouchScreenKeyboardType.Default, false, false);
                    CInputManager.Instance.KeyboardText = fixedInput;
                }
				// The password is read from the keyboard buffer, not from the masked box text, and
				// is valid at 5 to 16 characters. Four characters fail; seventeen are cut to 16
				// above and pass.
				m_Password = CInputManager.Instance.KeyboardText;
				m_PasswordIsValid = (m_Password.Length >= 5 && m_Password.Length <= 16);
			}
        }
    }
	
    protected override bool IsInputValid()
    {
        if (m_State == EState.WAIT_FOR_START)
        {
            return m_EmailIsValid;
        }
        else if (m_State == EState.WAIT_FOR_PASSWORD)
        {
            return m_PasswordIsValid;
        }
        return false;
    }
	
	private void DoLogin()
	{
        // Shows the loading screen and enters WAIT_FOR_LOGIN before sending the request; the
        // outcome arrives in OnEmailLogin.
        CCCLoadingScreenManager.ShowScreen();
		m_State = EState.WAIT_FOR_LOGIN;
		CCCLoginManager.Instance.DoEmailLogin(m_Email, m_Password, OnEmailLogin);
	}
	
	private void OnEmailLogin(bool success)
	{
		// The outcomes map to ChangeLogic's flags in order: success, then NEED_UPDATE,
		// WRONG_PLATFORM and SERVICE_TERMINATED. Any other failure shows an OK-only popup with
		// identifier "InvalidPassword" and leaves this popup open.
		if (success)
		{
			ChangeLogic(true, false, false, false);
		}
		else if (CCCLoginManager.Instance.GetState() == CCELoginState.NEED_UPDATE)
		{
			ChangeLogic(false, true, false, false);
		}
		else if (CCCLoginManager.Instance.GetState() == CCELoginState.WRONG_PLATFORM)
		{
			ChangeLogic(false, false, true, false);
		}
        else if (CCCLoginManager.Instance.GetState() == CCELoginState.SERVICE_TERMINATED)
        {
            ChangeLogic(false, false, false, true);
        }
        else
        {
            var popupParams = new CCCPopupRequesterParams();
            popupParams.m_PopupMessage = CDralaviaLocaManager.GetInstance().Get(1001092);
            popupParams.m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get(1001097);
            popupParams.m_Identifier = "InvalidPassword";
            popupParams.m_bShowCancel = false;
            popupParams.m_bShowOK = true;
            popupParams.m_Callback = null;
            popupParams.m_SceneName = "Scn_ForgotPassword";
            CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(popupParams);
		}
	}

    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        CCCPopupRequesterResult popupResult = _Result as CCCPopupRequesterResult;
        if(popupResult != null)
        {
            // For "NetworkProblems", OK retries through m_bRetryLogin and cancel closes the popup.
            // For "InvalidEmailPassword" below, OK returns to email entry and cancel closes the
            // popup.
            if (popupResult.m_Identifier == "NetworkProblems")
            {
                if(popupResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
                {
                    m_bRetryLogin = true;
                }
                else if(popupResult.m_ePopupResult == CCCPopupRequesterResult.EResult.CANCEL)
                {
                    ChangeLogic(false, false, false, false);
                }
            }
            if (popupResult.m_Identifier == "InvalidEmailPassword")
            {
                if(popupResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
                {
                    SwitchScreen(m_SingleInputScreen, 128, 172, 0, 0, 0, m_Email, null);
                    m_State = EState.WAIT_FOR_START;
                    OnTextBoxChangeRequest(m_SingleInputA);
                }
                else if(popupResult.m_ePopupResult == CCCPopupRequesterResult.EResult.CANCEL)
                {
                    ChangeLogic(false, false, false, false);
                }
            }
            // For "InvalidPassword", any result returns to password entry with a cleared box. OK
            // also sends a reset request for m_Email and shows an info popup that names it.
            if (popupResult.m_Identifier == "InvalidPassword")
            {
                m_State = EState.WAIT_FOR_PASSWORD;
                m_Password = string.Empty;
                m_PasswordIsValid = false;
                m_SingleInputA.Text = m_Password;
                if(popupResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
                {
                    OnResetPasswordRequest();
                    CCCPopupRequester.ShowInfo("PasswordResetInfo", CDralaviaLocaManager.GetInstance().Get(60020), CDralaviaLocaManager.GetInstance().Get(60021, m_Email));   
                }
            }
        }
    }
	
	/// <summary>
	/// Arguments map to the result flags in order, and the callers in this class set at most one of
	/// them. Removing the logic ends this popup, and the parent reads the stored Result.
	/// </summary>
	public void ChangeLogic(bool success, bool needUpdate, bool wrongPlatform, bool _ServiceTerminated)
    {
        var result = new CCCMenuProfileResult();

        result.LoginSuccess = success;
        result.NeedsUpdate = needUpdate;
        result.WrongPlatform = wrongPlatform;
        result.ServiceTerminated = _ServiceTerminated;

        Result = result;

        CLogicManager.Instance.RemoveLogic(this);
    }
}
