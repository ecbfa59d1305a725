/*
 * Reply message read from the game plugin after user info is set, carrying manual RC, VC and ID
 * values and an optional coupon code.
 */
using System;



public class CCCSetUserInfoReply_V2 : CPluginMessage
{
    public int     m_ManualRC                                       = 0;
    public int     m_ManualVC                                       = 0;
    public int     m_ManualID                                       = -1;

    public bool    m_CouponReachedNow                               = false;
    public String  m_CouponCode                             = null;

    public CCCSetUserInfoReply_V2()
    {
        m_eTargetPlugin = ETargetPlugin.E_GAME;
        m_Type = (int)EMessageType.CCC_SET_USER_INFO_REPLY_V2;
    }

    protected override void SerializeData() { }

    protected override void DeSerializeData()
    {
       m_ManualRC = ReadInt();
       m_ManualVC = ReadInt();
       m_ManualID = ReadInt();
       m_CouponReachedNow = ReadBool();
       // The coupon string is on the wire only when the flag is set; otherwise m_CouponCode keeps
       // its previous value, which is null by default.
       if(m_CouponReachedNow)
       {
           m_CouponCode = ReadString();
       }
    }
}
