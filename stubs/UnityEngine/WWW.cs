// Stand-in for UnityEngine.WWW: the request is handed on to HttpClient; a coroutine may yield on it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static HttpClient s_Client = new HttpClient();
		byte[] m_Bytes = new byte[0];
		string m_Error;
		volatile bool m_Done;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null) req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (KeyValuePair<string, string> h in headers)
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					HttpResponseMessage resp = await s_Client.SendAsync(req);
					m_Bytes = await resp.Content.ReadAsByteArrayAsync();
					foreach (var h in resp.Headers) m_Headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
				catch (Exception e) { m_Error = e.Message; }
				finally { m_Done = true; }
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1 : 0; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_Headers; } }
		public Texture2D texture { get { return new Texture2D(2, 2) { name = url }; } }
		public void Dispose() { }
	}
}
