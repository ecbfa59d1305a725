/*
 * Popup requester that removes itself once the time summed from CUtils.DeltaTimeUnaffected exceeds
 * a limit, which is 10 unless timed params supply one.
 */
using UnityEngine;

public class CCCPopupRequesterTimed : CCCPopupRequester
{
	private float m_fTime = 0.0f;
	private float m_fTimeLimit = 10.0f;

	//
	// Constructors
	//
	public CCCPopupRequesterTimed()
	{
	}
		
	//
	// Implementation: CLogic
	//
	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);

		if(_Params != null)
		{
			CCCPopupRequesterTimedParams para = _Params as CCCPopupRequesterTimedParams;
			
			if(para != null)
			{
				// The timed params' own default of 0 closes the popup on the first update that
				// adds any time.
				m_fTimeLimit = para.m_fTimeLimit;
			}
		}
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		m_fTime += CUtils.DeltaTimeUnaffected;

		if(m_fTime > m_fTimeLimit)
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}
