// Stands in for the Unity engine's Transform: parent and children, local and world position, rotation
// and scale composed through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_local_position = Vector3.zero;
		internal Quaternion m_local_rotation = Quaternion.identity;
		internal Vector3 m_local_scale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_local_position; }
			set { m_local_position = value; }
		}

		public Quaternion localRotation
		{
			get { return m_local_rotation; }
			set { m_local_rotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_local_scale; }
			set { m_local_scale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_local_rotation.eulerAngles; }
			set { m_local_rotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position); }
			set { m_local_position = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { m_local_rotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = m_local_position + m_local_rotation * Vector3.Scale(m_local_scale, point);
			return (object)m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (object)m_parent == null ? point : m_parent.InverseTransformPoint(point);
			p = Quaternion.Inverse(m_local_rotation) * (p - m_local_position);
			return new Vector3(divide(p.x, m_local_scale.x), divide(p.y, m_local_scale.y), divide(p.z, m_local_scale.z));
		}

		static float divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public void Rotate(float x, float y, float z)
		{
			m_local_rotation = m_local_rotation * Quaternion.Euler(x, y, z);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == m_parent)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool was_active = gameObject.activeInHierarchy;
			if ((object)m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = parent;
			if ((object)parent != null)
			{
				parent.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 p = (object)parent == null ? Vector3.one : parent.lossyScale;
				m_local_scale = new Vector3(divide(scale.x, p.x), divide(scale.y, p.y), divide(scale.z, p.z));
			}
			if (was_active != gameObject.activeInHierarchy)
			{
				gameObject.refresh_tree();
			}
		}

		public Transform root
		{
			get { return (object)m_parent == null ? this : m_parent.root; }
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here, whereas
			// Unity throws its own exception reporting the child as out of bounds.
			return m_children[index];
		}

		// A direct child by name, inactive ones too; "a/b" goes down a path.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_children.Count; i++)
			{
				yield return m_children[i];
			}
		}
	}
}
