// Stand-in for the Unity engine, not the engine: Transform, a position, rotation and scale under a
// parent.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// This stub has no parent setter and keeps lossyScale private, unlike Unity, where parent can
	/// be set and lossyScale is public.
	/// </summary>
	public class Transform : Component
	{
		Vector3 m_localPosition;
		Quaternion m_localRotation = Quaternion.identity;
		Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, m_localPosition); }
			set
			{
				if (m_parent == null)
				{
					m_localPosition = value;
					return;
				}
				Vector3 local = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
				Vector3 scale = m_parent.lossyScale;
				m_localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
			}
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		// Keeps the world position and rotation.
		public void SetParent(Transform newParent)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = newParent;
			m_parent?.m_children.Add(this);
			position = worldPosition;
			rotation = worldRotation;
			EngineHost.Refresh(gameObject);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		internal void CopyLocal(Transform original, Transform newParent)
		{
			m_localPosition = original.m_localPosition;
			m_localRotation = original.m_localRotation;
			localScale = original.localScale;
			m_parent = newParent;
			m_parent?.m_children.Add(this);
		}
	}
}
