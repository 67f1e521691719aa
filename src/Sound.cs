using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Per-type settings and clips; also counts live copies to enforce m_maxPlayingAtOnce.
/// </summary>
[System.Serializable]// Used to access with inspector
public class Sound : MonoBehaviour
{
	public string m_fileName;

	[SerializeField]
	private List<AudioClip> m_allAudioClips = new List<AudioClip>();

	public AudioMixerGroup m_audioMixerGroup;

	private int m_lastClipPlayed;
	private int m_numberPlayingInScene;
	public int m_maxPlayingAtOnce = 10;
	public bool m_3dSound = true;

	public bool m_loop;

	// Defaults
	public float m_volume = 1, m_dopplerLevel = 1;
	public Vector2 m_minMaxPitch = new Vector2(1, 1);
	public Vector2 m_minMaxDistance = new Vector2(5, 30);

	public void AddAudioClip(AudioClip clip)
	{
		this.m_allAudioClips.Add(clip);
	}

	public int GetNumberOfClips()
	{
		return this.m_allAudioClips.Count;
	}

	public void ClearAllAudioClips()
	{
		m_allAudioClips.Clear();
	}

	public bool ApplySoundInformation(AudioType type, AudioPlaybackType playbackType, ref AudioSourceObject sourceObject)
	{
		AudioSource source = sourceObject.GetAudioSource();

		// Ensure Mixer reconnected on clipped sounds
		if (source.outputAudioMixerGroup == null)
		{
			source.outputAudioMixerGroup = AudioManager.Instance.m_defaultMixGroup;
		}

		// Stops Sound being played at once (or within number set)
		if (m_numberPlayingInScene >= m_maxPlayingAtOnce)
		{
			sourceObject.m_type = AudioType.None;
			source.clip = null;
			source.loop = false;
			return false;
		}

		// Do Playbacktype things (Play first in list, random, sequence incrementally)
		int clipIndex = 0;
		switch (playbackType)
		{
			case AudioPlaybackType.First:
				{
					clipIndex = 0;
					break;
				}
			case AudioPlaybackType.Random:
				{
					// int Range excludes the upper bound, giving 0 to Count-1.
					clipIndex = Random.Range(0, m_allAudioClips.Count);
					break;
				}
			case AudioPlaybackType.Sequence:
				{
					clipIndex = m_lastClipPlayed + 1;
					if (clipIndex >= m_allAudioClips.Count)
					{
						clipIndex = 0;
					}
					break;
				}
			default:
				break;
		}
		// With no clips, the clamp gives 0 and the indexer below throws, after the count was
		// already raised.
		clipIndex = Mathf.Clamp(clipIndex, 0, m_allAudioClips.Count - 1);

		m_lastClipPlayed = clipIndex;
		// Counted here and released by FinishedPlayingSound when the source returns to the pool.
		m_numberPlayingInScene++;

		// Apply Clip - otherwise game objects destroyed during a stop sequence time has been called cause problems once clip has finished playing
		source.clip = m_allAudioClips[clipIndex];
		source.outputAudioMixerGroup = m_audioMixerGroup;

		// Apply source variables to AudioSource Component
		source.loop = m_loop;

		// Spatial Blend (3d sound selected bool)
		source.spatialBlend = m_3dSound ? 1 : 0;
		source.volume = m_volume;
		// Pitch is rolled anew per play; AudioSourceObject may then scale it down by the modifier.
		source.pitch = Random.Range(m_minMaxPitch.x, m_minMaxPitch.y);
		source.dopplerLevel = m_dopplerLevel;
		source.minDistance = m_minMaxDistance.x;
		source.maxDistance = m_minMaxDistance.y;

		return true;
	}

	public void FinishedPlayingSound()
	{
		m_numberPlayingInScene--;
	}

	public void ResetSequence()
	{
		// Setting the last index makes the next Sequence play wrap to clip 0.
		m_lastClipPlayed = m_allAudioClips.Count - 1;
	}
}
