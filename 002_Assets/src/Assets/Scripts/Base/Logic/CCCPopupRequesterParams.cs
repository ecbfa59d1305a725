/*
 * Carries what a popup requester reads when it starts: texts, scene, user data, button flags and
 * the callback.
 */
using UnityEngine;

public class CCCPopupRequesterParams : CLogicParams 
{
	public string m_PopupHeadline;
	public string m_PopupMessage;

	public string m_PopupOK;
	public string m_PopupCancel;

	public string m_SceneName;
	public object m_UserData;

	/// <summary>
	/// The defaults show cancel and left OK but hide OK; the static factories override these.
	/// </summary>
	public bool m_bShowOK = false;	
	public bool m_bShowCancel = true;
	public bool m_bShowOKLeft = true;
	public bool m_bShowBuy = false;	
	public bool m_bShowClose = false;
	public bool m_bCloseAutomatic = true;
	public bool m_bIsErrorScreen = false;
	public bool m_bSwitchPosition_BtnOkLeftAndBtnCancel = false;
	
	internal System.Action<bool> m_Callback;
}
