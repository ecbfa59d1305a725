/// <summary>
/// A plugin message for the common module that writes m_UUID and then m_jsonKPI as its payload;
/// reading a payload back fills in nothing.
/// </summary>
public class CCCAddKpiValueRequest : CPluginMessage
{
    #region create one by constructor

    public CCCAddKpiValueRequest()
    {
        m_eTargetPlugin = ETargetPlugin.COMMON_MODULE;
        m_Type = -2;
        m_PluginId = 101;
    }

    #endregion


    protected override void DeSerializeData()
    {
    }

    #region create by binary stream

    protected override void SerializeData()
    {
        this.Write(this.m_UUID);
        this.Write(this.m_jsonKPI);
    }

    #endregion

    public int m_UUID;
    public string m_jsonKPI;
}
