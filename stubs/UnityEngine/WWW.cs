// Stand-in for UnityEngine.WWW: the GET request is handed on to HttpClient; a coroutine may yield on it.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static HttpClient s_Client = new HttpClient();
		byte[] m_Bytes = new byte[0];
		string m_Error, m_Url;
		volatile bool m_Done;

		public WWW(string url)
		{
			m_Url = url;
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage resp = await s_Client.GetAsync(url);
					m_Bytes = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
				catch (Exception e) { m_Error = e.Message; }
				finally { m_Done = true; }
			});
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Jumps straight from 0 to 1 here, while Unity's WWW reports partial download progress.
		/// </summary>
		public float progress { get { return m_Done ? 1 : 0; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2) { name = m_Url }; t.LoadImage(bytes); return t; } }
		public void Dispose() { }
	}
}
