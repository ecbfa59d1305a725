/// <summary>
/// Cached fortress configuration for one user. When the timeout base class reports the entry as
/// stale, it is refreshed through the fortress configuration manager; otherwise the leaderboard
/// manager is told SAME. The result of each refresh is passed to the leaderboard manager as VALID
/// or INVALID.
/// </summary>
public class CCCPlayerFortressData : CCCCachedEntryBase
{
	private int m_UserId;
	private CCCBaseFortressConfiguration m_Data;

	public CCCPlayerFortressData(int _UserId, float _fTimeOut)
		: base(_fTimeOut)
	{
		m_UserId = _UserId;
	}

	public int UserId
	{
		get { return m_UserId; }
	}

	public CCCBaseFortressConfiguration GetBaseFortressConfiguration()
	{
		return m_Data;
	}
	
	public bool SendUpdateRequest(float _CurrentTime)
	{
		if (this.IsOutsideTimeout(_CurrentTime))
		{
			// update
			CCCGetUserInfoRequest request = new CCCGetUserInfoRequest();
			request.m_Ids = new int[1];
			request.m_Ids[0] = m_UserId;

			request.m_RequestIdentifier = -666;

			if (!CCCFortressConfigurationManager.Instance.RemoteLatestConfiguration(m_UserId, 0, ReceiveFortress))
			{
				CDralaviaDebug.LogError("Could not send Leaderboard update request");
			}
			else
			{
				// The timestamp is reset only after the remote request was accepted, so a failed
				// send is tried again on the next call.
				this.ResetTimeStamp(_CurrentTime);
				return true;
			}
		}
		else
		{
			// no update
			if (CCCLeaderBoardManager.Instance != null)
			{
				CCCLeaderBoardManager.Instance.PlayerFortressChanged(this, CCCLeaderBoardManager.EStatus.SAME);
			}
		}

		return false;
	}

	/// <summary>
	/// A failureCode of 0 together with a non-null config is the only way a result can become
	/// VALID.
	/// </summary>
	public void ReceiveFortress(byte failureCode, CCCBaseFortressConfiguration _config)
	{
		CCCLeaderBoardManager.EStatus status = CCCLeaderBoardManager.EStatus.INVALID;

		if (failureCode == 0 && _config != null)
		{
			// A config for another player is reported as INVALID, and m_Data keeps its previous
			// value.
			if (_config.PlayerId == m_UserId)
			{
				CDralaviaDebug.LogWarning("Received CCCBaseFortressConfiguration");

				m_Data = _config;
				status = CCCLeaderBoardManager.EStatus.VALID;
			}
		}
		else
		{
			CDralaviaDebug.LogError("Received invalid fortress or got failure code: " + failureCode);
		}

		if (CCCLeaderBoardManager.Instance != null)
		{
			CCCLeaderBoardManager.Instance.PlayerFortressChanged(this, status);
		}
	}
}
