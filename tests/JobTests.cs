/*
 * Drives the level one input or frame at a time through Program.Run, reads scene objects back with
 * FindObjectOfType and asserts on them, with each test checking one job of the game. The static
 * helpers are shared with RuleTests. Every scene lookup is redone on each access, so a helper
 * still finds the live instance after a reload. Program.Start gives each test a fresh scene, and
 * the assembly attribute turns off parallel runs because the engine state and Console.Out are
 * global.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of ../shared/JOBS.md, through the level as the example builds and runs it.
public class JobTests
{
	/// <summary>
	/// Looked up again on every read, so after Escape or Program.Start this gives the new instance
	/// rather than a destroyed one.
	/// </summary>
	internal static Contols Controls => Object.FindObjectOfType<Contols>();
	internal static CameraController Camera => Object.FindObjectOfType<CameraController>();
	internal static Pin Free => Controls.GetFreeObject().GetComponent<Pin>();
	/// <summary>
	/// A component tested as a bool is false when it is missing, so this skips the players that sit
	/// on a pin or on the controls object and takes the first stand-alone player for that sound.
	/// </summary>
	internal static AudioPlayer Player(string sound) => Object.FindObjectsOfType<AudioPlayer>().First(p => p.m_sound == sound && !(p.GetComponent<Pin>() || p.GetComponent<Contols>()));
	internal static AudioSourceObject[] Playing(AudioType type) => Object.FindObjectsOfType<AudioSourceObject>().Where(s => s.IsActive() && s.GetAudioType() == type).ToArray();

	// A fresh level with the game started and pin2 swinging over the second platform.
	internal static Contols Started()
	{
		Program.Start();
		Program.Run("wait 3.5");
		Program.Run("Space");
		Program.Run("wait 5");
		// Guards every caller: the game must have started and the free pin must be over a platform
		// before the test goes on.
		Assert.True(Camera.m_gameStarted && Free.IsAbovePillar());
		return Controls;
	}

	internal static void WaitUntil(Func<bool> condition, float seconds = 10)
	{
		// The condition is checked before each step, so one that is already true costs no frame;
		// the limit counts passes at 60 to the second, so the default of 10 fails after 600
		// passes.
		for (int frame = 0; !condition(); frame++)
		{
			Assert.True(frame < seconds * 60, "timed out");
			Program.Run("");
		}
	}

	// Waits for the free pin to leave its platform and come over the next, then hops.
	internal static void Hop()
	{
		// Right after a hop the free pin is still over its platform, so it must first be seen off
		// one before arrival at the next one counts.
		WaitUntil(() => !Free.IsAbovePillar());
		WaitUntil(() => Free.IsAbovePillar());
		Program.Run("wait 0.1");
		Program.Run("Space");
	}

	internal static string Output(Action action)
	{
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			// Restored in finally so that an exception thrown by the action does not leave the
			// console redirected for later tests.
			Console.SetOut(console);
		}
		return output.ToString();
	}

	[Fact]
	public void IntroThenSpaceOrTouchStartsTheGame()
	{
		Program.Start();
		Program.Run("wait 1");
		Assert.Equal("(0.00, 6.00, -16.00)", Camera.transform.position.ToString());
		Program.Run("Space");
		Program.Run("wait 6");
		// A Space press one second into the intro does not start the game, although six seconds
		// later pin1 is anchored and pin2's light is up.
		Assert.False(Camera.m_gameStarted);
		Assert.True(Controls.pin1.GetPinState());
		Assert.InRange(Controls.pin2.m_currentLightLevel, 1.19f, 1.2f);

		Program.Run("TouchEnded");
		Program.Run("wait 5");
		// The mist check uses Unity's null comparison, which is true once the object has been
		// destroyed.
		Assert.True(Camera.m_gameStarted && Camera.m_endText.activeSelf && Camera.m_mistAtStart == null);
		Assert.InRange((Camera.transform.position - Controls.pin1.transform.position - Camera.m_offset).magnitude, 0, 0.35f);
	}

	[Fact]
	public void FreePinSwingsSlowerOverAPlatformAndHopsSwapThePins()
	{
		Contols c = Started();
		// The pins start two units apart; the distance moved in one frame over the platform is the
		// reference for the slow swing.
		Assert.Equal(2f, (c.pin2.transform.position - c.pin1.transform.position).magnitude, 3);
		Vector3 before = c.pin2.transform.position;
		Program.Run("");
		float slow = (c.pin2.transform.position - before).magnitude;

		Program.Run("Click");
		Assert.True(c.pin2.GetPinState() && !c.pin1.GetPinState());
		Assert.Single(Object.FindObjectsOfType<Pulse>());
		Assert.True(c.pin2.GetComponent<Animator>().GetBool("F_TransToFull") && c.pin1.GetComponent<Animator>().GetBool("F_TransToStroke"));
		Assert.Equal(AudioType.CharacterSound1, c.pin2.m_charcterSound.m_source.GetAudioType());
		WaitUntil(() => !c.pin1.IsAbovePillar());
		before = c.pin1.transform.position;
		Program.Run("");
		// Off a platform the free pin moves twice as far in one frame as it did over one, to two
		// decimals.
		Assert.Equal(2 * slow, (c.pin1.transform.position - before).magnitude, 2);

		WaitUntil(() => c.pin1.IsAbovePillar());
		Program.Run("TouchBegan");
		Assert.True(c.pin1.GetPinState() && !c.pin2.GetPinState());
	}

	[Fact]
	public void HopOffAPlatformKillsBothPins()
	{
		Contols c = Started();
		// Hopping while the free pin is over no platform is the death case.
		WaitUntil(() => !Free.IsAbovePillar());
		Program.Run("Space");
		Assert.Equal(AudioType.DeathSound, c.m_deathSound.m_source.GetAudioType());
		Program.Run("wait 0.5");
		// Half a second after death both pins are near half alpha, so they are fading.
		Assert.InRange(c.pin1.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
		Assert.InRange(c.pin2.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
	}

	[Fact]
	public void DeathRespawnsAtTheFurthestCheckpointWithCrystalsBack()
	{
		Contols c = Started();
		// Three hops in all: this one anchors pin2, the first Hop anchors pin1 and the second
		// anchors pin2 again, picking up every crystal on the way.
		Program.Run("Space");
		Hop();
		Hop();
		Assert.True(c.pin2.GetPinState());
		Assert.Empty(Object.FindObjectsOfType<Crystal>());
		WaitUntil(() => !Free.IsAbovePillar());
		Program.Run("Space");
		Program.Run("wait 2.6");
		// After 2.6 seconds the respawn puts pin2 at the furthest checkpoint, the second platform,
		// at height 0, with one crystal restored and full alpha.
		Assert.Equal(2 * Level.PlatformSpacing, c.pin2.transform.position.x);
		Assert.Equal(0f, c.pin2.transform.position.y);
		Assert.Single(Object.FindObjectsOfType<Crystal>());
		Assert.InRange(c.pin1.m_currentLightLevel, 1.19f, 1.2f);
		Assert.Equal(1f, c.pin1.GetComponent<SpriteRenderer>().color.a);
	}

	[Fact]
	public void LightDrainsPulsesAndDrivesCameraAndMist()
	{
		Contols c = Started();
		float range = c.pin2.m_thisLight.range;
		Program.Run("Space");
		Assert.True(c.pin2.m_thisLight.range > 3 * range);
		float light = c.pin1.m_currentLightLevel;
		Program.Run("wait 0.5");
		// Half a second drains 0.05 light, about 0.1 a second.
		Assert.Equal(light - 0.05f, c.pin1.m_currentLightLevel, 0.001);
		// The camera pulls back by the combined light range: its z offset is the start offset less
		// that range.
		Assert.Equal(Camera.m_startOffset.z - c.GetLightRangeCombined(), Camera.m_offset.z, 0.01);
		// Mist alpha follows the light: at full light level it is 0.8, and at half it is 0.4.
		Assert.Equal(0.8f * c.pin1.m_currentLightLevel / c.pin1.m_maxBaseLightLevel, c.m_mist.startColor.a, 0.01);
	}

	[Fact]
	public void CrystalOnTheSwingIsPickedUp()
	{
		Contols c = Started();
		Crystal crystal = Object.FindObjectOfType<Crystal>();
		Program.Run("Space");
		// Waits for the crystal to be switched off by the pickup, which leaves a DeathTimer behind
		// and restores both lights.
		WaitUntil(() => !crystal.gameObject.activeSelf);
		Assert.NotNull(Object.FindObjectOfType<DeathTimer>());
		Assert.InRange(c.pin1.m_currentLightLevel, 1.19f, 1.2f);
		Assert.InRange(c.pin2.m_currentLightLevel, 1.19f, 1.2f);
		Assert.Equal(AudioType.CrystalPickup, c.m_pickupSound.m_source.GetAudioType());
	}

	[Fact]
	public void PinAnchoredOnTheMovingPlatformRidesWithIt()
	{
		Contols c = Started();
		Program.Run("Space");
		Hop();
		Hop();
		Transform mover = Object.FindObjectsOfType<BoxCollider>().First(b => b.gameObject.tag == "MovingPlatform").transform;
		float offset = c.pin2.transform.position.y - mover.position.y, y = c.pin2.transform.position.y;
		Program.Run("wait 0.5");
		Assert.NotEqual(y, c.pin2.transform.position.y, 2);
		// The height changes, yet the gap to the platform stays the same to four decimals, so the
		// anchored pin moves with it.
		Assert.Equal(offset, c.pin2.transform.position.y - mover.position.y, 4);
	}

	[Fact]
	public void HoverSoundRisesOverAPlatformAndFallsOff()
	{
		// The game is never started here: hover volume changes with the platforms on its own.
		Program.Start();
		Program.Run("");
		Pin pin = Controls.pin2;
		WaitUntil(() => !pin.IsAbovePillar());
		WaitUntil(() => pin.IsAbovePillar());
		Program.Run("wait 0.3");
		// Over a platform the volume rises to 0.4 within 0.3 seconds; half a second after leaving
		// it, it is back at 0.1.
		Assert.Equal(0.4f, pin.m_hoverSound.m_source.GetVolume());
		WaitUntil(() => !pin.IsAbovePillar());
		Program.Run("wait 0.5");
		Assert.Equal(0.1f, pin.m_hoverSound.m_source.GetVolume());
		Assert.Equal(0.1f, Controls.pin1.m_hoverSound.m_source.GetVolume());
	}

	[Fact]
	public void PlayerEnteringTheBridgeEngagesIt()
	{
		Started();
		Animator bridge = Object.FindObjectOfType<BridgeControl>().GetComponent<Animator>();
		Assert.False(bridge.GetBool("bridgeEngage"));
		Program.Run("Space");
		Assert.True(bridge.GetBool("bridgeEngage"));
	}

	[Fact]
	public void EscapeReloadsTheSceneFresh()
	{
		Program.Start();
		Program.Run("wait 1");
		Contols old = Controls;
		Program.Run("Escape");
		// The old controls compare equal to null because the reload destroyed them.
		Assert.True(old == null);
		Assert.Equal(2f, Controls.pin2.transform.position.x);
		Assert.Single(Object.FindObjectsOfType<AudioManager>());
		// Only one manager and one soundtrack remain, so the reload does not duplicate the
		// persistent audio.
		Assert.Single(Playing(AudioType.Soundtrack));
	}

	[Fact]
	public void PulseGrowsHoldsAndGoesAndDeathTimerRemovesItsObject()
	{
		Program.Start();
		Program.Run("");
		Pulse pulse = Object.FindObjectOfType<Pulse>();
		GameObject particle = Object.Instantiate(Object.FindObjectOfType<Crystal>().m_particlePrefab);
		Program.Run("wait 0.9");
		Assert.True(particle != null);
		Program.Run("wait 0.15");
		float scale = pulse.transform.localScale.x;
		// At 1.05 seconds the pulse is over scale 10 and the particle has been removed; it then
		// holds its size for 0.1 seconds and is gone 0.1 seconds after that.
		Assert.True(scale > 10 && particle == null);
		Program.Run("wait 0.1");
		Assert.Equal(scale, pulse.transform.localScale.x);
		Program.Run("wait 0.1");
		Assert.True(pulse == null);
	}

	[Fact]
	public void ManagerIsFoundLoadedOrRemovesItself()
	{
		Level.Register();
		EngineHost.RegisterScene(1, () => new GameObject("Scene manager").AddComponent<AudioManager>());
		SceneManager.LoadScene(1);
		AudioManager own = Object.FindObjectOfType<AudioManager>();
		Assert.Same(own, AudioManager.Instance);
		// A second manager made from Resources destroys itself at once, so the loaded one stays
		// the instance.
		Assert.True(Object.Instantiate(Resources.Load("AudioManager")) == null);
		Assert.Same(own, AudioManager.Instance);

		Program.Start();
		// Program.Start replaces the scene, and the instance becomes the clone from Resources.
		Assert.True(own == null);
		Assert.Equal("AudioManager(Clone)", AudioManager.Instance.name);
	}

	[Fact]
	public void PlaySoundTakesClipModifiersDelayAndFollowsItsLocation()
	{
		Program.Start();
		Transform at = new GameObject("Emitter").transform;
		AudioSourceObject source = AudioManager.Instance.PlaySound(at, AudioType.DeathSound, AudioPlaybackType.First, 0.5f, 0.5f, 0.2f);
		AudioSource audio = source.GetAudioSource();
		// Volume and pitch 0.5 are applied, and the 0.2 second delay keeps the clip silent until
		// the wait below has passed.
		Assert.True(audio.clip.name == "DeathSound 0" && audio.volume == 0.5f && audio.pitch == 0.5f && !audio.isPlaying);
		Program.Run("wait 0.25");
		Assert.True(audio.isPlaying);
		at.position = new Vector3(3, 4, 5);
		Program.Run("");
		// One frame after the emitter moves, the source is at the same spot, so it follows its
		// location.
		Assert.Equal(at.position.ToString(), source.transform.position.ToString());
		Program.Run("wait 2.1");
		Assert.False(source.IsActive() || source.gameObject.activeSelf);

#pragma warning disable CS0618
		// The obsolete name overload, with its warning suppressed, still maps the name to its
		// type.
		Assert.Equal(AudioType.CrystalPickup, AudioManager.Instance.PlaySound(at, "CrystalPickup").GetAudioType());
#pragma warning restore CS0618
		Assert.Equal(0.5f, AudioManager.Instance.PlaySound(at, new AudioSound(AudioType.CrystalPickup, 0.5f)).GetVolume());
	}

	[Fact]
	public void SnapshotsSwitchByNameAndKeepTheLastOnError()
	{
		Program.Start();
		AudioManager manager = AudioManager.Instance;
		manager.TransitioinToSnapshot("Game", 1);
		Assert.Equal("Game", manager.m_audioMixer.transitionTarget.name);
		// An unknown name prints the missing snapshot message; a null mixer prints its own
		// message; neither changes the current snapshot.
		Assert.Contains("could not be found", Output(() => manager.TransitioinToSnapshot("Nope", 1)));
		manager.m_audioMixer = null;
		Assert.Contains("No Audio mixer", Output(() => manager.TransitioinToSnapshot("MainMenu", 1)));
		Assert.Equal("Game", manager.GetCurrentSnapshot());
	}

	[Fact]
	public void FadesLoopEndsAndCleanUp()
	{
		Program.Start();
		AudioManager manager = AudioManager.Instance;
		AudioSourceObject music = Playing(AudioType.Soundtrack).Single();
		GameObject gone = new GameObject("Gone");
		AudioSourceObject faded = manager.PlaySound(manager.transform, AudioType.DeathSound);
		// Fades from full volume to 0.2 over 0.5 seconds: at 0.25 seconds it should be halfway,
		// 0.6, which is what the range below checks.
		manager.FadeAudioClip(faded, 0.2f, 0.5f);
		AudioSourceObject orphan = manager.PlaySound(gone.transform, AudioType.PlatformHover);
		// The source's object is switched off, so this source fades out by itself: its volume is
		// near 0.1 at 0.85 seconds and it is inactive at 1.0.
		gone.SetActive(false);
		AudioSourceObject ending = manager.PlaySound(manager.transform, AudioType.PlatformHover);
		ending.StopAudioAtEndOfLoop(AudioType.CrystalPickup);
		// Ending at the end of its loop starts a CrystalPickup source that does not play until the
		// looping source finishes.
		Assert.False(Playing(AudioType.CrystalPickup).Single().GetAudioSource().isPlaying);

		Program.Run("wait 0.25");
		Assert.InRange(faded.GetVolume(), 0.55f, 0.65f);
		Assert.InRange(orphan.GetVolume(), 0.1f, 0.9f);
		Program.Run("wait 0.3");
		Assert.Equal(0.2f, faded.GetVolume());
		Assert.False(ending.IsActive());
		Assert.True(Playing(AudioType.CrystalPickup).Single().GetAudioSource().isPlaying);
		Program.Run("wait 0.35");
		Assert.InRange(orphan.GetVolume(), 0.05f, 0.15f);
		Program.Run("wait 0.15");
		Assert.False(orphan.IsActive());

		manager.CleanUpUnusedAudioSourceObjects();
		// Cleanup destroys the sources that have stopped, while the soundtrack that is still
		// playing survives.
		Assert.True(orphan == null && ending == null && music != null);
	}

	[Fact]
	public void AudioPlayerPlaysItsWaysPausesResumesStopsAndDrawsItsArea()
	{
		Program.Start();
		Program.Run("");
		AudioPlayer fruit = Object.FindObjectOfType<TestAudioFruit>().GetComponent<AudioPlayer>();
		Level.Set(fruit, "m_playInArea", "Cube");
		string[] clips = Enumerable.Range(0, 4).Select(_ =>
		{
			fruit.PlaySound();
			Vector3 offset = fruit.m_source.transform.position - fruit.transform.position;
			// With the cube as its area, each play puts the source within one unit of the fruit on
			// every axis.
			Assert.True(Math.Abs(offset.x) <= 1 && Math.Abs(offset.y) <= 1 && Math.Abs(offset.z) <= 1);
			return fruit.m_source.GetAudioSource().clip.name;
		}).ToArray();
		// The clips come in order 1, 2, 0, 1: the sequence starts at the second clip and wraps
		// after the third.
		Assert.Equal(new[] { "CharacterSound2 1", "CharacterSound2 2", "CharacterSound2 0", "CharacterSound2 1" }, clips);

		AudioPlayer ambience = Player("CharacterSound2");
		WaitUntil(() => ambience.m_source != null);
		Assert.InRange((ambience.m_source.transform.position - ambience.transform.position).magnitude, 0, 3.001f);
		// The gizmo method is private, so it is called by reflection; the console output shows the
		// sphere it draws.
		Assert.Contains("DrawWireMesh Sphere", Output(() => typeof(AudioPlayer).GetMethod("OnDrawGizmosSelected", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ambience, null)));

		AudioPlayer soundtrack = Player("Soundtrack");
		AudioSource music = soundtrack.m_source.GetAudioSource();
		soundtrack.PauseSound();
		float time = music.time;
		Program.Run("wait 0.5");
		Assert.Equal(time, music.time);
		soundtrack.PlaySound();
		Program.Run("wait 0.5");
		Assert.True(music.time > time && soundtrack.m_source.GetAudioSource() == music);
		soundtrack.gameObject.SetActive(false);
		// Switching the player off releases its source and stops the music.
		Assert.True(soundtrack.m_source == null && !music.isPlaying);
	}

	[Fact]
	public void TestKeysPlayAndSwitchSnapshotsInTheEditorOnly()
	{
		Program.Start();
		AudioPlayer fruit = Object.FindObjectOfType<TestAudioFruit>().GetComponent<AudioPlayer>();
		Program.Run("P");
		Assert.Equal(AudioType.CharacterSound2, fruit.m_source.GetAudioType());
		Program.Run("Q");
		Assert.Equal("Game", AudioManager.Instance.GetCurrentSnapshot());
		Program.Run("W");
		Assert.Equal("MainMenu", AudioManager.Instance.GetCurrentSnapshot());
		// Outside the editor the test keys are ignored, so the snapshot stays MainMenu.
		Application.isEditor = false;
		Program.Run("Q");
		Assert.Equal("MainMenu", AudioManager.Instance.GetCurrentSnapshot());
	}

	[Fact]
	public void DemoKeysPlayAtRandomAndAsADelayedSlowSequence()
	{
		Program.Start();
		Program.Run("wait 1");
		Program.Run("Space");
		AudioSource played = Playing(AudioType.CharacterSound1).Single().GetAudioSource();
		// Space plays the character sound at random, at normal pitch and at height -3.
		Assert.True(played.isPlaying && played.pitch == 1 && played.transform.position.y == -3);
		Program.Run("LeftControl");
		AudioSource slow = Playing(AudioType.CharacterSound1).Single(s => s.GetAudioSource() != played).GetAudioSource();
		// LeftControl plays it again at half pitch after a delay, so it is silent at first and
		// playing 0.2 seconds later.
		Assert.True(slow.pitch == 0.5f && !slow.isPlaying);
		Program.Run("wait 0.2");
		Assert.True(slow.isPlaying);
	}
}
