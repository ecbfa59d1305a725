/*
 * Result a popup requester stores on closing, naming the button and echoing the params' scene,
 * identifier and user data.
 */
using UnityEngine;

public class CCCPopupRequesterResult : CLogicResult 
{
	public enum EResult
	{
		OK,
		CANCEL,
		EOL,
		/// <summary>
		/// Aliases of OK, so they compare equal to it.
		/// </summary>
		OK_LEFT = OK,
		RESULT_OK = OK
	};

	public EResult m_ePopupResult = EResult.OK;
	public string m_SceneName;
	public string m_Identifier;
	public object m_UserData;

	/// <summary>
	/// Leaves the identifier empty and the user data null.
	/// </summary>
	public CCCPopupRequesterResult(EResult _Result, string _SceneName)
	{
		m_ePopupResult = _Result;
		m_SceneName = _SceneName;
		m_Identifier = string.Empty;
	}

	public CCCPopupRequesterResult(EResult _Result, CCCPopupRequesterParams _Params)
	{
		m_ePopupResult = _Result;
		m_SceneName = _Params.m_SceneName;
		m_Identifier = _Params.m_Identifier;
		m_UserData = _Params.m_UserData;
	}
}
