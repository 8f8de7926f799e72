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
	const float frameTime = 0.02f;
	public static string loadedScene { get; private set; }
	public static string persistentDataPath {
		get => dataPath ??= Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "persistent");
		set => dataPath = value;
	}

	public static void Reset() {
		building = 0;
		foreach (var g in objects.ToArray()) if (g.transform.p is null) Kill(g);
		foreach (var g in objects) { g.dead = true; foreach (var c in g.comps) c.dead = true; }
		objects.Clear(); behaviours.Clear(); starts.Clear(); routines.Clear(); doomed.Clear(); deferred.Clear();
		bodies.Clear(); colliders.Clear(); Physics.touching.Clear();
		scenes.Clear(); prefabs.Clear(); Resources.cache.Clear();
		pendingScene = loadedScene = null;
		inFrame = false;
		acc = 0;
		Time.Reset();
		Input.Reset();
		Random.InitState(Environment.TickCount);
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
		Time.ut += frameTime;
		Time.dt = frameTime * Time.timeScale;
		Time.t += Time.dt;
		RunStarts();
		acc += Time.dt;
		float f = Time.fixedDeltaTime;
		while (acc >= f - 1e-6) {
			acc -= f;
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
			if (!g.gone && g._name == objectName && !g.transform.root.go.prefab) { Message(g, message, arg); return; }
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
	internal static double t, ut;
	internal static float dt;
	internal static bool inFixed;
	public static float deltaTime => inFixed ? fixedDeltaTime : dt;
	/// <summary>
	/// The fixed step is a constant 0.02 seconds here, unlike Unity, where Time.fixedDeltaTime can
	/// be set.
	/// </summary>
	public static float fixedDeltaTime => 0.02f;
	public static float timeScale { get; set; } = 1;
	public static float unscaledTime => (float)ut;
	public static float unscaledDeltaTime => 0.02f;
	public static int frameCount { get; internal set; }
	internal static void Reset() { t = ut = 0; dt = 0; inFixed = false; frameCount = 0; timeScale = 1; }
}

public enum KeyCode { Escape = 27 }

public static class Input {
	internal static Vector3 mouse;
	internal static bool down;
	internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), was = new HashSet<KeyCode>();
	public static Vector3 mousePosition => mouse;
	/// <summary>
	/// Only button 0 is ever reported as pressed here, while Unity also reports buttons 1 and 2.
	/// </summary>
	public static bool GetMouseButton(int b) => b == 0 && down;
	public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !was.Contains(k);
	internal static void EndFrame() { was.Clear(); was.UnionWith(keys); }
	internal static void Reset() { mouse = Vector3.zero; down = false; keys.Clear(); was.Clear(); }
}

public static class Screen {
	/// <summary>
	/// Screen size and dpi are fixed at 1280 by 720 and 160 here, unlike Unity, which reports the
	/// real display.
	/// </summary>
	public static int width => 1280;
	public static int height => 720;
	public static float dpi => 160;
}

public static class Application {
	public static void LoadLevel(string name) => EngineHost.LoadScene(name);
	public static string persistentDataPath => EngineHost.persistentDataPath;
}

public static class Debug {
	public static void Log(object m) => Console.Out.WriteLine(m ?? "Null");
	public static void LogError(object m) => Console.Out.WriteLine("ERROR: " + m);
}

public static class Random {
	static System.Random r = new System.Random();
	public static void InitState(int seed) => r = new System.Random(seed);
	/// <summary>
	/// Here value and the float Range never reach their upper bound, because NextDouble stays below
	/// 1, while Unity includes the maximum in both.
	/// </summary>
	public static float value => (float)r.NextDouble();
	public static float Range(float a, float b) => a + (b - a) * (float)r.NextDouble();
	public static int Range(int a, int b) => b <= a ? a : r.Next(a, b);
}

public static class Resources {
	internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
	public static T Load<T>(string name) where T : Object => Load(name, typeof(T)) as T;
	public static Object Load(string name, Type t) {
		if (EngineHost.prefabs.TryGetValue(name, out var g) && g) return g;
		if (cache.TryGetValue(name, out var o) && o && t.IsInstanceOfType(o)) return o;
		// Assets come from JSON files in a Resources folder beside the program. If a name has no
		// file and a texture type is asked for, this gives a blank 1x1 Texture2D, unlike Unity,
		// which returns null for a missing asset.
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
		if (File.Exists(path)) {
			using var doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			o = (Object)Activator.CreateInstance(t, true);
			Fill(o, doc.RootElement);
			EngineHost.Call(o, EngineHost.Method(t, "Awake"));
			EngineHost.Call(o, EngineHost.Method(t, "OnEnable"));
		} else if (typeof(Texture).IsAssignableFrom(t)) o = new Texture2D(1, 1);
		else return null;
		o._name = Path.GetFileName(name);
		return cache[name] = o;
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
