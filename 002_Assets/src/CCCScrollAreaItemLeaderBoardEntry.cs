/*
 * Shows one ranked player row in a scrolling leaderboard list, marks the local player's row or a
 * search result with a special frame, and opens the parent menu's popup on a tap. Init finds the
 * row's child GUI pieces by name. SetLeaderboardEntry stores the entry and the menu and calls
 * UpdateFromUserData, which fills the texts and ends by applying the Normal mode. Presses and
 * releases arrive in OnGuiButtonEvent, which keeps the press position, so a release that moved too
 * far is treated as scrolling. Other GUI events go to the parent's receiver.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine;

public class CCCScrollAreaItemLeaderBoardEntry : CCCScrollAreaItemBase, IGuiCallbackReceiver
{
    #region members

    /// <summary>
    /// Row root, which shares its child name with the popup button and is hidden when no entry is
    /// set.
    /// </summary>
    private CGuiElement m_RootElement;

    private CGuiButton m_BtnOpenPopup;

    private CGuiTextBox m_TBName;
    private CGuiTextBox m_TBRank;
    private CGuiTextBox m_TBHonor;
    private CGuiTextBox m_TBLevel;

    private CGuiImage m_ImgOnline;

    private CCCLeaderboardUserData m_LeaderBoardUserData;

    /// <summary>
    /// Normalized pointer position at press time, compared on release to separate taps from drags.
    /// </summary>
    private Vector3 m_vBtnInfoClickBeginPos;

    private CCCMenuLeaderBoards m_ParentMenu;

    private CGuiImageSliced m_BGNormal;
    private CGuiImageSliced m_BGYou;

    #endregion
  
    #region properties

    public CGuiElement RootElement{get{return m_RootElement;}}
    public CCCLeaderboardUserData LeaderBoardUserData{get{return m_LeaderBoardUserData;}}

    #endregion

    #region methods

    public override void Init(LinkedListNode<GameObject> _ListNode)
    {
        base.Init(_ListNode);
        m_RootElement = CUnityUtils.FindScript<CGuiElement>(gameObject, "GUIButton_ExtendInfo");

        // Both frames are searched under the root element, so the root must be found first;
        // SetMode shows one frame and hides the other in each mode it handles.
        m_BGNormal = CUnityUtils.FindScript<CGuiImageSliced>(m_RootElement.gameObject, "ImageSliced_Frame_ListNormal");
        m_BGYou = CUnityUtils.FindScript<CGuiImageSliced>(m_RootElement.gameObject, "ImageSliced_Frame_Special");

        m_BtnOpenPopup = CUnityUtils.FindScript<CGuiButton>(gameObject, "GUIButton_ExtendInfo");
        if (m_BtnOpenPopup)
        {
            m_BtnOpenPopup.GuiCallbackReceiver = this;
        }

        m_TBName = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_RankName");
        m_TBRank = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_RankPlace");
        m_TBHonor = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_RankHonor");
        m_TBLevel = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "GuiTextBox_RankLevel");

        m_ImgOnline = CUnityUtils.FindScript<CGuiImage>(gameObject, "Image_Symbol_OnlineActive");
    }

    /// <summary>
    /// Normal highlights the row only when its Id equals the local player's Id; SearchResult always
    /// uses the special frame; any other mode leaves both frames as they are.
    /// </summary>
    public void SetMode(ELeaderBoardEntryMode _Mode)
    {
        switch (_Mode)
        {
            case ELeaderBoardEntryMode.Normal:
                {
                    // A null entry falls through to the normal frame.
                    if (m_LeaderBoardUserData != null && m_LeaderBoardUserData.Id == CGameManager.Instance.LocalPlayer.Id)
                    {
                        m_BGNormal.RenderActive = false;
                        m_BGNormal.Enabled = false;

                        m_BGYou.RenderActive = true;
                        m_BGYou.Enabled = true;
                    }
                    else
                    {
                        m_BGNormal.RenderActive = true;
                        m_BGNormal.Enabled = true;

                        m_BGYou.RenderActive = false;
                        m_BGYou.Enabled = false;
                    }
                }
                break;
            case ELeaderBoardEntryMode.SearchResult:
                {
                    m_BGNormal.RenderActive = false;
                    m_BGNormal.Enabled = false;

                    m_BGYou.RenderActive = true;
                    m_BGYou.Enabled = true;
                }
                break;
            default:
                {
                }
                break;
        }
    }

    /// <summary>
    /// Reruns only the base initialisation for a recycled list node; the child lookups made in Init
    /// are kept.
    /// </summary>
    public void ReInit(LinkedListNode<GameObject> _ListNode)
    {
        base.Init(_ListNode);
    }

    public void SetLeaderboardEntry(CCCLeaderboardUserData _Entry, CCCMenuLeaderBoards _ParentMenu, bool _IsGlobal)
    {
        m_ParentMenu = _ParentMenu;
        m_LeaderBoardUserData = _Entry;
        UpdateFromUserData(_IsGlobal);
    }

    /// <summary>
    /// Sets every text from the entry and then applies Normal mode, so a SearchResult frame has to
    /// be set again after each update; a null entry only hides the row.
    /// </summary>
    public void UpdateFromUserData(bool _IsGlobal)
    {
        if (m_LeaderBoardUserData != null)
        {
            m_RootElement.RenderActive = true;

            m_TBLevel.Text = m_LeaderBoardUserData.Level.ToString();

            // Positive honour gets a plus sign outside the global board, so 25 shows as +25 there
            // but as 25 on the global board; zero and negative values are shown unchanged.
            if (m_LeaderBoardUserData.Honour > 0 && !_IsGlobal)
            {
                m_TBHonor.Text = "+" + m_LeaderBoardUserData.Honour.ToString();
            }
            else
            {
                m_TBHonor.Text = m_LeaderBoardUserData.Honour.ToString();
            }
            

            m_TBName.Text = CGameManager.ClampUsername(m_LeaderBoardUserData.Name);
            m_TBRank.Text = m_LeaderBoardUserData.Rank.ToString();

            m_ImgOnline.RenderActive = m_LeaderBoardUserData.IsOnline;
            m_ImgOnline.Enabled = m_LeaderBoardUserData.IsOnline;

            SetMode(ELeaderBoardEntryMode.Normal);
        }
        else
        {
            m_RootElement.RenderActive = false;
        }
    }

    #region IGuiCallbackReceiver

    /// <summary>
    /// Forwards the event to a CGuiCallbackReceiver on the parent object when there is a parent
    /// that has one; otherwise the event is dropped.
    /// </summary>
    public void OnGuiEvent(string _EventName, bool _bEventStart)
    {
        if (transform != null && transform.parent != null && transform.parent.gameObject != null)
        {
            CGuiCallbackReceiver callbackReceiver = transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
            if (callbackReceiver != null)
            {
                callbackReceiver.OnGuiEvent(_EventName, _bEventStart);
            }
        }
    }

    //=========================================================================================
    public void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
        // Press: the event reports the active state while the button is not yet active.
        if (_eState == CStateObjects.EState.E_ACTIVE && _Button.m_eState != CStateObjects.EState.E_ACTIVE)
        {
            if (_EventIdentifier == "BtnPopup")
            {
                m_vBtnInfoClickBeginPos = CUnityUtils.GetMousePosNormalized();
            }
        }
        else if (_eState != CStateObjects.EState.E_ACTIVE
                && _Button.m_eState == CStateObjects.EState.E_ACTIVE
                && _Button.GetMouseOver())
        {
            // Release: the button leaves the active state with the pointer over it, and the sound
            // plays for any such release.
            CAudioManager.Instance.Play(CGuiButton.SfxPressDefault);

            if (_EventIdentifier == "BtnPopup")
            {
                // A squared distance under 0.01 is a move under 0.1 normalized units; 0.05 gives
                // 0.0025 and opens the popup, while 0.15 gives 0.0225 and is taken as a drag.
                if ((m_vBtnInfoClickBeginPos - CUnityUtils.GetMousePosNormalized()).sqrMagnitude < 0.01f)
                {
                    if (m_ParentMenu != null)
                    {
                        m_ParentMenu.ActivatePopup(this);
                    }
                }
            }
        }
    }

    #endregion

    #endregion
}
