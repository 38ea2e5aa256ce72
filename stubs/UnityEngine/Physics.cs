// Stands in for the engine's 3D physics step and queries: gravity, moving bodies, solid contacts
// that push apart and bounce, the collision and trigger messages, and Physics.Raycast.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		private static readonly Vector3 DEFAULT_GRAVITY = new Vector3(0.0f, -9.81f, 0.0f);
		private const int SUBSTEPS = 4;
		/// <summary>
		/// Every solid contact bounces with this fixed share of its approach speed, whereas Unity
		/// takes bounciness from the colliders' physic materials, where it is zero by default.
		/// </summary>
		private const float RESTITUTION = 0.5f;
		// Slower approaches stop instead of bouncing, so a ball settles.
		private const float BOUNCE_THRESHOLD = 1.0f;
		// Colliders this close still count as touching, so a resting contact stays one contact.
		private const float CONTACT_OFFSET = 0.01f;
		// Share of sliding speed lost per second in a contact, so a ball rolling on a floor stops.
		private const float CONTACT_DAMPING = 2.0f;
		private const float SLEEP_SPEED = 0.05f;
		// Every layer but "Ignore Raycast" (2).
		private const int DEFAULT_RAYCAST_LAYERS = ~4;

		public static Vector3 gravity = DEFAULT_GRAVITY;

		private class Contact
		{
			public Collider m_a;
			public Collider m_b;
			public bool m_trigger;
			public bool m_touching;
			public bool m_new = true;
			public Vector3 m_point;
		}

		private struct Pair : IEquatable<Pair>
		{
			public Collider m_a;
			public Collider m_b;

			public bool Equals(Pair other)
			{
				return (ReferenceEquals(m_a, other.m_a) && ReferenceEquals(m_b, other.m_b)) || (ReferenceEquals(m_a, other.m_b) && ReferenceEquals(m_b, other.m_a));
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(m_a) ^ RuntimeHelpers.GetHashCode(m_b);
			}
		}

		private static Dictionary<Pair, Contact> s_contacts = new Dictionary<Pair, Contact>();

		// Back to the start state (for EngineLoop.reset).
		internal static void reset()
		{
			gravity = DEFAULT_GRAVITY;
			s_contacts.Clear();
		}

		// One fixed step, called by the engine loop.
		public static void simulate(float dt)
		{
			if (dt <= 0.0f)
			{
				return;
			}
			List<Collider> colliders = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (is_live(collider))
				{
					colliders.Add(collider);
					bodies.Add(collider.get_body());
				}
			}
			List<Rigidbody> moving = new List<Rigidbody>();
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				if (!body.isKinematic && body.gameObject.activeInHierarchy)
				{
					body.velocity += body.m_force * dt;
					moving.Add(body);
				}
				body.m_force = Vector3.zero;
			}

			HashSet<Rigidbody> resting = new HashSet<Rigidbody>();
			float h = dt / SUBSTEPS;
			for (int step = 0; step < SUBSTEPS; ++step)
			{
				foreach (Rigidbody body in moving)
				{
					if (body.useGravity)
					{
						body.velocity += gravity * h;
					}
					// Only position moves here: angularVelocity is never applied and contacts add
					// no spin, whereas Unity also turns bodies from torque, friction and
					// off-centre contacts.
					body.transform.position += body.velocity * h;
				}
				for (int i = 0; i < colliders.Count; ++i)
				{
					for (int j = i + 1; j < colliders.Count; ++j)
					{
						find_contact(colliders[i], colliders[j], bodies[i], bodies[j], h, resting);
					}
				}
			}
			foreach (Rigidbody body in resting)
			{
				if (body.velocity.magnitude < SLEEP_SPEED)
				{
					body.velocity = Vector3.zero;
				}
			}
			send_messages();
		}

		private static bool is_live(Collider collider)
		{
			return collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
		}

		private static void find_contact(Collider a, Collider b, Rigidbody body_a, Rigidbody body_b, float h, HashSet<Rigidbody> resting)
		{
			if ((body_a == null && body_b == null) || ReferenceEquals(body_a, body_b))
			{
				return;
			}
			// Solid contacts need a body that physics moves; triggers any body.
			bool trigger = a.isTrigger || b.isTrigger;
			Rigidbody moved_a = body_a != null && !body_a.isKinematic ? body_a : null;
			Rigidbody moved_b = body_b != null && !body_b.isKinematic ? body_b : null;
			if (!trigger && moved_a == null && moved_b == null)
			{
				return;
			}
			Vector3 normal;
			float depth;
			Vector3 point;
			if (!overlap(a, b, out normal, out depth, out point) || depth < (trigger ? 0.0f : -CONTACT_OFFSET))
			{
				return;
			}
			Pair pair = new Pair { m_a = a, m_b = b };
			Contact contact;
			if (!s_contacts.TryGetValue(pair, out contact))
			{
				contact = new Contact { m_a = a, m_b = b };
				s_contacts[pair] = contact;
			}
			contact.m_trigger = trigger;
			contact.m_touching = true;
			contact.m_point = point;
			if (!trigger)
			{
				if (moved_a != null)
				{
					resting.Add(moved_a);
				}
				if (moved_b != null)
				{
					resting.Add(moved_b);
				}
				if (depth > 0.0f)
				{
					push_apart(moved_a, moved_b, normal, depth, h);
				}
			}
		}

		// Separates the bodies along the normal (from b to a), bounces the approach and damps sliding.
		private static void push_apart(Rigidbody a, Rigidbody b, Vector3 normal, float depth, float h)
		{
			// When both bodies move, each takes half the correction and half the velocity change
			// whatever its size, since mass is taken as 1, whereas Unity's solver divides these by
			// the bodies' masses.
			float share_a = a == null ? 0.0f : (b == null ? 1.0f : 0.5f);
			float share_b = 1.0f - share_a;
			Vector3 relative = Vector3.zero;
			if (a != null)
			{
				a.transform.position += normal * (depth * share_a);
				relative += a.velocity;
			}
			if (b != null)
			{
				b.transform.position -= normal * (depth * share_b);
				relative -= b.velocity;
			}
			float approach = Vector3.Dot(relative, normal);
			if (approach >= 0.0f)
			{
				return;
			}
			float bounce = -approach > BOUNCE_THRESHOLD ? RESTITUTION : 0.0f;
			Vector3 sliding = relative - normal * approach;
			Vector3 change = normal * (-(1.0f + bounce) * approach) - sliding * Math.Min(1.0f, CONTACT_DAMPING * h);
			if (a != null)
			{
				a.velocity += change * share_a;
			}
			if (b != null)
			{
				b.velocity -= change * share_b;
			}
		}

		// Depth > 0 when the shapes overlap; the normal points from b to a. Box against box is not
		// handled.
		private static bool overlap(Collider a, Collider b, out Vector3 normal, out float depth, out Vector3 point)
		{
			SphereCollider sphere_a = a as SphereCollider;
			SphereCollider sphere_b = b as SphereCollider;
			if (sphere_a != null && sphere_b != null)
			{
				Vector3 center_a = sphere_a.world_point(sphere_a.center);
				Vector3 center_b = sphere_b.world_point(sphere_b.center);
				float radius_b = sphere_b.world_radius();
				Vector3 offset = center_a - center_b;
				float distance = offset.magnitude;
				normal = distance > 1e-6f ? offset / distance : Vector3.up;
				depth = sphere_a.world_radius() + radius_b - distance;
				point = center_b + normal * radius_b;
				return true;
			}
			if (sphere_a != null && b is BoxCollider)
			{
				sphere_box(sphere_a, (BoxCollider)b, out normal, out depth, out point);
				return true;
			}
			if (sphere_b != null && a is BoxCollider)
			{
				sphere_box(sphere_b, (BoxCollider)a, out normal, out depth, out point);
				normal = -normal;
				return true;
			}
			normal = point = Vector3.zero;
			depth = 0.0f;
			return false;
		}

		// The normal points from the box to the sphere; the point is the box's closest surface point.
		private static void sphere_box(SphereCollider sphere, BoxCollider box, out Vector3 normal, out float depth, out Vector3 point)
		{
			Quaternion rotation = box.transform.rotation;
			Vector3 box_center = box.world_point(box.center);
			Vector3 h = box.half_extents();
			float radius = sphere.world_radius();
			Vector3 local = Quaternion.Inverse(rotation) * (sphere.world_point(sphere.center) - box_center);
			Vector3 closest = new Vector3(Math.Clamp(local.x, -h.x, h.x), Math.Clamp(local.y, -h.y, h.y), Math.Clamp(local.z, -h.z, h.z));
			Vector3 outside = local - closest;
			Vector3 local_normal;
			if (outside.sqrMagnitude > 1e-12f)
			{
				float distance = outside.magnitude;
				local_normal = outside / distance;
				depth = radius - distance;
			}
			else
			{
				// The centre is inside: leave through the nearest face.
				float gap_x = h.x - Math.Abs(local.x);
				float gap_y = h.y - Math.Abs(local.y);
				float gap_z = h.z - Math.Abs(local.z);
				if (gap_y <= gap_x && gap_y <= gap_z)
				{
					local_normal = new Vector3(0.0f, local.y < 0.0f ? -1.0f : 1.0f, 0.0f);
					closest.y = local_normal.y * h.y;
					depth = radius + gap_y;
				}
				else if (gap_x <= gap_z)
				{
					local_normal = new Vector3(local.x < 0.0f ? -1.0f : 1.0f, 0.0f, 0.0f);
					closest.x = local_normal.x * h.x;
					depth = radius + gap_x;
				}
				else
				{
					local_normal = new Vector3(0.0f, 0.0f, local.z < 0.0f ? -1.0f : 1.0f);
					closest.z = local_normal.z * h.z;
					depth = radius + gap_z;
				}
			}
			normal = rotation * local_normal;
			point = box_center + rotation * closest;
		}

		// Enter, Stay or Exit to both sides. A pair that ends because a collider was disabled,
		// deactivated or destroyed just drops, without an Exit.
		private static void send_messages()
		{
			List<Pair> ended = new List<Pair>();
			foreach (KeyValuePair<Pair, Contact> entry in s_contacts)
			{
				if (!entry.Value.m_touching)
				{
					ended.Add(entry.Key);
				}
			}
			List<Contact> events = new List<Contact>(s_contacts.Values);
			foreach (Pair pair in ended)
			{
				s_contacts.Remove(pair);
			}
			foreach (Contact contact in events)
			{
				string kind;
				if (contact.m_touching)
				{
					kind = contact.m_new ? "Enter" : "Stay";
				}
				else if (is_live(contact.m_a) && is_live(contact.m_b))
				{
					kind = "Exit";
				}
				else
				{
					continue;
				}
				contact.m_new = false;
				contact.m_touching = false;
				string message = (contact.m_trigger ? "OnTrigger" : "OnCollision") + kind;
				deliver(contact.m_a, contact.m_b, message, contact.m_trigger, contact.m_point);
				deliver(contact.m_b, contact.m_a, message, contact.m_trigger, contact.m_point);
			}
		}

		// To the collider's object and, when it differs, to its body's object.
		private static void deliver(Collider self, Collider other, string message, bool trigger, Vector3 point)
		{
			if (self == null || other == null)
			{
				return;
			}
			object argument = other;
			if (!trigger)
			{
				Rigidbody other_body = other.get_body();
				GameObject other_object = other_body != null ? other_body.gameObject : other.gameObject;
				// This Collision carries only the other collider, its object and transform, and
				// one contact point without a normal, whereas Unity's also reports relative
				// velocity, impulse and a normal for each contact point.
				argument = new Collision { collider = other, gameObject = other_object, transform = other_object.transform, contacts = new ContactPoint[] { new ContactPoint { point = point } } };
			}
			self.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.get_body();
			if (body != null && body.gameObject != self.gameObject)
			{
				body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return raycast(origin, direction, out hitInfo, maxDistance, DEFAULT_RAYCAST_LAYERS);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		// The nearest live collider on the mask's layers within maxDistance, triggers included.
		private static bool raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			Collider nearest = null;
			float nearest_distance = maxDistance;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				float distance;
				if (is_live(collider) && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.raycast(origin, direction, out distance) && distance <= nearest_distance)
				{
					nearest = collider;
					nearest_distance = distance;
				}
			}
			if (nearest == null)
			{
				return false;
			}
			Rigidbody body = nearest.get_body();
			hitInfo.point = origin + direction * nearest_distance;
			hitInfo.collider = nearest;
			hitInfo.transform = body != null ? body.transform : nearest.transform;
			return true;
		}
	}
}
