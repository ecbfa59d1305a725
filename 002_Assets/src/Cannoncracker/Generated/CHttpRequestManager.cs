/*
 * Runs queued HTTP requests one at a time, advancing only the head of the queue on each manager
 * update. A request that reports Error moves to the back so the others can proceed. A request that
 * reports Done or ErrorFatal fires its callback and leaves the queue. Instance is set while the
 * manager is registered and is null otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class CHttpRequestManager : CDralaviaManagerBase
{
	private static CHttpRequestManager m_Instance = null;
	
	public static CHttpRequestManager Instance
	{
		get
		{
			return m_Instance;
		}
	}

	private Queue<CHttpRequest> m_Queue = new Queue<CHttpRequest>();
	
	public void AddRequest(WWW _WWW, System.Action<CHttpRequest> _Callback, object _UserData)
	{
		CHttpRequest request = new CHttpRequest(_WWW, _Callback, _UserData);
		m_Queue.Enqueue(request);
	}
	
	public void AddRequest(string _Url, System.Action<CHttpRequest> _Callback)
	{
		CHttpRequest request = new CHttpRequest(_Url, _Callback);
		m_Queue.Enqueue(request);
	}
	
	public void AddRequest(string _Url, System.Action<CHttpRequest> _Callback, object _UserData)
	{
		CHttpRequest request = new CHttpRequest(_Url, _Callback, _UserData);
		m_Queue.Enqueue(request);
	}
	
	protected override void OnAddManager()
	{
		base.OnAddManager();
		
		m_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		m_Instance = null;
		base.OnRemoveManager();
	}
	
	protected override void OnUpdateManager(float _TimeElapsed)
	{
		if (m_Queue.Count > 0)
		{
			CHttpRequest request = m_Queue.Peek();
			if (request != null)
			{
				switch(request.Update())
				{
				case CHttpRequest.EState.InProgress:
					break;
				// Rotating the request instead of removing it keeps a retrying request alive; it
				// reaches the head again after every other queued request has had an update.
				case CHttpRequest.EState.Error:
					{
						m_Queue.Dequeue();
						m_Queue.Enqueue(request);
					}
					break;
				case CHttpRequest.EState.ErrorFatal:
					{
						if (request.m_Callback != null)
						{
							// The callback runs before Dequeue, so any request it adds lands
							// behind this one and waits for later updates.
							request.m_Callback(request);
						}
						m_Queue.Dequeue();
					
					}
					break;	
				case CHttpRequest.EState.Done:
					{
						if (request.m_Callback != null)
						{
							request.m_Callback(request);
						}
						m_Queue.Dequeue();
					}
					break;	
				}
			}
		}
	}		
}
