// Stand-in for UnityEngine.Component and Behaviour: the per-GameObject parts and their shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }
		public override string name { get { return m_GameObject == null ? "" : m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool active { get { return m_GameObject.active; } set { m_GameObject.active = value; } }
		/// <summary>
		/// Only compares the strings, so a tag that is not defined gives false here, whereas Unity
		/// reports it as an error.
		/// </summary>
		public bool CompareTag(string t) { return m_GameObject.tag == t; }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public Component GetComponent(Type t) { return m_GameObject.GetComponent(t); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public Component[] GetComponents(Type t) { return m_GameObject.GetComponents(t); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type t, bool includeInactive = false) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string method) { m_GameObject.SendMessage(method); }
		public void SendMessage(string method, object value) { m_GameObject.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions o) { m_GameObject.SendMessage(method, o); }
		public void SendMessage(string method, object value, SendMessageOptions o) { m_GameObject.SendMessage(method, value, o); }
		public void BroadcastMessage(string method) { m_GameObject.BroadcastMessage(method); }
		public void BroadcastMessage(string method, object value) { m_GameObject.BroadcastMessage(method, value); }
		public void BroadcastMessage(string method, SendMessageOptions o) { m_GameObject.BroadcastMessage(method, o); }
		public void BroadcastMessage(string method, object value, SendMessageOptions o) { m_GameObject.BroadcastMessage(method, value, o); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if ((object)b != null && m_GameObject != null && m_GameObject.IsLive && m_GameObject.activeInHierarchy)
				{
					if (value) { b.DoAwake(); b.DoEnable(); } else b.DoDisable();
				}
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}
}
