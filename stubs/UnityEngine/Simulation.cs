// Stand-in for Unity's physics step: nothing is pushed or falls, but overlaps are found as Unity finds them
// and told by message. A trigger collider that begins or ends overlapping another collider sends
// OnTriggerEnter/OnTriggerExit to both objects; two solid colliders that begin touching send OnCollisionEnter
// (with the contact point) and OnCollisionExit. As in Unity, a pair counts only when one of them has a
// Rigidbody (a non-kinematic one for collisions), detectCollisions is on, the pair and their layers are not
// ignored, and they belong to different rigidbodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	internal static class Simulation {
		static readonly HashSet<long> ignoredPairs = new HashSet<long>();
		static readonly HashSet<long> ignoredLayers = new HashSet<long>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> triggers = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> contacts = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		static long Key(Object a, Object b) {
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		internal static void IgnorePair(Collider a, Collider b, bool ignore) {
			if (a == null || b == null) return;
			if (ignore) ignoredPairs.Add(Key(a, b));
			else ignoredPairs.Remove(Key(a, b));
		}

		internal static void IgnoreLayers(int a, int b, bool ignore) {
			long k = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
			if (ignore) ignoredLayers.Add(k);
			else ignoredLayers.Remove(k);
		}

		static bool LayersIgnored(int a, int b) {
			long k = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
			return ignoredLayers.Contains(k);
		}

		// The rigidbody a collider moves with: its own object's or the nearest parent's.
		internal static Rigidbody BodyOf(Collider c) {
			for (var t = c.transform; t != null; t = t.parent) {
				var rb = t.gameObject.FindOwn(typeof(Rigidbody)) as Rigidbody;
				if (rb != null) return rb;
			}
			return null;
		}

		static bool Live(Collider c) {
			return !Object.IsNull(c) && c.enabled && c.gameObject.activeInHierarchy;
		}

		// One physics step: finds the overlaps of the live colliders and sends what changed.
		internal static void Step() {
			var all = Engine.FindObjectsOfType(typeof(Collider), false).Cast<Collider>().Where(c => !(c is CharacterController)).ToArray();
			var bodies = all.Select(BodyOf).ToArray();
			var nowTriggers = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			var nowContacts = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			var points = new Dictionary<long, Vector3>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i], b = all[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null) continue;
					if (ra != null && ra == rb) continue;
					if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
					if (a is MeshCollider && b is MeshCollider) continue;
					if (LayersIgnored(a.gameObject.layer, b.gameObject.layer)) continue;
					long key = Key(a, b);
					if (ignoredPairs.Contains(key)) continue;
					Vector3 point;
					if (!Shapes.Overlap(a, b, out point)) continue;
					if (trigger) nowTriggers[key] = new KeyValuePair<Collider, Collider>(a, b);
					else {
						nowContacts[key] = new KeyValuePair<Collider, Collider>(a, b);
						points[key] = point;
					}
				}
			}
			foreach (var kv in nowTriggers) {
				if (triggers.ContainsKey(kv.Key)) continue;
				Send(kv.Value.Key, "OnTriggerEnter", kv.Value.Value);
				Send(kv.Value.Value, "OnTriggerEnter", kv.Value.Key);
			}
			foreach (var kv in triggers) {
				if (nowTriggers.ContainsKey(kv.Key) || !Live(kv.Value.Key) || !Live(kv.Value.Value)) continue;
				Send(kv.Value.Key, "OnTriggerExit", kv.Value.Value);
				Send(kv.Value.Value, "OnTriggerExit", kv.Value.Key);
			}
			foreach (var kv in nowContacts) {
				if (contacts.ContainsKey(kv.Key)) continue;
				SendCollision(kv.Value.Key, kv.Value.Value, points[kv.Key], "OnCollisionEnter");
				SendCollision(kv.Value.Value, kv.Value.Key, points[kv.Key], "OnCollisionEnter");
			}
			foreach (var kv in contacts) {
				if (nowContacts.ContainsKey(kv.Key) || !Live(kv.Value.Key) || !Live(kv.Value.Value)) continue;
				SendCollision(kv.Value.Key, kv.Value.Value, Vector3.zero, "OnCollisionExit");
				SendCollision(kv.Value.Value, kv.Value.Key, Vector3.zero, "OnCollisionExit");
			}
			triggers.Clear();
			foreach (var kv in nowTriggers) triggers[kv.Key] = kv.Value;
			contacts.Clear();
			foreach (var kv in nowContacts) contacts[kv.Key] = kv.Value;
		}

		static void Send(Collider to, string message, Collider other) {
			if (!Live(to)) return;
			to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		// To the collider's object and, when the rigidbody sits on a parent, to that one too.
		static void SendCollision(Collider to, Collider other, Vector3 point, string message) {
			if (!Live(to)) return;
			var info = new Collision {
				collider = other,
				contacts = new[] { new ContactPoint { point = point, normal = Vector3.up, otherCollider = other } }
			};
			to.gameObject.SendMessage(message, info, SendMessageOptions.DontRequireReceiver);
			var body = BodyOf(to);
			if (body != null && body.gameObject != to.gameObject && body.gameObject.activeInHierarchy) {
				body.gameObject.SendMessage(message, info, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// The shapes' overlap tests: spheres and capsules as a core point or segment with a radius, boxes as
	// oriented boxes, a mesh collider as the ground plane of its object (solid below it).
	internal static class Shapes {
		internal static bool Overlap(Collider a, Collider b, out Vector3 point) {
			point = Vector3.zero;
			if (b is MeshCollider) { var t = a; a = b; b = t; }
			if (a is MeshCollider) return PlaneOverlap((MeshCollider)a, b, out point);
			Vector3 a0, a1, b0, b1;
			float ra, rb;
			bool coreA = Core(a, out a0, out a1, out ra), coreB = Core(b, out b0, out b1, out rb);
			if (coreA && coreB) {
				Vector3 pa, pb;
				ClosestSegmentSegment(a0, a1, b0, b1, out pa, out pb);
				point = (pa + pb) * 0.5f;
				return (pa - pb).sqrMagnitude <= (ra + rb) * (ra + rb);
			}
			if (!coreA && !coreB) {
				Bounds ba = a.bounds, bb = b.bounds;
				point = (ba.center + bb.center) * 0.5f;
				return ba.Intersects(bb);
			}
			// one is a box, the other (a0, a1, ra) a core shape
			var box = (BoxCollider)(coreA ? b : a);
			if (!coreA) { a0 = b0; a1 = b1; ra = rb; }
			float best = float.MaxValue;
			for (int i = 0; i <= 8; i++) {
				Vector3 p = Vector3.Lerp(a0, a1, i / 8f);
				Vector3 q = ClosestOnBox(box, p);
				float d = (p - q).sqrMagnitude;
				if (d < best) { best = d; point = q; }
			}
			return best <= ra * ra;
		}

		static float MaxScale(Transform t) {
			Vector3 s = t.lossyScale;
			return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}

		static bool Core(Collider c, out Vector3 p0, out Vector3 p1, out float r) {
			var sphere = c as SphereCollider;
			if (sphere != null) {
				p0 = p1 = c.transform.TransformPoint(sphere.center);
				r = sphere.radius * MaxScale(c.transform);
				return true;
			}
			var capsule = c as CapsuleCollider;
			if (capsule != null) {
				Vector3 axis = capsule.direction == 0 ? Vector3.right : capsule.direction == 2 ? Vector3.forward : Vector3.up;
				float half = Mathf.Max(0f, capsule.height * 0.5f - capsule.radius);
				p0 = c.transform.TransformPoint(capsule.center - axis * half);
				p1 = c.transform.TransformPoint(capsule.center + axis * half);
				r = capsule.radius * MaxScale(c.transform);
				return true;
			}
			p0 = p1 = c.transform.position;
			r = 0f;
			return !(c is BoxCollider);
		}

		static Vector3 ClosestOnBox(BoxCollider box, Vector3 p) {
			Vector3 local = box.transform.InverseTransformPoint(p) - box.center;
			Vector3 half = box.size * 0.5f;
			local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
			return box.transform.TransformPoint(local + box.center);
		}

		static bool PlaneOverlap(MeshCollider plane, Collider other, out Vector3 point) {
			Vector3 n = plane.transform.up, o = plane.transform.position;
			Vector3 p0, p1;
			float r;
			if (!Core(other, out p0, out p1, out r)) {
				Bounds b = other.bounds;
				p0 = p1 = b.center - n * Mathf.Abs(Vector3.Dot(b.extents, new Vector3(Mathf.Abs(n.x), Mathf.Abs(n.y), Mathf.Abs(n.z))));
			}
			float d0 = Vector3.Dot(p0 - o, n), d1 = Vector3.Dot(p1 - o, n);
			Vector3 low = d0 <= d1 ? p0 : p1;
			float d = Mathf.Min(d0, d1) - r;
			point = low - n * (Mathf.Min(d0, d1));
			return d <= 0f;
		}

		static void ClosestSegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2) {
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= 1e-8f && e <= 1e-8f) { c1 = p1; c2 = p2; return; }
			if (a <= 1e-8f) { s = 0f; t = Mathf.Clamp01(f / e); }
			else {
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-8f) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else {
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}
	}
}
