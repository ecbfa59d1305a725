/// <summary>
/// Parameters handed to a logic when it is added; OnParams receives them.
/// </summary>
public class CLogicParams
{
    public string m_Identifier;
}
