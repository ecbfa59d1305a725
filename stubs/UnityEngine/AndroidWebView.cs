// Stand-in for the game's Java web view (com.dralavia.DralaviaWebViewPlugin, reached through AndroidJavaObject): a page
// it loads is fetched and its text shown on a GameObject "WebView"; the back button on the first page closes the view
// by telling the game's callback object, as the view's own close button does.
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	internal class AndroidWebView
	{
		internal const string ClassName = "com.dralavia.DralaviaWebViewPlugin";
		static HttpClient s_Client = new HttpClient();
		string m_CallbackObject;
		GameObject m_View;

		public void Init(string callbackObject, string closeButtonText, bool openLinksInternal, bool transparent)
		{
			m_CallbackObject = callbackObject;
			m_View = new GameObject("WebView");
			m_View.AddComponent<WebViewPage>();
			m_View.SetActive(false);
		}

		public void LoadURL(string url)
		{
			string html;
			try { html = s_Client.GetStringAsync(url).Result; }
			catch (Exception e) { html = e.GetBaseException().Message; }
			m_View.GetComponent<WebViewPage>().text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), @"\s+", " ").Trim());
		}

		public void SetVisibility(bool visible) { m_View.SetActive(visible); }

		public void OnBackButton(bool closeOnLast)
		{
			if (closeOnLast) GameObject.Find(m_CallbackObject).SendMessage("BtnPressed", "close");
		}

		public void Destroy() { Object.Destroy(m_View); }
	}

	// The page a web view shows.
	internal class WebViewPage : MonoBehaviour
	{
		public string text;
	}
}
