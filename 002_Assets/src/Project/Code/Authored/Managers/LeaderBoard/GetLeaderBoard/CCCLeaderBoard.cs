/*
 * Holds one cached leaderboard page for a user and mode, refreshed by resending a stored request
 * when the cache times out. Replies are sorted by rank, and null entries are inserted wherever
 * ranks jump, so the display can show gaps. A search reply is merged in by stripping the gaps,
 * adding the hit if it is absent, re-sorting and re-inserting gaps. Every change is reported
 * through the inherited callback.
 */
using System;

public class CCCLeaderBoard : CCCLeaderBoardBase{
	public CCCGetLeaderboardRequest.Mode m_Mode		= CCCGetLeaderboardRequest.Mode.Invalid;
	public CCCLeaderboardUserData[] m_UserData		= null;
	private CCCGetLeaderboardRequest m_UpdateRequest	= null;
	public DateTime m_ValidUntil;
	/// <summary>
	/// Stays -1 until a search reply with at least one entry arrives.
	/// </summary>
	int m_SearchHitRank = -1;
	
	public int SearchHitRank
	{
		get{
			return m_SearchHitRank;
		}
	}
	
	/// <summary>
	/// The request is built once from the user id and mode and reused for every refresh.
	/// </summary>
	public CCCLeaderBoard(int _UserId, CCCGetLeaderboardRequest.Mode _eMode, float _fTimeOut) : base(_fTimeOut){
		m_UpdateRequest			= new CCCGetLeaderboardRequest();
		m_UpdateRequest.m_Mode	= _eMode;
		m_UpdateRequest.m_UserId= _UserId;
	}
	
	/// <summary>
	/// Returns whether the refresh request was sent; without a request it returns false.
	/// </summary>
	public override bool OnUpdateOutsideTimeout(){
		base.OnUpdateOutsideTimeout();
		
		if(null != m_UpdateRequest){
			bool bSuccess = m_UpdateRequest.Send();
			if(false == bSuccess){
				CDralaviaDebug.LogError("Could not send Leaderboard update request");
			}
			return bSuccess;
		}
		return false;
	}
	
	/// <summary>
	/// Within the timeout no request is sent, and listeners are told to redraw from the data
	/// already held.
	/// </summary>
	public override void OnUpdateInsideTimeout(){
		base.OnUpdateInsideTimeout();
		if(null != m_Callback){
			m_Callback.LeaderBoardChanged(this);
		}
	}
	
	/// <summary>
	/// Sorting must run before AddGapElements, because gaps are detected from adjacent ranks. The
	/// mode is taken from the reply, not from the request.
	/// </summary>
	public override void UpdateFromMessage(float _CurrentTime, CPluginMessage _Msg){
		CCCGetLeaderboardReply kMsg	= (CCCGetLeaderboardReply)_Msg;
		m_ValidUntil				= kMsg.m_UntilDate;
		m_UserData					= kMsg.m_Ranking;
		Array.Sort(m_UserData, CCCLeaderboardUserData.SortByRank);
		m_UserData					= AddGapElements(m_UserData);
		ResetTimeStamp(_CurrentTime);
		m_Mode						= kMsg.m_Mode;
		
		if(null != m_Callback){
			m_Callback.LeaderBoardChanged(this);
		}
	}
	
	/// <summary>
	/// Drops the null gap markers and keeps the remaining entries in order.
	/// </summary>
	public CCCLeaderboardUserData[] RemoveGapElements(CCCLeaderboardUserData[] _UserData){
		System.Collections.Generic.List<CCCLeaderboardUserData> kList	= new System.Collections.Generic.List<CCCLeaderboardUserData>(_UserData.Length);
		for(int i = 0; i < _UserData.Length; ++i){
			if(null != _UserData[i]){
				kList.Add(_UserData[i]);
			}
		}
		
		return kList.ToArray();
	}
	
	/// <summary>
	/// Inserts a null between entries whose ranks are not consecutive. For example, ranks 1,2,3,7,8
	/// become 1,2,3,null,7,8. Input is expected sorted by rank.
	/// </summary>
	public CCCLeaderboardUserData[] AddGapElements(CCCLeaderboardUserData[] _UserData){
		System.Collections.Generic.List<CCCLeaderboardUserData> kList	= new System.Collections.Generic.List<CCCLeaderboardUserData>(_UserData.Length + 8);
		if(0 < _UserData.Length){
			int iLastRank	= _UserData[0].Rank - 1;
			for(int i = 0; i < _UserData.Length; ++i){
				// The first entry always matches iLastRank+1, so the list is never indexed while
				// empty. The second test keeps a gap marker from following another null.
				if((iLastRank+1 != _UserData[i].Rank) && (false == (null == kList[kList.Count - 1]))){
					kList.Add(null);
				}
				kList.Add(_UserData[i]);
				iLastRank	= _UserData[i].Rank;
			}
		}
	
		return kList.ToArray();
	}
	
	/// <summary>
	/// Only the first ranking entry of the reply is used as the search hit. Gaps are removed first,
	/// so the membership check and the sort see only real entries.
	/// </summary>
	public override void JoinSearchResult(CPluginMessage _Msg){
		CCCGetLeaderboardReply kMsg	= (CCCGetLeaderboardReply)_Msg;
		if(kMsg.m_Ranking != null && kMsg.m_Ranking.Length > 0){
			m_SearchHitRank = kMsg.m_Ranking[0].Rank;
			
			m_UserData					= RemoveGapElements(m_UserData);
			
			// Check if serach results is already in our list
			bool bSearchHitInRanking = false;
			for(int i = 0; i < m_UserData.Length; ++i){
				if(kMsg.m_Ranking[0].IsEqual(m_UserData[i])){
					bSearchHitInRanking	= true;
					break;
				}
			}
			
			// If not add at the end and resort it
			if(false == bSearchHitInRanking){
				CCCLeaderboardUserData[] kNewArray	= new CCCLeaderboardUserData[m_UserData.Length + 1];
				m_UserData.CopyTo(kNewArray, 0);
				kNewArray[kNewArray.Length - 1]		= kMsg.m_Ranking[0];
				m_UserData							= kNewArray;
				
				Array.Sort(m_UserData, CCCLeaderboardUserData.SortByRank);
			}
			m_UserData					= AddGapElements(m_UserData);
			
			// Invoke delegate
			if(null != m_Callback){
				m_Callback.LeaderBoardChanged(this);
			}		
		}
	}
}
