// Stand-in for the Unity engine, not the engine: input, time, logging, resources, scenes, the
// attributes and enums the scripts name, and components that only hold their values (rendering,
// lights, particles, animation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}

	public enum KeyCode
	{
		Space, Escape, LeftControl, P, Q, W, Mouse0
	}

	public enum TouchPhase
	{
		Began, Ended
	}

	public enum PrimitiveType
	{
		Sphere, Cube
	}

	public struct Touch
	{
		public TouchPhase phase;
	}

	// Keys, clicks and touches of the current frame only, as the host's Step gave them.
	public static class Input
	{
		internal static KeyCode[] s_keys;
		internal static TouchPhase? s_touch;

		public static bool GetKeyDown(KeyCode key) => s_keys != null && s_keys.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static int touchCount => s_touch == null ? 0 : 1;
		public static Touch GetTouch(int index) => new Touch { phase = s_touch.Value };
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
	}

	public static class Application
	{
		// Set by the host.
		public static bool isEditor { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message, Object context = null) => Console.WriteLine(message);
		public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}
	}

	// Drawing is not done; a wire mesh prints one line.
	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawWireMesh(Mesh mesh, int submeshIndex, Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Console.WriteLine("Gizmos.DrawWireMesh " + mesh.name + " at " + position + " scale " + scale);
		}
	}

	public static class Resources
	{
		public static Object Load(string path) => EngineHost.s_resources.TryGetValue(path, out Object obj) ? obj : null;
	}

	public sealed class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Light : Component
	{
		public float range = 10, intensity = 1;
	}

	public class SpriteRenderer : Component
	{
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool isPlaying;

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Animator : Component
	{
		readonly Dictionary<string, bool> m_parameters = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) => m_parameters[name] = value;
		public void SetTrigger(string name) => m_parameters[name] = true;
		public bool GetBool(string name) => m_parameters.TryGetValue(name, out bool value) && value;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.s_activeScene };

		// At the end of the frame: the scene's objects are destroyed and the scene is built again.
		public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex);
	}
}

// Only the namespace: Contols.cs names it.
namespace UnityEngine.UI
{
}
