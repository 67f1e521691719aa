/*
 * Pools audio source objects and plays sounds by type. PlaySound takes an idle object from the
 * pool, or makes a new one, and asks the Sound found at the AudioType's integer index to apply a
 * clip and settings. If that Sound accepts, the object is initialised and returned; if not, it
 * goes straight back to the pool. Finished objects come back through ReturnAudioSourceToList,
 * which also lowers the owning Sound's playing count. Instance resolves a single manager by
 * finding one in the scene or loading a prefab. Update advances volume fades, and snapshot changes
 * go through the assigned mixer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
	public string m_folderPath;
	public AudioMixer m_audioMixer;
	public AudioMixerGroup m_defaultMixGroup;
	public bool m_debugLog;
	/// <summary>
	/// Indexed by the integer value of AudioType, so the array order must match the enum order;
	/// GetSound and ReturnAudioSourceToList both read it that way.
	/// </summary>
	[HideInInspector]
	public Sound[] m_allSounds;
	/// <summary>
	/// Set by DisablePlay; every PlaySound overload returns null while it is true.
	/// </summary>
	private bool m_disabled;
	private string m_currentSnapshot = null;
	private GameObject m_objectParent;
	/// <summary>
	/// Each entry is advanced once per frame by Update and dropped when its UpdateParam returns
	/// false.
	/// </summary>
	private List<AudioFade> m_allAudioFades = new List<AudioFade>();
	/// <summary>
	/// Idle, deactivated source objects; PlaySound takes from index 0 and ReturnAudioSourceToList
	/// appends, so reuse is first in, first out.
	/// </summary>
	private List<AudioSourceObject> m_allAudioSources = new List<AudioSourceObject>();

	private static AudioManager m_instance = null;

	// Property to ensure only one instance of the Audio Manager AND ensure it is initialised.
	public static AudioManager Instance
	{
		get
		{
			// If instance is null - find in scene
			if (m_instance == null)
			{
				// Lookup order is the cached field, then any AudioManager already in a loaded
				// scene, then a prefab named AudioManager loaded from Resources.
				m_instance = GameObject.FindObjectOfType<AudioManager>();

				// No instance in scene - instantiate from resource
				if (m_instance == null)
				{
					GameObject tempManager = Instantiate(Resources.Load("AudioManager")) as GameObject;
					m_instance = tempManager.GetComponent<AudioManager>();

					if (m_instance == null)
					{
						Debug.LogError("Error loading AudioManager Prefab. Ensure that a prefab is made with the audio manager attached and is saved.");
					}
				}
			}
			return m_instance;
		}
	}

	public void DisablePlay()
	{
		m_disabled = true;
	}

	public void EnablePlay()
	{
		m_disabled = false;
	}

	void Awake()
	{
		// Reading Instance here can itself find or create a manager; any manager that is not the
		// one Instance resolved to destroys its own object.
		if (Instance != null && Instance != this)
		{
			DestroyImmediate(gameObject); // there can be only one
			return;
		}

		// Pooled source objects are parented under this child, so they move and are destroyed
		// together with the manager.
		if (m_objectParent == null)
		{
			m_objectParent = new GameObject();
			m_objectParent.transform.SetParent(gameObject.transform);
			m_objectParent.name = "AudioSourceParent";
		}
	}

	void OnDestroy()
	{
		// Clear Instance - allows Play sound on pre awake systems to run OnDestroy before Audio Manager
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	void OnApplicationQuit()
	{
		// Clear Instance - allows Play sound on pre awake systems to run OnDestroy before Audio Manager
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	public void ResetSoundSequence(AudioType soundType)
	{
		// ResetSequence sets the last index to the final clip, so the next Sequence playback wraps
		// to clip 0.
		Sound sound = GetSound(soundType);
		sound.ResetSequence();
	}

	private AudioSourceObject CreateNewAudioSource()
	{
		GameObject newObj = new GameObject();

		AudioSourceObject temp = newObj.AddComponent<AudioSourceObject>();
		AudioSource source = newObj.AddComponent<AudioSource>();
		// Linear rolloff makes volume fall evenly between the min and max distance that
		// ApplySoundInformation sets later.
		source.rolloffMode = AudioRolloffMode.Linear;
		temp.SetAudioSource(source);

		newObj.name = "AudioSourceObject";
		// Created inactive; PlaySound activates it only when it is handed out.
		newObj.SetActive(false);

		// Set Parent
		if (m_objectParent != null)
		{
			newObj.transform.SetParent(m_objectParent.transform);
		}
		else
		{
			newObj.transform.SetParent(this.gameObject.transform);
		}

		return temp;
	}

	public void ReturnAudioSourceToList(AudioSourceObject audSource)
	{
		// Stop Playing Sound (send to relevant audio stuff)
		if (audSource.GetAudioType() != AudioType.None)
		{
			// Only sources that actually received a clip carry a type, because
			// ApplySoundInformation sets None on refusal, so a refused source does not lower the
			// Sound's playing count.
			Sound sound = m_allSounds[(int)audSource.GetAudioType()];
			sound.FinishedPlayingSound();
		}

		audSource.gameObject.SetActive(false);
		// Resets the position so the next use starts at the parent origin; InitialiseAudio moves
		// it again when a location is given.
		audSource.transform.localPosition = Vector3.zero;

		m_allAudioSources.Add(audSource);
	}

	public void CleanUpUnusedAudioSourceObjects()
	{
		for (int i = 0; i < m_allAudioSources.Count; i++)
		{
			// Only idle pooled objects are destroyed; sources that are playing are not in the list
			// and remain.
			DestroyImmediate(m_allAudioSources[i].gameObject);
		}

		m_allAudioSources.Clear();
	}

	[System.Obsolete("This Method is Obsolete - Pass in AudioSound instead of string")]
	public AudioSourceObject PlaySound(Transform location, string type, AudioPlaybackType playbackType = AudioPlaybackType.Random, float volumeModifier = 1, float pitchModifier = 1, float delay = 0)
	{
		if (m_disabled)
		{
			if (m_debugLog)
			{
				Debug.Log("Play Sound Disabled" + " - " + type);
			}
			return null;
		}

		AudioType audioType = AudioType.None;
		try
		{
			// Enum.Parse throws on a name that is not an AudioType member; the catch turns that
			// into None, which the typed overload rejects by returning null.
			audioType = (AudioType)System.Enum.Parse(typeof(AudioType), type);
		}
		catch
		{
			audioType = AudioType.None;
			Debug.LogError("Audio string cannot convert to AudioType: " + type, location.gameObject);
		}

		return PlaySound(location, audioType, playbackType, volumeModifier, pitchModifier, delay);
	}

	public AudioSourceObject PlaySound(Transform location, AudioSound sound, AudioPlaybackType playbackType = AudioPlaybackType.Random, float pitchModifier = 1, float delay = 0, AudioPlayer player = null)
	{
		if (m_disabled)
		{
			if (m_debugLog)
			{
				Debug.Log("Play Sound Disabled" + " - " + sound.GetAudioType().ToString());
			}
			return null;
		}

		// The AudioSound's own volume becomes the volume modifier, because this overload has no
		// separate volume parameter.
		return PlaySound(location, sound.GetAudioType(), playbackType, sound.GetVolume(), pitchModifier, delay, player);
	}

	public AudioSourceObject PlaySound(Transform location, AudioType type, AudioPlaybackType playbackType = AudioPlaybackType.Random, float volumeModifier = 1, float pitchModifier = 1, float delay = 0, AudioPlayer player = null)
	{
		// Ensure we can play and the type is valid
		if (m_disabled || type == AudioType.None)
		{
			return null;
		}

		// Get Next available Audio Source
		AudioSourceObject audObject;
		// When the pool is empty a new object is made, so the pool grows to the peak number of
		// simultaneous sounds and shrinks only through CleanUpUnusedAudioSourceObjects.
		if (m_allAudioSources.Count == 0)
		{
			audObject = CreateNewAudioSource();
		}
		else
		{
			audObject = m_allAudioSources[0];
			m_allAudioSources.Remove(audObject);
		}
		// Activated before the Sound configures it; on refusal, ReturnAudioSourceToList
		// deactivates it again.
		audObject.gameObject.SetActive(true);

		// Assign Sound Information
		Sound sound = GetSound(type);
		// False means the Sound already has m_maxPlayingAtOnce instances playing; with the default
		// of 10, the eleventh concurrent request returns null and the object goes back to the
		// pool.
		if (sound.ApplySoundInformation(type, playbackType, ref audObject))
		{
			// Init Audio object
			audObject.InitialiseAudio(type, delay, location, volumeModifier, pitchModifier, player);
			return audObject;
		}

		ReturnAudioSourceToList(audObject);
		return null;
	}

	public Sound GetSound(AudioType type)
	{
		return m_allSounds[(int)type];
	}

	public string GetCurrentSnapshot()
	{
		return m_currentSnapshot;
	}

	public void TransitioinToSnapshot(string name, float transitionTime)
	{
		if (m_audioMixer == null)
		{
			Debug.LogError("No Audio mixer on Audio manager, Ensure Mixer is dragged onto the Manager", gameObject);
			return;
		}

		AudioMixerSnapshot snapshot = m_audioMixer.FindSnapshot(name);
		if (snapshot == null)
		{
			Debug.LogError("Audio Snapshot could not be found: " + name);
			return;
		}
		m_currentSnapshot = snapshot.name;

		AudioMixerSnapshot[] snapShotArray = new AudioMixerSnapshot[] { snapshot };
		float[] weights = new float[] { 1 };

		// A single snapshot with weight 1 makes the mixer blend fully into it over transitionTime
		// seconds.
		m_audioMixer.TransitionToSnapshots(snapShotArray, weights, transitionTime);
	}

	public void FadeAudioClip(AudioSourceObject sourceObj, float toValue, float time)
	{
		// The target is clamped first, so a request of 1.4 fades to 1.
		toValue = Mathf.Clamp(toValue, 0, 1);

		if (sourceObj == null)
		{
			return;
		}

		if (time <= 0)
		{
			sourceObj.SetVolume(toValue);
		}

		if (m_allAudioFades == null)
		{
			m_allAudioFades = new List<AudioFade>();
		}
		m_allAudioFades.Add(new AudioFade(sourceObj, toValue, time));
	}

	private void Update()
	{
		for (int i = 0; i < m_allAudioFades.Count; i++)
		{
			// RemoveAt followed by i-- keeps the index on the element that shifted into slot i, so
			// no fade is skipped this frame.
			if (!m_allAudioFades[i].UpdateParam(Time.deltaTime))
			{
				m_allAudioFades.RemoveAt(i);
				i--;
			}
		}
	}
}

/// <summary>
/// Linear volume ramp for one source, driven by AudioManager.Update; the start volume is captured
/// at construction, so the ramp begins from the source's volume at that moment.
/// </summary>
class AudioFade
{
	private AudioSourceObject sourceObj;
	private float startValue;
	private float endValue;
	private float transitionTime;

	private float timer;

	public AudioFade(AudioSourceObject source, float end, float time)
	{
		sourceObj = source;
		if (sourceObj != null)
		{
			startValue = sourceObj.GetVolume();
			endValue = end;
			transitionTime = time;
		}
	}

	public bool UpdateParam(float deltaTime)
	{
		// Ends the fade once the source has gone back to the pool (IsActive false), so a reused
		// source is not ramped by an old fade.
		if (sourceObj == null || !sourceObj.IsActive())
		{
			return false;
		}

		// timer is normalised progress from 0 to 1; with transitionTime 2 and 0.5 s frames it
		// rises by 0.25 per update, reaches exactly 1 on the fourth, and ends on the fifth when it
		// passes 1.
		timer += deltaTime / transitionTime;
		if (timer > 1)
		{
			timer = 1;
			sourceObj.SetVolume(endValue);
			return false;
		}

		// Lerp Param to new value - else would snap
		sourceObj.SetVolume(Mathf.Lerp(startValue, endValue, timer));
		return true;
	}
}
