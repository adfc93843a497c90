// Stand-in for Unity's physics (Rigidbody, colliders, Physics, LayerMask) plus the Cloth,
// ParticleSystem and Gizmos types the game names. No physics engine: every collider is an
// axis-aligned box (size, centred at transform.position + center); a non-kinematic body moves
// by its velocity and stops on the first solid box it enters. No rotation, friction or bounce.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Rigidbody : Component {
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }

		// ForceMode.Force over one fixed step (0.02 s) on a body of mass 1; no torque.
		public void AddForceAtPosition(Vector3 force, Vector3 position) {
			velocity += force * 0.02f;
		}
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		// Stand-in extras: the box this collider stands for, set by the scene.
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public class BoxCollider : Collider { }
	public class CapsuleCollider : Collider { }
	public class MeshCollider : Collider { }

	public struct ContactPoint {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
	}

	public struct LayerMask {
		public static int NameToLayer(string layerName) {
			switch(layerName) {
				case "Puck": return 8;
				case "Ghost": return 9;
				case "Bottle": return 10;
			}
			return -1;
		}
	}

	public static class Physics {
		public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

		// Unordered pairs (a body's collider, or the body itself when it has none; another
		// collider) that overlapped at the end of the last step: only a new overlap is an entry.
		static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();

		// All layers collide with each other; queries hit triggers too.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			Vector3 grow = Vector3.one * radius;
			foreach(Collider c in ActiveColliders()) {
				if((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float enter, exit;
				int axis;
				if(Sweep(origin, dir, Centre(c), c.size * 0.5f + grow, out enter, out exit, out axis) && exit >= 0f && enter <= maxDistance)
					hits.Add(new RaycastHit { collider = c });
			}
			return hits.ToArray();
		}

		// Called by the engine host once per frame, before Update.
		internal static void Simulate(float deltaTime) {
			List<Collider> colliders = ActiveColliders();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach(Rigidbody b in Object.FindObjectsOfType<Rigidbody>())
				if(b && b.gameObject.activeInHierarchy) bodies.Add(b);

			HashSet<Component> live = new HashSet<Component>(colliders);
			live.UnionWith(bodies);
			touching.RemoveWhere(p => !live.Contains(p.Item1) || !live.Contains(p.Item2));

			foreach(Rigidbody body in bodies) {
				if(!body || !body.gameObject.activeInHierarchy) continue;
				Collider own = body.GetComponent<Collider>();
				if(own && !colliders.Contains(own)) own = null;
				if(!body.isKinematic) Move(body, own, colliders, deltaTime);
				if(body) Refresh(body, own, colliders);
			}
		}

		static void Move(Rigidbody body, Collider own, List<Collider> colliders, float dt) {
			if(body.useGravity) body.velocity += gravity * dt;
			Vector3 velocity = body.velocity;
			Vector3 offset = own ? own.center : Vector3.zero;
			Vector3 half = own ? own.size * 0.5f : Vector3.zero;
			Vector3 start = body.transform.position + offset;
			Vector3 path = velocity * dt;
			Component key = own ? (Component)own : body;

			// Every box the path enters, in order along the path.
			List<(float t, Collider other, Vector3 normal, Vector3 point)> entries = new List<(float, Collider, Vector3, Vector3)>();
			foreach(Collider other in colliders) {
				if(Owns(body.transform, other.transform) || Touching(key, other)) continue;
				Vector3 oc = Centre(other), oh = other.size * 0.5f;
				float enter, exit;
				int axis;
				if(!Sweep(start, path, oc, half + oh, out enter, out exit, out axis) || exit <= 0f || enter > 1f) continue;
				Vector3 normal = Vector3.zero;
				Vector3 at = start;
				if(enter >= 0f) {
					// Entered through the face on the path's side.
					at = start + path * enter;
					normal = Axis(axis, Get(path, axis) > 0f ? -1f : 1f);
				} else {
					// Overlapping already (the other box moved onto this one): push out the shallow way.
					enter = 0f;
					int best = 0;
					float least = float.MaxValue;
					for(int i = 0; i < 3; i++) {
						float depth = Get(half + oh, i) - Math.Abs(Get(start - oc, i));
						if(depth < least) { least = depth; best = i; }
					}
					axis = best;
					normal = Axis(axis, Get(start - oc, axis) >= 0f ? 1f : -1f);
				}
				Vector3 point = new Vector3(
					Mathf.Clamp(at.x, oc.x - oh.x, oc.x + oh.x),
					Mathf.Clamp(at.y, oc.y - oh.y, oc.y + oh.y),
					Mathf.Clamp(at.z, oc.z - oh.z, oc.z + oh.z));
				point = Set(point, axis, Get(oc, axis) + Get(normal, axis) * Get(oh, axis));
				entries.Add((enter, other, normal, point));
			}
			entries.Sort((a, b) => a.t.CompareTo(b.t));

			foreach(var e in entries) {
				if(!e.other || !e.other.enabled || !e.other.gameObject.activeInHierarchy) continue;
				Vector3 place = start + path * e.t - offset;
				body.transform.position = place;
				touching.Add((key, e.other));
				if(e.other.isTrigger || (own && own.isTrigger)) {
					body.gameObject.SendMessage("OnTriggerEnter", e.other, SendMessageOptions.DontRequireReceiver);
					if(own && e.other) e.other.gameObject.SendMessage("OnTriggerEnter", own, SendMessageOptions.DontRequireReceiver);
					// A receiver that moved, stopped or took the body ends its travel this frame.
					if(!body || body.isKinematic || !body.gameObject.activeInHierarchy || body.transform.position != place || body.velocity != velocity) return;
				} else {
					// The receivers see the velocity the body arrived with; then it stops.
					ContactPoint[] contacts = { new ContactPoint { point = e.point, normal = e.normal } };
					body.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = e.other.gameObject, contacts = contacts }, SendMessageOptions.DontRequireReceiver);
					if(e.other) e.other.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = body.gameObject, contacts = contacts }, SendMessageOptions.DontRequireReceiver);
					if(body) body.velocity = Vector3.zero;
					return;
				}
			}
			body.transform.position = start + path - offset;
		}

		// Records which boxes the body overlaps where it now is.
		static void Refresh(Rigidbody body, Collider own, List<Collider> colliders) {
			Component key = own ? (Component)own : body;
			Vector3 c = body.transform.position + (own ? own.center : Vector3.zero);
			Vector3 half = own ? own.size * 0.5f : Vector3.zero;
			foreach(Collider other in colliders) {
				if(!other || Owns(body.transform, other.transform)) continue;
				Vector3 d = c - Centre(other), reach = half + other.size * 0.5f;
				bool overlap = Math.Abs(d.x) < reach.x && Math.Abs(d.y) < reach.y && Math.Abs(d.z) < reach.z;
				if(overlap) { if(!Touching(key, other)) touching.Add((key, other)); }
				else { touching.Remove((key, other)); touching.Remove((other, key)); }
			}
		}

		static List<Collider> ActiveColliders() {
			List<Collider> list = new List<Collider>();
			foreach(Collider c in Object.FindObjectsOfType<Collider>())
				if(c && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			return list;
		}

		static bool Touching(Component a, Component b) {
			return touching.Contains((a, b)) || touching.Contains((b, a));
		}

		// A body's own object and its children move with it and never collide with it.
		static bool Owns(Transform body, Transform t) {
			for(; t != null; t = t.parent) if(t == body) return true;
			return false;
		}

		static Vector3 Centre(Collider c) {
			return c.transform.position + c.center;
		}

		// Slab test of the line start + path * t against a box; enter/exit are in units of path.
		static bool Sweep(Vector3 start, Vector3 path, Vector3 centre, Vector3 half, out float enter, out float exit, out int axis) {
			enter = float.NegativeInfinity;
			exit = float.PositiveInfinity;
			axis = 0;
			for(int i = 0; i < 3; i++) {
				float s = Get(start, i), d = Get(path, i), lo = Get(centre, i) - Get(half, i), hi = Get(centre, i) + Get(half, i);
				if(d == 0f) {
					if(s <= lo || s >= hi) return false;
					continue;
				}
				float t1 = (lo - s) / d, t2 = (hi - s) / d;
				if(t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				if(t1 > enter) { enter = t1; axis = i; }
				if(t2 < exit) exit = t2;
			}
			return enter < exit;
		}

		static float Get(Vector3 v, int i) {
			return i == 0 ? v.x : i == 1 ? v.y : v.z;
		}

		static Vector3 Set(Vector3 v, int i, float value) {
			if(i == 0) v.x = value;
			else if(i == 1) v.y = value;
			else v.z = value;
			return v;
		}

		static Vector3 Axis(int i, float sign) {
			return Set(Vector3.zero, i, sign);
		}
	}

	// Cloth is only named as a field type; it simulates nothing.
	public class Cloth : Component { }

	public class ParticleSystem : Component {
		// Unity's default; nothing sets it.
		public float duration = 5f;
	}

	// Editor-only drawing: nothing is drawn.
	public static class Gizmos {
		public static Color color { get; set; }

		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
