// Stand-in for the Unity engine (UnityEngine): camera projections, and renderers, materials, textures, audio, animator and particles that keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Camera : Behaviour {
	float? asp;
	public float fieldOfView { get; set; } = 60;
	public float nearClipPlane { get; set; } = 0.3f;
	public float farClipPlane { get; set; } = 1000;
	public bool orthographic { get; set; }
	public float orthographicSize { get; set; } = 5;
	public float depth { get; set; }
	public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
	public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
	public float aspect { get => asp ?? pixelRect.width / pixelRect.height; set => asp = value; }
	public static Camera main { get { foreach (var c in EngineHost.cameras) if (!c.dead && c.en && c.go.tag == "MainCamera" && c.go.activeInHierarchy) return c; return null; } }
	Vector2 Half(float z) { float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z; return new Vector2(h * aspect, h); }
	public Vector3 ViewportToWorldPoint(Vector3 v) {
		Vector2 h = Half(v.z);
		return transform.position + transform.rotation * new Vector3((2 * v.x - 1) * h.x, (2 * v.y - 1) * h.y, v.z);
	}
	public Vector3 WorldToViewportPoint(Vector3 w) {
		Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
		Vector2 h = Half(l.z);
		return new Vector3((l.x / h.x + 1) / 2, (l.y / h.y + 1) / 2, l.z);
	}
	public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
	public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
	public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
	public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
	public Ray ViewportPointToRay(Vector3 v) {
		Vector3 p = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
		return new Ray(p, orthographic ? transform.forward : p - transform.position);
	}
	public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
}

public class Shader : Object {
	public static Shader Find(string n) => new Shader { _name = n };
}

public class Material : Object {
	Dictionary<string, object> p = new Dictionary<string, object>();
	public Shader shader { get; set; }
	public Material(Shader s) { shader = s; _name = ""; }
	public Material(Material m) { p = new Dictionary<string, object>(m.p); shader = m.shader; _name = m._name; }
	public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
	public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
	public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
	public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
	T Get<T>(string n, T d) => p.TryGetValue(n, out var v) ? (T)v : d;
	public void SetColor(string n, Color c) => p[n] = c;
	public Color GetColor(string n) => Get(n, Color.white);
	public void SetFloat(string n, float f) => p[n] = f;
	public float GetFloat(string n) => Get(n, 0f);
	public void SetTexture(string n, Texture t) => p[n] = t;
	public Texture GetTexture(string n) => Get<Texture>(n, null);
	public void SetTextureScale(string n, Vector2 s) => p[n + "_ST"] = s;
	public Vector2 GetTextureScale(string n) => Get(n + "_ST", Vector2.one);
	public void SetTextureOffset(string n, Vector2 s) => p[n + "_Off"] = s;
	public Vector2 GetTextureOffset(string n) => Get(n + "_Off", Vector2.zero);
}

public class Texture : Object {
	public int width { get; set; }
	public int height { get; set; }
}
public class Texture2D : Texture {
	public Texture2D(int w, int h) { width = w; height = h; _name = ""; }
}

public class Renderer : Component {
	Material[] mats = new Material[0];
	[NonSerialized] bool inst;
	public bool enabled { get; set; } = true;
	public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => sharedMaterials = new[] { value }; }
	public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])value.Clone(); inst = false; } }
	public Material material { get => materials[0]; set { mats = new[] { value }; inst = true; } }
	public Material[] materials {
		get {
			if (mats.Length == 0) mats = new[] { new Material((Shader)null) { _name = "Default-Material" } };
			if (!inst) { inst = true; mats = Array.ConvertAll(mats, m => m is null ? null : new Material(m) { _name = m._name + " (Instance)" }); }
			return (Material[])mats.Clone();
		}
		set { mats = (Material[])value.Clone(); inst = true; }
	}
}
public class MeshRenderer : Renderer {}

public class AudioClip : Object {
	public float length { get; set; }
}
public class AudioSource : Behaviour {
	[NonSerialized] bool playing;
	public AudioClip clip { get; set; }
	public bool loop { get; set; }
	public float volume { get; set; } = 1;
	public bool isPlaying => playing;
	public void Play() => playing = true;
	public void Stop() => playing = false;
	public void PlayOneShot(AudioClip c, float volumeScale = 1) {}
}

public class Animator : Behaviour {
	Dictionary<string, object> p = new Dictionary<string, object>();
	T Get<T>(string n) => p.TryGetValue(n, out var v) ? (T)v : default;
	public void SetFloat(string n, float v) => p[n] = v;
	public float GetFloat(string n) => Get<float>(n);
	public void SetBool(string n, bool v) => p[n] = v;
	public bool GetBool(string n) => Get<bool>(n);
	public void SetTrigger(string n) => p[n] = true;
}

public class ParticleSystem : Component {
	[NonSerialized] double start = double.NegativeInfinity;
	[NonSerialized] bool playing;
	public float duration { get; set; } = 1;
	public bool loop { get; set; }
	public bool isPlaying => playing && (loop || Time.t - start < duration);
	public void Play(bool withChildren = true) { playing = true; start = Time.t; }
	public void Stop(bool withChildren = true) => playing = false;
	public bool IsAlive(bool withChildren = true) => isPlaying;
}
}
