/// <summary>
/// Base class for login-scene popups that edit a player property, with a single-input screen and a
/// double-input screen. OnStart looks up all widgets by name. Subclasses then call SwitchScreen to
/// pick a screen and set its texts. A button press calls the abstract OnTextBoxChangeRequest, which
/// should call StartTextFieldModification to make a text box the target of the native keyboard.
/// Each OnUpdate polls the keyboard text and passes changes through GetVisibleInput into the box,
/// notifying OnInputChanged. It then shows or hides both Continue buttons from IsInputValid,
/// whether or not a box is being edited. Continue and Back go to the subclass's OnContinueRequest
/// and OnCancelRequest.
/// </summary>
public abstract class CCCPopupChangePlayerProp : CCCLogicGuiTutorial
{
    /// <summary>
    /// Text the box held before editing started, restored when Escape is pressed.
    /// </summary>
    protected string m_sOldText;

    protected CGuiElement m_SingleInputScreen;
    protected CGuiTextBox m_SingleInputHeadline;
    protected CGuiTextBox m_SingleInputA;
    protected CGuiTextBox m_SingleInputALabel;
    protected CGuiButton m_SingleInputBtnContinue;
    protected CGuiButton m_SingleInputBtnCancel;

    protected CGuiElement m_MailClippingPlane;
    protected CClippingSettings m_ClippingSettings;

    protected CGuiElement m_DoubleInputScreen;
    protected CGuiTextBox m_DoubleInputHeadline;
    protected CGuiTextBox m_DoubleInputA;
    protected CGuiTextBox m_DoubleInputALabel;
    protected CGuiTextBox m_DoubleInputB;
    protected CGuiTextBox m_DoubleInputBLabel;
    protected CGuiButton m_DoubleInputBtnContinue;
    protected CGuiButton m_DoubleInputBtnCancel;
    protected CGuiTextBox m_DoubleInputExplain0;
    protected CGuiTextBox m_DoubleInputExplain1;
    protected CGuiTextBox m_DoubleInputExplain2;
    protected CGuiImage m_DoubleInputExplain0Check;
    protected CGuiImage m_DoubleInputExplain1Check;
    protected CGuiImage m_DoubleInputExplain2Check;

    /// <summary>
    /// Text box currently fed from the native keyboard; null means no box is being edited, and
    /// OnUpdate then skips polling.
    /// </summary>
    protected CGuiTextBox m_TBCurrent;
    protected CGuiElement m_ActiveScreen;

    protected string m_TBCurrentOldText;

    /// <summary>
    /// Last raw keyboard text seen, so OnUpdate only reacts when the text actually changes.
    /// </summary>
    private string m_InputTextLastIteration;
    private bool m_InputValid;

    /// <summary>
    /// Maps raw keyboard text to what the box displays, such as masking a password; subclasses may
    /// also store the raw text here.
    /// </summary>
    protected abstract string GetVisibleInput(string rawInput, CGuiTextBox textBox);
    protected abstract void OnTextBoxChangeRequest(CGuiTextBox nextTextBox);
    protected abstract void OnContinueRequest();
    protected abstract void OnCancelRequest();
    protected abstract void OnInputChanged(CGuiTextBox textBox);
    protected abstract bool IsInputValid();
    protected abstract void OnResetPasswordRequest();

    public CCCPopupChangePlayerProp()
    {
        GuiScene = "Scn_Login";
        m_ShowLoadingScreen = false;
    }

    ~CCCPopupChangePlayerProp()
    {
        CDralaviaDebug.Log("~CCCPopupChangePlayerProp", CDralaviaLogType.Gui);
    }

    public override void OnStart()
    {
        base.OnStart();

        // Each input text box is found under its label object, not directly under the screen.
        m_SingleInputScreen = FindElement("GUIElement_LoginScreen_01").GetComponent<CGuiElement>();
        m_SingleInputHeadline = CUnityUtils.FindGameObject(m_SingleInputScreen.gameObject, "GuiTextBox_LoginHeadline").GetComponent<CGuiTextBox>();
        m_SingleInputALabel = CUnityUtils.FindGameObject(m_SingleInputScreen.gameObject, "GuiTextBox_EntryA").GetComponent<CGuiTextBox>();
        m_SingleInputA = CUnityUtils.FindGameObject(m_SingleInputALabel.gameObject, "GuiTextBox_UserEntryA").GetComponent<CGuiTextBox>();
        m_SingleInputBtnContinue = CUnityUtils.FindGameObject(m_SingleInputScreen.gameObject, "GuiButton_Continue").GetComponent<CGuiButton>();
        m_SingleInputBtnCancel = CUnityUtils.FindGameObject(m_SingleInputScreen.gameObject, "GuiButton_Back").GetComponent<CGuiButton>();

        m_DoubleInputScreen = FindElement("GUIElement_LoginScreen_02").GetComponent<CGuiElement>();
        m_DoubleInputHeadline = CUnityUtils.FindGameObject(m_DoubleInputScreen.gameObject, "GuiTextBox_ChangePasswordHeadline").GetComponent<CGuiTextBox>();
        m_DoubleInputALabel = CUnityUtils.FindGameObject(m_DoubleInputScreen.gameObject, "GuiTextBox_EntryA").GetComponent<CGuiTextBox>();
        m_DoubleInputA = CUnityUtils.FindGameObject(m_DoubleInputALabel.gameObject, "GuiTextBox_UserEntryA").GetComponent<CGuiTextBox>();
        m_DoubleInputBLabel = CUnityUtils.FindGameObject(m_DoubleInputScreen.gameObject, "GuiTextBox_EntryB").GetComponent<CGuiTextBox>();
        m_DoubleInputB = CUnityUtils.FindGameObject(m_DoubleInputBLabel.gameObject, "GuiTextBox_UserEntryB").GetComponent<CGuiTextBox>();
        m_DoubleInputBtnContinue = CUnityUtils.FindGameObject(m_DoubleInputScreen.gameObject, "GuiButton_Continue").GetComponent<CGuiButton>();
        m_DoubleInputBtnCancel = CUnityUtils.FindGameObject(m_DoubleInputScreen.gameObject, "GuiButton_Back").GetComponent<CGuiButton>();

        m_DoubleInputExplain0 = CUnityUtils.FindScript<CGuiTextBox>(m_DoubleInputScreen.gameObject, "GuiTextBox_Explain_00");
        m_DoubleInputExplain1 = CUnityUtils.FindScript<CGuiTextBox>(m_DoubleInputScreen.gameObject, "GuiTextBox_Explain_01");
        m_DoubleInputExplain2 = CUnityUtils.FindScript<CGuiTextBox>(m_DoubleInputScreen.gameObject, "GuiTextBox_Explain_02");
        m_DoubleInputExplain0Check = CUnityUtils.FindScript<CGuiImage>(m_DoubleInputExplain0.gameObject, "GuiImage_Check");
        m_DoubleInputExplain1Check = CUnityUtils.FindScript<CGuiImage>(m_DoubleInputExplain1.gameObject, "GuiImage_Check");
        m_DoubleInputExplain2Check = CUnityUtils.FindScript<CGuiImage>(m_DoubleInputExplain2.gameObject, "GuiImage_Check");

        // Explain lines start hidden; subclasses that need them switch them on.
        m_DoubleInputExplain0.RenderActive = false;
        m_DoubleInputExplain1.RenderActive = false;
        m_DoubleInputExplain2.RenderActive = false;

        // Nothing is active yet, so the first SwitchScreen always toggles the screens.
        m_TBCurrent = null;
        m_ActiveScreen = null;
        m_InputValid = false;
        SetContinueBtnEnabled(m_InputValid);

        // When "GuiButton_Name" exists, the single-input box is clipped to that element's
        // rectangle. The corner is the element's centre, anchor plus position, minus half its
        // size. A 200x40 element centred at (100, 50) gives the rect x 0, y 30, width 200, height
        // 40.
        m_MailClippingPlane = FindElement("GuiButton_Name");
        if(m_MailClippingPlane != null)
        {
            UnityEngine.Rect clippingRect;
            UnityEngine.Vector3 rectPos = m_MailClippingPlane.GetRelativeAnchor() + m_MailClippingPlane.transform.position;
            rectPos.x -= m_MailClippingPlane.Size.x * 0.5f;
            rectPos.y -= m_MailClippingPlane.Size.y * 0.5f;
            clippingRect = new UnityEngine.Rect(rectPos.x, rectPos.y, m_MailClippingPlane.Size.x, m_MailClippingPlane.Size.y);
            m_ClippingSettings = new CClippingSettings(clippingRect);
            m_ClippingSettings.Apply(m_SingleInputA.gameObject);
        }
    }

    /// <summary>
    /// Screen visibility and enabled state are toggled only when the target screen changes. Loca
    /// ids and texts are rewritten on every call, so it can also refresh the current screen. The
    /// B-box arguments are ignored for the single-input screen. A screen other than these two
    /// changes nothing.
    /// </summary>
    protected void SwitchScreen(CGuiElement nextScreen, int headlineLoca, int labelALoca, int labelBLoca, int contentALoca, int contentBLoca, string contentA, string contentB)
    {
        if (nextScreen == m_SingleInputScreen)
        {
            if (m_ActiveScreen != nextScreen)
            {
                m_SingleInputScreen.RenderActive = true;
                m_SingleInputScreen.Enabled = true;
                m_DoubleInputScreen.RenderActive = false;
                m_DoubleInputScreen.Enabled = false;
                m_DoubleInputHeadline.RenderActive = false;
                m_ActiveScreen = m_SingleInputScreen;
            }

            m_SingleInputHeadline.LocaId = headlineLoca;
            m_SingleInputALabel.LocaId = labelALoca;
            m_SingleInputA.LocaId = contentALoca;
            m_SingleInputA.Text = contentA;
        }
        else if (nextScreen == m_DoubleInputScreen)
        {
            if (m_ActiveScreen != nextScreen)
            {
                m_DoubleInputScreen.RenderActive = true;
                m_DoubleInputScreen.Enabled = true;
                m_DoubleInputHeadline.RenderActive = true;

                m_SingleInputScreen.RenderActive = false;
                m_SingleInputScreen.Enabled = false;
                m_ActiveScreen = m_DoubleInputScreen;
            }

            m_DoubleInputHeadline.LocaId = headlineLoca;
            m_DoubleInputALabel.LocaId = labelALoca;
            m_DoubleInputA.LocaId = contentALoca;
            m_DoubleInputA.Text = contentA;
            m_DoubleInputBLabel.LocaId = labelBLoca;
            m_DoubleInputB.LocaId = contentBLoca;
            m_DoubleInputB.Text = contentB;
        }
    }

    /// <summary>
    /// Old text is saved for Escape, and the box is seeded with the default text before the
    /// keyboard opens. OnInputChanged runs once so the validity flags match the seeded text. The
    /// last-iteration text is set to the default so OnUpdate does not process the same text again.
    /// </summary>
    protected void StartTextFieldModification(CGuiTextBox textBox, string defaultText, UnityEngine.TouchScreenKeyboardType keyboardType, bool _Secure, bool _AutoCorrection)
    {
        m_TBCurrent = textBox;
        m_sOldText = textBox.Text;
        m_TBCurrent.Text = defaultText;
        CInputManager.Instance.StartTextFieldModification(m_TBCurrent.Text, keyboardType, _Secure, _AutoCorrection);
        OnInputChanged(m_TBCurrent);
        m_InputTextLastIteration = defaultText;
    }

    /// <summary>
    /// Continue is only shown or hidden through RenderActive; its Enabled state is left as is.
    /// </summary>
    protected void SetContinueBtnEnabled(bool enabled)
    {
        m_SingleInputBtnContinue.RenderActive = enabled;
        m_DoubleInputBtnContinue.RenderActive = enabled;
    }

    /// <summary>
    /// Polling every frame keeps the box in sync with the native keyboard, which has no change
    /// callback here. Validity is re-read every frame as well.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        
        // Transforms text entered via native keyboard (which can contain all utf8 symbols) into our bitmap string
        if (m_TBCurrent != null)
        {
            string keyboardText = CInputManager.Instance.KeyboardText;
            if(keyboardText != m_InputTextLastIteration)
            {
                // The raw keyboard text is remembered before GetVisibleInput transforms it, so
                // masked or altered display text never causes a false change next frame.
                m_InputTextLastIteration = keyboardText;

                // translates into **** for passwords
                keyboardText = GetVisibleInput(keyboardText, m_TBCurrent);
                m_TBCurrent.Text = keyboardText;

                OnInputChanged(m_TBCurrent);
            }
            // with esc, change will be undone
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
            {
                m_TBCurrent.Text = m_sOldText;
                m_TBCurrent = null;
            }
        }

        m_InputValid = IsInputValid();
        SetContinueBtnEnabled(m_InputValid);
    }

    /// <summary>
    /// Button events come from the scene's event identifiers. The three input buttons pick which
    /// box the subclass should start editing.
    /// </summary>
    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnName")
        {
            OnTextBoxChangeRequest(m_SingleInputA);
        }
        else if (_EventIdentifier == "BtnEntryA")
        {
            OnTextBoxChangeRequest(m_DoubleInputA);
        }
        else if (_EventIdentifier == "BtnEntryB")
        {
            OnTextBoxChangeRequest(m_DoubleInputB);
        }
        else if (_EventIdentifier == "BtnContinue")
        {
            OnContinueRequest();

            // The keyboard is closed after the subclass has handled Continue; Back does not close
            // it here.
            CInputManager.Instance.CloseKeyboard();
        }
        else if (_EventIdentifier == "BtnBack")
        {
            OnCancelRequest();
        }
    }
}
