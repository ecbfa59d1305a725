
/// <summary>
/// GUI logic that turns button state changes into tutorial triggers. When _eState is released but
/// the button's own state is not, OnGuiButtonPressed runs and "Pressed_" plus the event id fires.
/// In the reverse case, OnGuiButtonReleased runs and the bare id fires, but only while the mouse is
/// still over the button. With m_ShowLoadingScreen set, the loading screen shows after construction
/// and hides with 0.4 at start.
/// </summary>
public class CCCLogicGuiTutorial : CLogicGui
{
    protected bool m_ShowLoadingScreen = true;

    public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
        if (_Button == null) return;

        // Change from normal Released button to a pressed button state...
        if (_eState == CStateObjects.EState.STATE_RELEASED && _Button.m_eState != CStateObjects.EState.STATE_RELEASED)
        {
            OnGuiButtonPressed(_Button, _EventIdentifier);
            CCCTutorialManager.ActivateTrigger("Pressed_" + _EventIdentifier);
        }
        // Release a pressed button...
        else if (_eState != CStateObjects.EState.STATE_RELEASED && _Button.m_eState == CStateObjects.EState.STATE_RELEASED && _Button.GetMouseOver())
        {
            OnGuiButtonReleased(_Button, _EventIdentifier);
            CCCTutorialManager.ActivateTrigger(_EventIdentifier);
        }
    }

    public override void OnPostConstruct()
    {
        base.OnPostConstruct();

        if (m_ShowLoadingScreen)
            CCCLoadingScreenManager.ShowScreen(0.0f, 0.0f);
    }

    public override void OnLoad()
    {
        base.OnLoad();
    }

    public override void OnStart()
    {
        base.OnStart();

        if (m_ShowLoadingScreen)
            CCCLoadingScreenManager.HideScreen(0.4f);
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }
}
