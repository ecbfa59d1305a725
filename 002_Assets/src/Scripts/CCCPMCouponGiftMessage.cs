/// <summary>
/// Plugin message pair for redeeming a coupon: the request serializes only the requested code, and
/// the reply deserializes a validity flag followed by the gift code.
/// </summary>
public class CCCPMCouponGiftReply : CPluginMessage
{
    public bool m_CouponValid;
    public string m_CouponGiftCode;

    public CCCPMCouponGiftReply()
    {
        m_eTargetPlugin = ETargetPlugin.ePluginClient;
        m_Type = -12;
    }

    protected override void SerializeData()
    {
		// not used
    }
    protected override void DeSerializeData()
    {
        // These reads must follow the sender's write order, bool first and then string.
        m_CouponValid = ReadBool();
        m_CouponGiftCode = ReadString();
    }

}

public class CCCPMCouponGiftRequest : CPluginMessage
{
    public string m_CouponGiftReqCode;

    public CCCPMCouponGiftRequest()
    {
        m_eTargetPlugin = ETargetPlugin.ePluginClient;
        m_Type =  -13;
    }
    protected override void SerializeData()
    {
        // The code is the only field written, so it is the whole request payload.
        Write(m_CouponGiftReqCode);
    }
    protected override void DeSerializeData()
    {
		// not used
    }
}
