/*
 * A serializable pairing of a sound and a volume from 0 to 1. It stores the type as its AudioType
 * name and parses the name back on read.
 */
using UnityEngine;

[System.Serializable]
public class AudioSound
{
	[SerializeField]
	private string m_audioName = AudioType.None.ToString();
	[SerializeField]
	private float m_volume = 1;

	public AudioSound()
	{
		m_audioName = AudioType.None.ToString();
		m_volume = 1;
	}

	public AudioSound(AudioType type)
	{
		m_audioName = type.ToString();
		m_volume = 1;
	}

	public AudioSound(AudioType type, float volume)
	{
		m_audioName = type.ToString();
		m_volume = volume;
	}

	public void SetSound(AudioType type)
	{
		m_audioName = type.ToString();
	}

	public AudioType GetAudioType()
	{
		AudioType audioType = AudioType.None;
		try
		{
			// An unknown stored name falls back to None and is overwritten with None's name, so
			// later reads return None without throwing.
			audioType = (AudioType)System.Enum.Parse(typeof(AudioType), m_audioName);
		}
		catch
		{
			audioType = AudioType.None;
			m_audioName = AudioType.None.ToString();
		}

		return audioType;
	}

	public void SetVolume(float vol)
	{
		m_volume = Mathf.Clamp(vol, 0, 1);
	}

	public float GetVolume()
	{
		return m_volume;
	}
}
