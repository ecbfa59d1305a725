/*
 * Leaderboard screen that shows global, weekly or Facebook-friend rankings in a scroll area, plus
 * a popup with actions for a selected row. On start it registers itself as the leaderboard
 * callback and requests the global board. The manager answers through LeaderBoardChanged, which
 * drops boards of a type other than the one shown and rebuilds the rows by cloning a template from
 * the OffScreen object. Buttons switch the board, run the popup's attack or statistics action, or
 * close the screen. OnEnd unregisters the callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCCMenuLeaderBoards : CCCLogicGuiTutorial, ILeaderBoardCallback
{
    private CCMonoBehaviour.CCCGuiScrollAreaVertical m_ScrollArea = null;
    private GameObject m_OffScreen = null;
    private CGuiElement m_Entry = null;
    private CCCLeaderboardPopup m_Popup = null;
    /// <summary>
    /// Board type currently shown; results of any other type are ignored.
    /// </summary>
    private CCCLeaderBoardManager.EType m_eType = CCCLeaderBoardManager.EType.GLOBAL;

    public CCCMenuLeaderBoards()
    {
        GuiScene = "Scn_Leaderboards";

        m_ShowLoadingScreen = false;
    }

    public override void OnStart()
    {
        base.OnStart();

        CGoogleAnalyticsManager.LogScreen("Leaderboards");

        m_Popup = new CCCLeaderboardPopup(FindElement("GUIElement_OpponentPopup"));
        m_ScrollArea = FindElement("ScrollAreaVertical") as CCMonoBehaviour.CCCGuiScrollAreaVertical;
        m_OffScreen = GameObject.Find("OffScreen");

        CCCLeaderBoardManager.Instance.SetLeaderBoardCallback(this);
        // ShowLeaderBoard only clears and requests; the rows appear when the manager calls
        // LeaderBoardChanged.
        ShowLeaderBoard(CCCLeaderBoardManager.EType.GLOBAL);
    }

    public override void OnUpdate()
    {
        // While the popup is active, only the popup root is updated, so the GUI behind it does not
        // react to input.
        if (m_Popup != null && m_Popup.IsActive())
        {
            CGuiElement popupRoot = m_Popup.PopupRoot;

            popupRoot.ScreenUpdate();
            popupRoot.ScreenPostUpdate(null);
        }
        else
        {
            base.OnUpdate();
        }

        // The popup's own update runs every frame, whether or not it is active.
        if (m_Popup != null)
        {
            m_Popup.Update(CUtils.DeltaTime);
        }
    }

    public override void OnEnd()
    {
        if (CCCLeaderBoardManager.Instance != null)
        {
            // Unregisters so the manager stops calling a removed menu; skipped when the manager no
            // longer exists.
            CCCLeaderBoardManager.Instance.SetLeaderBoardCallback(null);
        }

        base.OnEnd();
    }

    public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
    {
        if (_EventIdentifier == "BtnBack")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier == "BtnGlobal")
        {
            ShowLeaderBoard(CCCLeaderBoardManager.EType.GLOBAL);
        }
        else if (_EventIdentifier == "BtnWeekly")
        {
            ShowLeaderBoard(CCCLeaderBoardManager.EType.WEEKLY);
        }
        else if (_EventIdentifier == "BtnFacebook")
        {
            ShowFacebookFriends();
        }
        else if (_EventIdentifier == "BtnDummy")
        {
            // The dummy button only closes the popup.
            DeactivatePopup();
        }
        else if (_EventIdentifier == "BtnAttack")
        {
            Attack();
        }
        else if (_EventIdentifier == "BtnVisit" || _EventIdentifier == "BtnStatistics")
        {
            Statistics();
        }
    }

    public override void OnChildLogicRemoved(CLogicResult _Result)
    {
        CCCPopupRequesterResult PopupRequesterResult = _Result as CCCPopupRequesterResult;
        // Only an OK result from the "BuyPremiumAmmoRequest" popup buys premium energy; all other
        // results are ignored.
        if (PopupRequesterResult != null && PopupRequesterResult.m_ePopupResult == CCCPopupRequesterResult.EResult.OK)
        {
            if (PopupRequesterResult.m_Identifier == "BuyPremiumAmmoRequest")
            {
                CCCEnergyManager.Instance.BuyPremiumEnergy();
            }
        }
    }

    public void LeaderBoardChanged(CCCLeaderBoardBase _LeaderBoard)
    {
        // Drops late answers. For example, a global result that arrives after switching to Weekly
        // maps to GLOBAL, does not equal WEEKLY, and is ignored.
        if (GetLeaderBoardType(_LeaderBoard) != m_eType)
        {
            return;
        }

        ClearEntries();

        CCCLeaderBoard leaderBoard = _LeaderBoard as CCCLeaderBoard;
        if (leaderBoard != null && leaderBoard.m_UserData != null)
        {
            foreach (CCCLeaderboardUserData userData in leaderBoard.m_UserData)
            {
                LinkedListNode<GameObject> node = AddEntry();
                CCCScrollAreaItemLeaderBoardEntry script = node.Value.AddComponent<CCCScrollAreaItemLeaderBoardEntry>();
                script.Init(node);
                // The last argument is true only for the global board.
                script.SetLeaderboardEntry(userData, this, m_eType == CCCLeaderBoardManager.EType.GLOBAL);
            }
        }

        // A board that is neither a ranking nor a friends list leaves the scroll area empty.
        CCCFacebookFriends friends = _LeaderBoard as CCCFacebookFriends;
        if (friends != null)
        {
            foreach (CCCFacebookUser friend in friends.m_Friends)
            {
                LinkedListNode<GameObject> node = AddEntry();
                CCCScrollAreaItemFacebookFriend script = node.Value.AddComponent<CCCScrollAreaItemFacebookFriend>();
                script.Init(node);
                script.SetLeaderboardEntry(friend, this);
            }
        }

        // MoveToTop runs with the limit at 0; the limit is then set to 6 regardless of its earlier
        // value.
        m_ScrollArea.ObjectCountScrollLimit = 0;
        m_ScrollArea.MoveToTop();
        m_ScrollArea.ObjectCountScrollLimit = 6;
    }

    public void ActivatePopup(object _Object)
    {
        if (m_Popup != null)
        {
            m_Popup.Activate(_Object);
        }
    }

    private void ShowLeaderBoard(CCCLeaderBoardManager.EType _eType)
    {
        // Closes the popup and clears the rows before requesting, so rows from the previous board
        // are not shown while waiting.
        DeactivatePopup();
        m_eType = _eType;
        ClearEntries();
        CCCLeaderBoardManager.Instance.GetLeaderBoard(_eType);
    }

    private void ShowFacebookFriends()
    {
        // Without a Facebook manager or a valid session, the Facebook connect popup opens instead.
        if (CCCFacebookPrime31Manager.Instance == null || !CCCFacebookPrime31Manager.Instance.IsSessionValid())
        {
            CLogicManager.Instance.AddLogicExclusive<CCCPopupFacebookConnect>();
            return;
        }

        // Switches to FACEBOOK first, clearing and requesting. Once the friends arrive, they are
        // stored and the board is requested again; a null list or a missing manager skips this.
        ShowLeaderBoard(CCCLeaderBoardManager.EType.FACEBOOK);
        CCCFacebookPrime31Manager.Instance.GetFriends(delegate(List<CCCFacebookUser> _Friends)
        {
            if (_Friends != null && CCCLeaderBoardManager.Instance != null)
            {
                CCCLeaderBoardManager.Instance.SetFacebookFriends(_Friends);
                CCCLeaderBoardManager.Instance.GetLeaderBoard(CCCLeaderBoardManager.EType.FACEBOOK);
            }
        });
    }

    /// <summary>
    /// Any board that is not a CCCLeaderBoard counts as FACEBOOK; a CCCLeaderBoard is WEEKLY in
    /// Weekly mode and GLOBAL otherwise.
    /// </summary>
    private CCCLeaderBoardManager.EType GetLeaderBoardType(CCCLeaderBoardBase _LeaderBoard)
    {
        CCCLeaderBoard leaderBoard = _LeaderBoard as CCCLeaderBoard;
        if (leaderBoard == null)
        {
            return CCCLeaderBoardManager.EType.FACEBOOK;
        }
        return (leaderBoard.m_Mode == CCCGetLeaderboardRequest.Mode.Weekly) ? CCCLeaderBoardManager.EType.WEEKLY : CCCLeaderBoardManager.EType.GLOBAL;
    }

    private LinkedListNode<GameObject> AddEntry()
    {
        // The template row is found and prepared for cloning only once, then reused for every row.
        if (m_Entry == null)
        {
            m_Entry = CUnityUtils.FindScript<CGuiElement>(m_OffScreen, "GuiElement_Container_RankItem");
            m_ScrollArea.PrepareElementForCloning(m_Entry.gameObject);
        }

        GameObject entryElement = GameObject.Instantiate(m_Entry.gameObject) as GameObject;
        return m_ScrollArea.AppendElement(entryElement);
    }

    private void ClearEntries()
    {
        // Iterates over a copy, so removing elements cannot disturb the enumeration.
        List<GameObject> entries = new List<GameObject>(m_ScrollArea.GetNodeList());
        foreach (GameObject entry in entries)
        {
            m_ScrollArea.RemoveElementAndDestroy(entry);
        }
    }

    private void DeactivatePopup()
    {
        if (m_Popup != null)
        {
            // Clearing the target means later Attack or Statistics calls find no player.
            m_Popup.SetTargetObject(null);
            m_Popup.Deactivate();
        }
    }

    private void Attack()
    {
        // When the attack conditions fail, nothing happens and the popup stays open; otherwise it
        // closes whether or not a target was found.
        if (CCCGuiEditor.CheckAttackConditions())
        {
            int playerId;
            int playerLevel;
            if (GetTargetPlayer(out playerId, out playerLevel))
            {
                CCCMatchmakingManager.StartAsyncMatch(playerId, playerLevel);
            }
            DeactivatePopup();
        }
    }

    private void Statistics()
    {
        int playerId;
        int playerLevel;
        if (GetTargetPlayer(out playerId, out playerLevel))
        {
            CCCPopupPlayerStatisticsParams _Params = new CCCPopupPlayerStatisticsParams();
            _Params.m_PlayerId = playerId;
            _Params.m_Identifier = "PopupPlayerStatistic";
            CLogicManager.Instance.AddLogicExclusive<CCCPopupPlayerStatistics>(_Params);
        }
        // The popup closes even when no valid target was found.
        DeactivatePopup();
    }

    /// <summary>
    /// Reads the popup's target as a leaderboard row or a Facebook friend row. Returns true only
    /// for an ID above 0, so a missing target (-1) or a friend with userId 0 gives false.
    /// </summary>
    private bool GetTargetPlayer(out int _PlayerId, out int _PlayerLevel)
    {
        _PlayerId = -1;
        _PlayerLevel = 0;
        CCCScrollAreaItemLeaderBoardEntry entry = m_Popup.GetTargetObject() as CCCScrollAreaItemLeaderBoardEntry;
        if (entry != null && entry.LeaderBoardUserData != null)
        {
            _PlayerId = entry.LeaderBoardUserData.Id;
            _PlayerLevel = entry.LeaderBoardUserData.Level;
        }
        CCCScrollAreaItemFacebookFriend friend = m_Popup.GetTargetObject() as CCCScrollAreaItemFacebookFriend;
        if (friend != null && friend.UserData != null)
        {
            _PlayerId = friend.UserData.userId;
            _PlayerLevel = friend.UserData.level;
        }
        return _PlayerId > 0;
    }
}
