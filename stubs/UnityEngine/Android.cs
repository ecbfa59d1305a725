// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java VM here, so calls
// do nothing and return the type's default, except on the Java classes that have a stand-in (AndroidWebView).

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		object m_Java;

		public AndroidJavaObject(string className, params object[] args)
		{
			if (className == AndroidWebView.ClassName) m_Java = new AndroidWebView();
		}

		public void Call(string method, params object[] args)
		{
			if (m_Java != null && m_Java.GetType().GetMethod(method) != null) m_Java.GetType().GetMethod(method).Invoke(m_Java, args);
		}

		public T Call<T>(string method, params object[] args) { return default(T); }
		public T CallStatic<T>(string method, params object[] args) { return default(T); }
		public T GetStatic<T>(string field) { return default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
