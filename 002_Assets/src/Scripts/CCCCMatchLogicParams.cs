/// <summary>
/// Carries the scene name, scenario number and an optional level field into match logic; the
/// two-argument constructor leaves the field null.
/// </summary>
public class CCCCMatchLogicParams : CLogicParams
{
    public string m_strScene;
    public int m_iScenario;

    public CCCBaseField m_LevelField;

    public CCCCMatchLogicParams(string _Scene, int _scenario)
    { 
        m_strScene = _Scene;
        m_iScenario = _scenario;
        m_LevelField = null;
    }

    public CCCCMatchLogicParams(string _Scene, int _scenario, CCCBaseField _field)
    {
        m_strScene = _Scene;
        m_iScenario = _scenario;
        m_LevelField = _field;
    }
}
