/// <summary>
/// Settings of the error display.
/// </summary>
public class CLogicShowError : CLogic
{
    private static string m_FontName;

    public static string FontName
    {
        get { return m_FontName; }
        set { m_FontName = value; }
    }
}
