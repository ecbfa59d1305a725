/*
 * Plain record of a player's coupon state, with a ToString for logging.
 */
using System;

public class CCCBasePlayerCouponData
{
    public bool IsCouponUser;
    public int Level;
    public float Value;
    public DateTime ExpiryDate;
    public bool Reached;
    public string Code;

    public CCCBasePlayerCouponData()
    {
    }

    /// <summary>
    /// For non-coupon users only IsCouponUser is printed. Otherwise every field is added, separated
    /// by semicolons inside CouponData[...].
    /// </summary>
    public override string ToString()
    {
        string ret = string.Empty;
        ret += "IsCouponUser=" + IsCouponUser;
        if (IsCouponUser)
        {
            ret += "; Level=" + Level;
            ret += "; Value=" + Value;
            ret += "; ExprityDate=" + ExpiryDate.ToString();
            ret += "; Reached=" + Reached;
            ret += "; Code=" + Code;
        }
        return "CouponData[" + ret + "]";
    }
}
