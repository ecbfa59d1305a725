/// <summary>
/// Backend request for plugin 101 that writes the new username and then the new password, so the
/// receiver must read them in that order. Nothing is read back.
/// </summary>
public class CCCChangeLoginCredentialsRequest : CPluginMessage
{
    public string NewUsername;
    public string NewPassword;
    
    
    public CCCChangeLoginCredentialsRequest()
    {
        m_Type = (int)EMessageType.CCC_CHANGE_LOGIN_CREDENTIALS_REQUEST;
        m_eTargetPlugin = ETargetPlugin.BACKEND;
        m_PluginId = 101;
    }

    protected override void DeSerializeData()
    {
    }

    protected override void SerializeData()
    {
        Write(NewUsername);
        Write(NewPassword);
    }
}
