/*
 * Holds the sale event whose end time the counter popup shows.
 */
using UnityEngine;

public class CCCPopupSpecialOfferCounterParams : CLogicParams 
{
	public CCCIxtaNoEvent m_saleEvent;

	public CCCPopupSpecialOfferCounterParams(CCCIxtaNoEvent _saleEvent)
	{
		m_saleEvent = _saleEvent;
	}
}
