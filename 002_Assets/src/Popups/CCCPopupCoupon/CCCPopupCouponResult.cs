/*
 * Empty result type that both coupon popups assign as their Result.
 */
using UnityEngine;


//------------------------------------------------------------------------------
// 
//------------------------------------------------------------------------------
internal class CCCPopupCouponResult : CLogicResult
{
    public CCCPopupCouponResult()
    {

    }
}
