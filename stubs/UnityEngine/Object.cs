// Stand-in for UnityEngine.Object: names, null-after-destroy, Destroy (deferred), Instantiate (deep clone), DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		static bool Dead(Object o) { return (object)o == null || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float t) { if (!Dead(o)) EngineHost.s_Destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		public static void DestroyImmediate(Object o) { DestroyNow(o); }

		internal static void DestroyNow(Object o)
		{
			if (Dead(o)) return;
			if (o is GameObject) ((GameObject)o).DestroyTree(true);
			else if (o is Transform) Debug.LogError("Can't destroy Transform component.");
			else if (o is Component) ((Component)o).gameObject.RemoveComponent((Component)o);
			else o.m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (!Dead(go)) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType(Type t) { Object[] a = FindObjectsOfType(t); return a.Length > 0 ? a[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type t)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject go in EngineHost.s_Objects.ToArray())
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go.m_Components) if (t.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}

		public static Object Instantiate(Object o) { return Clone(o, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object o, Vector3 pos, Quaternion rot) { return Clone(o, true, pos, rot); }
		public static T Instantiate<T>(T o) where T : Object { return (T)Instantiate((Object)o); }
		public static T Instantiate<T>(T o, Vector3 pos, Quaternion rot) where T : Object { return (T)Instantiate((Object)o, pos, rot); }

		static Object Clone(Object o, bool place, Vector3 pos, Quaternion rot)
		{
			if (Dead(o)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (src == null)
			{
				// A plain Object is copied with MemberwiseClone, so its arrays, lists and other
				// reference fields stay shared with the source, whereas Unity gives the copy its
				// own serialized data.
				Object copy = (Object)o.MemberwiseClone();
				copy.name = o.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
			if (place) { root.transform.position = pos; root.transform.rotation = rot; }
			root.Awaken();
			return map[o];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, true);
			map[src] = go;
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_ActiveSelf = src.m_ActiveSelf;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component n = (Component)New(c.GetType());
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in st.m_Children) CloneTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Copies what Unity would serialize (plus engine-side state), remapping references into the cloned hierarchy.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					object c;
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
						&& CopyValue(f.GetValue(from), engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false), map, out c)) f.SetValue(to, c);
				}
			}
		}

		static bool CopyValue(object v, bool ser, Dictionary<Object, Object> map, out object r)
		{
			r = v;
			if (v == null || v is string || v.GetType().IsValueType) return ser;
			Object uo = v as Object;
			// Unlike Unity, which copies only serialized fields, Object references, arrays and
			// List<T> fields reach the clone here even when private and unserialized; references
			// into the copied hierarchy point at the copies, others keep pointing at the
			// originals.
			if ((object)uo != null) { Object m; if (map.TryGetValue(uo, out m)) r = m; return true; }
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) { object e; CopyValue(a.GetValue(i), true, map, out e); a.SetValue(e, i); }
				r = a;
				return true;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) { object e; CopyValue(x, true, map, out e); l.Add(e); }
				r = l;
				return true;
			}
			if (!ser || !t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate) return false;
			object n = New(t);
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(Fields))
				{
					object c;
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && CopyValue(f.GetValue(v), f.IsPublic || f.IsDefined(typeof(SerializeField), false), map, out c)) f.SetValue(n, c);
				}
			r = n;
			return true;
		}
	}
}
