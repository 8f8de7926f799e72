// Stand-in for the Unity engine (UnityEngine): rigid bodies, sphere and box colliders, contacts, triggers and casts.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Rigidbody : Component {
	internal Vector3 v;
	[NonSerialized] internal Vector3 acc;
	bool kin;
	public Vector3 velocity { get => v; set { if (!kin) v = value; } }
	public float mass { get; set; } = 1;
	public bool useGravity { get; set; } = true;
	public bool isKinematic { get => kin; set { kin = value; if (value) v = Vector3.zero; } }
	public void AddForce(Vector3 f) => acc += f / mass;
}

public class Collider : Component {
	public bool isTrigger { get; set; }
}
public class SphereCollider : Collider {
	public float radius { get; set; } = 0.5f;
}
public class BoxCollider : Collider {
	public Vector3 size { get; set; } = Vector3.one;
}

public class Collision {
	internal Collider c;
	public GameObject gameObject => c.gameObject;
}

public struct RaycastHit {
	public Collider collider;
	internal float distance;
}

public static class Physics {
	/// <summary>
	/// Gravity is a fixed value here, unlike Unity, where Physics.gravity can be set.
	/// </summary>
	public static Vector3 gravity => new Vector3(0, -9.81f, 0);
	const float Skin = 0.001f;

	struct Shape {
		public Collider c;
		public Rigidbody rb;
		public bool box;
		public Vector3 pos, half;
		public Quaternion rot;
		public float r, w;
	}
	static Shape[] shapes = new Shape[64];
	static int count;
	internal static Dictionary<long, (Collider a, Collider b, bool trigger)> touching = new Dictionary<long, (Collider, Collider, bool)>();
	static Dictionary<long, (Collider a, Collider b, bool trigger)> now = new Dictionary<long, (Collider, Collider, bool)>();
	static List<(Collider a, Collider b, string m)> events = new List<(Collider, Collider, string)>();

	static bool Live(Collider c) => !c.dead && c.go.activeInHierarchy;
	static void Gather() {
		count = 0;
		foreach (var c in EngineHost.colliders) {
			if (!Live(c)) continue;
			if (count == shapes.Length) Array.Resize(ref shapes, count * 2);
			var rb = c.GetComponentInParent<Rigidbody>();
			var t = c.transform;
			Vector3 s = t.lossyScale;
			s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			ref var sh = ref shapes[count++];
			sh.c = c; sh.rb = rb; sh.rot = t.rotation;
			sh.w = rb is null || rb.isKinematic ? 0 : 1 / rb.mass;
			sh.pos = t.position;
			if (c is BoxCollider b) { sh.box = true; sh.half = Vector3.Scale(s, b.size) / 2; sh.r = 0; }
			else if (c is SphereCollider k) { sh.box = false; sh.r = k.radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)); }
			else count--;
		}
	}
	// Penetration of sphere a into shape b (> 0 overlapping), normal pointing from b to a.
	static float Overlap(ref Shape a, ref Shape b, out Vector3 n) {
		if (!b.box) {
			Vector3 d = a.pos - b.pos;
			float m = d.magnitude;
			n = m > 1e-6f ? d / m : Vector3.up;
			return a.r + b.r - m;
		}
		Quaternion inv = Quaternion.Inverse(b.rot);
		Vector3 l = inv * (a.pos - b.pos), h = b.half;
		var q = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
		Vector3 e = l - q;
		float dist = e.magnitude, pen;
		if (dist > 1e-6f) { n = e / dist; pen = a.r - dist; }
		else {
			int ax = 0;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++) { float f = h[i] - Mathf.Abs(l[i]); if (f < best) { best = f; ax = i; } }
			n = Vector3.zero;
			n[ax] = l[ax] >= 0 ? 1 : -1;
			pen = a.r + best;
		}
		n = b.rot * n;
		return pen;
	}

	internal static void Step(float dt) {
		foreach (var rb in EngineHost.bodies) {
			if (rb.dead || rb.isKinematic || !rb.go.activeInHierarchy) { rb.acc = Vector3.zero; continue; }
			rb.v += ((rb.useGravity ? gravity : Vector3.zero) + rb.acc) * dt;
			rb.acc = Vector3.zero;
			rb.transform.position += rb.v * dt;
		}
		Gather();
		now.Clear();
		events.Clear();
		for (int i = 0; i < count; i++)
			for (int j = i + 1; j < count; j++) {
				ref var a = ref shapes[i];
				ref var b = ref shapes[j];
				if (a.rb is null && b.rb is null || ReferenceEquals(a.rb, b.rb)) continue;
				bool trig = a.c.isTrigger || b.c.isTrigger;
				if (!trig && a.w == 0 && b.w == 0) continue;
				// Two box colliders never collide or trigger here, unlike Unity.
				if (a.box && b.box) continue;
				bool swap = a.box;
				ref var s = ref (swap ? ref b : ref a);
				ref var o = ref (swap ? ref a : ref b);
				float pen = Overlap(ref s, ref o, out var n);
				if (pen <= (trig ? 0 : -Skin)) continue;
				long key = s.c.id < o.c.id ? (long)s.c.id << 32 | (uint)o.c.id : (long)o.c.id << 32 | (uint)s.c.id;
				now[key] = (s.c, o.c, trig);
				if (trig) {
					events.Add((s.c, o.c, touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter"));
					continue;
				}
				// Solid contacts raise only OnCollisionEnter here, while Unity also sends
				// OnCollisionStay and OnCollisionExit.
				if (!touching.ContainsKey(key)) events.Add((s.c, o.c, "OnCollisionEnter"));
				if (pen <= 0) continue;
				Vector3 rv = (s.rb is null ? Vector3.zero : s.rb.v) - (o.rb is null ? Vector3.zero : o.rb.v);
				float ws = s.w / (s.w + o.w), wo = o.w / (s.w + o.w);
				Move(ref s, n * (pen * ws));
				Move(ref o, n * (-pen * wo));
				float vn = Vector3.Dot(rv, n);
				if (vn < 0) {
					// Two moving bodies bounce with a fixed restitution of 0.9 when the second
					// shape is a sphere. In Unity, bounciness comes from the physic material and
					// defaults to 0.
					float e = s.w > 0 && o.w > 0 && !o.box ? 0.9f : 0;
					if (s.w > 0) s.rb.v -= n * (vn * (1 + e) * ws);
					if (o.w > 0) o.rb.v += n * (vn * (1 + e) * wo);
				}
			}
		foreach (var kv in touching)
			if (kv.Value.trigger && !now.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b))
				events.Add((kv.Value.a, kv.Value.b, "OnTriggerExit"));
		(touching, now) = (now, touching);
		foreach (var (a, b, m) in events) {
			bool t = m[2] == 'T';
			if (t || Live(a)) EngineHost.Message(a.go, m, t ? (object)b : new Collision { c = b });
			if (t || Live(b)) EngineHost.Message(b.go, m, t ? (object)a : new Collision { c = a });
		}
	}
	static void Move(ref Shape s, Vector3 d) {
		if (s.w == 0) return;
		s.pos += d;
		s.rb.transform.position += d;
	}

	public static RaycastHit[] SphereCastAll(Ray ray, float radius) {
		Gather();
		var l = new List<RaycastHit>();
		Vector3 o = ray.origin, d = ray.direction;
		for (int i = 0; i < count; i++) {
			ref var s = ref shapes[i];
			float t;
			if (!s.box) {
				float R = radius + s.r, tc = Vector3.Dot(s.pos - o, d), perp = (s.pos - o).sqrMagnitude - tc * tc;
				if (perp > R * R) continue;
				t = (s.pos - o).sqrMagnitude <= R * R ? 0 : tc - Mathf.Sqrt(R * R - perp);
				if (t < 0) continue;
			} else {
				Quaternion inv = Quaternion.Inverse(s.rot);
				Vector3 lo = inv * (o - s.pos), ld = inv * d, h = s.half + Vector3.one * radius;
				float t0 = float.MinValue, t1 = float.MaxValue;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++) {
					if (Mathf.Abs(ld[k]) < 1e-9f) { miss = Mathf.Abs(lo[k]) > h[k]; continue; }
					float a = (-h[k] - lo[k]) / ld[k], b = (h[k] - lo[k]) / ld[k];
					if (a > b) (a, b) = (b, a);
					t0 = Mathf.Max(t0, a);
					t1 = Mathf.Min(t1, b);
				}
				if (miss || t0 > t1 || t1 < 0) continue;
				t = Mathf.Max(t0, 0);
			}
			l.Add(new RaycastHit { collider = s.c, distance = t });
		}
		// Hits come sorted by distance here, while Unity does not promise any order for
		// SphereCastAll.
		l.Sort((x, y) => x.distance.CompareTo(y.distance));
		return l.ToArray();
	}
}
}
