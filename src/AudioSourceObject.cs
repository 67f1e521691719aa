/*
 * Wraps one pooled AudioSource for a single playback. InitialiseAudio scales the volume and pitch
 * that the Sound has set, then plays at once or after a delay counted in Update. While it is
 * active, it follows its location transform each frame and fades out looping sounds whose location
 * is gone or inactive. Once the source stops, it returns itself to AudioManager's pool and clears
 * its AudioPlayer's reference. A loop can also end after its current cycle and start a queued
 * follow-up track.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceObject : MonoBehaviour
{
	public AudioType m_type = AudioType.None;

	private AudioPlayer m_player;
	private AudioSource m_source;
	private bool m_isActive;
	private float m_timer;
	private float m_delay;
	private bool m_isDelay;
	private Transform m_location = null;
	private bool m_isFading;

	// Loop Loops
	private bool m_resetLoop = false;
	private AudioSourceObject m_endLoopTrack;

	public AudioType GetAudioType()
	{
		return m_type;
	}

	public bool IsActive()
	{
		return m_isActive;
	}

	public AudioPlayer GetPlayer()
	{
		return m_player;
	}

	public float GetVolume()
	{
		if (m_source != null)
		{
			return m_source.volume;
		}

		return 0;
	}

	public void SetVolume(float vol)
	{
		if (m_source != null)
		{
			m_source.volume = vol;
		}
	}

	public bool IsLoop()
	{
		return m_source.loop;
	}

	public AudioSource GetAudioSource()
	{
		return m_source;
	}

	public void SetAudioSource(AudioSource s)
	{
		m_source = s;
	}

	public void InitialiseAudio(AudioType type, float delay, Transform trans, float volumeModifier, float pitchModifier, AudioPlayer player)
	{
		m_type = type;
		m_isActive = true;
		m_location = trans;
		if (trans != null)
		{
			transform.localPosition = trans.position;
		}

		m_player = player;

		//Volume
		if (volumeModifier <= 0)
		{
			Debug.Log(volumeModifier);
		}

		volumeModifier = Mathf.Clamp(volumeModifier, 0, 1);
		// Multiplies the volume that ApplySoundInformation set, so a Sound volume of 0.8 with a
		// modifier of 0.5 gives 0.4.
		m_source.volume = m_source.volume * volumeModifier;

		//Pitch
		pitchModifier = Mathf.Clamp(pitchModifier, 0, 1);
		// Because of the clamp to 0..1, this modifier can only keep or lower the random pitch: 1.2
		// times 0.5 gives 0.6, and a modifier of 2 acts as 1.
		m_source.pitch = m_source.pitch * pitchModifier;

		m_timer = 0;
		m_delay = delay;

		if (m_delay > 0)
		{
			m_isDelay = true;
		}
		else
		{
			PlayAudio();
		}
		// Cleared on every initialisation, so a follow-up track from an earlier use of this pooled
		// object does not play when this one ends.
		m_endLoopTrack = null;
	}

	public void PlayAudio()
	{
		m_source.Play();
		m_isDelay = false;
	}

	public void StopAudio()
	{
		m_source.Stop();
	}

	// Using Coroutine bc lerping the volume creates issue if resleeased - would be louder
	private IEnumerator StopAudioAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		StopAudio();
	}

	public void StopAudioAfterFade(float seconds)
	{
		if (m_source == null || !m_source.isPlaying || m_isFading)
		{
			return;
		}

		// Fade to 0 then stop, then return
		m_isFading = true;
		AudioManager.Instance.FadeAudioClip(this, 0, seconds);
		StartCoroutine(StopAudioAfterSeconds(seconds));
	}

	public void StopAudioAtEndOfLoop(AudioType trackToPlayOnEnd = AudioType.None)
	{
		if (m_source == null || !m_source.isPlaying || !m_source.loop)
		{
			return;
		}

		if (trackToPlayOnEnd != AudioType.None)
		{
			if (m_location == null)
			{
				m_location = transform;
			}
			// Requested with a 100 s delay so the track waits silently; RemoveSound starts it
			// directly when this loop ends, without waiting out the delay.
			m_endLoopTrack = AudioManager.Instance.PlaySound(m_location, trackToPlayOnEnd, AudioPlaybackType.Random, 1, 1, 100);
		}

		// Turning off loop lets the current cycle finish; isPlaying then becomes false and Update
		// runs the cleanup.
		m_source.loop = false;
	}

	private void Update()
	{
		if (m_isActive)
		{
			if (m_isDelay)
			{
				m_timer += Time.deltaTime;
				if (m_timer >= m_delay)
				{
					PlayAudio();
				}
			}
			else
			{
				// Update Location
				if (m_location != null)
				{
					this.transform.position = m_location.transform.position;

					// A looping sound whose followed object has been deactivated fades out over
					// one second instead of playing on.
					if (!m_location.gameObject.activeSelf && m_source.loop)
					{
						StopAudioAfterFade(1f);
					}
				}
				else if (m_source.loop)
				{
					StopAudioAfterFade(1f);
				}

				// When ever audio stops - cleanup
				if (!m_source.isPlaying) // Use isplayin - isAudioPlaying slightly delayed
				{
					RemoveSound();
				}
			}
		}
	}

	private void RemoveSound()
	{
		if (m_endLoopTrack != null)
		{
			m_endLoopTrack.PlayAudio();
		}
		// Returning to the pool lowers the Sound's playing count using m_type, so the type is
		// reset to None only after this call.
		AudioManager.Instance.ReturnAudioSourceToList(this);

		if (m_player != null)
		{
			m_player.RemoveSound();
		}

		m_source.clip = null;
		m_player = null;

		m_isActive = false;
		m_isFading = false;
		m_type = AudioType.None;
	}
}
