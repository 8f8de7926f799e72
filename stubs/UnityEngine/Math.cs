// Stand-in for the Unity engine (UnityEngine): vectors, quaternions, colours, Mathf, Rect, Ray, Plane.
using System;
using System.Globalization;

namespace UnityEngine {

public static class Mathf {
	public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity, Epsilon = float.Epsilon;
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Tan(float f) => (float)Math.Tan(f);
	public static float Asin(float f) => (float)Math.Asin(f);
	public static float Acos(float f) => (float)Math.Acos(f);
	public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Abs(float f) => Math.Abs(f);
	public static int Abs(int f) => Math.Abs(f);
	public static float Min(float a, float b) => a < b ? a : b;
	public static int Min(int a, int b) => a < b ? a : b;
	public static float Max(float a, float b) => a > b ? a : b;
	public static int Max(int a, int b) => a > b ? a : b;
	public static float Min(params float[] v) { float m = v[0]; foreach (var x in v) m = Min(m, x); return m; }
	public static float Max(params float[] v) { float m = v[0]; foreach (var x in v) m = Max(m, x); return m; }
	public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	public static float Exp(float p) => (float)Math.Exp(p);
	public static float Log(float f) => (float)Math.Log(f);
	public static float Ceil(float f) => (float)Math.Ceiling(f);
	public static float Floor(float f) => (float)Math.Floor(f);
	public static float Round(float f) => (float)Math.Round(f);
	public static int CeilToInt(float f) => (int)Math.Ceiling(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static int RoundToInt(float f) => (int)Math.Round(f);
	public static float Sign(float f) => f >= 0 ? 1 : -1;
	public static float Clamp(float v, float a, float b) => v < a ? a : v > b ? b : v;
	public static int Clamp(int v, int a, int b) => v < a ? a : v > b ? b : v;
	public static float Clamp01(float v) => Clamp(v, 0, 1);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;
	public static float Repeat(float t, float l) => Clamp(t - Floor(t / l) * l, 0, l);
	public static float PingPong(float t, float l) { t = Repeat(t, l * 2); return l - Abs(t - l); }
	public static float LerpAngle(float a, float b, float t) { float d = Repeat(b - a, 360); return a + (d > 180 ? d - 360 : d) * Clamp01(t); }
	public static float MoveTowards(float c, float t, float d) => Abs(t - c) <= d ? t : c + Sign(t - c) * d;
	public static float SmoothStep(float a, float b, float t) { t = Clamp01(t); t = -2 * t * t * t + 3 * t * t; return b * t + a * (1 - t); }
	public static bool Approximately(float a, float b) => Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8);
	public static float SmoothDamp(float c, float target, ref float vel, float time) => SmoothDamp(c, target, ref vel, time, Infinity, Time.deltaTime);
	public static float SmoothDamp(float c, float target, ref float vel, float time, float maxSpeed, float dt) {
		time = Max(0.0001f, time);
		float o = 2 / time, x = o * dt, e = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x), to = target;
		float ch = Clamp(c - target, -maxSpeed * time, maxSpeed * time);
		target = c - ch;
		float tmp = (vel + o * ch) * dt;
		vel = (vel - o * tmp) * e;
		float r = target + (ch + tmp) * e;
		if (to - c > 0 == r > to) { r = to; vel = (r - to) / dt; }
		return r;
	}
}

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => new Vector2(0, 0);
	public static Vector2 one => new Vector2(1, 1);
	public static Vector2 up => new Vector2(0, 1);
	public static Vector2 right => new Vector2(1, 0);
	public float magnitude => Mathf.Sqrt(x * x + y * y);
	public float sqrMagnitude => x * x + y * y;
	public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
	public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
	public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
	public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
	public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
	public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2;
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 down => new Vector3(0, -1, 0);
	public static Vector3 right => new Vector3(1, 0, 0);
	public static Vector3 left => new Vector3(-1, 0, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);
	public static Vector3 back => new Vector3(0, 0, -1);
	public float this[int i] { get => i == 0 ? x : i == 1 ? y : z; set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; } }
	public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);
	public float sqrMagnitude => x * x + y * y + z * z;
	public Vector3 normalized => Normalize(this);
	public void Normalize() => this = Normalize(this);
	public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
		t = Mathf.Clamp01(t);
		return Quaternion.SlerpUnclamped(Quaternion.identity, Quaternion.FromToRotation(a, b), t) * a.normalized * Mathf.Lerp(a.magnitude, b.magnitude, t);
	}
	public static Vector3 MoveTowards(Vector3 c, Vector3 t, float d) { Vector3 v = t - c; float m = v.magnitude; return m <= d || m == 0 ? t : c + v / m * d; }
	public static float Angle(Vector3 a, Vector3 b) {
		float d = Mathf.Sqrt(a.sqrMagnitude * b.sqrMagnitude);
		return d < 1e-15f ? 0 : Mathf.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg;
	}
	public static Vector3 Project(Vector3 v, Vector3 n) { float s = Dot(n, n); return s < Mathf.Epsilon ? zero : n * Dot(v, n) / s; }
	public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => v - Project(v, n);
	public static Vector3 ClampMagnitude(Vector3 v, float m) => v.sqrMagnitude > m * m ? v.normalized * m : v;
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
	public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new Quaternion(0, 0, 0, 1);
	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		var u = new Vector3(q.x, q.y, q.z);
		Vector3 t = 2 * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}
	public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
	public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
	public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
	public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2 ^ w.GetHashCode() >> 1;
	public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		axis = axis.normalized;
		float h = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
	}
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public Vector3 eulerAngles {
		get {
			float sx = Mathf.Clamp(2 * (w * x - y * z), -1, 1), ex, ey, ez;
			if (Mathf.Abs(sx) > 0.99999f) {
				ex = Mathf.Sign(sx) * 90; ez = 0;
				ey = Mathf.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z)) * Mathf.Rad2Deg;
			} else {
				ex = Mathf.Asin(sx) * Mathf.Rad2Deg;
				ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) * Mathf.Rad2Deg;
				ez = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) * Mathf.Rad2Deg;
			}
			return new Vector3(Mathf.Repeat(ex, 360), Mathf.Repeat(ey, 360), Mathf.Repeat(ez, 360));
		}
		set => this = Euler(value);
	}
	public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
	public static Quaternion Normalize(Quaternion q) { float n = Mathf.Sqrt(Dot(q, q)); return n < 1e-6f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n); }
	public static float Angle(Quaternion a, Quaternion b) => Mathf.Acos(Mathf.Min(Mathf.Abs(Dot(a, b)), 1)) * 2 * Mathf.Rad2Deg;
	public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
		t = Mathf.Clamp01(t);
		float s = Dot(a, b) < 0 ? -1 : 1;
		return Normalize(new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t));
	}
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
	public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
		float d = Dot(a, b);
		if (d < 0) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
		if (d > 0.9995f) return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
		float th = (float)Math.Acos(d), s = Mathf.Sin(th), wa = Mathf.Sin((1 - t) * th) / s, wb = Mathf.Sin(t * th) / s;
		return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
	}
	public static Quaternion FromToRotation(Vector3 a, Vector3 b) {
		Vector3 ax = Vector3.Cross(a, b);
		float an = Vector3.Angle(a, b);
		if (ax.sqrMagnitude < 1e-12f) {
			if (an < 90) return identity;
			ax = Vector3.Cross(a, Vector3.right);
			if (ax.sqrMagnitude < 1e-12f) ax = Vector3.Cross(a, Vector3.up);
		}
		return AngleAxis(an, ax);
	}
	public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
	public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
		Vector3 f = forward.normalized;
		if (f == Vector3.zero) return identity;
		Vector3 r = Vector3.Cross(up, f);
		if (r.sqrMagnitude < 1e-10f) return FromToRotation(Vector3.forward, f);
		r = r.normalized;
		Vector3 u = Vector3.Cross(f, r);
		float m00 = r.x, m11 = u.y, m22 = f.z, tr = m00 + m11 + m22;
		Quaternion q;
		if (tr > 0) { float s = Mathf.Sqrt(tr + 1) * 2; q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
		else if (m00 > m11 && m00 > m22) { float s = Mathf.Sqrt(1 + m00 - m11 - m22) * 2; q = new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
		else if (m11 > m22) { float s = Mathf.Sqrt(1 + m11 - m00 - m22) * 2; q = new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s); }
		else { float s = Mathf.Sqrt(1 + m22 - m00 - m11) * 2; q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s); }
		return Normalize(q);
	}
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color white => new Color(1, 1, 1);
	public static Color black => new Color(0, 0, 0);
	public static Color red => new Color(1, 0, 0);
	public static Color green => new Color(0, 1, 0);
	public static Color blue => new Color(0, 0, 1);
	public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
	public static Color gray => new Color(0.5f, 0.5f, 0.5f);
	public static Color clear => new Color(0, 0, 0, 0);
	public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return x + (y - x) * t; }
	public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
	public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
	public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
	public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
	public static Color operator *(float d, Color x) => x * d;
	public static Color operator /(Color x, float d) => new Color(x.r / d, x.g / d, x.b / d, x.a / d);
	public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
	public static bool operator !=(Color x, Color y) => !(x == y);
	public override bool Equals(object o) => o is Color c && c == this;
	public override int GetHashCode() => r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1;
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public float xMin { get => x; set { width += x - value; x = value; } }
	public float yMin { get => y; set { height += y - value; y = value; } }
	public float xMax { get => x + width; set => width = value - x; }
	public float yMax { get => y + height; set => height = value - y; }
	public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
	public bool Contains(Vector3 p) => Contains((Vector2)p);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
}

public struct Ray {
	Vector3 o, d;
	public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
	public Vector3 origin { get => o; set => o = value; }
	public Vector3 direction { get => d; set => d = value.normalized; }
	public Vector3 GetPoint(float t) => o + d * t;
	public override string ToString() => "Origin: " + o + ", Dir: " + d;
}

public struct Plane {
	public Vector3 normal;
	public float distance;
	public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
	public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
	public bool Raycast(Ray ray, out float enter) {
		float vd = Vector3.Dot(ray.direction, normal), nd = -Vector3.Dot(ray.origin, normal) - distance;
		if (Mathf.Approximately(vd, 0)) { enter = 0; return false; }
		enter = nd / vd;
		return enter > 0;
	}
}
}
