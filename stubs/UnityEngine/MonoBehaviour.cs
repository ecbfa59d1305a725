// Stand-in for UnityEngine.MonoBehaviour: script messages by reflection, Invoke, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_OnEnabled;

		internal void DoAwake() { if (m_Awoken || m_Destroyed) return; m_Awoken = true; EngineHost.s_Behaviours.Add(this); Call(this, "Awake", null); }
		internal void DoEnable() { if (m_OnEnabled || !m_Awoken || m_Destroyed) return; m_OnEnabled = true; Call(this, "OnEnable", null); }
		internal void DoDisable() { if (!m_OnEnabled) return; m_OnEnabled = false; Call(this, "OnDisable", null); }
		internal void DoDestroy()
		{
			if (m_Destroyed) return;
			if (m_Awoken) Call(this, "OnDestroy", null);
			EngineHost.StopCoroutines(this, null);
			EngineHost.s_Invokes.RemoveAll(i => i.m_Owner == this);
		}

		public void Invoke(string method, float time) { InvokeRepeating(method, time, 0); }
		/// <summary>
		/// A repeat rate of 0 queues a single call here, because Invoke uses it that way, whereas
		/// Unity rejects such a small rate with an exception.
		/// </summary>
		public void InvokeRepeating(string method, float time, float repeatRate) { EngineHost.s_Invokes.Add(new EngineHost.Invocation { m_Owner = this, m_Method = method, m_Time = Time.time + time, m_Repeat = repeatRate }); }
		public void CancelInvoke() { EngineHost.s_Invokes.RemoveAll(i => i.m_Owner == this); }
		public void CancelInvoke(string method) { EngineHost.s_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == method); }
		public bool IsInvoking(string method) { return EngineHost.s_Invokes.Exists(i => i.m_Owner == this && i.m_Method == method); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value)
		{
			MethodInfo m = FindMethod(GetType(), method);
			if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			return Start((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), method);
		}
		Coroutine Start(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (m_GameObject == null ? "" : m_GameObject.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = this, m_Name = name, m_Routine = routine };
			c.m_Stack.Push(routine);
			EngineHost.s_Coroutines.Add(c);
			c.Run();
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string method) { EngineHost.StopCoroutines(this, c => c.m_Name == method); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null); }

		static Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		internal static readonly object NoMethod = new object();

		internal static MethodInfo FindMethod(Type t, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(t, name);
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type b = t; b != null && m == null && b != typeof(MonoBehaviour); b = b.BaseType)
				foreach (MethodInfo mi in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1 && (m == null || mi.GetParameters().Length > 0)) m = mi;
			s_Methods[key] = m;
			return m;
		}

		// Calls a script message by name (with an argument if the method takes one); an IEnumerator result runs as a coroutine.
		internal static object Call(Component target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return NoMethod;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) args = new[] { arg != null || !ps[0].ParameterType.IsValueType ? arg : Activator.CreateInstance(ps[0].ParameterType) };
			try
			{
				object r = m.Invoke(target, args);
				if (r is IEnumerator) ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_Name;
		internal IEnumerator m_Routine;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_Frame;
		internal bool m_Done;

		// Runs the routine (and the routines it yields) up to its next yield.
		internal void Run()
		{
			m_Frame = Time.frameCount;
			while (m_Stack.Count > 0 && !m_Done)
			{
				IEnumerator e = m_Stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); break; }
				if (m_Done) return;
				if (!more) { m_Stack.Pop(); continue; }
				m_Wait = e.Current;
				if (m_Wait is IEnumerator) { m_Stack.Push((IEnumerator)m_Wait); continue; }
				if (m_Wait is WaitForSeconds) m_WaitUntil = Time.time + ((WaitForSeconds)m_Wait).m_Seconds;
				return;
			}
			m_Done = true;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (m_Wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || m_Frame >= Time.frameCount) return false;
			if (m_Wait is WaitForSeconds) return Time.time >= m_WaitUntil;
			if (m_Wait is Coroutine) return ((Coroutine)m_Wait).m_Done;
			if (m_Wait is WWW) return ((WWW)m_Wait).isDone;
			if (m_Wait is AsyncOperation) return ((AsyncOperation)m_Wait).isDone;
			return true;
		}
	}
}
