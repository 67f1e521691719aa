// Stand-in for the Unity engine, not the engine: the host's side of it. The example (or a test)
// registers scenes, resources and prefabs here and runs one frame at a time with Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class Routine
		{
			public MonoBehaviour m_owner;
			public IEnumerator m_body;
			public double m_resumeAt;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<GameObject> s_pendingDestroy = new List<GameObject>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		internal static int s_activeScene = -1;
		static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Routine> s_routines = new List<Routine>();
		static HashSet<(BoxCollider, BoxCollider)> s_touching = new HashSet<(BoxCollider, BoxCollider)>();
		static double s_time;
		static bool s_inFrame, s_loading;
		static int s_pendingScene = -1;

		public static void RegisterScene(int buildIndex, Action build)
		{
			s_scenes[buildIndex] = build;
		}

		public static void RegisterResource(string path, Object obj)
		{
			s_resources[path] = obj;
		}

		// A prefab stays out of the scene (no messages, not found, not hit) until it is instantiated.
		public static GameObject NewPrefab(string name)
		{
			return new GameObject(name, true);
		}

		// One frame: Start for new scripts, Update, coroutines, audio, triggers, then the destroys
		// and the scene load asked for during the frame. Keys and the touch count for this frame only.
		public static void Step(float deltaTime, TouchPhase? touch = null, params KeyCode[] keys)
		{
			s_time += deltaTime;
			Time.time = (float)s_time;
			Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
			Input.s_keys = keys;
			Input.s_touch = touch;
			s_inFrame = true;
			foreach (MonoBehaviour b in Live<MonoBehaviour>().ToArray())
			{
				if (b.m_engineEnabled && !b.m_engineStarted)
				{
					b.m_engineStarted = true;
					Send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in Live<MonoBehaviour>().ToArray())
			{
				if (b.m_engineEnabled && b.m_engineStarted)
				{
					Send(b, "Update");
				}
			}
			foreach (Routine r in s_routines.ToArray())
			{
				if (r.m_resumeAt <= s_time || !r.m_owner.m_engineEnabled)
				{
					Resume(r);
				}
			}
			foreach (AudioSource source in Live<AudioSource>())
			{
				source.Advance(deltaTime);
			}
			Triggers();
			foreach (GameObject go in s_pendingDestroy.ToArray())
			{
				DestroyNow(go);
			}
			s_pendingDestroy.Clear();
			s_inFrame = false;
			Input.s_keys = null;
			Input.s_touch = null;
			if (s_pendingScene >= 0)
			{
				int index = s_pendingScene;
				s_pendingScene = -1;
				LoadScene(index);
			}
		}

		// Outside a frame at once, else at the end of the frame: the scene's objects are destroyed and
		// the registered builder makes them again; Awake and OnEnable follow once all are made.
		internal static void LoadScene(int index)
		{
			if (s_inFrame)
			{
				s_pendingScene = index;
				return;
			}

			foreach (GameObject go in s_objects.Where(o => o.transform.parent == null && o.InScene).ToArray())
			{
				DestroyNow(go);
			}
			s_routines.Clear();
			s_touching.Clear();
			s_pendingDestroy.Clear();
			s_activeScene = index;
			s_loading = true;
			try
			{
				s_scenes[index]();
			}
			finally
			{
				s_loading = false;
			}
			foreach (GameObject go in s_objects.Where(o => o.transform.parent == null).ToArray())
			{
				Refresh(go);
			}
		}

		internal static IEnumerable<T> Live<T>()
		{
			return s_objects.Where(go => go.InScene && go.activeInHierarchy).ToArray().SelectMany(go => go.m_components.OfType<T>());
		}

		// Brings the scripts of an object and its children in line with its state: Awake once and
		// OnEnable when it becomes live, OnDisable when it stops being live.
		internal static void Refresh(GameObject go)
		{
			if (s_loading)
			{
				return;
			}

			foreach (MonoBehaviour b in go.m_components.OfType<MonoBehaviour>().ToArray())
			{
				bool live = go.InScene && go.activeInHierarchy;
				if (live && !b.m_engineEnabled)
				{
					if (!b.m_engineAwoken)
					{
						b.m_engineAwoken = true;
						Send(b, "Awake");
						if (go.m_destroyed)
						{
							return;
						}
					}
					b.m_engineEnabled = true;
					Send(b, "OnEnable");
				}
				else if (!live && b.m_engineEnabled)
				{
					b.m_engineEnabled = false;
					Send(b, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				Refresh(child.gameObject);
			}
		}

		internal static void DestroyNow(GameObject go)
		{
			if (go.m_destroyed)
			{
				return;
			}

			foreach (Transform child in go.transform.m_children.ToArray())
			{
				DestroyNow(child.gameObject);
			}
			foreach (MonoBehaviour b in go.m_components.OfType<MonoBehaviour>().ToArray())
			{
				if (b.m_engineEnabled)
				{
					b.m_engineEnabled = false;
					Send(b, "OnDisable");
				}
				if (b.m_engineAwoken)
				{
					Send(b, "OnDestroy");
				}
			}
			go.m_destroyed = true;
			go.m_components.ForEach(c => c.m_destroyed = true);
			go.transform.parent?.m_children.Remove(go.transform);
			s_objects.Remove(go);
		}

		internal static void Resume(Routine r)
		{
			s_routines.Remove(r);
			if (r.m_owner.m_engineEnabled && r.m_body.MoveNext())
			{
				r.m_resumeAt = s_time + (r.m_body.Current is WaitForSeconds wait ? wait.m_seconds : 1e-9);
				s_routines.Add(r);
			}
		}

		// A collider that starts to overlap a trigger sends OnTriggerEnter to both objects.
		static void Triggers()
		{
			BoxCollider[] all = Live<BoxCollider>().ToArray();
			var now = new HashSet<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					BoxCollider a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b))
					{
						now.Add((a, b));
						if (!s_touching.Contains((a, b)))
						{
							SendAll(a.gameObject, "OnTriggerEnter", b);
							SendAll(b.gameObject, "OnTriggerEnter", a);
						}
					}
				}
			}
			s_touching = now;
		}

		static void SendAll(GameObject go, string message, object arg)
		{
			foreach (MonoBehaviour b in go.m_components.OfType<MonoBehaviour>().ToArray())
			{
				if (b.m_engineEnabled)
				{
					Send(b, message, arg);
				}
			}
		}

		// Messages are found by name, private ones too; an exception is logged and the frame goes on.
		static void Send(Component c, string message, params object[] args)
		{
			var key = (c.GetType(), message);
			if (!s_messages.TryGetValue(key, out MethodInfo method))
			{
				s_messages[key] = method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			try
			{
				method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}
}
