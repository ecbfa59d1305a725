/*
 * Carries premium (RC) and ingame (VC) amounts, and whether each is shown, for the currency popup.
 */
using UnityEngine;


//------------------------------------------------------------------------------
// 
//------------------------------------------------------------------------------
public class CCCPopupCurrencyParams : CCCPopupRequesterParams
{
    public int m_iRC            = 0;
    public bool m_bShowRC       = false;

    public int m_iVC            = 0;
    public bool m_bShowVC       = false;
}
