using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A clickable GUI element. The GUI manager moves its state (RELEASED, PRESSED on pointer down, RELEASED on up)
/// and sends each change to its receiver, else to the enclosing element, else to the screen's logic.
/// </summary>
public class CGuiButton : CGuiElement
{
    private static string m_SfxPressDefault;
    private static float m_fHighestPriority = float.MinValue;
    private static List<KeyValuePair<IGuiButtonFilter, int>> m_Filters = new List<KeyValuePair<IGuiButtonFilter, int>>();

    public CStateObjects.EState m_eState = CStateObjects.EState.RELEASED;
    public string m_EventIdentifier;
    public float m_fPriority;
    private bool m_bHasNextState;
    private CStateObjects.EState m_eNextState;
    private bool m_bSelected;
    private object m_UserData;
    private IGuiCallbackReceiver m_GuiCallbackReceiver;
    private CGuiButtonGroupCallback m_GroupCallback;

    public static string SfxPressDefault
    {
        get { return m_SfxPressDefault; }
        set { m_SfxPressDefault = value; }
    }

    /// <summary>
    /// Priority of the button under the pointer this frame; float.MinValue when there is none.
    /// </summary>
    public static float HighestPriority
    {
        get { return m_fHighestPriority; }
        internal set { m_fHighestPriority = value; }
    }

    public static void AddButtonFilter(IGuiButtonFilter _Filter, int _Priority)
    {
        RemoveButtonFilter(_Filter);
        m_Filters.Add(new KeyValuePair<IGuiButtonFilter, int>(_Filter, _Priority));
        m_Filters.Sort((a, b) => b.Value.CompareTo(a.Value));
    }

    public static void RemoveButtonFilter(IGuiButtonFilter _Filter)
    {
        m_Filters.RemoveAll(f => f.Key == _Filter);
    }

    internal static bool IsAllowed(CGuiButton _Button)
    {
        foreach (KeyValuePair<IGuiButtonFilter, int> filter in m_Filters.ToArray())
        {
            if (!filter.Key.ButtonAllowed(_Button))
            {
                return false;
            }
        }
        return true;
    }

    public string EventIdentifier
    {
        get { return string.IsNullOrEmpty(m_EventIdentifier) ? name : m_EventIdentifier; }
        set { m_EventIdentifier = value; }
    }

    public float Priority
    {
        get { return m_fPriority; }
        set { m_fPriority = value; }
    }

    /// <summary>
    /// The state to take at the next screen update.
    /// </summary>
    public CStateObjects.EState NextState
    {
        set
        {
            m_eNextState = value;
            m_bHasNextState = true;
        }
    }

    public bool Selected
    {
        get { return m_bSelected; }
        set
        {
            bool changed = m_bSelected != value;
            m_bSelected = value;
            if (changed && m_GroupCallback != null)
            {
                m_GroupCallback.OnSelection(this, value);
            }
        }
    }

    public object UserData
    {
        get { return m_UserData; }
        set { m_UserData = value; }
    }

    /// <summary>
    /// The loca id of the button's label.
    /// </summary>
    public int LocaId
    {
        set
        {
            CGuiTextBox label = GetComponentInChildren<CGuiTextBox>(true);
            if (label != null)
            {
                label.LocaId = value;
            }
        }
    }

    public IGuiCallbackReceiver GuiCallbackReceiver
    {
        get { return m_GuiCallbackReceiver; }
        set { m_GuiCallbackReceiver = value; }
    }

    public CGuiButtonGroupCallback GroupCallback
    {
        get { return m_GroupCallback; }
        set { m_GroupCallback = value; }
    }

    /// <summary>
    /// Whether the pointer is on the button.
    /// </summary>
    public bool GetMouseOver()
    {
        return CGuiManager.Instance != null && HitTest(CGuiManager.Instance.PointerPosition);
    }

    /// <summary>
    /// Usable: shown, enabled (the elements above it too) and not INACTIVE.
    /// </summary>
    internal bool IsActive()
    {
        for (CGuiElement element = this; element != null; element = element.Parent)
        {
            if (!element.Enabled)
            {
                return false;
            }
        }
        return m_eState != CStateObjects.EState.INACTIVE && IsVisible();
    }

    /// <summary>
    /// Moves the button to the new state. The receiver gets the new state while m_eState still holds the old one.
    /// </summary>
    internal void ChangeState(CStateObjects.EState _eState)
    {
        if (m_GuiCallbackReceiver != null)
        {
            m_GuiCallbackReceiver.OnGuiButtonEvent(this, _eState, EventIdentifier);
        }
        else
        {
            OnGuiButtonEvent(this, _eState, EventIdentifier);
        }
        m_eState = _eState;
    }

    public override void ScreenUpdate()
    {
        if (m_bHasNextState)
        {
            m_bHasNextState = false;
            m_eState = m_eNextState;
        }
        base.ScreenUpdate();
    }
}
