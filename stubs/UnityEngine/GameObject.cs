// Stand-in for UnityEngine.GameObject: components, activation, tags and layers, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	/// <summary>
	/// Only Sphere and Cube exist here. Unity's PrimitiveType also has Capsule, Cylinder, Plane and
	/// Quad.
	/// </summary>
	public enum PrimitiveType { Sphere, Cube }

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true, m_DontDestroy, m_IsAsset, m_Building;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false) { foreach (Type t in components) AddComponent(t); }
		internal GameObject(string name, bool building)
		{
			this.name = name;
			m_Building = building;
			m_Transform = new Transform();
			Attach(m_Transform);
			EngineHost.s_Objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept as the layer. Unity accepts only 0 to 31 and reports an error for other
		/// values.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as the tag, and CompareTag is a plain string match. Unity throws
		/// when a tag that is not defined in its tag list is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) { return tag == t; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); } }
		internal bool IsLive { get { return !m_IsAsset && !m_Building && !m_Destroyed; } }

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActiveRecursively(bool value)
		{
			foreach (Transform t in m_Transform.m_Children) t.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}
		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (IsLive && was != activeInHierarchy) ActivationChanged(!was);
		}

		// Called for the tree whose activeInHierarchy just changed.
		void ActivationChanged(bool on)
		{
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b.m_Destroyed) continue;
				if (on) { b.DoAwake(); if (b.enabled) b.DoEnable(); }
				else { b.DoDisable(); EngineHost.StopCoroutines(b, null); }
			}
			foreach (Transform t in m_Transform.m_Children.ToArray())
				if (t.gameObject.m_ActiveSelf) t.gameObject.ActivationChanged(on);
		}

		internal void ParentActivationChanged(bool was)
		{
			if (IsLive && was != activeInHierarchy) ActivationChanged(!was);
		}

		// Ends the building of a cloned or loaded tree: Awake and OnEnable for its active parts.
		internal void Awaken()
		{
			SetBuilding(false);
			if (IsLive && activeInHierarchy) ActivationChanged(true);
		}

		internal void SetBuilding(bool b)
		{
			m_Building = b;
			foreach (Transform t in m_Transform.m_Children) t.gameObject.SetBuilding(b);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)New(t);
			Attach(c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null && IsLive && activeInHierarchy) { b.DoAwake(); if (b.enabled && !b.m_Destroyed) b.DoEnable(); }
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null)
			{
				if (IsLive && activeInHierarchy) b.DoDisable();
				b.DoDestroy();
			}
			c.m_Destroyed = true;
			m_Components.Remove(c);
		}

		internal void DestroyTree(bool top)
		{
			if (m_Destroyed) return;
			if (IsLive && activeInHierarchy)
				foreach (Component c in m_Components.ToArray()) if (c is MonoBehaviour) ((MonoBehaviour)c).DoDisable();
			foreach (Transform t in m_Transform.m_Children.ToArray()) t.gameObject.DestroyTree(false);
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour) ((MonoBehaviour)c).DoDestroy();
				c.m_Destroyed = true;
			}
			if (top && m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			EngineHost.s_Objects.Remove(this);
			m_Destroyed = true;
		}

		public Component GetComponent(Type t)
		{
			foreach (Component c in m_Components) if (t.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public Component[] GetComponents(Type t) { return m_Components.FindAll(c => t.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
		{
			List<Component> r = new List<Component>();
			Collect(t, includeInactive, r);
			return r.ToArray();
		}
		void Collect(Type t, bool inactive, List<Component> r)
		{
			if (!inactive && !activeInHierarchy) return;
			foreach (Component c in m_Components) if (t.IsInstanceOfType(c) && !c.m_Destroyed) r.Add(c);
			foreach (Transform ch in m_Transform.m_Children) ch.gameObject.Collect(t, inactive, r);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
		public Component GetComponentInChildren(Type t, bool includeInactive = false) { Component[] a = GetComponentsInChildren(t, includeInactive); return a.Length > 0 ? a[0] : null; }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInParent(Type t)
		{
			for (Transform p = m_Transform; p != null; p = p.m_Parent)
				if (p.gameObject.activeInHierarchy) { Component c = p.gameObject.GetComponent(t); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions o) { SendMessage(method, null, o); }
		public void SendMessage(string method, object value, SendMessageOptions o)
		{
			if (!Send(method, value) && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions o) { BroadcastMessage(method, null, o); }
		public void BroadcastMessage(string method, object value, SendMessageOptions o)
		{
			if (!Broadcast(method, value) && o == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}
		bool Broadcast(string method, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = Send(method, value);
			foreach (Transform t in m_Transform.m_Children.ToArray()) any |= t.gameObject.Broadcast(method, value);
			return any;
		}
		internal bool Send(string method, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) any |= MonoBehaviour.Call(c, method, value) != MonoBehaviour.NoMethod;
			return any;
		}

		public static GameObject Find(string name)
		{
			string first = name.TrimStart('/'), rest = null;
			int i = first.IndexOf('/');
			if (i >= 0) { rest = first.Substring(i + 1); first = first.Substring(0, i); }
			foreach (GameObject go in EngineHost.s_Objects.ToArray())
			{
				if (go.name != first || !go.IsLive || !go.activeInHierarchy || (name.StartsWith("/") && go.m_Transform.m_Parent != null)) continue;
				if (rest == null) return go;
				Transform t = go.m_Transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		public static GameObject CreatePrimitive(PrimitiveType t)
		{
			GameObject go = new GameObject(t.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
			if (t == PrimitiveType.Sphere) go.AddComponent<SphereCollider>(); else go.AddComponent<BoxCollider>();
			return go;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.s_Objects.FindAll(g => g.tag == tag && g.IsLive && g.activeInHierarchy).ToArray(); }
	}
}
