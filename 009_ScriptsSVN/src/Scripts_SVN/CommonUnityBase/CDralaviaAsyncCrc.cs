using UnityEngine;

using System.Threading;
using System;

/// <summary>
/// Computes a checksum of a byte array with CChecksumCalculator.Instance as soon as it is
/// constructed. The work runs on a thread-pool thread, and the optional callback receives the
/// result on that worker thread, not on Unity's main thread.
/// </summary>
internal class CDralaviaAsyncCrc
{
	byte[]    m_Data;
	ManualResetEvent m_DoneEvent;
	uint      m_Crc;
	Action<uint> m_OnCalculated;
	
	public CDralaviaAsyncCrc( byte[] _Data, Action<uint> _OnCalculated )
	{
		m_OnCalculated = _OnCalculated;
		m_Data         = _Data;
		m_DoneEvent    = new ManualResetEvent( false );
		
		ThreadPool.QueueUserWorkItem( Worker, m_DoneEvent );
	}
	
	public void Worker( object _Obj )
	{
		m_DoneEvent.Set();
		m_Crc = CChecksumCalculator.Instance.ComputeChecksum( m_Data );
		
		if( m_OnCalculated != null )
		{
			m_OnCalculated( m_Crc );
		}
	}
}
