/*
 * Runs the username-change popup on the single-input screen. The base class feeds keyboard text
 * through GetVisibleInput, which replaces semicolons. OnInputChanged then caps the name at 16
 * characters. IsInputValid requires a minimum trimmed length, 1 on production builds and 5 on
 * others, and no characters the text mesh can't show. Continue closes the popup when the name is
 * unchanged, or rejects names starting with "player " locally. Otherwise it asks CCCLoginManager
 * to change the name, and its callback either finishes or shows an error requester, which resets
 * the box to the current name when closed.
 */
using System;

public class CCCPopupChangeUsername : CCCPopupChangePlayerProp
{
    public CCCPopupChangeUsername()
    {
    }

    public override void OnStart()
    {
        base.OnStart();

        // Production and other builds differ only in the label loca id; both start with the
        // current player name.
        if (CCCAppInfo.GetCurrentClientVersion() == EVersionType.PRODUCTION)
        {
            SwitchScreen(m_SingleInputScreen, (int)GUITexts.ChangeUsernameHeadline, (int)GUITexts.ChangeUserNameLabel, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, CGameManager.Instance.LocalPlayerName, null);
        }
        else
        {
            SwitchScreen(m_SingleInputScreen, (int)GUITexts.ChangeUsernameHeadline, (int)GUITexts.ChangeUserNamePlaceholder, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, (int)CGuiTextBox.KeyConst.LOCA_ZERO, CGameManager.Instance.LocalPlayerName, null);
        }
    }

    protected override string GetVisibleInput (string rawInput, CGuiTextBox textBox)
    {
        // Semicolons become underscores, so "a;b" is shown and kept as "a_b".
        return rawInput.Replace(';', '_');
    }

    /// <summary>
    /// The name sent to the server and checked for length is trimmed, so "  Bob " counts as "Bob"
    /// with 3 characters.
    /// </summary>
    private string GetFinalInput ()
    {
        return m_SingleInputA.Text.Trim();
    }

    /// <summary>
    /// Only the single input box is editable here, using the default keyboard with no secure entry
    /// or autocorrection.
    /// </summary>
    protected override void OnTextBoxChangeRequest(CGuiTextBox nextTextBox)
    {
        if (nextTextBox == m_SingleInputA)
        {
            StartTextFieldModification(nextTextBox, m_SingleInputA.Text, UnityEngine.TouchScreenKeyboardType.Default, false, false);
        }
    }

    protected override void OnResetPasswordRequest()
    {
        CDralaviaDebug.LogError("Not implemented!");
    }

    protected override void OnContinueRequest()
    {
        if (IsInputValid())
        {
            string newUsername = GetFinalInput();

            // An unchanged name needs no server call; the popup closes and the tutorial trigger
            // still fires.
            if (newUsername == CGameManager.Instance.LocalPlayerName)
            {
                CLogicManager.Instance.RemoveLogic(this);

                CCCTutorialManager.ActivateTrigger("#USERNAME_CHANGED#");

                return;
            }
            else if (newUsername.ToLowerInvariant().StartsWith("player ") == true)
            {
                ShowUsernameAlreadyUsed();
                return;
            }

            
            // The server decides the outcome asynchronously. Only SUCCEEDED closes the popup.
            // ALREADY_USED and INVALID_WORDS show a requester and keep the popup open. Any other
            // result code does nothing.
            CCCLoginManager.Instance.ChangeUsername 
            (
                newUsername,
                (CCCCheckUsernameReply.ResultCode result) =>
                {
                    if (result == CCCCheckUsernameReply.ResultCode.SUCCEEDED)
                    {
                        CCCAchievementManager.Instance.OnRelativeEvent("SetPlayername");
                        CCCTutorialManager.ActivateTrigger("#USERNAME_CHANGED#");

                        // Funnel events are recorded only while the base tutorial is running, and
                        // the instance is checked for null first.
                        if (CCCTutorialManager.Instance != null)
                        {
                            if (CCCTutorialManager.Instance.IsBaseTutorialActive() == true)
                            {
                                CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_SetsUserName_OK);
                                CCCKPIManager.Instance.AddFunnel(CGameManager.Instance.LocalPlayer, FunnelEvent.Tutorial_End);
                            }
                        }

                        CLogicManager.Instance.RemoveLogic(this);
                    }
                    else if (result == CCCCheckUsernameReply.ResultCode.ALREADY_USED)
                    {
                        ShowUsernameAlreadyUsed();
                    }
                    else if (result == CCCCheckUsernameReply.ResultCode.INVALID_WORDS)
                    {
                        ShowInvalidWordsError();
                    }
                }
            );
        }
    }

    private void ShowUsernameAlreadyUsed()
    {
        CCCPopupRequesterParams logicParams = new CCCPopupRequesterParams()
        {
            m_Identifier = "username_already_used",
            m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get((int)GUITexts.PopupChangeUsernameHeadline),
            m_PopupMessage = CDralaviaLocaManager.GetInstance().Get((int)GUITexts.PopupChangeUsernameMessage),
            m_bShowCancel = false,
            m_bShowOK = true,
            m_bShowOKLeft = false
        };

        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(logicParams);
    }

    private void ShowInvalidWordsError()
    {
        CCCPopupRequesterParams logicParams = new CCCPopupRequesterParams()
        {
            m_Identifier = "username_contains_invalid_words",
            m_PopupHeadline = CDralaviaLocaManager.GetInstance().Get((int)GUITexts.PopupInvalidWordsHeadline),
            m_PopupMessage = CDralaviaLocaManager.GetInstance().Get((int)GUITexts.PopupInvalidWordsMessage),
            m_bShowCancel = false,
            m_bShowOK = true,
            m_bShowOKLeft = false
        };

        CLogicManager.Instance.AddLogicExclusive<CCCPopupRequester>(logicParams);
    }

    protected override void OnCancelRequest()
    {
        CLogicManager.Instance.RemoveLogic(this);
    }

    /// <summary>
    /// Names are capped at 16 characters. The cut text is pushed back to the native keyboard so its
    /// buffer matches the box, and OnUpdate then sees the shorter text as one more change.
    /// </summary>
    protected override void OnInputChanged(CGuiTextBox textBox)
    {
        int settingsLength = 16;
        if (textBox.Text.Length > settingsLength)
        {
            textBox.Text = textBox.Text.Substring(0, settingsLength);
            CInputManager.Instance.ChangeTextFieldModification(textBox.Text);
        }
    }

    /// <summary>
    /// Validity uses the trimmed text, so a name of only spaces is never valid.
    /// </summary>
    protected override bool IsInputValid()
    {
        if (CCCAppInfo.GetCurrentClientVersion() == EVersionType.PRODUCTION)
        {
            return GetFinalInput().Length >= 1 && !m_SingleInputA.m_TextMesh.StringContainsInvalidCharacters();
        }
        else
        {
            return GetFinalInput().Length >= 5 && !m_SingleInputA.m_TextMesh.StringContainsInvalidCharacters();
        }
    }

    /// <summary>
    /// After either error requester closes, the box is reset to the current player name.
    /// </summary>
    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        if (_Result.GetType() == typeof(CCCPopupRequesterResult))
        {
            CCCPopupRequesterResult reqResult = (CCCPopupRequesterResult)_Result;
            if (reqResult.m_Identifier == "username_already_used" || reqResult.m_Identifier == "username_contains_invalid_words")
            {
                m_SingleInputA.Text = CGameManager.Instance.LocalPlayerName;
            }
        }
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        // The base handler runs first, and for "BtnBack" it calls OnCancelRequest, which removes
        // this popup; the keyboard is then closed, since the base class closes it only for
        // Continue.
        base.OnGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnBack")
        {
            CInputManager.Instance.CloseKeyboard();
        }
    }
}
