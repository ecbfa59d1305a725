// The host side of the Unity stand-in (not Unity's API): what the Player or a test calls to set up the engine,
// feed input and run frames. Unity's own player loop is stood in for by Step.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<Invocation> s_Invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		internal static List<string> s_OpenedUrls = new List<string>();
		internal static bool s_QuitRequested;

		internal class Invocation { public MonoBehaviour m_Owner; public string m_Method; public float m_Time, m_Repeat; }

		public static void Init(string dataPath, string persistentDataPath)
		{
			Application.s_DataPath = dataPath.Replace('\\', '/').TrimEnd('/');
			Application.s_PersistentDataPath = persistentDataPath.Replace('\\', '/').TrimEnd('/');
			System.IO.Directory.CreateDirectory(Application.s_PersistentDataPath);
		}

		public static bool IsEditor { get { return Application.s_IsEditor; } set { Application.s_IsEditor = value; } }
		public static void SetScreenSize(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }
		public static void SetMousePosition(Vector3 p) { Input.s_MousePosition = p; }
		public static void SetMouseButton(int button, bool down) { Input.SetButton(button, down); }
		public static void KeyDown(KeyCode k) { Input.SetKey(k, true); }
		public static void KeyUp(KeyCode k) { Input.SetKey(k, false); }
		public static void SetKeyboardText(string text, bool done = true) { TouchScreenKeyboard.HostSetText(text, done); }
		public static IList<string> OpenedUrls { get { return s_OpenedUrls; } }
		public static bool QuitRequested { get { return s_QuitRequested; } }

		// Root GameObjects of the running scene (DontDestroyOnLoad ones included), in creation order.
		public static GameObject[] GetRootObjects() { return s_Objects.FindAll(g => g.IsLive && g.transform.parent == null).ToArray(); }

		public static void SetFocus(bool focus)
		{
			SendToAll("OnApplicationPause", !focus);
			SendToAll("OnApplicationFocus", focus);
		}

		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void SendToAll(string method, object arg)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (!b.m_Destroyed && b.gameObject.IsLive) MonoBehaviour.Call(b, method, arg);
		}

		// Runs one frame: Starts, FixedUpdate, rigidbodies, Update, Invokes, coroutines, LateUpdate, triggers, end-of-frame coroutines, destroys, scene loads.
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			RunStarts();
			// FixedUpdate and the physics step after it run exactly once per Step, using
			// Time.deltaTime. Unity instead runs them zero or more times per frame on its fixed
			// timestep.
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && Runs(b)) MonoBehaviour.Call(b, "FixedUpdate", null);
			Physics.Simulate(Time.deltaTime);
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && Runs(b)) MonoBehaviour.Call(b, "Update", null);
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_Started && Runs(b)) MonoBehaviour.Call(b, "LateUpdate", null);
			Physics.RunTriggers();
			RunCoroutines(true);
			RunDestroys();
			SceneManager.RunPendingLoads();
			Input.EndFrame();
		}

		static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.m_Enabled && b.gameObject.IsLive && b.gameObject.activeInHierarchy; }

		static void RunStarts()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour b in s_Behaviours.ToArray())
					if (!b.m_Started && Runs(b)) { b.m_Started = true; any = true; MonoBehaviour.Call(b, "Start", null); }
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (i.m_Time > Time.time || !s_Invokes.Contains(i)) continue;
				if (i.m_Owner.m_Destroyed) { s_Invokes.Remove(i); continue; }
				if (i.m_Repeat > 0) i.m_Time += i.m_Repeat; else s_Invokes.Remove(i);
				if (i.m_Owner.gameObject.activeInHierarchy) MonoBehaviour.Call(i.m_Owner, i.m_Method, null);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && c.Ready(endOfFrame)) c.Run();
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == owner && (match == null || match(c))) c.m_Done = true;
		}

		static void RunDestroys()
		{
			while (true)
			{
				int i = s_Destroys.FindIndex(d => d.Value <= Time.time);
				if (i < 0) break;
				Object o = s_Destroys[i].Key;
				s_Destroys.RemoveAt(i);
				Object.DestroyNow(o);
			}
		}

		// Back to a fresh engine for the next test: every object goes, DontDestroyOnLoad ones too.
		public static void Reset()
		{
			foreach (GameObject g in GetRootObjects()) g.DestroyTree(true);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_OpenedUrls.Clear();
			s_QuitRequested = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.s_Prefs = null;
			Resources.s_Cache.Clear();
			SceneManager.Reset();
			Physics.Reset();
			Random.InitState(0);
		}
	}
}
