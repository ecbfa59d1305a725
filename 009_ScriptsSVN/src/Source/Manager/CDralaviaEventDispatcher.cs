/*
 * Keeps an ordered list of listeners without duplicates. Each dispatch calls every listener with
 * the owner given at construction, an event id and optional data.
 */
using System.Collections.Generic;

public class CDralaviaEventDispatcher
{
	private object m_Source;
	private List<IDralaviaEventListener> m_Listeners = new List<IDralaviaEventListener>();

	public CDralaviaEventDispatcher(object _Source)
	{
		m_Source = _Source;
	}

	public void AddDralaviaEventListener(IDralaviaEventListener _Listener)
	{
		if (!m_Listeners.Contains(_Listener))
		{
			m_Listeners.Add(_Listener);
		}
	}

	public void RemoveDralaviaEventListener(IDralaviaEventListener _Listener)
	{
		m_Listeners.Remove(_Listener);
	}

	public void DispatchDralaviaEvent(int _EventId)
	{
		DispatchDralaviaEvent(_EventId, null);
	}

	public void DispatchDralaviaEvent(int _EventId, object _Data)
	{
		// A copy is iterated, so listeners added or removed during a dispatch do not disturb the
		// current round.
		foreach (IDralaviaEventListener listener in m_Listeners.ToArray())
		{
			listener.OnDralaviaEvent(m_Source, _EventId, _Data);
		}
	}
}
