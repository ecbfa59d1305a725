// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java VM here,
// so calls do nothing and return the type's default.

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string method, params object[] args) { }
		public T Call<T>(string method, params object[] args) { return default(T); }
		public T CallStatic<T>(string method, params object[] args) { return default(T); }
		public T GetStatic<T>(string field) { return default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
