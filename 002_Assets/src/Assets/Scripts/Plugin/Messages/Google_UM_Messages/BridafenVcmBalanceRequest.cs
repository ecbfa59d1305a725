public class CCCBridafenVcmBalanceRequest : CPluginMessage
{
    public CCCBridafenVcmBalanceRequest()
    {
        m_Type              = -120;
        m_eTargetPlugin 	= ETargetPlugin.GoogleCPP;
        m_PluginId    		= 103;
        #if UNITY_IOS
        m_eTargetPlugin = ETargetPlugin.AppleAppStore;
        m_PluginId      = CGameConfiguration.IAP_SW_PLUGIN_ID;
        #endif
    }

    protected override void DeSerializeData()
    {
    }

    protected override void SerializeData()
    {
    }
}
