// Stand-in for Unity's legacy animation (Animation, AnimationState, AnimationClip) and particles (ParticleSystem,
// ParticleEmitter, ParticleAnimator): they keep their state and play nothing; a state counts as playing for its
// clip's length, or for ever when it loops.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	[System.Serializable]
	public class AnimationState
	{
		internal bool m_Playing;
		internal float m_Start, m_Stopped;
		internal AnimationClip m_Clip;
		public string name { get; set; }
		public float speed { get; set; } = 1;
		public float length { get { return m_Clip.length; } }
		public bool enabled { get { return m_Playing; } set { if (value && !m_Playing) time = m_Stopped; m_Playing = value; } }
		public float time
		{
			get { return m_Playing ? (Time.time - m_Start) * speed : m_Stopped; }
			set { m_Stopped = value; m_Start = Time.time - value / (speed == 0 ? 1 : speed); }
		}
		public float normalizedTime { get { return length > 0 ? time / length : 1; } set { time = value * length; } }
		internal bool Running { get { return m_Playing && (m_Clip.wrapMode == WrapMode.Loop || m_Clip.wrapMode == WrapMode.PingPong || m_Clip.wrapMode == WrapMode.ClampForever || time < length); } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public bool isPlaying { get { return m_States.Exists(s => s.Running); } }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
		public void AddClip(AnimationClip c, string name) { m_States.RemoveAll(s => s.name == name); m_States.Add(new AnimationState { m_Clip = c, name = name }); }

		// The default clip plays under its own name; a name without a clip gets an empty one.
		public bool Play()
		{
			if (clip == null) clip = new AnimationClip { name = gameObject.name };
			return Play(clip.name);
		}
		bool Play(string name)
		{
			Stop();
			AnimationState st = m_States.Find(s => s.name == name);
			if (st == null) { AddClip(name == clip?.name ? clip : new AnimationClip { name = name }, name); st = m_States[m_States.Count - 1]; }
			st.time = 0;
			st.m_Playing = true;
			return true;
		}
		/// <summary>
		/// The fade length is ignored: the named state starts at once and every other stops, where
		/// Unity blends them over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }
		public void Stop() { foreach (AnimationState s in m_States) { s.m_Playing = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in m_States) s.time = 0; }
		/// <summary>
		/// Does nothing, where Unity applies the current states' poses to the object.
		/// </summary>
		public void Sample() { }
	}

	public class ParticleEmitter : Component
	{
		public float maxEmission { get; set; }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct { get; set; }
	}

	public class ParticleSystem : Component
	{
		bool m_Playing;
		public bool isPlaying { get { return m_Playing; } }
		public bool enableEmission { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.enableEmission; } set { m_System.enableEmission = value; } }
		}
		// Like Unity, these act on the child systems too.
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false; }
	}
}
