/*
 * Runs a two-step flow that changes the account's login to email and password. The user first
 * enters an email on the single-input screen, then a password twice on the double-input screen.
 * The base class polls the keyboard and calls GetVisibleInput and OnInputChanged, which keep the
 * raw passwords in fields and refresh m_EmailIsValid or m_PasswordsValid. IsInputValid reports the
 * flag for the current m_State, and the base class uses it to show or hide Continue. Continue on
 * the password step sends the credentials to CCCLoginManager. A failure reply opens a requester,
 * and closing that requester returns the flow to the email step.
 */
using System;

public class CCCPopupChangeLoginCredentials : CCCPopupChangePlayerProp
{
    /// <summary>
    /// Holds the email committed for the request: the player's existing email, or the lowercased,
    /// trimmed text taken when leaving the email step.
    /// </summary>
    private string m_Email;
    /// <summary>
    /// Raw password text; the text box itself shows only asterisks, so this field is the only copy
    /// of what was typed.
    /// </summary>
    private string m_Password;
    private string m_PasswordRepeated;
    private bool m_EmailIsValid;
    private bool m_PasswordsValid;

    private State m_State;

    public CCCPopupChangeLoginCredentials()
    {
    }

    public override void OnStart()
    {
        base.OnStart();

        // Device-login players have no email yet, so the box starts empty with a placeholder, and
        // Continue stays hidden until a valid address is typed.
        if (CGameManager.Instance.LocalPlayer.LoginMethod == CCELoginMethod.DEVICE)
        {
            SwitchScreen(m_SingleInputScreen, (int)GUITexts.ChangeEmailHeadline, (int)GUITexts.ChangeEmailLabel, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)GUITexts.EmailPlaceholder, (int)CGuiTextBox.KeyConst.LOCA_ZERO, string.Empty, null);
            m_Email = string.Empty;
            m_EmailIsValid = false;
        }
        else
        {
            SwitchScreen(m_SingleInputScreen, (int)GUITexts.ChangeEmailHeadline, (int)GUITexts.ChangeEmailLabel, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, CGameManager.Instance.LocalPlayer.Email, null);
            m_Email = CGameManager.Instance.LocalPlayer.Email;
            m_EmailIsValid = true;
        }

        // The three explain lines list the password rules, and their check marks start hidden
        // until CheckPassword runs.
        m_DoubleInputExplain0.RenderActive = true;
        m_DoubleInputExplain1.RenderActive = true;
        m_DoubleInputExplain2.RenderActive = true;
        
        SetExplainState(m_DoubleInputExplain0, false);
        SetExplainState(m_DoubleInputExplain1, false);
        SetExplainState(m_DoubleInputExplain2, false);

        m_Password = string.Empty;
        m_PasswordRepeated = string.Empty;

        // After a temporary password, the flow skips straight to the password step and hides
        // Cancel. This prevents going back, so the user must set a new password. The flag is
        // cleared so this happens only once.
        if (CCCLoginManager.Instance.TempPasswordUsed)
        {
            SwitchScreen(m_DoubleInputScreen, (int)GUITexts.ChangePasswordHeadline, (int)GUITexts.ChangePasswordLabelA, (int)GUITexts.ChangePasswordLabelB, 0, 0, string.Empty, string.Empty);
            
            m_State = State.InputPassword;
            m_PasswordsValid = false;
            m_Password = string.Empty;
            // Reads the email box that the earlier SwitchScreen filled, so m_Email matches the
            // shown address.
            m_Email = GetEmail();

            m_DoubleInputBtnCancel.Enabled = false;
            m_DoubleInputBtnCancel.RenderActive = false;

            CCCLoginManager.Instance.TempPasswordUsed = false;
        }
        else
        {
            m_State = State.InputEmail;
        }

        m_PasswordsValid = false;
    }

    /// <summary>
    /// Maps an explain box to its own check image and shows that image only when its rule holds; it
    /// expects one of the three explain boxes.
    /// </summary>
    protected void SetExplainState(CGuiTextBox explainBox, bool valid)
    {
        CGuiImage check = null;
        if (explainBox == m_DoubleInputExplain0)
        {
            check = m_DoubleInputExplain0Check;
        }
        else if (explainBox == m_DoubleInputExplain1)
        {
            check = m_DoubleInputExplain1Check;
        }
        else if (explainBox == m_DoubleInputExplain2)
        {
            check = m_DoubleInputExplain2Check;
        }

        if (valid == true)
        {
            check.RenderActive = true;
        }
        else
        {
            check.RenderActive = false;
        }
    }

    /// <summary>
    /// For the email box, the text is lowercased. For a password box, input is cut to 16
    /// characters, and the raw text is stored in m_Password or m_PasswordRepeated. The box then
    /// gets one asterisk per character: "abc12" is stored as typed and shown as "*****".
    /// </summary>
    protected override string GetVisibleInput(string rawInput, CGuiTextBox textBox)
    {
        if (textBox == m_SingleInputA)
        {
            return rawInput.ToLowerInvariant();
        }
        else
        {
            if (rawInput.Length > 16)
            {
                rawInput = rawInput.Substring(0, 16);
            }

            string normalInput = string.Empty;

            for (int i = 0; i < rawInput.Length; i++)
            {
                normalInput += "*";
            }
            
            if (textBox == m_DoubleInputA)
            {
                m_Password = rawInput;
            }
            else
            {
                m_PasswordRepeated = rawInput;
            }

            return normalInput;
        }
        
    }

    private string GetEmail()
    {
        return m_SingleInputA.Text.ToLowerInvariant().Trim();
    }

    /// <summary>
    /// Password boxes restart empty, and their stored value is cleared with them, because the box
    /// shows asterisks and its text can't seed the keyboard. The email box keeps its current text
    /// and uses the email keyboard.
    /// </summary>
    protected override void OnTextBoxChangeRequest(CGuiTextBox nextTextBox)
    {
        if (nextTextBox == m_SingleInputA)
        {
            StartTextFieldModification(nextTextBox, m_SingleInputA.Text, UnityEngine.TouchScreenKeyboardType.EmailAddress, false, false);
        }
        else
        {
            if (nextTextBox == m_DoubleInputA)
            {
                m_Password = string.Empty;
            }
            else
            {
                m_PasswordRepeated = string.Empty;
            }

            StartTextFieldModification(nextTextBox, string.Empty, UnityEngine.TouchScreenKeyboardType.Default, false, false);
        }
    }

    protected override void OnResetPasswordRequest()
    {
        CDralaviaDebug.LogError("Not implemented!");
    }

    /// <summary>
    /// On the email step, Continue only advances when the address is valid, and it starts the
    /// password step with both fields empty. On the password step, the rules are checked again
    /// before the change request is sent with login method EMAIL.
    /// </summary>
    protected override void OnContinueRequest()
    {
        if (m_State == State.InputEmail)
        {
            if (m_EmailIsValid == true)
            {
                CDralaviaDebug.Log(GetEmail());

                SwitchScreen(m_DoubleInputScreen, (int)GUITexts.ChangePasswordHeadline, (int)GUITexts.ChangePasswordLabelA, (int)GUITexts.ChangePasswordLabelB, 0, 0, string.Empty, string.Empty);
                
                m_State = State.InputPassword;
                m_PasswordsValid = false;
                m_Password = string.Empty;
                m_Email = GetEmail();
            }
        }
        else
        {
            if (CheckPassword() == true)
            {
                CCCLoginManager.Instance.ChangeLoginCredentials(m_Email, m_Password, CCELoginMethod.EMAIL, OnCredentialsChanged);
            }
        }
    }

    protected bool CheckPassword()
    {
        bool lengthIsCorrect = true;
        bool passwordsAreEqual = true;
        bool containsLetterAndNumber = true;
        bool deviceIdUsed = false;

        if ((m_Password.Length < 6 || m_Password.Length > 16))
        {
            lengthIsCorrect = false;
        }

        if (m_PasswordRepeated != m_Password)
        {
            passwordsAreEqual = false;
        }

        bool hasLetter = false;
        bool hasNumber = false;

        // The loop stops early once both a letter and a number have been seen.
        for (int i = 0; i < m_Password.Length && (hasLetter == false || hasNumber == false); ++i)
        {
            if (hasLetter == false && Char.IsLetter(m_Password, i) == true)
            {
                hasLetter = true;
            }

            if (hasNumber == false && Char.IsNumber(m_Password, i))
            {
                hasNumber = true;
            }
        }

        containsLetterAndNumber = hasLetter && hasNumber;

        string pw = m_Password.ToLower();
        string mail = m_Email.ToLower();

        if (pw != mail && pw.Length > 0)
        {
            if (mail.Length <= 16 || mail.Substring(0,16) != pw)
            {
                deviceIdUsed = true;
            }
        }

        bool allValid = lengthIsCorrect && containsLetterAndNumber && deviceIdUsed && passwordsAreEqual;

        SetExplainState(m_DoubleInputExplain0, deviceIdUsed);
        SetExplainState(m_DoubleInputExplain1, lengthIsCorrect);
        SetExplainState(m_DoubleInputExplain2, containsLetterAndNumber);

        return allValid;
    }

    /// <summary>
    /// NONE closes the dialog. Any other code shows the "email_already_used" requester, and
    /// OnChildLogicRemoved handles its closing.
    /// </summary>
    private void OnCredentialsChanged(CCCChangeLoginCredentialsReply.ErrorCode error)
    {
        if (error == CCCChangeLoginCredentialsReply.ErrorCode.NONE)
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else
        {
            CCCPopupRequesterParams logicParams = new CCCPopupRequesterParams()
            {
                m_Identifier = "email_already_used",
                m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get((int)GUITexts.PopupChangeLoginHeadline),
                m_PopupMessage = CDralaviaLocaManager.GetInstance().Get((int)GUITexts.PopupChangeLoginMessage),
                m_bShowCancel = false,
                m_bShowOK = true,
                m_bShowOKLeft = false
            };

            CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(logicParams);
        }
    }

    /// <summary>
    /// Back on the email step closes the dialog. Back on the password step returns to the email
    /// step with the committed email filled in.
    /// </summary>
    protected override void OnCancelRequest()
    {
        if (m_State == State.InputEmail)
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else
        {
            SwitchScreen(m_SingleInputScreen, (int)GUITexts.ChangeEmailHeadline, (int)GUITexts.ChangeEmailLabel, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, m_Email, null);
            m_State = State.InputEmail;
        }
    }

    /// <summary>
    /// Called by the base class on each keyboard change. The email box re-validates its address,
    /// and either password box re-runs the full check.
    /// </summary>
    protected override void OnInputChanged(CGuiTextBox textBox)
    {
        if (textBox == m_SingleInputA)
        {
            m_EmailIsValid = CUtils.IsValidEmail(GetEmail());
        }
        else
        {
            if (CheckPassword() == true)
            {
                m_PasswordsValid = true;
            }
            else
            {
                m_PasswordsValid = false;
            }
        }
    }

    protected override bool IsInputValid()
    {
        if (m_State == State.InputEmail)
        {
            return m_EmailIsValid;
        }
        else
        {
            return m_PasswordsValid;
        }
    }

    /// <summary>
    /// After the failure requester closes, the flow returns to the email step showing the rejected
    /// address so the user can edit it.
    /// </summary>
    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        if (_Result.GetType() == typeof(CCCPopupRequesterResult))
        {
            CCCPopupRequesterResult reqResult = (CCCPopupRequesterResult)_Result;
            if (reqResult.m_Identifier == "email_already_used")
            {
                SwitchScreen(m_SingleInputScreen, (int)GUITexts.ChangeEmailHeadline, (int)GUITexts.ChangeEmailLabel, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, m_Email, null);
                m_State = State.InputEmail;
            }
        }
    }

    private enum State
    {
        InputEmail,
        InputPassword
    }
}
