// Stand-in for the Unity engine, not the engine: Object, GameObject, Component and MonoBehaviour,
// with the lifetime and messages that the scripts in src/ rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;

		public virtual string name { get; set; }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			return other is Object o && this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return EngineHost.Live<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return EngineHost.Live<T>().ToArray();
		}

		public static void Destroy(Object obj)
		{
			// Only a GameObject is queued; a component or other Object passed here is ignored,
			// unlike Unity, which destroys components and assets as well.
			if (obj is GameObject go)
			{
				EngineHost.s_pendingDestroy.Add(go);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			// Here too only a GameObject is destroyed, while Unity's DestroyImmediate also removes
			// a component.
			if (obj is GameObject go)
			{
				EngineHost.DestroyNow(go);
			}
		}

		// Copies the object and its children with the serialised field values of their components;
		// references inside the copied tree point at the copies.
		public static T Instantiate<T>(T original) where T : Object
		{
			if (!(original is GameObject go))
			{
				// A component given as the original throws in this stub, unlike Unity, which
				// copies the component's GameObject and returns the copied component.
				throw new ArgumentException("The Object you want to instantiate is null or not a GameObject.");
			}

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, map);
				}
			}
			EngineHost.Refresh(clone);
			return clone as T;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var clone = new GameObject(original.name) { tag = original.tag, m_active = original.m_active };
			map[original] = clone;
			map[original.transform] = clone.transform;
			clone.transform.CopyLocal(original.transform, parent);
			foreach (Component c in original.m_components.Where(c => !(c is Transform)))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = clone;
				clone.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in original.transform.m_children)
			{
				CloneTree(child.gameObject, clone.transform, map);
			}
			return clone;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false));
		}

		// Engine components copy all their state; scripts and plain classes only serialised fields.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			bool all = from is Component && !(from is MonoBehaviour);
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (all || Serialized(f))
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map));
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
			{
				return null;
			}
			if (map.TryGetValue(value, out object mapped))
			{
				return mapped;
			}

			Type t = value.GetType();
			if (value is Object || value is string || t.IsValueType)
			{
				return value;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		/// <summary>
		/// Any string is taken as a tag here, unlike Unity, which throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		internal bool m_active = true;
		internal bool m_prefab;
		internal readonly List<Component> m_components = new List<Component>();

		public Transform transform { get; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_prefab = prefab;
			transform = new Transform { m_gameObject = this };
			m_components.Add(transform);
			EngineHost.s_objects.Add(this);
		}

		public bool activeSelf
		{
			get { return m_active; }
		}

		public bool activeInHierarchy
		{
			get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// Neither destroyed nor a prefab or part of one.
		internal bool InScene
		{
			get { return !m_destroyed && (transform.parent == null ? !m_prefab : transform.parent.gameObject.InScene); }
		}

		public void SetActive(bool value)
		{
			m_active = value;
			EngineHost.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Activator.CreateInstance(typeof(T), true);
			c.m_gameObject = this;
			m_components.Add(c);
			EngineHost.Refresh(this);
			return c;
		}

		public T GetComponent<T>()
		{
			return m_components.OfType<T>().FirstOrDefault();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			// Only a MeshFilter is added, unlike Unity, which also gives the primitive a
			// MeshRenderer and a collider.
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			return go;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool m_engineAwoken, m_engineEnabled, m_engineStarted;

		// Runs to the first yield now; WaitForSeconds resumes it after that much game time.
		public void StartCoroutine(IEnumerator routine)
		{
			EngineHost.Resume(new EngineHost.Routine { m_owner = this, m_body = routine });
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
