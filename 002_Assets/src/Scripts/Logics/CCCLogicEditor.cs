
/// <summary>
/// Runs the fortress editor in "EmptyScene". It keeps params only of type
/// CCCCMenuEditorLogicParams. On start it logs the analytics screen, adds CCCFortressEditorManager
/// as "FortressEditorManager" and disables scrolling and zoom. OnEnd removes the manager by that
/// same name, so the two names must match.
/// </summary>
public class CCCLogicEditor : CLogic
{
    private CCCCMenuEditorLogicParams m_Params;

    public CCCLogicEditor()
    {
        Scene = "EmptyScene";
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        CCCCMenuEditorLogicParams aParams = _Params as CCCCMenuEditorLogicParams;
        if (aParams != null)
        {
            m_Params = aParams;
        }
    }

    public override void OnStart()
    {
        CGoogleAnalyticsManager.LogScreen("FestungsEditor");
        CDralaviaMasterManager.Instance.AddManager<CCCFortressEditorManager>("FortressEditorManager");

        CInputManager.Instance.EnableScrolling = false;
        CInputManager.Instance.EnableZoom = false;
    }

    public override void OnEnd()
    {
        CDralaviaMasterManager.Instance.RemoveManager("FortressEditorManager");
    }
}
