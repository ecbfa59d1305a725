/// <summary>
/// Backend reply to a credentials change, addressed to plugin 101. Deserialization reads one byte
/// as the error code: 0 is OK and 1 means the username is already used. Nothing is serialized.
/// </summary>
public class CCCChangeLoginCredentialsReply : CPluginMessage
{
    public enum ErrorCode
    {
        OK = 0,
        NONE = OK,
        USERNAME_ALREADY_USED = 1
    }

    public ErrorCode Error;
    
    
    public CCCChangeLoginCredentialsReply()
    {
        m_Type = (int)EMessageType.CCC_CHANGE_LOGIN_CREDENTIALS_REPLY;
        m_eTargetPlugin = ETargetPlugin.BACKEND;
        m_PluginId = 101;
    }
    
    protected override void DeSerializeData()
    {
        Error = (CCCChangeLoginCredentialsReply.ErrorCode)ReadByte();
    }

    protected override void SerializeData()
    {
    }
}
