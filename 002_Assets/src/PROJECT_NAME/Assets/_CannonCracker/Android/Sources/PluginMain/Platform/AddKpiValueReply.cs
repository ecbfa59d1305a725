/// <summary>
/// A plugin message for the common module whose binary payload, when read, holds one integer stored
/// in m_UUID; serializing it writes nothing.
/// </summary>
public class CCCAddKpiValueReply : CPluginMessage
{
    #region create one by constructor

    public CCCAddKpiValueReply()
    {
        m_eTargetPlugin = ETargetPlugin.COMMON_MODULE;
        m_Type = -1;
        m_PluginId = 101;
    }

    #endregion


    protected override void SerializeData()
    {
    }

    #region create by binary stream

    protected override void DeSerializeData()
    {
        this.m_UUID = this.ReadInt();
    }

    #endregion


    public int m_UUID;
}
