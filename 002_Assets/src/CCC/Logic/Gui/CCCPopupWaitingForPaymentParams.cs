/*
 * Message text for the payment popup and an optional replacement scene name.
 */
using UnityEngine;

public class CCCPopupWaitingForPaymentParams : CLogicParams
{
	public string		m_PopupMessage;
	public string		m_SceneName;
}
