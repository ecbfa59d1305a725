/// <summary>
/// Blinking text cursor attached to a GUI element. The static StartTextFieldModification and
/// CloseKeyboard open or close the input manager's keyboard and record which text box is being
/// edited. Each frame every cursor checks whether its own m_TextBox is that box and is enabled and
/// visible. If so it blinks and follows the text mesh's caret position; otherwise it stays hidden.
/// </summary>
internal class CCCTextBoxCursor : UnityEngine.MonoBehaviour
{
    internal static void StartTextFieldModification(CGuiTextBox _TextBox)
    {
        CInputManager.Instance.StartTextFieldModification(_TextBox.Text);
        s_CurrentTextBox = _TextBox;
    }

    internal static void CloseKeyboard()
    {
        CInputManager.Instance.CloseKeyboard();
        s_CurrentTextBox = null;
    }

    /// <summary>
    /// Looked up lazily and cached, so GetComponent is called only until a component is found.
    /// </summary>
    public CGuiElement GuiElement
    {
        get
        {
            if (m_GuiElement == null)
            {
                m_GuiElement = GetComponent<CGuiElement>();
            }

            return m_GuiElement;
        }
    }

    void Start()
    {
        UpdateCursor();
    }

    void Update()
    {
        UpdateCursor();
        // At 1.33 per second the whole part changes about every 0.75 s; e.g. after 1 s m_Blink is
        // 1.33, which is odd, so the cursor is hidden.
        m_Blink += CUtils.DeltaTimeUnaffected * 1.33f;
    }

    void UpdateCursor()
    {
        if (this.m_TextBox != null && this.m_TextBox.m_TextMesh != null && this.m_TextBox.Enabled && this.m_TextBox.RenderActive)
        {
            if (s_CurrentTextBox == this.m_TextBox)
            {
                // An even whole part shows the cursor and an odd one hides it.
                if ((int)m_Blink % 2 == 0)
                {
                    this.GuiElement.RenderActive = true;
                }
                else
                {
                    this.GuiElement.RenderActive = false;
                }

                // Starts at the box's anchor, moves left by half the box width to its left edge
                // and 0.1 toward negative z, then adds the text mesh offset and the last caret
                // position.
                transform.localPosition = m_TextBox.GetRelativeAnchor() + new UnityEngine.Vector3(-m_TextBox.Size.x * 0.5f, 0f, -0.1f) + m_TextBox.m_TextMesh.AnchorOffset + (UnityEngine.Vector3)m_TextBox.m_TextMesh.LastCursorPos;
            }
            else
            {
                this.GuiElement.RenderActive = false;
            }
        }
        else if (GuiElement)
        {
            GuiElement.RenderActive = false;
        }
    }

    public CGuiTextBox m_TextBox;
    float m_Blink;
    internal static CGuiTextBox s_CurrentTextBox;
    CGuiElement m_GuiElement;
}
