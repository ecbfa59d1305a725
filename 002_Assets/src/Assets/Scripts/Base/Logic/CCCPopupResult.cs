/*
 * OK or cancel result that CCCPopupTest stores when it closes.
 */
using UnityEngine;

public class CCCPopupResult : CLogicResult 
{
	public enum EPopupResult
	{
		OK,
		CANCEL,
		EOL
	};

	public EPopupResult m_ePopupResult = EPopupResult.OK;
	
	public CCCPopupResult(EPopupResult _Result)
	{
		m_ePopupResult = _Result;
	}
}
