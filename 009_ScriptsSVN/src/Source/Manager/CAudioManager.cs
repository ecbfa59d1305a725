/*
 * Plays named sounds through one AudioSource per name. Each source sits on a child GameObject of a
 * root that survives scene loads and carries the global AudioListener. A Play call either starts
 * the sound at once or waits in a delay list that OnUpdateManager releases by its own clock. The
 * same update steps volume fades and destroys sounds whose fade-out reaches silence. PlaySound is
 * the one path that creates sources, resets volume and fades, and applies the category mute;
 * toggling and DeSerialize reapply that mute to every live source.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays sounds by name: each sound is an AudioSource on its own GameObject under the manager's root,
/// its clip loaded from Resources/Sounds/. Music ("msc_" sounds) and the other sounds can be muted separately;
/// the mute settings go into the save (CCCMemoryDB's sound block).
/// </summary>
public class CAudioManager : CDralaviaManagerBase
{
	private const string SOUND_PATH = "Sounds/";
	private const string MUSIC_PREFIX = "msc_";

	/// <summary>
	/// Set in OnAddManager and cleared on removal only while it still points here, so Instance is
	/// null before the manager is added.
	/// </summary>
	private static CAudioManager m_Instance;

	private GameObject m_Root;
	private AudioListener m_GlobalAudioListener;
	/// <summary>
	/// Entries can hold sources whose GameObject has been destroyed; GetSource drops those when it
	/// meets them.
	/// </summary>
	private Dictionary<string, AudioSource> m_Sources = new Dictionary<string, AudioSource>();
	/// <summary>
	/// Volume change per second: positive while fading in, negative while fading out.
	/// </summary>
	private Dictionary<string, float> m_FadeSpeeds = new Dictionary<string, float>();
	private HashSet<string> m_DestroyAfterFade = new HashSet<string>();
	/// <summary>
	/// Each entry holds a due time on the m_fTime clock plus the sound name and play type.
	/// </summary>
	private List<KeyValuePair<float, KeyValuePair<string, PlayType>>> m_DelayedSounds = new List<KeyValuePair<float, KeyValuePair<string, PlayType>>>();
	/// <summary>
	/// Indexed by (int)AudioCategory, with one slot per enum value.
	/// </summary>
	private bool[] m_CategoryMute = new bool[2];
	/// <summary>
	/// Sum of the elapsed times passed to OnUpdateManager. Delays are measured on this clock.
	/// </summary>
	private float m_fTime;

	public static CAudioManager Instance
	{
		get { return m_Instance; }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		m_Instance = this;
		m_Root = new GameObject(CUtils.GetSystemStringPrefix("AudioManager"));
		Object.DontDestroyOnLoad(m_Root);
		m_GlobalAudioListener = m_Root.AddComponent<AudioListener>();
	}

	protected override void OnRemoveManager()
	{
		if (m_Root != null)
		{
			Object.Destroy(m_Root);
		}
		m_Sources.Clear();
		if (m_Instance == this)
		{
			m_Instance = null;
		}
		base.OnRemoveManager();
	}

	protected override void OnUpdateManager(float _TimeElapsed)
	{
		m_fTime += _TimeElapsed;

		for (int i = 0; i < m_DelayedSounds.Count; i++)
		{
			if (m_DelayedSounds[i].Key <= m_fTime)
			{
				KeyValuePair<string, PlayType> sound = m_DelayedSounds[i].Value;
				// Stepping i back after RemoveAt keeps the loop from skipping the entry that moves
				// into slot i.
				m_DelayedSounds.RemoveAt(i--);
				PlaySound(sound.Key, sound.Value, false);
			}
		}

		// The keys are copied because the loop removes entries from m_FadeSpeeds.
		foreach (string name in new List<string>(m_FadeSpeeds.Keys))
		{
			AudioSource source = GetSource(name, false);
			if (source == null)
			{
				m_FadeSpeeds.Remove(name);
				continue;
			}
			// Example: a 2 s fade-in gives a speed of 0.5, so an update with 0.1 s elapsed raises
			// the volume by 0.05.
			source.volume = Mathf.Clamp01(source.volume + m_FadeSpeeds[name] * _TimeElapsed);
			if (source.volume >= 1.0f)
			{
				m_FadeSpeeds.Remove(name);
			}
			else if (source.volume <= 0.0f)
			{
				m_FadeSpeeds.Remove(name);
				// A fade-out reaching silence destroys the sound only if
				// FadeOutAndDestroyGameObject asked for it; otherwise the source stays at volume
				// 0.
				if (m_DestroyAfterFade.Remove(name))
				{
					DestroySound(name);
				}
			}
		}
	}

	public void Play(string _Name)
	{
		PlaySound(_Name, PlayType.SFX, false);
	}

	public void Play(string _Name, PlayType _Type)
	{
		PlaySound(_Name, _Type, false);
	}

	public void Play(string _Name, PlayType _Type, bool _ForceRestart)
	{
		PlaySound(_Name, _Type, _ForceRestart);
	}

	public void Play(string _Name, PlayType _Type, float _Delay)
	{
		if (_Delay <= 0.0f)
		{
			PlaySound(_Name, _Type, false);
		}
		else
		{
			// With the clock at 10 and a delay of 1.5, the sound plays at the first update where
			// the clock reaches 11.5, without a forced restart.
			m_DelayedSounds.Add(new KeyValuePair<float, KeyValuePair<string, PlayType>>(m_fTime + _Delay, new KeyValuePair<string, PlayType>(_Name, _Type)));
		}
	}

	/// <summary>
	/// The variant is chosen here, and VT_Random becomes SFX so that PlaySound does not choose
	/// again.
	/// </summary>
	public void PlayVariant(string _Name, PlayType _Type)
	{
		Play(GetRandomVariant(_Name), _Type == PlayType.VT_Random ? PlayType.SFX : _Type);
	}

	public void PlayVariant(string _Name, PlayType _Type, float _Delay)
	{
		Play(GetRandomVariant(_Name), _Type == PlayType.VT_Random ? PlayType.SFX : _Type, _Delay);
	}

	/// <summary>
	/// Plays the sound if its clip exists; returns whether it does.
	/// </summary>
	public bool TryPlay(string _Name, PlayType _Type)
	{
		// An existing source counts as playable. Otherwise the clip is loaded from Resources only
		// to check that it exists.
		if (string.IsNullOrEmpty(_Name) || (GetSource(_Name, false) == null && Resources.Load<AudioClip>(SOUND_PATH + _Name) == null))
		{
			return false;
		}
		PlaySound(_Name, _Type, false);
		return true;
	}

	public void PlayAndFadeIn(string _Name, PlayType _Type, float _FadeDuration)
	{
		AudioSource source = GetSource(_Name, false);
		// A sound that is fading out for destruction counts as not playing. PlaySound then
		// restarts it, and it fades in from 0.
		bool wasPlaying = source != null && source.isPlaying && !m_DestroyAfterFade.Contains(_Name);
		source = PlaySound(_Name, _Type, false);
		if (source == null || wasPlaying)
		{
			return;
		}
		// With no positive duration, the sound keeps the full volume PlaySound set.
		if (_FadeDuration > 0.0f)
		{
			source.volume = 0.0f;
			m_FadeSpeeds[_Name] = 1.0f / _FadeDuration;
		}
	}

	/// <summary>
	/// The source and its GameObject are kept, and pending fades are dropped so that later updates
	/// leave its volume alone.
	/// </summary>
	public void Stop(string _Name)
	{
		AudioSource source = GetSource(_Name, false);
		if (source != null)
		{
			source.Stop();
		}
		m_FadeSpeeds.Remove(_Name);
		m_DestroyAfterFade.Remove(_Name);
	}

	public void FadeOutAndDestroyGameObject(string _Name, float _FadeDuration)
	{
		AudioSource source = GetSource(_Name, false);
		if (source == null)
		{
			return;
		}
		if (_FadeDuration <= 0.0f || !source.isPlaying)
		{
			DestroySound(_Name);
			return;
		}
		// The speed empties the current volume in the given time: a volume of 0.8 over 2 s gives
		// -0.4 per second.
		m_FadeSpeeds[_Name] = -source.volume / _FadeDuration;
		m_DestroyAfterFade.Add(_Name);
	}

	public bool GetCategoryMute(AudioCategory _Category)
	{
		return m_CategoryMute[(int)_Category];
	}

	public void ToggleCategoryMute(AudioCategory _Category)
	{
		m_CategoryMute[(int)_Category] = !m_CategoryMute[(int)_Category];
		ApplyMute();
		// Marks the sound block of the save as changed.
		CCCMemoryDB.Dirty |= DirtyFlags.SOUND_MANAGER;
	}

	public void ActivateGlobalAudioListener()
	{
		if (m_GlobalAudioListener != null)
		{
			m_GlobalAudioListener.enabled = true;
		}
	}

	public void DeactivateGlobalAudioListener()
	{
		if (m_GlobalAudioListener != null)
		{
			m_GlobalAudioListener.enabled = false;
		}
	}

	/// <summary>
	/// Format: an int count, then one bool per category in enum order.
	/// </summary>
	public void Serialize(MemoryStream _Stream)
	{
		CUtils.WriteToStream(_Stream, m_CategoryMute.Length);
		foreach (bool mute in m_CategoryMute)
		{
			CUtils.WriteToStream(_Stream, mute);
		}
	}

	public void DeSerialize(MemoryStream _Stream)
	{
		int count = CUtils.ReadFromStreamInt(_Stream);
		for (int i = 0; i < count; i++)
		{
			bool mute = CUtils.ReadFromStreamBool(_Stream);
			// Every stored bool is read so the stream stays aligned. Extra entries are dropped,
			// and missing ones leave the current setting.
			if (i < m_CategoryMute.Length)
			{
				m_CategoryMute[i] = mute;
			}
		}
		ApplyMute();
	}

	/// <summary>
	/// For example "msc_menu" is MENU_MUSIC and "click" is GAME_SFX.
	/// </summary>
	private static AudioCategory GetCategory(string _Name)
	{
		return _Name.StartsWith(MUSIC_PREFIX) ? AudioCategory.MENU_MUSIC : AudioCategory.GAME_SFX;
	}

	private AudioSource PlaySound(string _Name, PlayType _Type, bool _ForceRestart)
	{
		if (string.IsNullOrEmpty(_Name))
		{
			return null;
		}
		if (_Type == PlayType.VT_Random)
		{
			_Name = GetRandomVariant(_Name);
		}
		AudioSource source = GetSource(_Name, true);
		// Music always loops, whatever play type is given.
		bool loop = _Type == PlayType.LOOP || GetCategory(_Name) == AudioCategory.MENU_MUSIC;
		// A sound that was fading out to destruction is restarted from the beginning instead of
		// continuing.
		bool restart = _ForceRestart || _Type == PlayType.FORCE_RESTART || m_DestroyAfterFade.Contains(_Name);
		m_FadeSpeeds.Remove(_Name);
		m_DestroyAfterFade.Remove(_Name);
		source.volume = 1.0f;
		source.loop = loop;
		source.mute = GetCategoryMute(GetCategory(_Name));
		// A SINGLE or looping sound that is already playing keeps its position. Every other case
		// stops the sound and plays it from the start.
		if (source.isPlaying && !restart && (_Type == PlayType.SINGLE || loop))
		{
			return source;
		}
		source.Stop();
		source.Play();
		return source;
	}

	private AudioSource GetSource(string _Name, bool _Create)
	{
		AudioSource source;
		// Unity's null check treats a destroyed AudioSource as null, so stale entries fall through
		// and are removed.
		if (m_Sources.TryGetValue(_Name, out source) && source != null)
		{
			return source;
		}
		m_Sources.Remove(_Name);
		if (!_Create || m_Root == null)
		{
			return null;
		}
		GameObject soundObject = new GameObject(_Name);
		soundObject.transform.parent = m_Root.transform;
		source = soundObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		// The clip is null when Resources/Sounds/ has no clip of that name.
		source.clip = Resources.Load<AudioClip>(SOUND_PATH + _Name);
		m_Sources[_Name] = source;
		return source;
	}

	private void DestroySound(string _Name)
	{
		AudioSource source = GetSource(_Name, false);
		m_Sources.Remove(_Name);
		m_FadeSpeeds.Remove(_Name);
		m_DestroyAfterFade.Remove(_Name);
		if (source != null)
		{
			source.Stop();
			Object.Destroy(source.gameObject);
		}
	}

	/// <summary>
	/// The variants of a sound are the clips named name_1, name_2, ...; without any, the sound itself.
	/// </summary>
	private static string GetRandomVariant(string _Name)
	{
		List<string> variants = new List<string>();
		// Every clip under Sounds/ is loaded on each call. "hit" matches "hit_1" and "hit_2", and
		// also any other name starting with "hit_".
		foreach (AudioClip clip in Resources.LoadAll<AudioClip>(SOUND_PATH))
		{
			if (clip.name.StartsWith(_Name + "_"))
			{
				variants.Add(clip.name);
			}
		}
		// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
		// - 1.
		return variants.Count > 0 ? variants[Random.Range(0, variants.Count)] : _Name;
	}

	private void ApplyMute()
	{
		foreach (KeyValuePair<string, AudioSource> entry in m_Sources)
		{
			if (entry.Value != null)
			{
				entry.Value.mute = GetCategoryMute(GetCategory(entry.Key));
			}
		}
	}
}
