// Stand-in for UnityEngine.SceneManagement: a scene is built from the view Resources/Scenes/<name>.view when there is one.
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string m_Name;
		public string name { get { return m_Name ?? ""; } }
	}

	public static class SceneManager
	{
		internal static string s_Active;
		internal static float s_LoadTime;
		static List<(AsyncOperation op, string name, LoadSceneMode mode)> s_Pending = new List<(AsyncOperation, string, LoadSceneMode)>();

		public static Scene GetActiveScene() { return new Scene { m_Name = s_Active }; }
		public static void LoadScene(string name) { LoadSceneAsync(name, LoadSceneMode.Single); }
		public static void LoadScene(string name, LoadSceneMode mode) { LoadSceneAsync(name, mode); }
		public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation { m_Done = false };
			s_Pending.Add((op, name, mode));
			return op;
		}

		// Loads requested scenes at the end of the frame, as Unity does.
		internal static void RunPendingLoads()
		{
			while (s_Pending.Count > 0)
			{
				var p = s_Pending[0];
				s_Pending.RemoveAt(0);
				if (p.mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in EngineHost.GetRootObjects()) if (!go.m_DontDestroy) go.DestroyTree(true);
					s_Active = p.name;
					s_LoadTime = Time.time;
				}
				string file = Path.Combine(Application.dataPath, "Resources", "Scenes", p.name + ".view");
				// A scene with no view file still completes its operation and becomes active,
				// while Unity reports an error for an unknown scene.
				if (File.Exists(file)) ViewLoader.LoadScene(file);
				p.op.m_Done = true;
			}
		}

		internal static void Reset() { s_Pending.Clear(); s_Active = null; s_LoadTime = 0; }
	}
}
