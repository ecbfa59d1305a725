/// <summary>
/// Backend reply to a username check for plugin 101, whose payload is one byte cast to the result.
/// The value 0 is OK, with NONE and SUCCEEDED as aliases; 1 means already used and 2 means invalid
/// words. Nothing is serialized.
/// </summary>
public class CCCCheckUsernameReply : CPluginMessage
{
    public enum ResultCode
    {
        OK = 0,
        NONE = OK,
        SUCCEEDED = OK,
        ALREADY_USED = 1,
        INVALID_WORDS = 2
    }

    public ResultCode Result;
    
    
    public CCCCheckUsernameReply()
    {
        m_Type = (int)EMessageType.CCC_CHECK_USERNAME_REPLY;
        m_eTargetPlugin = ETargetPlugin.BACKEND;
        m_PluginId = 101;
    }
    
    protected override void DeSerializeData()
    {
        Result = (CCCCheckUsernameReply.ResultCode)ReadByte();
    }

    protected override void SerializeData()
    {
    }
}
