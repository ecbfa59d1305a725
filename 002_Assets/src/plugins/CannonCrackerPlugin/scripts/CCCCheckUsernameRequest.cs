/// <summary>
/// Backend request for plugin 101 asking about a name; it writes only the CommonName string and
/// reads nothing back.
/// </summary>
public class CCCCheckUsernameRequest : CPluginMessage
{
    public string CommonName;
    
    
    public CCCCheckUsernameRequest()
    {
        m_Type = (int)EMessageType.CCC_CHECK_USERNAME_REQUEST;
        m_eTargetPlugin = ETargetPlugin.BACKEND;
        m_PluginId = 101;
    }

    protected override void DeSerializeData()
    {
    }

    protected override void SerializeData()
    {
        Write(CommonName);
    }
}
