// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener): they keep their state and play nothing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_Start;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		/// <summary>
		/// The position follows Time.time, which timeScale slows, and ignores pitch, where Unity's
		/// playback follows pitch and not timeScale.
		/// </summary>
		public float time { get { return m_Playing ? Time.time - m_Start : 0; } set { m_Start = Time.time - value; } }
		public bool isPlaying { get { return m_Playing && (loop || (clip != null && time < clip.length)); } }
		public void Play() { m_Playing = true; m_Start = Time.time; }
		public void PlayOneShot(AudioClip c) { }
		public void Stop() { m_Playing = false; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}
}
