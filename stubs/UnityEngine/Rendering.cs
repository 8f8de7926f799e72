// Stand-in for the Unity engine (UnityEngine): camera projections, and renderers, materials, textures, audio, animator and particles that keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Camera : Component {
	public bool orthographic { get; set; }
	public float orthographicSize { get; set; } = 5;
	public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
	Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
	/// <summary>
	/// The perspective field of view is fixed at 60 degrees here, unlike Unity, where
	/// Camera.fieldOfView can be set.
	/// </summary>
	Vector2 Half(float z) { float h = orthographic ? orthographicSize : Mathf.Tan(60 * Mathf.Deg2Rad / 2) * z; return new Vector2(h * (pixelRect.width / pixelRect.height), h); }
	Vector3 ViewportToWorldPoint(Vector3 v) {
		Vector2 h = Half(v.z);
		return transform.position + transform.rotation * new Vector3((2 * v.x - 1) * h.x, (2 * v.y - 1) * h.y, v.z);
	}
	public Vector3 WorldToViewportPoint(Vector3 w) {
		Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
		Vector2 h = Half(l.z);
		return new Vector3((l.x / h.x + 1) / 2, (l.y / h.y + 1) / 2, l.z);
	}
	Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
	public Vector3 WorldToScreenPoint(Vector3 w) { var r = pixelRect; var v = WorldToViewportPoint(w); return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
	public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
	public Ray ViewportPointToRay(Vector3 v) {
		Vector3 p = ViewportToWorldPoint(new Vector3(v.x, v.y, 0.3f));
		return new Ray(p, orthographic ? transform.rotation * Vector3.forward : p - transform.position);
	}
	public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
}

public class Material : Object {
	Dictionary<string, object> p = new Dictionary<string, object>();
	internal Material() {}
	public Material(Material m) { p = new Dictionary<string, object>(m.p); _name = m._name; }
	public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
	public Texture mainTexture { get => p.TryGetValue("_MainTex", out var v) ? (Texture)v : null; set => p["_MainTex"] = value; }
	public Vector2 mainTextureScale { get => p.TryGetValue("_MainTex_ST", out var v) ? (Vector2)v : Vector2.one; set => p["_MainTex_ST"] = value; }
	public void SetColor(string n, Color c) => p[n] = c;
	public Color GetColor(string n) => p.TryGetValue(n, out var v) ? (Color)v : Color.white;
}

public class Texture : Object {}
public class Texture2D : Texture {
	public Texture2D(int w, int h) { _name = ""; }
}

public class Renderer : Component {
	Material mat;
	[NonSerialized] bool inst;
	public bool enabled { get; set; } = true;
	public Material material {
		get {
			if (!inst) { inst = true; mat = mat is null ? new Material { _name = "Default-Material (Instance)" } : new Material(mat) { _name = mat._name + " (Instance)" }; }
			return mat;
		}
		set { mat = value; inst = true; }
	}
}
public class MeshRenderer : Renderer {}

public class AudioClip : Object {}
public class AudioSource : Component {
	[NonSerialized] bool playing;
	public AudioClip clip { get; set; }
	public bool loop { get; set; }
	public float volume { get; set; } = 1;
	public bool isPlaying => playing;
	/// <summary>
	/// Play only sets a flag, so isPlaying stays true until Stop, unlike Unity, which clears it
	/// when a non-looping clip ends.
	/// </summary>
	public void Play() => playing = true;
	public void Stop() => playing = false;
}

public class Animator : Component {
	Dictionary<string, object> p = new Dictionary<string, object>();
	public void SetFloat(string n, float v) => p[n] = v;
	public void SetBool(string n, bool v) => p[n] = v;
	public bool GetBool(string n) => p.TryGetValue(n, out var v) && (bool)v;
}

public class ParticleSystem : Component {
	[NonSerialized] double start = double.NegativeInfinity;
	public void Play() => start = Time.t;
	/// <summary>
	/// A system counts as alive for one scaled second after Play here, unlike Unity, which checks
	/// for live particles.
	/// </summary>
	public bool IsAlive() => Time.t - start < 1;
}
}
