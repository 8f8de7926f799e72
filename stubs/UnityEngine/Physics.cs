// Stand-in for the Unity engine (UnityEngine): rigid bodies, sphere and box colliders, contacts, triggers and casts.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

public class Rigidbody : Component {
	internal Vector3 v;
	[NonSerialized] internal Vector3 acc, dv;
	bool kin;
	public Vector3 velocity { get => v; set { if (!kin) v = value; } }
	public Vector3 angularVelocity { get; set; }
	public float mass { get; set; } = 1;
	public float drag { get; set; }
	public bool useGravity { get; set; } = true;
	public bool isKinematic { get => kin; set { kin = value; if (value) { v = Vector3.zero; angularVelocity = Vector3.zero; } } }
	public Vector3 position { get => transform.position; set => transform.position = value; }
	public void AddForce(Vector3 f, ForceMode m = ForceMode.Force) {
		if (m == ForceMode.Force) acc += f / mass;
		else if (m == ForceMode.Acceleration) acc += f;
		else if (m == ForceMode.Impulse) dv += f / mass;
		else dv += f;
	}
}

public class Collider : Component {
	public bool isTrigger { get; set; }
	public bool enabled { get; set; } = true;
	public Rigidbody attachedRigidbody => go.GetComponentInParent<Rigidbody>();
}
public class SphereCollider : Collider {
	public float radius { get; set; } = 0.5f;
	public Vector3 center { get; set; }
}
public class BoxCollider : Collider {
	public Vector3 size { get; set; } = Vector3.one;
	public Vector3 center { get; set; }
}

public struct ContactPoint {
	public Vector3 point, normal;
}

public class Collision {
	internal Collider c;
	internal Vector3 rv;
	internal ContactPoint[] cps;
	public Collider collider => c;
	public Rigidbody rigidbody => c.attachedRigidbody;
	public GameObject gameObject => c.gameObject;
	public Transform transform => c.transform;
	public Vector3 relativeVelocity => rv;
	public ContactPoint[] contacts => cps;
}

public struct RaycastHit {
	public Collider collider { get; set; }
	public Vector3 point { get; set; }
	public Vector3 normal { get; set; }
	public float distance { get; set; }
	public Transform transform => collider?.transform;
	public Rigidbody rigidbody => collider?.attachedRigidbody;
}

public static class Physics {
	public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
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
	static List<(Collider a, Collider b, Vector3 rv, Vector3 p, Vector3 n, string m)> events = new List<(Collider, Collider, Vector3, Vector3, Vector3, string)>();

	static bool Live(Collider c) => !c.dead && c.enabled && c.go.activeInHierarchy;
	static void Gather() {
		count = 0;
		foreach (var c in EngineHost.colliders) {
			if (!Live(c)) continue;
			if (count == shapes.Length) Array.Resize(ref shapes, count * 2);
			var rb = c.attachedRigidbody;
			var t = c.transform;
			Vector3 s = t.lossyScale;
			s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			ref var sh = ref shapes[count++];
			sh.c = c; sh.rb = rb; sh.rot = t.rotation;
			sh.w = rb is null || rb.isKinematic ? 0 : 1 / rb.mass;
			if (c is BoxCollider b) { sh.box = true; sh.pos = t.TransformPoint(b.center); sh.half = Vector3.Scale(s, b.size) / 2; sh.r = 0; }
			else if (c is SphereCollider k) { sh.box = false; sh.pos = t.TransformPoint(k.center); sh.r = k.radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)); }
			else count--;
		}
	}
	// Penetration of sphere a into shape b (> 0 overlapping), normal pointing from b to a, contact point.
	static float Overlap(ref Shape a, ref Shape b, out Vector3 n, out Vector3 p) {
		if (!b.box) {
			Vector3 d = a.pos - b.pos;
			float m = d.magnitude;
			n = m > 1e-6f ? d / m : Vector3.up;
			p = b.pos + n * b.r;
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
			q[ax] = h[ax] * n[ax];
		}
		n = b.rot * n;
		p = b.pos + b.rot * q;
		return pen;
	}

	internal static void Step(float dt) {
		foreach (var rb in EngineHost.bodies) {
			if (rb.dead || rb.isKinematic || !rb.go.activeInHierarchy) { rb.acc = rb.dv = Vector3.zero; continue; }
			rb.v += ((rb.useGravity ? gravity : Vector3.zero) + rb.acc) * dt + rb.dv;
			if (rb.drag > 0) rb.v *= Mathf.Max(0, 1 - rb.drag * dt);
			rb.acc = rb.dv = Vector3.zero;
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
				if (a.box && b.box) continue;
				bool swap = a.box;
				ref var s = ref (swap ? ref b : ref a);
				ref var o = ref (swap ? ref a : ref b);
				float pen = Overlap(ref s, ref o, out var n, out var p);
				if (pen <= (trig ? 0 : -Skin)) continue;
				long key = s.c.id < o.c.id ? (long)s.c.id << 32 | (uint)o.c.id : (long)o.c.id << 32 | (uint)s.c.id;
				now[key] = (s.c, o.c, trig);
				Vector3 rv = (s.rb is null ? Vector3.zero : s.rb.v) - (o.rb is null ? Vector3.zero : o.rb.v);
				if (trig) {
					events.Add((s.c, o.c, rv, p, n, touching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter"));
					continue;
				}
				events.Add((s.c, o.c, rv, p, n, touching.ContainsKey(key) ? "OnCollisionStay" : "OnCollisionEnter"));
				if (pen <= 0) continue;
				float ws = s.w / (s.w + o.w), wo = o.w / (s.w + o.w);
				Move(ref s, n * (pen * ws));
				Move(ref o, n * (-pen * wo));
				float vn = Vector3.Dot(rv, n);
				if (vn < 0) {
					float e = s.w > 0 && o.w > 0 && !o.box ? 0.9f : 0;
					if (s.w > 0) s.rb.v -= n * (vn * (1 + e) * ws);
					if (o.w > 0) o.rb.v += n * (vn * (1 + e) * wo);
				}
			}
		foreach (var kv in touching)
			if (!now.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b))
				events.Add((kv.Value.a, kv.Value.b, Vector3.zero, Vector3.zero, Vector3.zero, kv.Value.trigger ? "OnTriggerExit" : "OnCollisionExit"));
		(touching, now) = (now, touching);
		foreach (var ev in events) {
			if (ev.m[2] == 'T') {
				EngineHost.Message(ev.a.go, ev.m, ev.b);
				EngineHost.Message(ev.b.go, ev.m, ev.a);
			} else {
				Send(ev.a, ev.b, ev.rv, ev.p, ev.n, ev.m);
				Send(ev.b, ev.a, -ev.rv, ev.p, -ev.n, ev.m);
			}
		}
	}
	static void Send(Collider self, Collider other, Vector3 rv, Vector3 p, Vector3 n, string m) {
		if (!Live(self)) return;
		bool any = false;
		foreach (var c in self.go.comps) if (c is MonoBehaviour b && EngineHost.Method(b.GetType(), m) != null) any = true;
		if (any) EngineHost.Message(self.go, m, new Collision { c = other, rv = rv, cps = new[] { new ContactPoint { point = p, normal = n } } });
	}
	static void Move(ref Shape s, Vector3 d) {
		if (s.w == 0) return;
		s.pos += d;
		s.rb.transform.position += d;
	}

	public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = -1) {
		Gather();
		var l = new List<RaycastHit>();
		Vector3 o = ray.origin, d = ray.direction;
		for (int i = 0; i < count; i++) {
			ref var s = ref shapes[i];
			float t;
			Vector3 n;
			if (!s.box) {
				float R = radius + s.r, tc = Vector3.Dot(s.pos - o, d), perp = (s.pos - o).sqrMagnitude - tc * tc;
				if (perp > R * R) continue;
				t = (s.pos - o).sqrMagnitude <= R * R ? 0 : tc - Mathf.Sqrt(R * R - perp);
				if (t < 0) continue;
				n = (o + d * t - s.pos).normalized;
			} else {
				Quaternion inv = Quaternion.Inverse(s.rot);
				Vector3 lo = inv * (o - s.pos), ld = inv * d, h = s.half + Vector3.one * radius;
				float t0 = float.MinValue, t1 = float.MaxValue;
				int ax = 0;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++) {
					if (Mathf.Abs(ld[k]) < 1e-9f) { miss = Mathf.Abs(lo[k]) > h[k]; continue; }
					float a = (-h[k] - lo[k]) / ld[k], b = (h[k] - lo[k]) / ld[k];
					if (a > b) (a, b) = (b, a);
					if (a > t0) { t0 = a; ax = k; }
					t1 = Mathf.Min(t1, b);
				}
				if (miss || t0 > t1 || t1 < 0) continue;
				t = Mathf.Max(t0, 0);
				var ln = Vector3.zero;
				ln[ax] = ld[ax] > 0 ? -1 : 1;
				n = s.rot * ln;
			}
			if (t > maxDistance) continue;
			l.Add(new RaycastHit { collider = s.c, distance = t, normal = t == 0 ? -d : n, point = t == 0 ? Vector3.zero : o + d * t - n * radius });
		}
		l.Sort((x, y) => x.distance.CompareTo(y.distance));
		return l.ToArray();
	}
	public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = -1) => SphereCastAll(ray, 0, maxDistance);
	public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = -1) {
		var a = SphereCastAll(ray, 0, maxDistance);
		hit = a.Length > 0 ? a[0] : default;
		return a.Length > 0;
	}
}
}
