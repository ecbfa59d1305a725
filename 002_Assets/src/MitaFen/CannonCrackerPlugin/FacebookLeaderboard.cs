/*
 * Keeps a friends leaderboard. SetFriends indexes friends by Facebook id and builds a request that
 * lists player ids for friends with a positive user id and Facebook ids for the rest.
 * OnUpdateOutsideTimeout sends that request if it is non-empty. The reply rebuilds m_Friends from
 * the indexed entries, sorts them by honour, ranks them from 1, and notifies the callback. Reply
 * entries missing from the index are logged and dropped.
 */
using System.Collections.Generic;

/// <summary>
/// Special Leaderboard that manages facebook friends
/// </summary>
public class CCCFacebookFriends : CCCLeaderBoardBase
{
    /// <summary>
    /// Reused request whose id lists SetFriends rebuilds on each call.
    /// </summary>
    private CCCGetFacebookFriendsRequest m_UpdateRequest = new CCCGetFacebookFriendsRequest();
    public List<CCCFacebookUser> m_Friends = new List<CCCFacebookUser>(32);
    /// <summary>
    /// SetFriends only adds or replaces entries here, so friends from earlier calls stay.
    /// </summary>
    public Dictionary<long, CCCFacebookUser> m_FriendsByFBId = new Dictionary<long, CCCFacebookUser>(32);

    public CCCFacebookFriends(float _fTimeOut)
        : base(_fTimeOut)
    {
    }

    public override void UpdateFromMessage(float _CurrentTime, CPluginMessage _Msg)
    {
        // Other message types are ignored.
        CCCGetFacebookFriendsReply r = _Msg as CCCGetFacebookFriendsReply;
        if (r != null)
        {
            CDralaviaDebug.Log("CCCFacebookFriends.UpdateFromMessage");
            
            // read
            m_Friends.Clear();
            CDralaviaDebug.Log("Received reply with " + r.m_Entries.Count + " facebook friends");
            foreach (var pair in r.m_Entries)
            {
                FBUserEntry e = pair.Value;
                CCCFacebookUser hFacebookFriend = null;
                // Indexed friend objects are updated in place. Negative honour or level is clamped
                // to 0.
                if (m_FriendsByFBId.TryGetValue(e.m_FacebookId, out hFacebookFriend))
                {
                    hFacebookFriend.userId = e.m_UserId;
                    hFacebookFriend.fbUserId = e.m_FacebookId;
                    hFacebookFriend.honour = e.m_Honour < 0 ? 0 : e.m_Honour;
                    hFacebookFriend.level = e.m_Level < 0 ? 0 : e.m_Level;
                    m_Friends.Add(hFacebookFriend);
                }
                else
                {
                    CDralaviaDebug.LogError("Got wrong facebook friend from server: " + e.m_FacebookId);
                }
            }

            // sort
            m_Friends.Sort(SortFriends);

            // internal rank
            for(int i = 0; i < m_Friends.Count; ++i)
            {
                // Ranks are 1-based in sorted order, so tied friends still get distinct ranks.
                m_Friends[i].internalRank = i + 1;
            }

            // call callback
            if (m_Callback != null)
            {
                m_Callback.LeaderBoardChanged(this);
            }
        }
    }

    /// <summary>
    /// sort function
    /// </summary>
    private int SortFriends(CCCFacebookUser _L, CCCFacebookUser _R)
    {
        // highest honour first
        return _R.honour - _L.honour;
    }

    public override void JoinSearchResult(CPluginMessage _Msg)
    {
        
    }

    public override bool OnUpdateOutsideTimeout()
    {
        base.OnUpdateOutsideTimeout();

        // send friend request if needed
        if (m_UpdateRequest != null && (m_UpdateRequest.m_FacebookIds.Count > 0 || m_UpdateRequest.m_Ids.Count > 0))
        {
            bool bSended = m_UpdateRequest.Send();
            if (!bSended)
            {
                CDralaviaDebug.LogError("Could not send Leaderboard update request");
            }
            return bSended;
        }

        return false;
    }

    /// <summary>
    /// Inside the timeout no request is sent. The callback just gets the current list again.
    /// </summary>
    public override void OnUpdateInsideTimeout()
    {
        base.OnUpdateInsideTimeout();
        // call callback
        if (m_Callback != null)
        {
            m_Callback.LeaderBoardChanged(this);
        }
    }

    public void SetFriends(List<CCCFacebookUser> _Friends)
    {
        CDralaviaDebug.Log("Setting up friends request");
        for(int i = 0; i < _Friends.Count; ++i)
        {
            CCCFacebookUser hFriend = _Friends[i];
            long fbUserId = hFriend.fbUserId;
            // A repeated Facebook id overwrites the earlier friend.
            m_FriendsByFBId[fbUserId] = hFriend;
        }

        // reset request lists
        m_UpdateRequest.m_FacebookIds.Clear();
        m_UpdateRequest.m_Ids.Clear();
        foreach(var pair in m_FriendsByFBId)
        {
            // A positive userId means the friend is a known player.
            if (pair.Value.userId > 0)
            {
                // a player id
                m_UpdateRequest.m_Ids.Add(pair.Value.userId);
            }
            else
            {
                // a facebook id
                m_UpdateRequest.m_FacebookIds.Add(pair.Key);
            }
        }
    }

    /// <summary>
    /// Empties only the ranked list. The index and the request are kept.
    /// </summary>
    internal void Clear()
    {
        m_Friends.Clear();
        // call callback
        if (m_Callback != null)
        {
            m_Callback.LeaderBoardChanged(this);
        }
    }
}
