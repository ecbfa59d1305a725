/*
 * Fetches a news URL from the server once per connection. After login, a manager update sends a
 * query carrying the country code as UTF-8 bytes, and the registered plugin message handler stores
 * the URL from the reply. The sent flag is cleared while disconnected, so a reconnect queries
 * again.
 */
using System.Text;

public class CCCNewsManager : CDralaviaManagerBase
{
	private static CCCNewsManager s_Instance;
	private string m_NewsUrl = string.Empty;
	private bool m_bQuerySent = false;

	public static CCCNewsManager Instance
	{
		get { return s_Instance; }
	}

	public string GetNewsUrl()
	{
		return m_NewsUrl;
	}

	public string GetNewsCookieData(int _UserId)
	{
		return "userid=" + _UserId;
	}

	protected override void OnAddManager()
	{
		s_Instance = this;
		CConnectionManager.Instance.AddPluginMessageHandler(PluginMessageHandler);
	}

	protected override void OnRemoveManager()
	{
		CConnectionManager.Instance.RemovePluginMessageHandler(PluginMessageHandler);
		s_Instance = null;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		if (!CConnectionManager.Instance.IsConnected())
		{
			m_bQuerySent = false;
		}
		else if (!m_bQuerySent && CCCLoginManager.Instance != null && CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN)
		{
			CCCQueryNewsRequest request = new CCCQueryNewsRequest();
			request.m_RequestContent = Encoding.UTF8.GetBytes(CDralaviaLocaManager.GetCountryCode());
			// Storing the result of Send means a failed send is retried on the next update.
			m_bQuerySent = request.Send();
		}
	}

	private void PluginMessageHandler(CPluginMessage _Msg)
	{
		CCCQueryNewsReply reply = _Msg as CCCQueryNewsReply;
		if (reply != null)
		{
			m_NewsUrl = reply.m_ReplyContent;
		}
	}
}
