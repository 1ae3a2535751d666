// Stand-in for Unity's physics: colliders, raycasts, triggers, collisions, Rigidbody and CharacterController movement.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		// Set by the scene setup, as the inspector did.
		public bool isTrigger;

		// The collider as a box in its object's local space.
		internal virtual Vector3 LocalCenter { get { return new Vector3(); } }
		internal virtual Vector3 LocalSize { get { return new Vector3(1, 1, 1); } }

		// The ray in the collider's own space, from its centre.
		internal void ToLocal(Vector3 origin, Vector3 direction, out Vector3 o, out Vector3 d)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			o = Vector3.Divide(Quaternion.Rotate(inv, origin - transform.position), transform.lossyScale) - LocalCenter;
			d = Vector3.Divide(Quaternion.Rotate(inv, direction), transform.lossyScale);
		}

		// Distance along the ray to this collider, or -1; a ray that starts inside does not hit.
		internal virtual float Intersect(Vector3 origin, Vector3 direction, out Vector3 normal)
		{
			Transform t = transform;
			Vector3 o, d;
			ToLocal(origin, direction, out o, out d);
			Vector3 half = LocalSize * 0.5f;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { half.x, half.y, half.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			normal = new Vector3();
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dd[i]) < 1e-9f)
				{
					if (oo[i] < -hh[i] || oo[i] > hh[i]) return -1;
					continue;
				}
				float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > near) { near = t1; axis = i; }
				far = Math.Min(far, t2);
			}
			if (near > far || near < 0) return -1;
			float[] n = new float[3];
			n[axis] = dd[axis] > 0 ? -1 : 1;
			normal = Quaternion.Rotate(t.rotation, new Vector3(n[0], n[1], n[2]));
			return ((t.TransformPoint(o + LocalCenter + d * near)) - origin).magnitude;
		}

		// World-space bounds, for overlaps.
		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			Vector3 half = LocalSize * 0.5f;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = LocalCenter + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				Vector3 p = transform.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);
		internal Vector3 center;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float height = 2f;
		internal float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }

		// A capsule standing on the local Y axis: the nearest of its side and its two end spheres.
		internal override float Intersect(Vector3 origin, Vector3 direction, out Vector3 normal)
		{
			Transform t = transform;
			Vector3 o, d;
			ToLocal(origin, direction, out o, out d);
			float half = Math.Max(0, height * 0.5f - radius);
			normal = new Vector3();
			if (Inside(o, half)) return -1;
			float best = float.PositiveInfinity;
			Vector3 bestNormal = new Vector3();
			float a = d.x * d.x + d.z * d.z, b = 2 * (o.x * d.x + o.z * d.z), c = o.x * o.x + o.z * o.z - radius * radius;
			float disc = b * b - 4 * a * c;
			if (a > 1e-9f && disc >= 0)
			{
				float s = (-b - (float)Math.Sqrt(disc)) / (2 * a);
				Vector3 p = o + d * s;
				if (s >= 0 && Math.Abs(p.y) <= half) { best = s; bestNormal = new Vector3(p.x, 0, p.z); }
			}
			foreach (float end in new[] { -half, half })
			{
				Vector3 oc = o - new Vector3(0, end, 0);
				float qa = Vector3.Dot(d, d), qb = 2 * Vector3.Dot(oc, d), qc = Vector3.Dot(oc, oc) - radius * radius;
				float qd = qb * qb - 4 * qa * qc;
				if (qd < 0) continue;
				float s = (-qb - (float)Math.Sqrt(qd)) / (2 * qa);
				if (s >= 0 && s < best) { best = s; bestNormal = oc + d * s; }
			}
			if (float.IsPositiveInfinity(best)) return -1;
			normal = Quaternion.Rotate(t.rotation, bestNormal).normalized;
			return ((t.TransformPoint(o + center + d * best)) - origin).magnitude;
		}

		private bool Inside(Vector3 p, float half)
		{
			float y = Math.Max(-half, Math.Min(half, p.y));
			return (p - new Vector3(0, y, 0)).magnitude < radius;
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : CapsuleCollider
	{
		public CollisionFlags Move(Vector3 motion)
		{
			// The motion is applied in full and None is returned, with no collision checks.
			// Unity's Move stops at colliders, slides along them and reports Sides, Above or
			// Below.
			transform.position = transform.position + motion;
			return CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		internal Vector3 angularVelocity;

		/// <summary>
		/// Velocity changes at once by force times Time.deltaTime, as for a mass of 1. Unity
		/// divides the force by the body's mass and applies it at the next physics step.
		/// </summary>
		public void AddForce(Vector3 force) { velocity = velocity + force * Time.deltaTime; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddTorque(float x, float y, float z) { angularVelocity = angularVelocity + new Vector3(x, y, z) * Time.deltaTime; }
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 point { get; internal set; }
	}

	public struct LayerMask
	{
		// Built-in layers; a scene setup adds its own.
		public static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };

		public int value { get; set; }
		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Physics
	{
		private const int DefaultRaycastLayers = ~(1 << 2);
		private static readonly HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();
		private static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Cast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Cast(origin, direction.normalized, out hitInfo, distance, DefaultRaycastLayers); }

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			ignored.Add(Tuple.Create(collider1, collider2));
			ignored.Add(Tuple.Create(collider2, collider1));
		}

		private static List<Collider> Colliders()
		{
			return EngineLoop.Live<Collider>().Where(c => c.enabled && !c.destroyed).ToList();
		}

		private static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = distance;
			bool hit = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 normal;
				float d = c.Intersect(origin, direction, out normal);
				if (d < 0 || d > best) continue;
				best = d;
				hit = true;
				hitInfo = new RaycastHit { collider = c, distance = d, normal = normal, point = origin + direction * d };
			}
			return hit;
		}

		internal static void Reset()
		{
			ignored.Clear();
			touching.Clear();
		}

		private static Rigidbody BodyOf(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody body = t.GetComponent<Rigidbody>();
				if (body != null) return body;
			}
			return null;
		}

		private static bool Overlap(Collider a, Collider b)
		{
			Vector3 amin, amax, bmin, bmax;
			a.Bounds(out amin, out amax);
			b.Bounds(out bmin, out bmax);
			// Pairs count as overlapping when their world-space axis-aligned boxes meet, so
			// rotated boxes and capsules touch sooner than in Unity, which tests the actual
			// shapes.
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		// Moves the rigidbodies, then sends trigger and collision messages for pairs that start or stop overlapping.
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in EngineLoop.Live<Rigidbody>())
			{
				if (body.useGravity) body.velocity = body.velocity + new Vector3(0, -9.81f, 0) * dt;
				// Bodies move with no contact response, so they pass through colliders, where
				// Unity stops them and pushes them apart.
				body.transform.position = body.transform.position + body.velocity * dt;
				if (body.angularVelocity.magnitude > 0) body.transform.Rotate(body.angularVelocity * (dt * 180f / (float)Math.PI));
			}
			List<Collider> all = Colliders();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.transform.root == b.transform.root || ignored.Contains(Tuple.Create(a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					Rigidbody bodyA = BodyOf(a), bodyB = BodyOf(b);
					// A trigger pair here needs no Rigidbody, while Unity sends trigger messages
					// only when one side of the pair has a Rigidbody.
					if (!trigger && bodyA == null && bodyB == null) continue;
					if (!Overlap(a, b)) continue;
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					now.Add(pair);
					if (touching.Contains(pair)) continue;
					if (trigger)
					{
						a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
						b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						Vector3 va = bodyA != null ? bodyA.velocity : new Vector3(), vb = bodyB != null ? bodyB.velocity : new Vector3();
						a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject, relativeVelocity = va - vb }, SendMessageOptions.DontRequireReceiver);
						b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject, relativeVelocity = vb - va }, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			// Only trigger pairs get an exit message here. Unity also sends OnCollisionExit, and
			// it sends OnTriggerStay and OnCollisionStay while a pair keeps touching.
			foreach (Tuple<Collider, Collider> pair in touching)
			{
				if (now.Contains(pair) || pair.Item1.destroyed || pair.Item2.destroyed || !(pair.Item1.isTrigger || pair.Item2.isTrigger)) continue;
				pair.Item1.gameObject.SendMessage("OnTriggerExit", pair.Item2, SendMessageOptions.DontRequireReceiver);
				pair.Item2.gameObject.SendMessage("OnTriggerExit", pair.Item1, SendMessageOptions.DontRequireReceiver);
			}
			touching = now;
		}
	}
}
