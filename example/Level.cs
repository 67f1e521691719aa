// The level, made in code as the engine's scene would hold it: the project's own components, with
// field values set as the inspector would (private [SerializeField] fields by reflection, as the
// engine's serializer does), and the "AudioManager" prefab under Resources.
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

public static class Level
{
	/// <summary>
	/// Distance along x between neighbouring platforms; pin2, the crystal and the bridge sit at one
	/// multiple of it, and Move puts the moving platform at 3 × 2 = 6.
	/// </summary>
	public const float PlatformSpacing = 2;

	// The platform tagged MovingPlatform; Move() stands in for its animation.
	static Transform s_mover;

	public static void Register()
	{
		EngineHost.RegisterScene(0, Build);
		// The prefab is registered only once: a second Register call finds it through
		// Resources.Load and keeps the first, so the AudioManager prefab is not made twice.
		if (Resources.Load("AudioManager") == null)
		{
			EngineHost.RegisterResource("AudioManager", MakeAudioManagerPrefab());
		}
	}

	// Sets a field as the inspector would, private ones too; an enum may be given by name.
	public static void Set(object target, string field, object value)
	{
		// A field name that is not found gives null here, and the next line then throws.
		FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		// A string goes through Enum.Parse only when the field is an enum, as "Sphere" for
		// m_playInArea; any other value is stored as given, so its type must match the field's or
		// SetValue throws.
		info.SetValue(target, value is string name && info.FieldType.IsEnum ? System.Enum.Parse(info.FieldType, name) : value);
	}

	public static void Move()
	{
		// s_mover is null until Build has run, and a destroyed platform also compares equal to
		// null through Object's == operator.
		if (s_mover != null)
		{
			// Program.Frame calls this before each engine step, so the platform stays at x 6, z
			// 0.5 and bobs between y -0.3 and 0.3 with a period of 2π/1.5 ≈ 4.19 s; at Time.time 0
			// it is at y 0.
			s_mover.position = new Vector3(3 * PlatformSpacing, 0.3f * (float)System.Math.Sin(Time.time * 1.5f), 0.5f);
		}
	}

	static GameObject MakeAudioManagerPrefab()
	{
		GameObject prefab = EngineHost.NewPrefab("AudioManager");
		AudioManager manager = prefab.AddComponent<AudioManager>();
		manager.m_audioMixer = new AudioMixer("Game", "MainMenu");
		manager.m_defaultMixGroup = new AudioMixerGroup { name = "Master" };
		// (int)AudioType.None is the count of values before None, and index i holds the Sound for
		// (AudioType)i.
		manager.m_allSounds = new Sound[(int)AudioType.None];
		for (int i = 0; i < manager.m_allSounds.Length; i++)
		{
			AudioType type = (AudioType)i;
			Sound sound = prefab.AddComponent<Sound>();
			sound.m_fileName = type.ToString();
			sound.m_audioMixerGroup = manager.m_defaultMixGroup;
			sound.m_loop = type == AudioType.Soundtrack || type == AudioType.PlatformHover;
			float seconds = type == AudioType.Soundtrack ? 20 : type == AudioType.DeathSound ? 1 : 0.5f;
			for (int clip = 0; clip < 3; clip++)
			{
				// Three silent clips per Sound, named like "Soundtrack 0"; samples are seconds ×
				// 44100 at 44100 Hz, so a 0.5 s clip has 22050 samples and a length of 0.5.
				sound.AddAudioClip(AudioClip.Create(type + " " + clip, (int)(seconds * 44100), 1, 44100, false));
			}
			manager.m_allSounds[i] = sound;
		}
		return prefab;
	}

	static GameObject Make(string name, Vector3 position, string tag = "Untagged")
	{
		var go = new GameObject(name) { tag = tag };
		go.transform.position = position;
		return go;
	}

	static BoxCollider Box(GameObject go, Vector3 size, bool isTrigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = isTrigger;
		return box;
	}

	static AudioPlayer Player(GameObject go, AudioType sound, AudioPlayer.Type timing = AudioPlayer.Type.PlayViaCode)
	{
		AudioPlayer player = go.AddComponent<AudioPlayer>();
		// The sound is named by the AudioType's string, the same string each Sound in the prefab
		// has as m_fileName.
		player.m_sound = sound.ToString();
		player.m_playbackTiming = timing;
		return player;
	}

	static Pin MakePin(string name, float x, GameObject pulsePrefab)
	{
		GameObject go = Make(name, new Vector3(x, 0, 0));
		Pin pin = go.AddComponent<Pin>();
		pin.m_thisLight = go.AddComponent<Light>();
		pin.m_thisLight.range = 5;
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		pin.m_sparkleEmitter = go.AddComponent<ParticleSystem>();
		pin.m_hoverSound = Player(go, AudioType.PlatformHover);
		pin.m_charcterSound = Player(go, AudioType.CharacterSound1);
		pin.m_pulseObjectPrefab = pulsePrefab;
		pin.m_LightLevelDegrade = 0.1f;
		return pin;
	}

	// Platforms every 2 units along x, in front of the pins (+z); the first is checkpoint 0, the
	// third checkpoint 1, the fourth moves. The crystal lies on the swing from the second to the
	// third, the bridge's trigger on the second.
	static void Build()
	{
		// Both pins share this one pulse prefab, which stays out of the scene until it is
		// instantiated.
		GameObject pulsePrefab = EngineHost.NewPrefab("PulseRing");
		pulsePrefab.AddComponent<Pulse>();
		pulsePrefab.AddComponent<SpriteRenderer>();

		// Like every box made here except the bridge's, this one is not a trigger; the host sends
		// OnTriggerEnter only to pairs in which at least one box is a trigger.
		GameObject controllerObject = Make("Controller", Vector3.zero, "Player");
		Box(controllerObject, new Vector3(0.2f, 0.2f, 0.2f));
		Contols controls = controllerObject.AddComponent<Contols>();
		controls.m_swingSpeed = 90;
		controls.pin1 = MakePin("Pin1", 0, pulsePrefab);
		controls.pin2 = MakePin("Pin2", PlatformSpacing, pulsePrefab);
		controls.m_deathSound = Player(controllerObject, AudioType.DeathSound);
		controls.m_pickupSound = Player(controllerObject, AudioType.CrystalPickup);
		controls.m_mist = Make("Mist", Vector3.zero).AddComponent<ParticleSystem>();
		controls.m_mist.startColor = new Color(0.8f, 0.8f, 1, 0.8f);

		GameObject cameraObject = Make("Main Camera", new Vector3(0, 0, -8));
		CameraController camera = cameraObject.AddComponent<CameraController>();
		camera.m_menuViewPoint = Make("MenuView", new Vector3(0, 6, -16)).transform;
		camera.m_mistAtStart = Make("StartMist", new Vector3(0, 3, -4));
		camera.m_endText = Make("EndText", Vector3.zero);
		camera.m_endText.SetActive(false);
		controls.m_theCameraController = camera;

		CheckPointManager checkpoints = Make("Checkpoints", Vector3.zero).AddComponent<CheckPointManager>();
		checkpoints.m_checkPoints = new System.Collections.Generic.List<Checkpoint>();
		// These cross-references may be set in any order: during a scene load Refresh returns at
		// once, so Awake and OnEnable run for every object only after Build returns.
		checkpoints.m_playerController = controls;
		controls.m_checkPointManager = checkpoints;
		for (int i = 0; i < 5; i++)
		{
			// i from 0 to 4 gives platforms at x 0, 2, 4, 6 and 8; index 3 (x 6) is tagged
			// MovingPlatform, and Move overrides its position each frame.
			GameObject platform = Make("Platform" + i, new Vector3(i * PlatformSpacing, 0, 0.5f), i == 3 ? "MovingPlatform" : "Platform");
			Box(platform, new Vector3(1, 1, 0.5f));
			if (i == 0 || i == 2)
			{
				// Checkpoints are added in x order, so list index 0 is the platform at x 0 and
				// index 1 the one at x 4.
				checkpoints.m_checkPoints.Add(platform.AddComponent<Checkpoint>());
			}
			if (i == 3)
			{
				s_mover = platform.transform;
			}
		}

		GameObject particlePrefab = EngineHost.NewPrefab("CrystalParticle");
		particlePrefab.AddComponent<ParticleSystem>();
		// Each copy of this prefab carries a DeathTimer with m_time 1, and Program.State lists
		// live DeathTimer objects by name among the effects.
		particlePrefab.AddComponent<DeathTimer>().m_time = 1;
		// At (2, 2) the crystal sits two units above the second platform.
		GameObject crystalObject = Make("Crystal", new Vector3(PlatformSpacing, PlatformSpacing, 0.5f), "Pickup");
		Box(crystalObject, new Vector3(0.6f, 0.6f, 0.5f));
		Crystal crystal = crystalObject.AddComponent<Crystal>();
		crystal.m_particlePrefab = particlePrefab;
		controls.m_crystalManger = Make("Crystals", Vector3.zero).AddComponent<CrystalManger>();
		controls.m_crystalManger.m_crystals.Add(crystal);

		GameObject bridge = Make("Bridge", new Vector3(PlatformSpacing, 0, 0));
		// The only trigger box in the level: 1 × 1 × 0.4 at x 2, over the second platform.
		Box(bridge, new Vector3(1, 1, 0.4f), true);
		bridge.AddComponent<Animator>();
		bridge.AddComponent<BridgeControl>();

		Player(Make("Soundtrack", Vector3.zero), AudioType.Soundtrack, AudioPlayer.Type.PlayOnAwake);
		GameObject ambience = Make("Ambience", new Vector3(4, 2, -1));
		ambience.transform.localScale = new Vector3(3, 3, 3);
		AudioPlayer interval = Player(ambience, AudioType.CharacterSound2, AudioPlayer.Type.PlayOnInterval);
		// These fields are private and serialized, so Set writes them by reflection; the bounds
		// are given as 2f and 4f so that SetValue receives floats.
		Set(interval, "m_playInArea", "Sphere");
		Set(interval, "m_intervalMinTime", 2f);
		Set(interval, "m_intervalMaxTime", 4f);

		GameObject fruit = Make("TestFruit", Vector3.zero);
		Player(fruit, AudioType.CharacterSound2).m_playbackType = AudioPlaybackType.Sequence;
		fruit.AddComponent<TestAudioFruit>();
		Make("Demo", new Vector3(0, -3, 0)).AddComponent<DemoAudio>().m_superAwesomeSound = new AudioSound(AudioType.CharacterSound1);
	}
}
