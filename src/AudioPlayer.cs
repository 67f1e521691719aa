/*
 * Plays one configured sound through AudioManager when enabled, when called from code, or
 * repeatedly after random waits. The sound is stored as an AudioType name and parsed on each play.
 * Optionally, each play is moved to a random point inside a sphere or cube around the object,
 * using a child location transform. The returned source object is kept in m_source so that looping
 * sounds can be paused, resumed or stopped, and the source object clears it through RemoveSound
 * when playback ends.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
	public enum Type
	{
		PlayOnAwake, PlayViaCode, PlayOnInterval
	}
	public Type m_playbackTiming;

	public float m_playOnDelay;

	private enum Shape
	{
		None, Sphere, Cube
	}
	[SerializeField]
	private Shape m_playInArea;

	/// <summary>
	/// Name of an AudioType member, parsed again on every PlaySound.
	/// </summary>
	[HideInInspector]
	public string m_sound = AudioType.None.ToString(); // String version for playing via scripts
	/// <summary>
	/// Reused for every play; PlaySound overwrites its type and volume before passing it to
	/// AudioManager.
	/// </summary>
	private AudioSound m_audioSound = new AudioSound();
	[Range(0, 1)]
	public float m_volumeModifier = 1;
	public float m_pitchModifier = 1;
	public AudioPlaybackType m_playbackType = AudioPlaybackType.Random;

	// Play ON Interval Variables
	[SerializeField]
	private float m_intervalMinTime = 1;
	[SerializeField]
	private float m_intervalMaxTime = 5;
	/// <summary>
	/// Only frames slower than 0.05 s unscaled are skipped, and at most five of them; faster frames
	/// go straight on to the interval logic.
	/// </summary>
	private int m_frameSkips = 5; // dont play any sounds for the fist 5 frames.
	private Transform x_locObj;
	/// <summary>
	/// With no area shape, sounds play at this object's own transform; otherwise a child is created
	/// on first use and moved to random local positions.
	/// </summary>
	private Transform m_locationObject
	{
		get
		{
			if (m_playInArea == Shape.None)
			{
				return this.transform;
			}

			if (x_locObj == null)
			{
				x_locObj = (new GameObject("Location Object")).transform;
				x_locObj.SetParent(this.transform);
				// Zero position and unit scale make local offsets from -1 to 1 span the parent's
				// scaled area.
				x_locObj.localPosition = Vector3.zero;
				x_locObj.localScale = Vector3.one;
			}

			return x_locObj;
		}
	}

	// Looping Sounds
	public AudioSourceObject m_source;
	private bool m_isPaused;

	// Gizmos
	private Mesh m_gizmoMesh;

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0.2f, 0.5f, 1);

		if (m_playInArea == Shape.None)
		{
			return;
		}

		// Init Mesh
		if (m_gizmoMesh == null)
		{
			GameObject tempGizmoHold = null;

			switch (m_playInArea)
			{
				case Shape.Sphere:
					tempGizmoHold = GameObject.CreatePrimitive(PrimitiveType.Sphere);
					break;
				case Shape.Cube:
					tempGizmoHold = GameObject.CreatePrimitive(PrimitiveType.Cube);
					break;
				default:
					break;
			}

			m_gizmoMesh = tempGizmoHold.GetComponent<MeshFilter>().sharedMesh;
			if (tempGizmoHold != null)
			{
				DestroyImmediate(tempGizmoHold);
			}
		}
		else if (m_gizmoMesh.name != m_playInArea.ToString())
		{
			GameObject tempGizmoHold = null;

			switch (m_playInArea)
			{
				case Shape.Sphere:
					tempGizmoHold = GameObject.CreatePrimitive(PrimitiveType.Sphere);
					break;
				case Shape.Cube:
					tempGizmoHold = GameObject.CreatePrimitive(PrimitiveType.Cube);
					break;
				default:
					break;
			}

			m_gizmoMesh = tempGizmoHold.GetComponent<MeshFilter>().sharedMesh;
			if (tempGizmoHold != null)
			{
				DestroyImmediate(tempGizmoHold);
			}
		}
		// Scale is doubled because Unity's primitive sphere and cube are one unit across, while
		// random positions span -1 to 1.
		Gizmos.DrawWireMesh(m_gizmoMesh, 0, this.transform.position, this.transform.rotation, this.transform.localScale * 2);
	}

	// Interval Play Specific
	private float m_timer;

	private void OnEnable()
	{
		switch (m_playbackTiming)
		{
			case Type.PlayOnAwake:
				PlaySound();
				break;
			case Type.PlayOnInterval:
				// The first interval includes the start delay; later intervals set in Update do not.
				m_timer = m_playOnDelay + Random.Range(m_intervalMinTime, m_intervalMaxTime);
				break;
			default:
				break;
		}
	}

	private void OnDisable()
	{
		// StopSound acts only on looping sources, so a one-shot sound keeps playing after the
		// player is disabled.
		StopSound();
	}

	private void Update()
	{
		if (m_playbackTiming == Type.PlayOnInterval)
		{
			// Stops errors caused by loaded in audiomanager on any scene and instantly playing a sound - sound manager will be ready
			if (m_frameSkips > 0 && Time.unscaledDeltaTime > 0.05f)
			{
				m_frameSkips--;
			}
			else if (m_source == null)
			{
				// If there is no source, check if it is time to play
				m_timer -= Time.unscaledDeltaTime;
				if (m_timer <= 0)
				{
					// The countdown runs only while m_source is null, so the next wait starts
					// after the previous sound has finished and called RemoveSound.
					PlaySound();
					// The next wait is uniform between min and max, so the defaults give anything
					// from 1 to 5 seconds, counted in unscaled time.
					m_timer = Random.Range(m_intervalMinTime, m_intervalMaxTime);
				}
			}
			else
			{
				// Source points to looping sound
				if (m_source.IsLoop())
				{
					Debug.LogError("Interval should not be used for looping sound: " + m_source.m_type.ToString());
				}
			}
		}
	}

	public void PlaySound()
	{
		// has sound - convert from string to type
		string soundToPlay = m_sound;
		AudioType type = AudioType.None;
		try
		{
			// On a parse failure the type stays None, AudioManager returns null and m_source
			// becomes null.
			type = (AudioType)System.Enum.Parse(typeof(AudioType), soundToPlay);
		}
		catch
		{
			Debug.LogError("Audio String cannot convert to AudioType: " + soundToPlay);
		}

		m_audioSound.SetSound(type);
		m_audioSound.SetVolume(m_volumeModifier);

		// Randomise (Play in area)
		switch (m_playInArea)
		{
			case Shape.Sphere:
				// A random point within radius 1 in local space, scaled by this object's
				// transform.
				m_locationObject.localPosition = Random.insideUnitSphere;
				break;
			case Shape.Cube:
				m_locationObject.localPosition = RandomInBox();
				break;
			default:
				break;
		}

		// If Source is looping - resume if we are paused
		if (m_source != null && m_source.IsLoop())
		{
			// A held looping source is not restarted; ResumeSound unpauses it only if PauseSound
			// paused it, and otherwise does nothing.
			ResumeSound();
		}
		else
		{
			// Passing this lets the source object clear m_source when it finishes; the result is
			// null when playback is disabled or the Sound's concurrency limit is reached.
			m_source = AudioManager.Instance.PlaySound(m_locationObject, m_audioSound, m_playbackType, m_pitchModifier, m_playOnDelay, this);
		}
	}

	private Vector3 RandomInBox()
	{
		Vector3 randomVec = new Vector3();

		randomVec.x = Random.Range(-1f, 1f);
		randomVec.y = Random.Range(-1f, 1f);
		randomVec.z = Random.Range(-1f, 1f);

		return randomVec;
	}

	public void PauseSound()
	{
		if (m_source != null && m_source.IsLoop())
		{
			m_isPaused = true;

			m_source.GetAudioSource().Pause();
		}
	}

	private void ResumeSound()
	{
		if (m_isPaused && m_source != null)
		{
			m_isPaused = false;
			m_source.GetAudioSource().UnPause();
		}
	}

	public void StopSound()
	{
		if (m_source != null && m_source.IsLoop())
		{
			m_source.StopAudio();
			// Only the reference is dropped here; the source object returns itself to the pool on
			// the Update where it sees it has stopped.
			RemoveSound();
		}
	}

	public void RemoveSound()
	{
		// Called by AudioSourceObject when playback ends, so interval timing and later PlaySound
		// calls can request a new source.
		m_source = null;
	}
}
