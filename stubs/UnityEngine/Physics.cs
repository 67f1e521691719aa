// Stand-in for the Unity engine, not the engine: box colliders and the raycast the scripts use.
// Boxes are axis-aligned: the collider's transform rotation is not applied.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal void GetBounds(out Vector3 min, out Vector3 max)
		{
			Vector3 middle = transform.position + Vector3.Scale(transform.localScale, center);
			Vector3 half = Vector3.Scale(transform.localScale, size) * 0.5f;
			min = middle - half;
			max = middle + half;
		}

		internal bool Overlaps(BoxCollider other)
		{
			GetBounds(out Vector3 min, out Vector3 max);
			other.GetBounds(out Vector3 otherMin, out Vector3 otherMax);
			for (int i = 0; i < 3; i++)
			{
				if (min[i] >= otherMax[i] || otherMin[i] >= max[i])
				{
					return false;
				}
			}
			return true;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;

		public Transform transform => collider.transform;
	}

	public static class Physics
	{
		// The nearest box of a live object within maxDistance; a box the ray starts inside is not hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			float best = maxDistance;
			foreach (BoxCollider box in EngineHost.Live<BoxCollider>())
			{
				box.GetBounds(out Vector3 min, out Vector3 max);
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				bool inside = true;
				for (int i = 0; i < 3; i++)
				{
					float o = ray.origin[i], d = ray.direction[i];
					inside &= o >= min[i] && o <= max[i];
					float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
					if (d == 0)
					{
						t1 = o >= min[i] && o <= max[i] ? float.NegativeInfinity : float.PositiveInfinity;
						t2 = float.PositiveInfinity;
					}
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (!inside && near >= 0 && near <= far && near <= best)
				{
					best = near;
					hitInfo = new RaycastHit { collider = box };
				}
			}
			return hitInfo.collider != null;
		}
	}
}
