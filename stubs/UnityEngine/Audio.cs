// Stand-in for the Unity engine, not the engine: clips, sources and the mixer, with no sound.
// A source's time advances by deltaTime times pitch each frame; a loop wraps, any other clip
// stops at its end. A paused source keeps its place and still counts as playing.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Linear
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		// A blank clip of that many samples.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public AudioMixerGroup outputAudioMixerGroup;
		public bool loop;
		public float volume = 1, pitch = 1, spatialBlend, dopplerLevel = 1, minDistance = 1, maxDistance = 500;
		public AudioRolloffMode rolloffMode;
		public float time;
		bool m_playing, m_paused;

		public bool isPlaying => m_playing;

		public void Play()
		{
			m_playing = clip != null;
			m_paused = false;
			time = 0;
		}

		public void Stop()
		{
			m_playing = m_paused = false;
			time = 0;
		}

		public void Pause()
		{
			m_paused = true;
		}

		public void UnPause()
		{
			m_paused = false;
		}

		internal void Advance(float deltaTime)
		{
			if (!m_playing || m_paused)
			{
				return;
			}

			time += deltaTime * pitch;
			if (time >= clip.length)
			{
				if (loop && clip.length > 0)
				{
					time %= clip.length;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixerSnapshot : Object
	{
	}

	public class AudioMixer : Object
	{
		readonly List<AudioMixerSnapshot> m_snapshots = new List<AudioMixerSnapshot>();

		// Stand-in only: the snapshot of the largest weight in the last transition.
		public AudioMixerSnapshot transitionTarget { get; private set; }

		// Stand-in only: a mixer is an asset made in the editor; here it is made with its snapshots.
		public AudioMixer(params string[] snapshotNames)
		{
			foreach (string snapshotName in snapshotNames)
			{
				m_snapshots.Add(new AudioMixerSnapshot { name = snapshotName });
			}
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			return m_snapshots.Find(s => s.name == name);
		}

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			int target = 0;
			for (int i = 1; i < snapshots.Length; i++)
			{
				if (weights[i] > weights[target])
				{
					target = i;
				}
			}
			transitionTarget = snapshots[target];
		}
	}
}
