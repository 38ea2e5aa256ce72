// Stands in for the engine's 3D physics components and their data: rigid bodies, sphere and box
// colliders, the contact a collision message carries, rays and ray hits.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force
	}

	// A body moved by Physics.simulate; its mass is taken as 1.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		private bool m_kinematic;
		internal Vector3 m_force;

		// A kinematic body is left where scripts put it and holds no velocity.
		public bool isKinematic
		{
			get { return m_kinematic; }
			set
			{
				m_kinematic = value;
				if (value)
				{
					velocity = Vector3.zero;
					m_force = Vector3.zero;
				}
			}
		}

		// ForceMode.Force: the force acts over the next fixed step.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!m_kinematic)
			{
				m_force += force;
			}
		}

		public void AddForce(float x, float y, float z)
		{
			AddForce(new Vector3(x, y, z));
		}

		// Pushes away from the explosion, falling off linearly to nothing at the radius; the centre
		// is taken upwardsModifier below its position for the direction.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0.0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 position = transform.position;
			float distance = (position - explosionPosition).magnitude;
			if (explosionRadius > 0.0f && distance > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0.0f ? 1.0f - distance / explosionRadius : 1.0f;
			Vector3 direction = (position - explosionPosition + Vector3.up * upwardsModifier).normalized;
			AddForce(direction * (explosionForce * falloff), mode);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The body on this object or the nearest parent, which moves this collider.
		internal Rigidbody get_body()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody body = t.GetComponent<Rigidbody>();
				if (body != null)
				{
					return body;
				}
			}
			return null;
		}

		internal Vector3 world_point(Vector3 local)
		{
			Vector3 scale = transform.lossyScale;
			return transform.position + transform.rotation * new Vector3(local.x * scale.x, local.y * scale.y, local.z * scale.z);
		}

		// Distance along a unit direction to the surface; a ray starting inside hits nothing.
		internal abstract bool raycast(Vector3 origin, Vector3 direction, out float distance);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal float world_radius()
		{
			Vector3 scale = transform.lossyScale;
			return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
		}

		internal override bool raycast(Vector3 origin, Vector3 direction, out float distance)
		{
			Vector3 offset = origin - world_point(center);
			float r = world_radius();
			float b = Vector3.Dot(offset, direction);
			float c = offset.sqrMagnitude - r * r;
			float disc = b * b - c;
			distance = -b - MathF.Sqrt(Math.Max(disc, 0.0f));
			return c > 0.0f && b < 0.0f && disc >= 0.0f;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal Vector3 half_extents()
		{
			Vector3 scale = transform.lossyScale;
			return new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)) * 0.5f;
		}

		internal override bool raycast(Vector3 origin, Vector3 direction, out float distance)
		{
			Quaternion inverse = Quaternion.Inverse(transform.rotation);
			Vector3 o = inverse * (origin - world_point(center));
			Vector3 d = inverse * direction;
			Vector3 h = half_extents();
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			bool crosses = slab(o.x, d.x, h.x, ref near, ref far) && slab(o.y, d.y, h.y, ref near, ref far) && slab(o.z, d.z, h.z, ref near, ref far);
			distance = near;
			return crosses && near > 0.0f && near <= far;
		}

		private static bool slab(float o, float d, float h, ref float near, ref float far)
		{
			if (Math.Abs(d) < 1e-9f)
			{
				return Math.Abs(o) <= h;
			}
			float t1 = (-h - o) / d;
			float t2 = (h - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return true;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	// What a collision message tells one object about the other: its collider, and the object and
	// transform of its body (of the collider when it has none).
	public class Collision
	{
		public Collider collider;
		public GameObject gameObject;
		public Transform transform;
		public ContactPoint[] contacts;
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
		public Transform transform;
	}
}
