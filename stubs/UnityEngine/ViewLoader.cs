// Builds GameObjects from a view (*.view): the plain text stand-in for Unity's scene and prefab files.
// An object line is "Name key=value...", a "+Type member=value..." line adds a component to the object above it;
// indentation gives the parent; an object without layer= is on its parent's layer. A Mesh value lists its vertices "x,y,z;x,y,z...".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		static Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		internal static GameObject LoadPrefab(string file)
		{
			List<GameObject> roots = Build(file);
			// A view with no object lines still gives a prefab: an empty object named after the
			// file, so Ship.view would give Ship.
			if (roots.Count == 0) roots.Add(new GameObject(Path.GetFileNameWithoutExtension(file), true));
			foreach (GameObject r in roots) MakeAsset(r);
			return roots[0];
		}

		/// <summary>
		/// A scene's roots stay in the scene and are awoken only after every component value in the
		/// file is set, whereas a prefab's roots become assets instead.
		/// </summary>
		internal static void LoadScene(string file) { foreach (GameObject r in Build(file)) r.Awaken(); }

		// A prefab asset: outside the scene, not updated, not found; Instantiate makes live copies.
		internal static void MakeAsset(GameObject go)
		{
			go.m_IsAsset = true;
			go.m_Building = false;
			EngineHost.s_Objects.Remove(go);
			foreach (Transform t in go.transform.m_Children) MakeAsset(t.gameObject);
		}

		static List<GameObject> Build(string file)
		{
			List<GameObject> roots = new List<GameObject>();
			Dictionary<string, GameObject> names = new Dictionary<string, GameObject>();
			List<KeyValuePair<Component, List<string>>> values = new List<KeyValuePair<Component, List<string>>>();
			List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
			string[] lines = File.ReadAllLines(file, Encoding.UTF8);
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n].TrimEnd();
				string body = line.TrimStart();
				if (body.Length == 0 || body[0] == '#') continue;
				int indent = 0;
				// A tab counts as four spaces. The stack drops every entry at the same or deeper
				// indent, so "A" at indent 0 followed by "  B" and "  C" at indent 2 makes both B
				// and C children of A.
				foreach (char c in line) { if (c == ' ') indent++; else if (c == '\t') indent += 4; else break; }
				while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
				GameObject parent = stack.Count > 0 ? stack[stack.Count - 1].Value : null;
				List<string> tokens = Tokenize(body);
				string where = file + ":" + (n + 1) + ": ";
				if (body[0] == '+')
				{
					Type t = FindType(tokens[0].Substring(1));
					if (parent == null || t == null) { Debug.LogError(where + "no object above or unknown component " + tokens[0]); continue; }
					Component c = t == typeof(Transform) ? parent.transform : parent.AddComponent(t);
					tokens.RemoveAt(0);
					values.Add(new KeyValuePair<Component, List<string>>(c, tokens));
					continue;
				}
				GameObject go = new GameObject(tokens[0], true);
				if (parent != null) { go.transform.SetParent(parent.transform, false); go.layer = parent.layer; } else roots.Add(go);
				// When a name is used twice, @Name references use only the first object with that
				// name, unlike Unity's references, which point to one particular object.
				if (!names.ContainsKey(go.name)) names[go.name] = go;
				for (int i = 1; i < tokens.Count; i++)
				{
					int eq = tokens[i].IndexOf('=');
					string k = eq < 0 ? tokens[i] : tokens[i].Substring(0, eq), v = eq < 0 ? "" : tokens[i].Substring(eq + 1);
					switch (k)
					{
						case "pos": go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), names); break;
						case "rot": go.transform.localEulerAngles = (Vector3)Convert(v, typeof(Vector3), names); break;
						case "scale": go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), names); break;
						case "active": go.m_ActiveSelf = (bool)Convert(v, typeof(bool), names); break;
						case "layer": go.layer = int.Parse(v); break;
						case "tag": go.tag = v; break;
						default: Debug.LogError(where + "unknown key " + k); break;
					}
				}
				stack.Add(new KeyValuePair<int, GameObject>(indent, go));
			}
			// Component values are set only after every line has been read, so an @Name value may
			// name an object further down the file.
			foreach (KeyValuePair<Component, List<string>> p in values)
				foreach (string kv in p.Value)
				{
					int eq = kv.IndexOf('=');
					try { SetMember(p.Key, kv.Substring(0, eq), kv.Substring(eq + 1), names); }
					catch (Exception e) { Debug.LogError(file + ": " + p.Key.GetType().Name + " " + kv + ": " + e.Message); }
				}
			return roots;
		}

		static List<string> Tokenize(string s)
		{
			List<string> r = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false, any = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (quoted)
				{
					if (c == '\\' && i + 1 < s.Length) { char e = s[++i]; cur.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e); }
					else if (c == '"') quoted = false;
					else cur.Append(c);
				}
				else if (c == '"') quoted = any = true;
				else if (char.IsWhiteSpace(c)) { if (any) r.Add(cur.ToString()); cur.Clear(); any = false; }
				else { cur.Append(c); any = true; }
			}
			if (any) r.Add(cur.ToString());
			return r;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (s_Types.TryGetValue(name, out t)) return t;
			// the assemblies loaded beside the engine (a second game in a load context of its own has its own types)
			foreach (Assembly a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(ViewLoader).Assembly).Assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type x in types)
					if (x != null && (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x) && (t == null || x.FullName == name)) t = x;
			}
			return s_Types[name] = t;
		}

		static void SetMember(object target, string member, string value, Dictionary<string, GameObject> names)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, all);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType, names)); return; }
				PropertyInfo p = t.GetProperty(member, all);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, names)); return; }
			}
			throw new MissingMemberException(target.GetType().Name, member);
		}

		static object Convert(string s, Type t, Dictionary<string, GameObject> names)
		{
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
			if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
			if (t.IsPrimitive) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color))
			{
				string[] p = s.Split(',');
				float[] f = new float[4];
				f[3] = t == typeof(Color) ? 1 : 0;
				for (int i = 0; i < p.Length && i < 4; i++) f[i] = float.Parse(p[i], CultureInfo.InvariantCulture);
				if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
				if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
				if (t == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
				return new Color(f[0], f[1], f[2], f[3]);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				string[] parts = s.Length == 0 ? new string[0] : s.Split(';');
				Array a = Array.CreateInstance(et, parts.Length);
				for (int i = 0; i < parts.Length; i++) a.SetValue(Convert(parts[i], et, names), i);
				if (t.IsArray) return a;
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object o in a) l.Add(o);
				return l;
			}
			if (t == typeof(Mesh)) return new Mesh { vertices = (Vector3[])Convert(s, typeof(Vector3[]), names) };
			// An @Name for a component type gives that object's component of the type, which is
			// null if the object has none.
			if (s.StartsWith("@") && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t == typeof(Object)))
			{
				GameObject go;
				if (!names.TryGetValue(s.Substring(1), out go)) throw new ArgumentException("no object " + s);
				return typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : go;
			}
			throw new ArgumentException("cannot convert to " + t.Name);
		}
	}
}
