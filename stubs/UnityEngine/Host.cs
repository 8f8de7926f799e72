// Stand-in for the Unity engine (UnityEngine): the host API (scenes, frame loop, touches), Time, Input, Screen, Application, Resources, Debug, Random.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

public static partial class EngineHost {
	static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	static string pendingScene, dataPath;
	static bool inFrame;
	static double acc;
	public static string loadedScene { get; private set; }
	public static float frameTime { get; set; } = 0.02f;
	public static string persistentDataPath {
		get {
			dataPath ??= Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "persistent");
			Directory.CreateDirectory(dataPath);
			return dataPath;
		}
		set => dataPath = value;
	}

	public static void Reset() {
		building = 0;
		foreach (var g in objects.ToArray()) if (g.transform.p is null) Kill(g);
		foreach (var g in objects) { g.dead = true; foreach (var c in g.comps) c.dead = true; }
		objects.Clear(); behaviours.Clear(); starts.Clear(); routines.Clear(); doomed.Clear(); deferred.Clear();
		bodies.Clear(); colliders.Clear(); cameras.Clear(); Physics.touching.Clear();
		scenes.Clear(); prefabs.Clear(); Resources.cache.Clear();
		pendingScene = loadedScene = null;
		inFrame = false;
		acc = 0;
		frameTime = 0.02f;
		Time.Reset();
		Input.Reset();
		Screen.SetResolution(1280, 720, true);
		Random.InitState(Environment.TickCount);
		Physics.gravity = new Vector3(0, -9.81f, 0);
	}
	public static void RegisterScene(string name, Action build) => scenes[name] = build;
	public static void LoadScene(string name) {
		if (inFrame) { pendingScene = name; return; }
		if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: not registered."); return; }
		foreach (var g in objects.ToArray()) if (g.transform.p is null && !g.prefab && !g.keep) Kill(g);
		Compact();
		loadedScene = name;
		building++;
		try { build(); } finally { EndBuild(); }
	}
	public static void RunFrame() {
		inFrame = true;
		Time.frameCount++;
		Time.udt = frameTime;
		Time.ut += frameTime;
		Time.dt = frameTime * Time.timeScale;
		Time.t += Time.dt;
		RunStarts();
		acc += Time.dt;
		float f = Time.fixedDeltaTime;
		while (f > 0 && acc >= f - 1e-6) {
			acc -= f;
			Time.ft += f;
			Time.inFixed = true;
			Each(0);
			Physics.Step(f);
			fixedPhase++;
			Resume(0);
			Time.inFixed = false;
		}
		RunStarts();
		Each(1);
		Resume(1);
		Each(2);
		Resume(2);
		EndFrameDestroy();
		Input.EndFrame();
		inFrame = false;
		if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
	}
	public static int RunUntil(Func<bool> done, int maxFrames) {
		int n = 0;
		while (n < maxFrames && !done()) { RunFrame(); n++; }
		return n;
	}
	public static void SetTouch(Vector3 screenPos, bool down) { Input.mouse = screenPos; Input.down = down; }
	public static void SetKey(KeyCode k, bool down) { if (down) Input.keys.Add(k); else Input.keys.Remove(k); }
	public static void Send(string objectName, string message, object arg = null) {
		foreach (var g in objects)
			if (!g.gone && g._name == objectName && !g.transform.root.go.prefab) { g.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver); return; }
		Debug.LogError("EngineHost.Send: no object named " + objectName);
	}
	public static void PauseApplication(bool paused) {
		foreach (var b in behaviours.ToArray()) if (!b.dead && b.awoken && b.go.activeInHierarchy) Message(b.go, "OnApplicationPause", paused, b);
	}
	public static GameObject NewPrefab(string name) {
		var g = new GameObject(name) { prefab = true };
		prefabs[name] = g;
		return g;
	}
}

public static class Time {
	internal static double t, ft, ut;
	internal static float dt, udt;
	internal static bool inFixed;
	public static float deltaTime => inFixed ? fixedDeltaTime : dt;
	public static float fixedDeltaTime { get; set; } = 0.02f;
	public static float timeScale { get; set; } = 1;
	public static float time => (float)(inFixed ? ft : t);
	public static float fixedTime => (float)ft;
	public static float unscaledTime => (float)ut;
	public static float unscaledDeltaTime => udt;
	public static float realtimeSinceStartup => (float)ut;
	public static int frameCount { get; internal set; }
	internal static void Reset() { t = ft = ut = 0; dt = udt = 0; inFixed = false; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
}

public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

public static class Input {
	internal static Vector3 mouse;
	internal static bool down, wasDown;
	internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), was = new HashSet<KeyCode>();
	public static Vector3 mousePosition => mouse;
	public static bool GetMouseButton(int b) => b == 0 && down;
	public static bool GetMouseButtonDown(int b) => b == 0 && down && !wasDown;
	public static bool GetMouseButtonUp(int b) => b == 0 && !down && wasDown;
	public static bool GetKey(KeyCode k) => keys.Contains(k);
	public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !was.Contains(k);
	public static bool GetKeyUp(KeyCode k) => !keys.Contains(k) && was.Contains(k);
	public static int touchCount => 0;
	internal static void EndFrame() { wasDown = down; was.Clear(); was.UnionWith(keys); }
	internal static void Reset() { mouse = Vector3.zero; down = wasDown = false; keys.Clear(); was.Clear(); }
}

public static class Screen {
	public static int width { get; private set; } = 1280;
	public static int height { get; private set; } = 720;
	public static float dpi => 160;
	public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
}


public static class Application {
	public static void LoadLevel(string name) => EngineHost.LoadScene(name);
	public static string loadedLevelName => EngineHost.loadedScene;
	public static string persistentDataPath => EngineHost.persistentDataPath;
	public static bool isEditor => false;
	public static int targetFrameRate { get; set; } = -1;
	public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
}

public static class Debug {
	public static void Log(object m) => Console.Out.WriteLine(m ?? "Null");
	public static void LogWarning(object m) => Console.Out.WriteLine("WARNING: " + m);
	public static void LogError(object m) => Console.Out.WriteLine("ERROR: " + m);
	public static void LogErrorFormat(string f, params object[] a) => LogError(string.Format(f, a));
	public static void LogException(Exception e) => LogError(e);
	public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) {}
	public static void DrawRay(Vector3 a, Vector3 d, Color c = default, float t = 0) {}
}

public static class Random {
	static System.Random r = new System.Random();
	static int s;
	public static void InitState(int seed) { s = seed; r = new System.Random(seed); }
	public static int seed { get => s; set => InitState(value); }
	public static float value => (float)r.NextDouble();
	public static float Range(float a, float b) => a + (b - a) * (float)r.NextDouble();
	public static int Range(int a, int b) => b <= a ? a : r.Next(a, b);
	public static Vector2 insideUnitCircle { get { float a = Range(0, 2 * Mathf.PI), d = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * d, Mathf.Sin(a) * d); } }
	public static Vector3 insideUnitSphere { get { float z = Range(-1f, 1f), a = Range(0, 2 * Mathf.PI), q = Mathf.Sqrt(1 - z * z); return new Vector3(q * Mathf.Cos(a), q * Mathf.Sin(a), z) * Mathf.Pow(value, 1 / 3f); } }
}

public static class Resources {
	internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
	public static Object Load(string name) => Load(name, typeof(Object));
	public static T Load<T>(string name) where T : Object => Load(name, typeof(T)) as T;
	public static Object Load(string name, Type t) {
		if (EngineHost.prefabs.TryGetValue(name, out var g) && g) return typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : g;
		if (cache.TryGetValue(name, out var o) && o && t.IsInstanceOfType(o)) return o;
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
		if (File.Exists(path)) {
			var st = t.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(t) ? TypeNamed(Path.GetFileName(name)) : t;
			if (st != null) {
				using var doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
				var e = doc.RootElement.Clone();
				o = EngineHost.NewAsset(st, x => Fill(x, e));
			}
		} else if (typeof(Texture).IsAssignableFrom(t)) o = new Texture2D(1, 1);
		else return null;
		if (o is null) return null;
		o._name = Path.GetFileName(name);
		return cache[name] = o;
	}
	static Type TypeNamed(string n) {
		foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			if (Array.Exists(a.GetReferencedAssemblies(), r => r.Name == "UnityEngine"))
				foreach (var x in a.GetTypes()) if (x.Name == n && typeof(ScriptableObject).IsAssignableFrom(x)) return x;
		return null;
	}
	static void Fill(object o, JsonElement e) {
		foreach (var f in EngineHost.Fields(o.GetType()))
			if (e.TryGetProperty(f.Name, out var v)) f.SetValue(o, Read(v, f.FieldType));
	}
	static object Read(JsonElement e, Type t) {
		if (e.ValueKind == JsonValueKind.Null) return null;
		if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
		if (t == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
		if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
		if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
		if (typeof(Object).IsAssignableFrom(t)) return Load(e.GetString(), t);
		if (t.IsArray) {
			var a = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
			int i = 0;
			foreach (var x in e.EnumerateArray()) a.SetValue(Read(x, t.GetElementType()), i++);
			return a;
		}
		if (t.IsGenericType) {
			var l = (IList)Activator.CreateInstance(t);
			foreach (var x in e.EnumerateArray()) l.Add(Read(x, t.GetGenericArguments()[0]));
			return l;
		}
		var o = Activator.CreateInstance(t, true);
		Fill(o, e);
		return o;
	}
}
}
