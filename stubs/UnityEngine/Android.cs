// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java VM here,
// so calls do nothing and return the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string method, params object[] args) { }
		public T Call<T>(string method, params object[] args) { return default(T); }
		public void CallStatic(string method, params object[] args) { }
		public T CallStatic<T>(string method, params object[] args) { return default(T); }
		public T Get<T>(string field) { return default(T); }
		public T GetStatic<T>(string field) { return default(T); }
		public void Set<T>(string field, T value) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
