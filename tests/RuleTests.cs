/*
 * Calls the audio manager, checkpoints and controls directly, around the tested jobs, to pin down
 * limits, sequences, reuse and the failure cases, with the JobTests helpers driving frames.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The rules and error paths that the jobs rest on.
public class RuleTests
{
	[Fact]
	public void EachTypeIsCappedUntilItsSourcesReturn()
	{
		Program.Start();
		AudioManager manager = AudioManager.Instance;
		// Ten CrystalPickup sources are allowed at once; the eleventh request gives null until the
		// earlier ones finish and return, within 0.6 seconds.
		Assert.All(Enumerable.Range(0, 10).Select(_ => manager.PlaySound(manager.transform, AudioType.CrystalPickup)), Assert.NotNull);
		Assert.Null(manager.PlaySound(manager.transform, AudioType.CrystalPickup));
		Program.Run("wait 0.6");
		Assert.NotNull(manager.PlaySound(manager.transform, AudioType.CrystalPickup));
	}

	[Fact]
	public void NoneUnknownOrDisabledPlaysNothing()
	{
		Program.Start();
		AudioManager manager = AudioManager.Instance;
		Assert.Null(manager.PlaySound(manager.transform, AudioType.None));
#pragma warning disable CS0618
		Assert.Null(manager.PlaySound(manager.transform, "NoSuchSound"));
#pragma warning restore CS0618
		var stored = new AudioSound(AudioType.DeathSound);
		Level.Set(stored, "m_audioName", "NoSuchSound");
		// A stored name that matches no type reads back as None, so it plays nothing.
		Assert.Equal(AudioType.None, stored.GetAudioType());
		Assert.Null(manager.PlaySound(manager.transform, stored));
		manager.DisablePlay();
		Assert.Null(manager.PlaySound(manager.transform, AudioType.DeathSound));
		manager.EnablePlay();
		Assert.NotNull(manager.PlaySound(manager.transform, AudioType.DeathSound));
	}

	[Fact]
	public void SequenceWrapsAndResetRestartsIt()
	{
		Program.Start();
		AudioManager manager = AudioManager.Instance;
		string Next() => manager.PlaySound(manager.transform, AudioType.DeathSound, AudioPlaybackType.Sequence).GetAudioSource().clip.name;
		// A sequence starts at clip 1 and wraps after clip 2; a reset starts it again from clip 0.
		Assert.Equal(new[] { "DeathSound 1", "DeathSound 2", "DeathSound 0", "DeathSound 1" }, new[] { Next(), Next(), Next(), Next() });
		manager.ResetSoundSequence(AudioType.DeathSound);
		Assert.Equal("DeathSound 0", Next());
	}

	[Fact]
	public void FadeStopsOnceItsSourceIsPooled()
	{
		Program.Start();
		AudioManager manager = AudioManager.Instance;
		AudioSourceObject source = manager.PlaySound(manager.transform, AudioType.DeathSound);
		manager.FadeAudioClip(source, 0, 2);
		source.StopAudio();
		Program.Run("wait 0.1");
		// The stopped source is the one handed out next, and its old fade no longer runs, so the
		// new sound keeps full volume.
		Assert.Same(source, manager.PlaySound(manager.transform, AudioType.CrystalPickup));
		Program.Run("wait 0.2");
		Assert.Equal(1f, source.GetVolume());
	}

	[Fact]
	public void IntervalPlayerWaitsOutSlowFirstFrames()
	{
		Program.Start();
		AudioPlayer ambience = JobTests.Player("CharacterSound2");
		for (int i = 0; i < 5; i++)
		{
			// Five one-second steps imitate slow first frames; the ambience must still wait its
			// full interval and play only later.
			EngineHost.Step(1);
		}
		Program.Run("wait 1.9");
		Assert.Null(ambience.m_source);
		JobTests.WaitUntil(() => ambience.m_source != null, 2.2f);
	}

	[Fact]
	public void CheckpointActivatesOnceAndProgressOnlyMovesForward()
	{
		Program.Start();
		// Checkpoint 0 reports exactly once in half a second of frames.
		Assert.Single(Regex.Matches(JobTests.Output(() => Program.Run("wait 0.5")), "CheckPoint Activated : 0"));
		CheckPointManager manager = Object.FindObjectOfType<CheckPointManager>();
		manager.CheckPointActivatedTrigger(1);
		// An earlier checkpoint after a later one leaves the later position in place.
		manager.CheckPointActivatedTrigger(0);
		Assert.Equal(2 * Level.PlatformSpacing, manager.GetPositionOfLastCheckpoint().x);
	}

	[Fact]
	public void AnchorOffItsPlatformOrNoLightKillsOnlyOnceStarted()
	{
		Program.Start();
		Contols c = JobTests.Controls;
		c.pin1.transform.position = new Vector3(1, 5, 0);
		c.pin2.m_currentLightLevel = 0;
		Program.Run("wait 0.5");
		// Before the game starts, neither an anchor off its platform nor a pin with no light
		// causes a death.
		Assert.Null(c.m_deathSound.m_source);

		c = JobTests.Started();
		c.pin1.transform.position = new Vector3(1, 5, 0);
		Program.Run("wait 0.1");
		Assert.NotNull(c.m_deathSound.m_source);
		// After 2.6 seconds the respawn has returned the death sound, so the no-light case can be
		// tested apart from the first death.
		Program.Run("wait 2.6");
		Assert.Null(c.m_deathSound.m_source);
		c.pin2.m_currentLightLevel = 0;
		Program.Run("");
		Assert.NotNull(c.m_deathSound.m_source);
	}
}
