/*
 * Wraps one download that is driven by repeated Update calls. The first call starts it and later
 * calls report its state. A failed download of a URL is restarted until the retry budget runs out.
 */
using System;
using UnityEngine;

public class CHttpRequest
{
	public enum EState
	{
		NotStarted = 0,
		InProgress,
		Error,
		ErrorFatal,
		Done,
	};
	EState m_eState = EState.NotStarted;
	public WWW m_WWW;
	public Action<CHttpRequest> m_Callback;
	public object m_UserData;
	public string m_Url = string.Empty;
	public int m_RetryCount = 10;

	/// <summary>
	/// This request keeps an empty URL, so BeginRequest leaves the given download alone and errors
	/// are only counted, never restarted.
	/// </summary>
	public CHttpRequest(WWW _WWW, Action<CHttpRequest> _Callback, object _UserData)
	{
		m_WWW = _WWW;
		m_Callback = _Callback;
		m_UserData = _UserData;
	}
	
	public CHttpRequest(string _Url, Action<CHttpRequest> _Callback)
	{
		m_Callback = _Callback;
		m_Url = _Url;
	}
	
	public CHttpRequest(string _Url, Action<CHttpRequest> _Callback, object _UserData)
	{
		m_Callback = _Callback;
		m_Url = _Url;
		m_UserData = _UserData;
	}

	public void BeginRequest()
	{
		if (m_Url == string.Empty && m_WWW != null)
		{
			return;
		}
		CDralaviaDebug.Log("Begin http request: " + m_Url);
		m_WWW = new WWW(m_Url);
	}

	public EState Update()
	{
		if (m_WWW == null)
		{
			BeginRequest();
			m_eState = EState.InProgress;
		}
		
		if (m_WWW != null)
		{
			if (m_WWW.isDone)
			{
				if (!string.IsNullOrEmpty(m_WWW.error))
				{
					m_eState = EState.Error;
					// The check reads the value before the decrement, so starting from 10 the
					// download restarts 11 times and the 12th failure is fatal. Until a restart
					// finishes, Update keeps returning Error.
					if (m_RetryCount-- < 0)
					{
						m_eState = EState.ErrorFatal;
					}
					else if (m_Url != string.Empty)
					{
						BeginRequest();
					}
				}
				else
				{
					m_eState = EState.Done;
				}
			}
		}
		
		return m_eState;
	}
	
	public bool HasErrors()
	{
		return (m_WWW != null && !string.IsNullOrEmpty(m_WWW.error));
	}
	
	public string GetError()
	{
		if (m_WWW != null)
		{
			return m_WWW.error;
		}
		return string.Empty;
	}
}
