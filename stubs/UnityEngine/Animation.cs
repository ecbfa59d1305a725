// Stand-in for Unity's legacy animation (Animation, AnimationState, AnimationClip) and particles (ParticleSystem):
// they keep their state and play nothing; a state counts as playing for its clip's length (or while looping).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60;
		public WrapMode wrapMode { get; set; }
	}

	[System.Serializable]
	public class AnimationState
	{
		internal bool m_Playing;
		internal float m_Start;
		float m_StoppedTime;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get { return m_Playing; } set { if (value && !m_Playing) { m_Start = Time.time - m_StoppedTime; } m_Playing = value; } }
		public float speed { get; set; } = 1;
		public float weight { get; set; } = 1;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
		public float time { get { return m_Playing ? (Time.time - m_Start) * speed : m_StoppedTime; } set { m_StoppedTime = value; m_Start = Time.time - value / (speed == 0 ? 1 : speed); } }
		public float normalizedTime { get { return length > 0 ? time / length : 1; } set { time = value * length; } }
		internal bool Running { get { return m_Playing && ((wrapMode != WrapMode.Once && wrapMode != WrapMode.Default) || time < length); } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool isPlaying { get { return m_States.Exists(s => s.Running); } }
		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return m_States.GetEnumerator(); }
		public int GetClipCount() { return m_States.Count; }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public void AddClip(AnimationClip c, string name) { RemoveClip(name); m_States.Add(new AnimationState { clip = c, name = name, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode }); }
		public void RemoveClip(string name) { m_States.RemoveAll(s => s.name == name); }
		AnimationState State(string name)
		{
			if (name == null) { if (clip == null) clip = new AnimationClip { name = gameObject.name }; name = clip.name; if (this[name] == null) AddClip(clip, name); }
			else if (this[name] == null) AddClip(new AnimationClip { name = name }, name);
			return this[name];
		}
		public bool Play() { return Play(null); }
		public bool Play(PlayMode mode) { return Play(null); }
		public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
		{
			Stop();
			AnimationState s = State(name);
			s.m_Playing = true;
			s.m_Start = Time.time;
			return true;
		}
		public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Running; }
		public void Stop() { foreach (AnimationState s in m_States) { s.m_Playing = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.m_Playing = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in m_States) s.time = 0; }
		public void Sample() { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct { get; set; }
	}

	public class ParticleSystem : Component
	{
		bool m_Playing, m_Paused;
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }
		public bool loop { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10;
		public float duration { get; set; } = 5;
		public float time { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1;
		public float startSpeed { get; set; } = 5;
		public float startLifetime { get; set; } = 5;
		public float playbackSpeed { get; set; } = 1;
		public int particleCount { get { return 0; } }
		public int maxParticles { get; set; } = 1000;
		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.enableEmission; } set { m_System.enableEmission = value; } }
		}
		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_Playing = true; m_Paused = false; foreach (ParticleSystem p in Children(withChildren)) p.Play(false); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; time = 0; foreach (ParticleSystem p in Children(withChildren)) p.Stop(false); }
		public void Pause() { m_Paused = true; }
		public void Clear() { }
		public void Simulate(float t) { time += t; }
		public void Emit(int count) { }
		public bool IsAlive() { return m_Playing; }
		List<ParticleSystem> Children(bool with)
		{
			List<ParticleSystem> r = new List<ParticleSystem>();
			if (with) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) r.Add(p);
			return r;
		}
	}
}
