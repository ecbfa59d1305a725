using UnityEngine;

/// <summary>
/// Put on a GUI object, it hands the events it gets on to the receiver of its screen (the screen's logic).
/// </summary>
public class CGuiCallbackReceiver : MonoBehaviour, IGuiCallbackReceiver
{
    private IGuiCallbackReceiver ScreenReceiver
    {
        get
        {
            CGuiScreen screen = CGuiElement.FindScreen(transform);
            return screen != null ? screen.GuiCallbackReceiver : null;
        }
    }

    public virtual void OnGuiEvent(string _EventName, bool _bEventStart)
    {
        IGuiCallbackReceiver receiver = ScreenReceiver;
        if (receiver != null)
        {
            receiver.OnGuiEvent(_EventName, _bEventStart);
        }
    }

    public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
        IGuiCallbackReceiver receiver = ScreenReceiver;
        if (receiver != null)
        {
            receiver.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
        }
    }
}
