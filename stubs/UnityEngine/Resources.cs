// Stand-in for UnityEngine.Resources, TextAsset and AsyncOperation: assets are files under dataPath/Resources,
// prefabs are views (*.view) built outside the scene; missing art gives a blank placeholder of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done = true;
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1 : 0; } }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			Object o;
			if (s_Cache.TryGetValue(key, out o) && o) return o;
			o = LoadFile(path, type);
			if (o) s_Cache[key] = o;
			return o;
		}
		/// <summary>
		/// The asset is loaded at once, so the request is already done when returned, whereas in
		/// Unity it completes over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_Asset = Load(path, type) }; }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> r = new List<Object>();
			string dir = Path.Combine(Application.dataPath, "Resources", path);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir))
				{
					if (f.EndsWith(".meta")) continue;
					Object o = Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f), type);
					if (o && type.IsInstanceOfType(o) && !r.Contains(o)) r.Add(o);
				}
			return r.ToArray();
		}
		/// <summary>
		/// Nothing is unloaded and the cache keeps every asset it holds, unlike Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject go in EngineHost.s_Objects)
			{
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			foreach (Object o in s_Cache.Values) if (type.IsInstanceOfType(o) && !r.Contains(o)) r.Add(o);
			return r.ToArray();
		}

		static Object LoadFile(string path, Type type)
		{
			path = path.TrimStart('/');
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			bool wantsObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
			bool wantsText = type == typeof(TextAsset) || type == typeof(Object);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir))
				{
					if (!string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) || f.EndsWith(".meta")) continue;
					if (f.EndsWith(".view"))
					{
						if (!wantsObject) continue;
						GameObject go = ViewLoader.LoadPrefab(f);
						return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
					}
					if (wantsText) return new TextAsset(name, File.ReadAllBytes(f));
				}
			// Where Unity's Resources.Load gives null for a path with no asset, here a GameObject
			// request, or a request for a concrete Object type that is neither text nor a
			// component, gets a new blank object.
			if (type == typeof(GameObject))
			{
				GameObject go = new GameObject(name, true);
				ViewLoader.MakeAsset(go);
				return go;
			}
			if (wantsText || wantsObject || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			Object placeholder = (Object)Object.New(type);
			placeholder.name = name;
			return placeholder;
		}
	}
}
