/// <summary>
/// Builds the CannonCracker version-check request, message type -89: writes the client's major,
/// minor and revision numbers, then the platform as an int, and reads nothing back.
/// </summary>
public class CCCPMVersionCheckRequest_V2 : CPluginMessage
{
    public UserDevicePlatform Platform;

    public CCCPMVersionCheckRequest_V2()
    {
        m_eTargetPlugin = ETargetPlugin.CannonCracker;
        m_Type = -89;
    }
    protected override void SerializeData()
    {
        Write(CCCAppInfo.GetVersionMajor());
        Write(CCCAppInfo.GetVersionMinor());
        Write(CCCAppInfo.GetVersionRevision());
        Write((int)Platform);
    }
    protected override void DeSerializeData()
    {
    }
}
