using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the GUI each frame: reads the pointer, presses and releases the buttons of the screens that get input
/// (highest Priority first, then the front screen), and gives the enabled screens their screen updates.
/// The GUI is laid out for a virtual resolution of 1024x768, shown 768 high and as wide as the screen's aspect allows.
/// </summary>
public class CGuiManager : CDralaviaManagerBase
{
    internal static readonly Vector2 VirtualResolution = new Vector2(1024, 768);

    private static CGuiManager m_Instance;
    private CGuiButton m_PressedButton;
    private Vector3 m_vPointerPosition;
    private bool m_bAnyButtonOver;

    public static CGuiManager Instance
    {
        get { return m_Instance; }
    }

    public Vector2 ScreenResolution
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    /// <summary>
    /// Scale from the virtual 1024x768 layout to the visible GUI area.
    /// </summary>
    public Vector3 CorrectionFactor
    {
        get
        {
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : VirtualResolution.x / VirtualResolution.y;
            return new Vector3(VirtualResolution.y * aspect / VirtualResolution.x, 1, 1);
        }
    }

    internal Vector3 PointerPosition
    {
        get { return m_vPointerPosition; }
    }

    public Vector3 GetVirtualResolutionHalf()
    {
        return Vector3.Scale(new Vector3(VirtualResolution.x * 0.5f, VirtualResolution.y * 0.5f, 0), CorrectionFactor);
    }

    /// <summary>
    /// A position of the virtual layout moved to where it is on the visible GUI area.
    /// </summary>
    public Vector3 GetTranslatedPosition(Vector3 _vPosition)
    {
        return Vector3.Scale(_vPosition, CorrectionFactor);
    }

    public bool IsAnyButtonPressed()
    {
        return m_PressedButton != null;
    }

    public bool IsAnyButtonOver()
    {
        return m_bAnyButtonOver;
    }

    protected override void OnAddManager()
    {
        m_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        bool down, held, up;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            m_vPointerPosition = touch.position;
            down = touch.phase == TouchPhase.Began;
            up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            held = !up;
        }
        else
        {
            m_vPointerPosition = Input.mousePosition;
            down = Input.GetMouseButtonDown(0);
            held = Input.GetMouseButton(0);
            up = Input.GetMouseButtonUp(0);
        }

        List<CGuiScreen> screens = GetInputScreens();
        CGuiButton hit = null;
        foreach (CGuiScreen screen in screens)
        {
            foreach (CGuiButton button in screen.GetComponentsInChildren<CGuiButton>())
            {
                if (button.IsActive() && button.HitTest(m_vPointerPosition) && (hit == null || IsBefore(button, hit)))
                {
                    hit = button;
                }
            }
        }
        m_bAnyButtonOver = hit != null;
        CGuiButton.HighestPriority = hit != null ? hit.Priority : float.MinValue;

        if (m_PressedButton != null && (up || !held))
        {
            CGuiButton button = m_PressedButton;
            m_PressedButton = null;
            if (button != null && button.m_eState == CStateObjects.EState.PRESSED)
            {
                button.ChangeState(CStateObjects.EState.RELEASED);
            }
        }
        else if (down && hit != null && CGuiButton.IsAllowed(hit))
        {
            m_PressedButton = hit;
            if (hit.GuiCallbackReceiver == null && !string.IsNullOrEmpty(CGuiButton.SfxPressDefault) && CAudioManager.Instance != null)
            {
                CAudioManager.Instance.Play(CGuiButton.SfxPressDefault);
            }
            hit.ChangeState(CStateObjects.EState.PRESSED);
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            PressBackButton(screens);
        }

        foreach (CGuiScreen screen in CGuiScreen.s_Screens.ToArray())
        {
            if (screen.IsEnabled && screen.m_Logic != null)
            {
                foreach (CGuiElement element in CGuiElement.GetChildElements(screen.transform))
                {
                    element.ScreenUpdate();
                    element.ScreenPostUpdate(null);
                }
            }
        }
    }

    // The back key clicks the newest usable back button.
    private void PressBackButton(List<CGuiScreen> _Screens)
    {
        for (int i = _Screens.Count - 1; i >= 0; i--)
        {
            foreach (CGuiBackButton button in _Screens[i].GetComponentsInChildren<CGuiBackButton>())
            {
                if (button.IsActive() && CGuiButton.IsAllowed(button))
                {
                    button.ChangeState(CStateObjects.EState.PRESSED);
                    m_vPointerPosition = button.GetCamera().WorldToScreenPoint(button.transform.TransformPoint(button.GetRelativeAnchor()));
                    button.ChangeState(CStateObjects.EState.RELEASED);
                    return;
                }
            }
        }
    }

    // Button a goes before button b: higher priority, else the front screen (camera depth), else the nearer one.
    private static bool IsBefore(CGuiButton _A, CGuiButton _B)
    {
        if (_A.Priority != _B.Priority)
        {
            return _A.Priority > _B.Priority;
        }
        float depthA = _A.GetCamera() != null ? _A.GetCamera().depth : 0, depthB = _B.GetCamera() != null ? _B.GetCamera().depth : 0;
        if (depthA != depthB)
        {
            return depthA > depthB;
        }
        return _A.transform.position.z < _B.transform.position.z;
    }

    // The enabled screens whose logic gets GUI events (screens of no logic always do), back to front.
    private static List<CGuiScreen> GetInputScreens()
    {
        List<CGuiScreen> screens = new List<CGuiScreen>();
        foreach (CGuiScreen screen in CGuiScreen.s_Screens)
        {
            if (screen.IsEnabled && (screen.m_Logic == null || CLogicManager.Instance == null || CLogicManager.Instance.IsInputActive(screen.m_Logic)))
            {
                screens.Add(screen);
            }
        }
        screens.Sort((a, b) => (a.GuiCamera != null ? a.GuiCamera.depth : 0).CompareTo(b.GuiCamera != null ? b.GuiCamera.depth : 0));
        return screens;
    }
}
