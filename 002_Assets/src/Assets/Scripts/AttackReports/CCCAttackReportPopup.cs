/*
 * Popup attached to an attack report list entry, offering attack and visit buttons. The
 * constructor finds both buttons under the popup root and applies the energy price to the attack
 * button. On fade-in it positions itself below the target entry. It disables both buttons when the
 * entry's enemy is the local player and enables them otherwise.
 */
using UnityEngine;

public class CCCAttackReportPopup : CCCPopupObjectBase
{
    #region private_variables
    private CGuiButton m_BtnAttack;
    private CGuiButton m_BtnVisit;
    #endregion

    #region PopupObject_Overrides
    public CCCAttackReportPopup(CGuiElement _PopupRoot) : base(_PopupRoot) 
    {
        m_BtnAttack = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Attack");
        CCCEnergyManager.SetEnergyPrice(m_BtnAttack);
        m_BtnVisit = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Visit");
    }

    protected override void OnUpdateAnim(float _fFadeValue)
    {
        // Scales X and Y by the m_fFadeValue field while Z stays 1.
        if (m_PopupRoot != null)
            m_PopupRoot.transform.localScale = new Vector3(m_fFadeValue, m_fFadeValue, 1f);
    }

    protected override void OnFadeInStart()
    {
        if (m_TargetObject != null)
        {
            bool isMyEntry = false;
            CCCScrollAreaItemAttackReportEntry other = m_TargetObject as CCCScrollAreaItemAttackReportEntry;
            if (other != null)
            {
                Vector3 newPos = other.transform.position;
                // Placed 30 units below the entry, with z fixed at -0.1.
                newPos.y = newPos.y - 30f;
                newPos.z = -0.1f;
                m_PopupRoot.transform.position = newPos;
                if (other.AttackReportEntry.m_EnemyId == CGameManager.Instance.LocalPlayer.Id)
                {
                    isMyEntry = true;
                }
            }

            // Reached only with a non-null target. A target that is not a report entry leaves
            // isMyEntry false, so both buttons are enabled.
            if (isMyEntry)
            {
                m_BtnAttack.NextState = CStateObjects.EState.EDisabled;
                m_BtnVisit.NextState = CStateObjects.EState.EDisabled;
            }
            else
            {
                m_BtnAttack.NextState = CStateObjects.EState.EActive;
                m_BtnVisit.NextState = CStateObjects.EState.EActive;
            }
        }
    }
    #endregion

    #region public_methods
    public CCCScrollAreaItemAttackReportEntry GetTargetObject()
    {
        // Returns null when the target is not an attack report entry.
        return m_TargetObject as CCCScrollAreaItemAttackReportEntry;
    }
    #endregion
}
