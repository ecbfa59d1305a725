/// <summary>
/// Cached user info for one player. Once the timeout expires it sends a user-info request for this
/// id; when the reply arrives, UpdateFromMessage stores the data, resets the timestamp and notifies
/// the leaderboard manager.
/// </summary>
public class CCCPlayerStatistics : CCCCachedEntryBase
{
	public CCCUserInfo m_UserData;
	public int m_UserId;
	public bool m_bExtendedInfo = false;

	public CCCPlayerStatistics(int _UserId, float _fTimeOut)
		: base(_fTimeOut)
	{
		m_UserId = _UserId;
	}

	public override bool OnUpdateOutsideTimeout()
	{
		base.OnUpdateOutsideTimeout();

		// update
		CCCGetUserInfoRequest request = new CCCGetUserInfoRequest();
		request.m_Ids = new int[1];
		request.m_Ids[0] = m_UserId;

		request.m_RequestIdentifier = -666;

		// The caller's m_bExtendedInfo setting decides whether the request asks for extended info.
		request.m_bExtendedInfo = this.m_bExtendedInfo;

		bool bSend = request.Send();
		if (!bSend)
		{
			CDralaviaDebug.LogError("Could not send Leaderboard update request");
		}

		// The send result is returned so the caller can tell whether a request actually went out.
		return bSend;
	}

	public override void OnUpdateInsideTimeout()
	{
		base.OnUpdateInsideTimeout();

		// no update
		if (CCCLeaderBoardManager.Instance != null)
		{
			CCCLeaderBoardManager.Instance.PlayerStatisticChanged(this);
		}
	}

	/// <summary>
	/// A reply without this user's id changes nothing: the data and timestamp stay the same and no
	/// one is notified.
	/// </summary>
	public void UpdateFromMessage(float _CurrentTime, CCCGetUserInfoReply _Msg)
	{
		CCCUserInfo userData;
		if (_Msg.m_UserInfo != null && _Msg.m_UserInfo.TryGetValue(m_UserId, out userData))
		{
			m_UserData = userData;
			this.ResetTimeStamp(_CurrentTime);

			if (CCCLeaderBoardManager.Instance != null)
			{
				CCCLeaderBoardManager.Instance.PlayerStatisticChanged(this);
			}
		}
	}

}
