/*
 * Shows one friend row in a scrolling leaderboard list and opens the parent menu's popup when the
 * row is tapped rather than dragged. Init looks up the row's child GUI pieces by name once.
 * SetLeaderboardEntry then stores the user and the menu and fills the texts, online marker and
 * picture through UpdateFromUserData. Button events come back through OnGuiButtonEvent, which
 * records where a press started and compares that with the pointer on release. Other GUI events
 * are passed up to the parent object's receiver.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCCScrollAreaItemFacebookFriend : CCCScrollAreaItemBase, IGuiCallbackReceiver
{
    #region members

    /// <summary>
    /// Row root element, found under the same child name as the popup button and hidden whenever
    /// there is no user to show.
    /// </summary>
    private CGuiElement m_RootElement;

    private CGuiButton m_BtnOpenPopup;

    private CGuiTextBox m_TBName;
    private CGuiTextBox m_TBRank;
    private CGuiTextBox m_TBHonor;
    private CGuiTextBox m_TBLevel;

    private CGuiImage m_ImgOnline;

    private CGuiElement m_ElemPicture;

    private CCCFacebookUser m_UserData;

    /// <summary>
    /// Normalized pointer position captured when the popup button was pressed, compared on release
    /// to tell a tap from a scroll drag.
    /// </summary>
    private Vector3 m_vBtnInfoClickBeginPos;

    private CCCMenuLeaderBoards m_ParentMenu;

    private CGuiImageSliced m_BGNormal;
    private CGuiImageSliced m_BGYou;

    #endregion

    #region properties

    public CGuiElement RootElement{get{return m_RootElement;}}
    public CCCFacebookUser UserData{get{return m_UserData;}}

    #endregion

    #region methods

    public override void Init(LinkedListNode<GameObject> _ListNode)
    {
        base.Init(_ListNode);
        m_RootElement = CUnityUtils.FindScript<CGuiElement>(gameObject, "GUIButton_ExtendInfo");

        // The frame is searched under the root element, so the root has to be found first.
        m_BGNormal = CUnityUtils.FindScript<CGuiImageSliced>(m_RootElement.gameObject, "ImageSliced_Frame_ListNormal");

        // Sets this row as the button's callback receiver, the interface whose OnGuiButtonEvent is
        // implemented below.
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

        m_ElemPicture = CUnityUtils.FindScript<CGuiElement>(gameObject, "GuiElement_FBImage");
    }

    /// <summary>
    /// Turns the normal frame background on, both its drawing and its enabled state.
    /// </summary>
    public void SetMode(ELeaderBoardEntryMode _Mode)
    {
        m_BGNormal.RenderActive = true;
        m_BGNormal.Enabled = true;
    }

    /// <summary>
    /// Reruns only the base initialisation for a recycled list node; the child lookups made in Init
    /// are kept.
    /// </summary>
    public void ReInit(LinkedListNode<GameObject> _ListNode)
    {
        base.Init(_ListNode);
    }

    public void SetLeaderboardEntry(CCCFacebookUser _Entry, CCCMenuLeaderBoards _ParentMenu)
    {
        m_ParentMenu = _ParentMenu;
        m_UserData = _Entry;
        UpdateFromUserData();
    }

    /// <summary>
    /// With no user the whole row is hidden and no other element is touched; otherwise every text,
    /// the online marker and the picture are refreshed from the stored user.
    /// </summary>
    public void UpdateFromUserData()
    {
        if (m_UserData != null)
        {
            m_RootElement.RenderActive = true;

            m_TBLevel.Text = m_UserData.level.ToString();
            m_TBHonor.Text = m_UserData.honour.ToString();

            m_TBName.Text = CGameManager.ClampUsername(m_UserData.fbName);
            m_TBRank.Text = m_UserData.internalRank.ToString();

            m_ImgOnline.RenderActive = m_UserData.isOnline;
            m_ImgOnline.Enabled = m_UserData.isOnline;

            // Passes SetFriendPicture as the callback that receives the friend's texture.
            CCCLeaderBoardManager.Instance.GetTextureForFriend(m_UserData, SetFriendPicture);

            SetMode(ELeaderBoardEntryMode.Normal);
        }
        else
        {
            m_RootElement.RenderActive = false;
        }
    }

    /// <summary>
    /// Needs both a non-null texture and the picture element; if either is missing it logs an error
    /// and leaves the picture as it was.
    /// </summary>
    private void SetFriendPicture(Texture _Texture)
    {
        if (_Texture && m_ElemPicture)
        {
            Renderer pictureRenderer = m_ElemPicture.GetComponent<Renderer>();
            pictureRenderer.material.mainTexture = m_UserData.PictureTexture;
        }
        else
        {
            CDralaviaDebug.LogError("Invalid texture for facebook friend");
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
        // Press: the event reports the active state while the button itself is not yet active.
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
            // Release: the button leaves the active state with the pointer still over it, and the
            // press sound plays for any such release.
            CAudioManager.Instance.Play(CGuiButton.SfxPressDefault);

            if (_EventIdentifier == "BtnPopup")
            {
                // A squared distance under 0.01 means the pointer moved less than 0.1 normalized
                // units; a move of 0.05 gives 0.0025 and opens the popup, while 0.15 gives 0.0225
                // and counts as a drag.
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
