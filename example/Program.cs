// The start: plays the Unity engine's part for the game in src/. It builds the level (Level.cs),
// then runs 60 frames a second from lines typed on standard input, as the editor's play mode does:
// a line is either keys pressed together in one frame (Space, Escape, LeftControl, P, Q, W, Click,
// TouchBegan, TouchEnded) or "wait SECONDS". After each line it prints one line of state.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public const float FrameTime = 1f / 60;

	public static void Main()
	{
		Start();
		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			Run(line);
			System.Console.WriteLine(State());
		}
	}

	public static void Start()
	{
		Level.Register();
		Application.isEditor = true;
		SceneManager.LoadScene(0);
	}

	public static void Run(string line)
	{
		string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 2 && words[0] == "wait")
		{
			int frames = (int)System.Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime);
			for (int i = 0; i < frames; i++)
			{
				Frame(null);
			}
			return;
		}

		TouchPhase? touch = null;
		var keys = new List<KeyCode>();
		foreach (string word in words)
		{
			if (word == "Click")
			{
				keys.Add(KeyCode.Mouse0);
			}
			else if (word.StartsWith("Touch") && System.Enum.TryParse(word.Substring(5), out TouchPhase phase))
			{
				touch = phase;
			}
			else if (System.Enum.TryParse(word, out KeyCode key) && word != "Mouse0")
			{
				keys.Add(key);
			}
			else
			{
				System.Console.WriteLine("unknown key: " + word);
			}
		}
		Frame(touch, keys.ToArray());
	}

	static void Frame(TouchPhase? touch, params KeyCode[] keys)
	{
		Level.Move();
		EngineHost.Step(FrameTime, touch, keys);
	}

	public static string State()
	{
		Contols controls = Object.FindObjectOfType<Contols>();
		CameraController camera = Object.FindObjectOfType<CameraController>();
		IEnumerable<string> sounds = Object.FindObjectsOfType<AudioSourceObject>()
			.Where(s => s.IsActive() && s.GetAudioSource().isPlaying)
			.Select(s => s.GetAudioType() + " " + s.GetVolume().ToString("F2", CultureInfo.InvariantCulture));
		IEnumerable<string> effects = Object.FindObjectsOfType<Pulse>().Select(p => "pulse " + p.transform.localScale.x.ToString("F2", CultureInfo.InvariantCulture))
			.Concat(Object.FindObjectsOfType<DeathTimer>().Select(d => d.name));
		return string.Format(CultureInfo.InvariantCulture, "t={0:F2} | {1} | {2} | camera {3} {4} | crystals {5} | effects: {6} | sounds: {7} | snapshot {8}",
			Time.time, Describe("pin1", controls.pin1), Describe("pin2", controls.pin2), camera.transform.position,
			camera.m_gameStarted ? "started" : "not started", Object.FindObjectsOfType<Crystal>().Length,
			string.Join(", ", effects), string.Join(", ", sounds), AudioManager.Instance.GetCurrentSnapshot() ?? "none");
	}

	static string Describe(string label, Pin pin)
	{
		Vector3 p = pin.transform.position;
		return string.Format(CultureInfo.InvariantCulture, "{0} ({1:F2}, {2:F2}) {3} {4} light {5:F2}", label, p.x, p.y,
			pin.GetPinState() ? "pinned" : "free", pin.IsAbovePillar() ? "over platform" : "off platform", pin.m_currentLightLevel);
	}
}
