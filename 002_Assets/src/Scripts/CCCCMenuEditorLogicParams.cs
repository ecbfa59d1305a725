/// <summary>
/// Carries the fortress index handed to the menu editor logic.
/// </summary>
public class CCCCMenuEditorLogicParams : CLogicParams
{
    public int m_iFortressIdx;

    public CCCCMenuEditorLogicParams(int _FortressIdx)
    {
        m_iFortressIdx = _FortressIdx;
    }
}
