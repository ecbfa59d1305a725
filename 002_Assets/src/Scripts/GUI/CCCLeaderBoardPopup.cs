/*
 * Places the leaderboard popup next to the row that opened it and switches its attack button off
 * when that row is the local player. On fade-in the target is checked as either a leaderboard
 * entry or a Facebook friend row, and both get the same offset and the same local-player test. The
 * popup's scale follows the fade value while animating.
 */
using UnityEngine;

public class CCCLeaderboardPopup : CCCPopupObjectBase
{
    private CGuiButton m_BtnAttack;
    private CGuiButton m_BtnVisit;

    /// <summary>
    /// Buttons are found by child name under the popup root; the attack button also gets its energy
    /// price applied once here.
    /// </summary>
    public CCCLeaderboardPopup(CGuiElement _PopupRoot)
        : base(_PopupRoot)
    {
        m_BtnAttack = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Attack");
        CCCEnergyManager.SetEnergyPrice(m_BtnAttack);

        m_BtnVisit = CUnityUtils.FindScript<CGuiButton>(m_PopupRoot.gameObject, "GuiButton_Visit");
    }

    protected override void OnUpdateAnim(float _fFadeValue)
    {
        if (m_PopupRoot != null)
        {
            m_PopupRoot.transform.localScale = new Vector3(m_fFadeValue, m_fFadeValue, 1.0f);
        }
    }

    protected override void OnFadeInStart()
    {
        if (null != m_TargetObject)
        {
            bool aIsLocalPlayer = false;

            CCCScrollAreaItemLeaderBoardEntry aLeaderboardEntry = m_TargetObject as CCCScrollAreaItemLeaderBoardEntry;
            if (aLeaderboardEntry != null)
            {
                // Offset from the row's world position, e.g. a row at (200, 400, 5) puts the popup
                // at (300, 370, 0), since z is forced to 0.
                Vector3 aPosition = aLeaderboardEntry.transform.position;
                aPosition.x = aPosition.x + 100.0f;
                aPosition.y = aPosition.y - 30.0f;
                aPosition.z = 0;
                m_PopupRoot.transform.position = aPosition;

                if (aLeaderboardEntry.LeaderBoardUserData.Id == CGameManager.Instance.LocalPlayer.Id)
                {
                    aIsLocalPlayer = true;
                }
            }
            else
            {
                CCCScrollAreaItemFacebookFriend aFacebookFriend = m_TargetObject as CCCScrollAreaItemFacebookFriend;
                if (aFacebookFriend != null)
                {
                    Vector3 aPosition = aFacebookFriend.transform.position;
                    aPosition.x = aPosition.x + 100.0f;
                    aPosition.y = aPosition.y - 30.0f;
                    aPosition.z = 0;
                    m_PopupRoot.transform.position = aPosition;

                    if (aFacebookFriend.UserData.userId == CGameManager.Instance.LocalPlayer.Id)
                    {
                        aIsLocalPlayer = true;
                    }
                }
            }

            // Attack is off for the player's own row and on otherwise, including when the target
            // is neither row type.
            if (aIsLocalPlayer)
            {
                m_BtnAttack.NextState = CStateObjects.EState.STATE_OFF;
            }
            else
            {
                m_BtnAttack.NextState = CStateObjects.EState.STATE_ON;
            }
        }
    }

    public object GetTargetObject()
    {
        return m_TargetObject;
    }

}
