/*
 * Caches leaderboard, player statistics and fortress data on the client and routes server plugin
 * replies into them. Three boards (global, weekly, Facebook friends) live in an array indexed by
 * EType. Statistics and fortress entries are created per user id on first request and kept in
 * dictionaries. A running manager clock, advanced on each update, is passed to every board and
 * entry when they update and when their replies are fed back through the connection manager's
 * plugin handler. Changes reach the UI through single stored callbacks, and friend avatars are
 * fetched over HTTP and cached by picture URL.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CCCLeaderBoardManager : CDralaviaManagerBase
{
    /// <summary>
    /// Values double as indexes into m_LeaderBoards; EOL is the array length and is not a board.
    /// </summary>
    public enum EType
    {
        GLOBAL = 0,
        WEEKLY,
        FACEBOOK,
        EOL
    }

    public enum EStatus
    {
        VALID = 0,
        INVALID,
        SAME
    }

    /// <summary>
    /// Sum of every elapsed time passed to OnUpdateManager; it is the only clock handed to boards,
    /// statistics and fortress entries, so their timeouts are measured against it.
    /// </summary>
    private float m_fManagerTime;
    private CCCLeaderBoardBase[] m_LeaderBoards = new CCCLeaderBoardBase[(int)EType.EOL];
    /// <summary>
    /// Entries are added in GetStatistics and not removed here, so one object per user id is reused
    /// for every later request and reply.
    /// </summary>
    private Dictionary<int, CCCPlayerStatistics> m_PlayerStatistics = new Dictionary<int, CCCPlayerStatistics>(32);
    private Dictionary<int, CCCPlayerFortressData> m_PlayerFortresses = new Dictionary<int, CCCPlayerFortressData>(32);
    private IPlayerStatisticCallback m_PlayerStatisticsCallback;
    private static CCCLeaderBoardManager m_Instance;
    private IPlayerFortressDataCallback m_PlayerFortressCallback;
    /// <summary>
    /// Avatar textures keyed by picture URL, so friends with the same URL share one texture.
    /// </summary>
    private Dictionary<string, Texture> m_FacebookFriendAvatars = new Dictionary<string, Texture>(32);

    public IPlayerFortressDataCallback PlayerFortressCallback
    {
        get { return m_PlayerFortressCallback; }
        set { m_PlayerFortressCallback = value; }
    }

    public IPlayerStatisticCallback PlayerStatisticsCallback 
    { 
        get { return m_PlayerStatisticsCallback; }
        set { m_PlayerStatisticsCallback = value; }
    }

    public static CCCLeaderBoardManager Instance
    {
        get
        {
            return CCCLeaderBoardManager.m_Instance;
        }
    }

    /// <summary>
    /// The boards need the local player id from CGameManager, so that manager must already have a
    /// local player. The handler is registered last, after the boards exist, because replies index
    /// into m_LeaderBoards.
    /// </summary>
    protected override void OnAddManager()
    {
        CCCLeaderBoardManager.m_Instance = this;

        m_LeaderBoards[(int)EType.GLOBAL] = new CCCLeaderBoard(CGameManager.Instance.LocalPlayer.Id, CCCGetLeaderboardRequest.Mode.Global, 60.0f);
        m_LeaderBoards[(int)EType.WEEKLY] = new CCCLeaderBoard(CGameManager.Instance.LocalPlayer.Id, CCCGetLeaderboardRequest.Mode.Weekly, 60.0f);
        m_LeaderBoards[(int)EType.FACEBOOK] = new CCCFacebookFriends(60.0f);
        
        CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        m_fManagerTime += aTimeElapsed;
    }

    protected override void OnRemoveManager()
    {
        CConnectionManager.Instance.RemovePluginMessageHandler(PluginMessageHandler);
    }

    /// <summary>
    /// Stops one short of EOL, so only GLOBAL and WEEKLY are reset; the Facebook board has its own
    /// reset in ResetFacebookFriendsTimer.
    /// </summary>
    public void ResetBoardTimers()
    {
        for (int i = 0; i < (int)EType.EOL-1; ++i)
        {
            m_LeaderBoards[i].SetOutsideTimeout(m_fManagerTime);
        }
    }

    public void ResetFacebookFriendsTimer()
    {
        m_LeaderBoards[(int)EType.FACEBOOK].SetOutsideTimeout(m_fManagerTime);
    }

    /// <summary>
    /// Only messages with plugin id 101 are handled and anything else is ignored; each handled type
    /// is cast to its reply class and dispatched by mode or request identifier.
    /// </summary>
    private void PluginMessageHandler(CPluginMessage _Msg)
    {
        if (_Msg.m_PluginId == 101)
        {
            if (_Msg.m_Type == -32)
            {
                CCCGetLeaderboardReply aLeaderboardReply = _Msg as CCCGetLeaderboardReply;

                // Plain modes go to the board's UpdateFromMessage with the manager clock, search
                // modes go to JoinSearchResult on the same board, and both daily modes only log an
                // error.
                if (aLeaderboardReply.m_Mode == CCCGetLeaderboardRequest.Mode.Global)
                {
                    m_LeaderBoards[(int)EType.GLOBAL].UpdateFromMessage(m_fManagerTime, aLeaderboardReply);
                }
                else if (aLeaderboardReply.m_Mode == CCCGetLeaderboardRequest.Mode.Weekly)
                {
                    m_LeaderBoards[(int)EType.WEEKLY].UpdateFromMessage(m_fManagerTime, aLeaderboardReply);
                }
                else if (aLeaderboardReply.m_Mode == CCCGetLeaderboardRequest.Mode.Daily)
                {
                    CDralaviaDebug.LogError("Daily leaderboard is removed!");
                }
                else if (aLeaderboardReply.m_Mode == CCCGetLeaderboardRequest.Mode.SearchGlobal)
                {
                    m_LeaderBoards[(int)EType.GLOBAL].JoinSearchResult(aLeaderboardReply);
                }
                else if (aLeaderboardReply.m_Mode == CCCGetLeaderboardRequest.Mode.SearchWeekly)
                {
                    m_LeaderBoards[(int)EType.WEEKLY].JoinSearchResult(aLeaderboardReply);
                }
                else if (aLeaderboardReply.m_Mode == CCCGetLeaderboardRequest.Mode.SearchDaily)
                {
                    CDralaviaDebug.LogError("Daily leaderboard is removed!");
                }
            }
            else if (_Msg.m_Type == -107)
            {
                // received user(s) info
                CCCGetUserInfoReply aUserInfoReply = _Msg as CCCGetUserInfoReply;
                // Only replies tagged -666 are processed. Each user id in the reply that already
                // has a statistics entry receives the whole reply; ids without an entry are
                // skipped, so users never requested through GetStatistics are ignored.
                if (aUserInfoReply.m_RequestIdentifier == -666)
                {
                    // player statistics extended
                    foreach (KeyValuePair<int, CCCUserInfo> aKvp in aUserInfoReply.m_UserInfo)
                    {
                        CCCPlayerStatistics aPlayerStatistics;
                        if (m_PlayerStatistics.TryGetValue(aKvp.Key, out aPlayerStatistics))
                        {
                            // found player statistics
                            aPlayerStatistics.UpdateFromMessage(m_fManagerTime, aUserInfoReply);
                        }
                    }
                }
            }
            else if (_Msg.m_Type == -61)
            {
                m_LeaderBoards[(int)EType.FACEBOOK].UpdateFromMessage(m_fManagerTime, _Msg);
            }
        }
    }

    /// <summary>
    /// The cast relies on the FACEBOOK slot holding the CCCFacebookFriends created in OnAddManager.
    /// </summary>
    public void SetFacebookFriends(List<CCCFacebookUser> _Friends)
    {
        ((CCCFacebookFriends)m_LeaderBoards[(int)CCCLeaderBoardManager.EType.FACEBOOK]).SetFriends(_Friends);
    }

    public bool GetLeaderBoard(CCCLeaderBoardManager.EType _Type)
    {
        // Returns the board's Update result for the manager clock; an EType of EOL or above yields
        // false without touching the array.
        return ((int)_Type < (int)EType.EOL) ? m_LeaderBoards[(int)_Type].Update(m_fManagerTime) : false;
    }

    public void SetLeaderBoardCallback(ILeaderBoardCallback _Callback)
    {
        // All three boards share this one callback instance.
        for (int i = 0; i < (int)CCCLeaderBoardManager.EType.EOL; ++i)
        {
            m_LeaderBoards[i].m_Callback = _Callback;
        }
    }

    public bool GetStatistics(int _UserId, IPlayerStatisticCallback _Callback, bool _bExtendedInfo)
    {
        // Replaces the callback for every user, so only the latest caller receives
        // PlayerStatisticChanged.
        m_PlayerStatisticsCallback = _Callback;

        CCCPlayerStatistics aStatistics;
        if (m_PlayerStatistics.TryGetValue(_UserId, out aStatistics))
        {
            //update timestamp of any old statistic request - so that it requests the next update ealier
            if (!aStatistics.m_bExtendedInfo)
            {
                if (_bExtendedInfo)
                {
                    aStatistics.SetOutsideTimeout(m_fManagerTime);
                }
            }
        }
        else
        {
            aStatistics = new CCCPlayerStatistics(_UserId, 60.0f);
            m_PlayerStatistics.Add(_UserId, aStatistics);
        }

        // The flag takes this request's value, so a later call with false clears extended info on
        // an existing entry, e.g. a call with true and then one with false leaves false.
        aStatistics.m_bExtendedInfo = _bExtendedInfo;

        // The return value comes straight from the entry's Update with the manager clock.
        return aStatistics.Update(m_fManagerTime);
    }

    /// <summary>
    /// Forwards to the callback last set by GetStatistics or the property, and does nothing while
    /// it is null.
    /// </summary>
    public void PlayerStatisticChanged(CCCPlayerStatistics _PlayerStatistics)
    {
        if (m_PlayerStatisticsCallback != null)
        {
            m_PlayerStatisticsCallback.PlayerStatisticChanged(_PlayerStatistics);
        }
    }

    public bool GetFortress(int _UserId, IPlayerFortressDataCallback _Callback)
    {
        // As in GetStatistics, the callback is replaced for all users and an entry is created on
        // first request, but an existing entry's timer is not adjusted.
        m_PlayerFortressCallback = _Callback;

        CCCPlayerFortressData aFortressData;
        if (m_PlayerFortresses.TryGetValue(_UserId, out aFortressData))
        {
        }
        else
        {
            aFortressData = new CCCPlayerFortressData(_UserId, 60.0f);
            m_PlayerFortresses.Add(_UserId, aFortressData);
        }

        return aFortressData.SendUpdateRequest(m_fManagerTime);
    }

    public void PlayerFortressChanged(CCCPlayerFortressData _PlayerFortressData, CCCLeaderBoardManager.EStatus _eStatus)
    {
        if (m_PlayerFortressCallback != null)
        {
            m_PlayerFortressCallback.PlayerFortressChanged(_PlayerFortressData, _eStatus);
        }
    }
    
    /// <summary>
    /// Resolves the texture in three steps: the friend's own PictureTexture, then the URL cache,
    /// then an HTTP request. The first two call the callback at once; the third calls it when the
    /// request completes.
    /// </summary>
    public void GetTextureForFriend(CCCFacebookUser _Friend, Action<Texture> _Callback)
    {
        if (_Friend.PictureTexture)
        {
            _Callback(_Friend.PictureTexture);
        }
        else
        {
            Texture aTexture = null;
            bool exists = m_FacebookFriendAvatars.TryGetValue(_Friend.PictureUrl, out aTexture);
            if (exists == true)
            {
                _Friend.PictureTexture = aTexture;
                _Callback(aTexture);
            }
            else
            {
                // The completion handler reads the caller's callback from the request's m_UserData
                // rather than capturing _Callback, which is passed as AddRequest's last argument;
                // with a null request no callback is invoked.
                CHttpRequestManager.Instance.AddRequest(_Friend.PictureUrl, delegate(CHttpRequest _Request)
                {
                    if (_Request != null && !_Request.HasErrors())
                    {
                        // Creating the texture is wrapped so that an exception is logged instead
                        // of leaving the completion handler.
                        try
                        {
                            _Friend.PictureTexture = _Request.m_WWW.texture;
                        }
                        catch (Exception ex)
                        {
                            CDralaviaDebug.LogError("Error creating friend picture texture: " + ex);
                        }

                    }
                    else
                    {
                        CDralaviaDebug.LogWarning("Error retrieving friend image! " + (_Request != null ? ("Request Error: " + _Request.GetError()) : "Request is null"));
                    }
                    m_FacebookFriendAvatars[_Friend.PictureUrl] = _Friend.PictureTexture;
                    Action<Texture> aResultCallback = _Request != null ? _Request.m_UserData as Action<Texture> : null;
                    if (aResultCallback != null)
                    {
                        aResultCallback(_Friend.PictureTexture);
                    }
                }, _Callback);
            }
        }
    }

    /// <summary>
    /// The as-cast relies on the FACEBOOK slot holding CCCFacebookFriends.
    /// </summary>
    public void ClearFacebookFriends()
    {
        (m_LeaderBoards[(int)EType.FACEBOOK] as CCCFacebookFriends).Clear();
    }
}
