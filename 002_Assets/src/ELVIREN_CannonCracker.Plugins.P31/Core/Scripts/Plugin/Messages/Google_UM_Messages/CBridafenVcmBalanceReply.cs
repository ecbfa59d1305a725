using System;

public class CCCBridafenVcmBalanceReply : CPluginMessage
{
    #region Enumeration
    public enum Code : int
    {
        OK = 0,
        ERROR_NOT_AVAILABLE = 1,
        ERROR_REQUEST_FAILED = 2
    }
    #endregion

    #region Members
    public Code m_Code;
    public DateTime m_Time;
    public Int64 m_FreeAmount;
    public Int64 m_PaidAmount;
    #endregion

    #region Constructor
    public CCCBridafenVcmBalanceReply()
    {
        m_Type           = -119;
        m_eTargetPlugin  = ETargetPlugin.GoogleCPP;
        m_PluginId       = 103;
        #if UNITY_IOS
        m_eTargetPlugin = ETargetPlugin.AppleAppStore;
        m_PluginId       = CGameConfiguration.IAP_SW_PLUGIN_ID;
        #endif
    }
    #endregion

    #region DeSerialization
    protected override void DeSerializeData()
    {
        m_Code          = (Code)ReadByte();
        m_Time          = ReadTime();
        m_FreeAmount    = ReadLong();
        m_PaidAmount    = ReadLong();
    }
    #endregion

    #region Serialization
    protected override void SerializeData()
    {
    }
    #endregion
}
