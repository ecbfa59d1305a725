using System;
using UnityEngine;

/// <summary>
/// A page a logic opens: a link (or mail link) opened outside the game, during which the connection's timeouts are
/// off, or a page shown in the in-game web view with its cookie data.
/// </summary>
public class CWebViewData
{
	private static CWebViewData m_Instance;

	private CLogic m_Owner;
	private string m_Url;
	private string m_CookieData;
	private bool m_bLinkType;
	private Action m_OnClose;

	/// <summary>
	/// The page shown in the web view now, if any.
	/// </summary>
	public static CWebViewData Instance
	{
		get { return m_Instance; }
	}

	public CWebViewData(CLogic _Owner, string _Url)
	{
		m_Owner = _Owner;
		m_Url = _Url;
		m_bLinkType = true;
	}

	public CWebViewData(CLogic _Owner, string _Url, string _CookieData)
	{
		m_Owner = _Owner;
		m_Url = _Url;
		m_CookieData = _CookieData;
		m_bLinkType = false;
	}

	/// <summary>
	/// A mail link with its subject and text.
	/// </summary>
	public CWebViewData(CLogic _Owner, string _Url, string _Subject, string _Body)
	{
		m_Owner = _Owner;
		m_Url = _Url + (_Url.Contains("?") ? "&" : "?") + "subject=" + Uri.EscapeDataString(_Subject ?? string.Empty) + "&body=" + Uri.EscapeDataString(_Body ?? string.Empty);
		m_bLinkType = true;
	}

	public bool IsLinkType()
	{
		return m_bLinkType;
	}

	public string GetUrl()
	{
		return m_Url;
	}

	/// <summary>
	/// Opens the link outside the game; the owning menu turns the timeouts on again when the game has the focus back.
	/// </summary>
	public void Open()
	{
		if (!m_bLinkType)
		{
			Open(null, null);
			return;
		}
		CEnableableMenu menu = m_Owner as CEnableableMenu;
		if (menu != null)
		{
			menu.WebViewData = this;
		}
		if (CConnectionManager.Instance != null)
		{
			CConnectionManager.Instance.EnableTimeouts(false, m_Url);
		}
		Application.OpenURL(m_Url);
	}

	/// <summary>
	/// Shows the page in the web view: _OnInit sets the view up, _OnClose is called when it is closed.
	/// </summary>
	public void Open(Action _OnInit, Action _OnClose)
	{
		m_Instance = this;
		m_OnClose = _OnClose;
		if (_OnInit != null)
		{
			_OnInit();
		}
		if (!string.IsNullOrEmpty(m_CookieData))
		{
			Uri uri = new Uri(m_Url);
			CDralaviaWebView.SetCookie(m_Url, "data", m_CookieData, uri.Host, "/", uri.Scheme == "https" ? "true" : "false");
		}
		CDralaviaWebView.OpenUrl(m_Url, true);
		CDralaviaWebView.Show(true);
	}

	/// <summary>
	/// Called every frame while the web view shows: the back key closes it.
	/// </summary>
	public void Update()
	{
		if (CInputManager.IsBackKeyReleased())
		{
			Close();
		}
	}

	/// <summary>
	/// The web view's own buttons close it.
	/// </summary>
	public void OnNativeButton(string _Button)
	{
		Close();
	}

	private void Close()
	{
		if (m_Instance != this)
		{
			return;
		}
		m_Instance = null;
		CDralaviaWebView.DeInit();
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
