// Stand-in for the Unity engine (not Unity's code): plain rigid bodies, box and sphere colliders, collision and trigger messages, raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// AddForce adds the force straight to velocity, ignoring mass and the step length, whereas
	/// Unity's default force mode scales the force by both.
	/// </summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool useGravity = true, isKinematic;
		public void AddForce(Vector3 force) { velocity += force; }
	}

	public abstract class Collider : Component {
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody {
			get { for (Transform t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		// the contact with another collider: the point on this one's surface, the normal pushing the other out, the depth
		internal abstract bool Closest(Vector3 p, out Vector3 point);
		internal abstract bool RayHit(Ray ray, out float distance);
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal Vector3 Min => transform.position + center - Half;
		internal Vector3 Max => transform.position + center + Half;
		/// <summary>
		/// The size is scaled by localScale and rotation is ignored, so the box stays axis-aligned,
		/// whereas Unity uses the world scale and turns the box with its transform.
		/// </summary>
		Vector3 Half => new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, size.z * transform.localScale.z) / 2;
		internal override bool Closest(Vector3 p, out Vector3 point) {
			Vector3 min = Min, max = Max;
			point = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
			return point == p;
		}
		internal override bool RayHit(Ray ray, out float distance) {
			float tmin = 0, tmax = float.MaxValue;
			Vector3 min = Min, max = Max;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			distance = 0;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			// A ray that starts inside the box hits it at distance 0, whereas Unity's raycasts
			// skip colliders that contain the ray's origin.
			distance = tmin;
			return true;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		internal Vector3 Center => transform.position + center;
		/// <summary>
		/// The radius is scaled by the largest localScale axis without taking absolute values,
		/// whereas Unity uses the largest absolute world scale.
		/// </summary>
		internal float Radius => radius * Math.Max(transform.localScale.x, Math.Max(transform.localScale.y, transform.localScale.z));
		internal override bool Closest(Vector3 p, out Vector3 point) {
			Vector3 d = p - Center;
			if (d.magnitude <= Radius) { point = p; return true; }
			point = Center + d.normalized * Radius;
			return false;
		}
		internal override bool RayHit(Ray ray, out float distance) {
			Vector3 oc = ray.origin - Center;
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - Radius * Radius, disc = b * b - c;
			distance = disc < 0 ? 0 : -b - Mathf.Sqrt(disc);
			return disc >= 0 && distance >= 0;
		}
	}

	public struct ContactPoint { public Vector3 point, normal; }

	public class Collision {
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		const float Skin = 0.01f;

		internal static void Clear() { ignored.Clear(); touching.Clear(); }

		public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) {
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		static IEnumerable<Collider> Colliders() =>
			Engine.objects.Where(o => o.active && !o.destroyed).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed);

		// a sphere against any collider: where they touch, the normal out of the other, the depth
		static bool Contact(SphereCollider s, Collider other, out Vector3 point, out Vector3 normal, out float depth) {
			Vector3 c = s.Center;
			normal = Vector3.up; depth = 0;
			if (other is SphereCollider o) {
				Vector3 d = c - o.Center;
				depth = s.Radius + o.Radius - d.magnitude;
				normal = d.magnitude > 1e-6f ? d.normalized : Vector3.up;
				point = o.Center + normal * o.Radius;
				return depth > -Skin;
			}
			var box = (BoxCollider)other;
			if (box.Closest(c, out point)) {
				// the centre is inside: leave by the nearest face
				Vector3 min = box.Min, max = box.Max;
				float[] gaps = { c.x - min.x, max.x - c.x, c.y - min.y, max.y - c.y, c.z - min.z, max.z - c.z };
				int i = Array.IndexOf(gaps, gaps.Min());
				Vector3[] normals = { -Vector3.right, Vector3.right, Vector3.down, Vector3.up, -Vector3.forward, Vector3.forward };
				normal = normals[i];
				depth = gaps[i] + s.Radius;
				point = c - normal * gaps[i];
				return true;
			}
			Vector3 away = c - point;
			depth = s.Radius - away.magnitude;
			normal = away.normalized;
			return depth > -Skin;
		}

		/// <summary>One fixed step: moves the bodies, bounces spheres off colliders, sends the collision and trigger messages.</summary>
		internal static void Step(float dt) {
			Collider[] all = Colliders().ToArray();
			foreach (Rigidbody rb in Engine.objects.Where(o => o.active).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null && !r.isKinematic).ToArray()) {
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
			}
			var now = new HashSet<(Collider, Collider)>();
			// Only spheres on non-kinematic bodies are tested, so boxes never collide with each
			// other, and OnCollisionStay and OnCollisionExit are never sent, unlike in Unity.
			foreach (SphereCollider s in all.OfType<SphereCollider>()) {
				Rigidbody rb = s.attachedRigidbody;
				if (rb == null || rb.isKinematic) continue;
				foreach (Collider other in all) {
					if (other.gameObject == s.gameObject || ignored.Contains((s, other))) continue;
					Rigidbody orb = other.attachedRigidbody;
					if (now.Contains((other, s))) continue; // two moving spheres: the pair was met from the other side
					if (!Contact(s, other, out Vector3 point, out Vector3 normal, out float depth)) continue;
					var pair = (s, other);
					now.Add(pair);
					bool entered = !touching.Contains(pair);
					if (s.isTrigger || other.isTrigger) {
						Send(s, other, entered ? "OnTriggerEnter" : "OnTriggerStay", o => o);
						continue;
					}
					Vector3 relative = rb.velocity - (orb != null ? orb.velocity : Vector3.zero);
					if (depth > 0) s.transform.position += normal * depth;
					float into = Vector3.Dot(rb.velocity, normal);
					if (into < 0) rb.velocity -= normal * (into * 1.6f);
					if (entered) {
						var contact = new[] { new ContactPoint { point = point, normal = normal } };
						Send(s, other, "OnCollisionEnter", o => new Collision { gameObject = o.gameObject, relativeVelocity = relative, contacts = contact });
					}
				}
			}
			foreach (var pair in touching)
				if (!now.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger) && pair.Item1 != null && pair.Item2 != null)
					Send(pair.Item1, pair.Item2, "OnTriggerExit", o => o);
			touching = now;
		}

		// to both sides, each told of the other
		static void Send(Collider a, Collider b, string message, Func<Collider, object> about) {
			foreach (Component c in a.gameObject.components.ToArray()) if (c is MonoBehaviour m && m.enabled) Engine.Call(c, message, about(b));
			foreach (Component c in b.gameObject.components.ToArray()) if (c is MonoBehaviour m && m.enabled) Engine.Call(c, message, about(a));
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (Collider c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.RayHit(ray, out float d) && d <= distance && d < hit.distance)
					hit = new RaycastHit { distance = d, point = ray.origin + ray.direction * d, collider = c };
			return hit.collider != null;
		}
	}
}
