// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, messages, coroutines and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public enum Space { World, Self }
[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}
[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute {}
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) {} public RequireComponent(Type t, Type u) {} }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) {} }
[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) {} }
[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) {} }
[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() {} public TextAreaAttribute(int a, int b) {} }

public class Object {
	internal bool dead;
	internal string _name;
	internal readonly int id = ++EngineHost.ids;
	public string name { get => this is Component c ? c.go._name : _name; set { if (this is Component c) c.go._name = value; else _name = value; } }
	public override string ToString() => name + " (" + GetType().FullName + ")";
	public static bool operator ==(Object a, Object b) {
		bool an = a is null || a.dead, bn = b is null || b.dead;
		return an || bn ? an && bn : ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => !(o is null) && !o.dead;
	public override bool Equals(object o) => o is Object x ? this == x : o is null && dead;
	public override int GetHashCode() => id;
	public static Object Instantiate(Object o) => EngineHost.Clone(o, null, false, default, default);
	public static Object Instantiate(Object o, Vector3 p, Quaternion r) => EngineHost.Clone(o, null, true, p, r);
	public static Object Instantiate(Object o, Transform parent) => EngineHost.Clone(o, parent, false, default, default);
	public static T Instantiate<T>(T o) where T : Object => (T)Instantiate((Object)o);
	public static T Instantiate<T>(T o, Vector3 p, Quaternion r) where T : Object => (T)Instantiate((Object)o, p, r);
	public static T Instantiate<T>(T o, Transform parent) where T : Object => (T)Instantiate((Object)o, parent);
	public static void Destroy(Object o, float t = 0) => EngineHost.Destroy(o, t);
	public static void DestroyImmediate(Object o) => EngineHost.Kill(o);
	public static void DontDestroyOnLoad(Object o) { var g = o as GameObject ?? (o as Component)?.go; if (g) g.transform.root.go.keep = true; }
	public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType(typeof(T)); return a.Length > 0 ? (T)a[0] : null; }
	public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), x => (T)x);
	public static Object[] FindObjectsOfType(Type t) {
		var l = new List<Object>();
		foreach (var g in EngineHost.objects)
			if (!g.dead && g.activeInHierarchy) {
				if (t.IsInstanceOfType(g)) l.Add(g);
				foreach (var c in g.comps) if (t.IsInstanceOfType(c) && !c.dead) l.Add(c);
			}
		return l.ToArray();
	}
}

public sealed class GameObject : Object {
	internal List<Component> comps = new List<Component>();
	internal bool self = true, prefab, keep, gone;
	public Transform transform { get; }
	public string tag { get; set; } = "Untagged";
	public int layer;
	public GameObject() : this("New Game Object") {}
	public GameObject(string name, params Type[] types) {
		_name = name;
		transform = new Transform();
		EngineHost.objects.Add(this);
		EngineHost.Add(this, transform);
		foreach (var t in types) AddComponent(t);
	}
	public GameObject gameObject => this;
	public bool activeSelf => self;
	public bool activeInHierarchy { get {
		for (var t = transform; ; t = t.p) {
			if (!t.go.self) return false;
			if (t.p is null) return !t.go.prefab && !t.go.dead;
		}
	} }
	public void SetActive(bool v) {
		if (self == v) return;
		bool was = activeInHierarchy;
		self = v;
		EngineHost.Changed(this, was);
	}
	public bool CompareTag(string t) => tag == t;
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type t) { var c = (Component)Activator.CreateInstance(t, true); EngineHost.Add(this, c); return c; }
	public T GetComponent<T>() { foreach (var c in comps) if (c is T x && !c.dead) return x; return default; }
	public Component GetComponent(Type t) { foreach (var c in comps) if (t.IsInstanceOfType(c) && !c.dead) return c; return null; }
	public T GetComponentInChildren<T>(bool inactive = false) { var a = GetComponentsInChildren<T>(inactive); return a.Length > 0 ? a[0] : default; }
	public T[] GetComponentsInChildren<T>(bool inactive = false) { var l = new List<T>(); Collect(transform, l, inactive); return l.ToArray(); }
	static void Collect<T>(Transform t, List<T> l, bool inactive) {
		if (!inactive && !t.go.activeInHierarchy) return;
		foreach (var c in t.go.comps) if (c is T x && !c.dead) l.Add(x);
		foreach (var k in t.kids) Collect(k, l, inactive);
	}
	public T GetComponentInParent<T>() {
		for (var t = transform; t != null; t = t.p) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
		return default;
	}
	public static GameObject Find(string name) {
		int s = name.IndexOf('/');
		if (s == 0) { name = name.Substring(1); s = name.IndexOf('/'); }
		string first = s < 0 ? name : name.Substring(0, s);
		foreach (var g in EngineHost.objects)
			if (!g.gone && g._name == first && g.activeInHierarchy) {
				if (s < 0) return g;
				var t = g.transform.Find(name.Substring(s + 1));
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
		return null;
	}
	public static GameObject FindWithTag(string tag) {
		foreach (var g in EngineHost.objects) if (!g.gone && g.tag == tag && g.activeInHierarchy) return g;
		return null;
	}
	public void SendMessage(string m, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) {
		if (!EngineHost.Message(this, m, arg) && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
	}
	public void SendMessage(string m, SendMessageOptions o) => SendMessage(m, null, o);
	public void BroadcastMessage(string m, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) {
		if (!Broadcast(transform, m, arg) && o == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + m + " has no receiver!");
	}
	public void BroadcastMessage(string m, SendMessageOptions o) => BroadcastMessage(m, null, o);
	static bool Broadcast(Transform t, string m, object arg) {
		bool r = t.go.activeInHierarchy && EngineHost.Message(t.go, m, arg);
		for (int i = 0; i < t.kids.Count; i++) r |= Broadcast(t.kids[i], m, arg);
		return r;
	}
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public string tag { get => go.tag; set => go.tag = value; }
	public bool CompareTag(string t) => go.tag == t;
	public T GetComponent<T>() => go.GetComponent<T>();
	public Component GetComponent(Type t) => go.GetComponent(t);
	public T GetComponentInChildren<T>(bool inactive = false) => go.GetComponentInChildren<T>(inactive);
	public T[] GetComponentsInChildren<T>(bool inactive = false) => go.GetComponentsInChildren<T>(inactive);
	public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	public void SendMessage(string m, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.SendMessage(m, arg, o);
	public void SendMessage(string m, SendMessageOptions o) => go.SendMessage(m, null, o);
	public void BroadcastMessage(string m, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(m, arg, o);
}

public class Behaviour : Component {
	internal bool en = true;
	public bool enabled { get => en; set { if (en != value) { en = value; if (this is MonoBehaviour b) EngineHost.EnabledChanged(b); } } }
	public bool isActiveAndEnabled => en && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, on, started;
	internal EngineHost.Msgs msgs;
	public Coroutine StartCoroutine(IEnumerator r) => EngineHost.StartRoutine(this, r, null);
	public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
	public void StopCoroutine(IEnumerator r) { foreach (var c in EngineHost.routines) if (c.root == r) c.done = true; }
	public void StopAllCoroutines() => EngineHost.StopRoutines(this, false);
	public void Invoke(string m, float t) => EngineHost.StartRoutine(this, Later(m, t), m);
	public void CancelInvoke() => EngineHost.StopRoutines(this, true);
	public void CancelInvoke(string m) { foreach (var c in EngineHost.routines) if (c.owner == this && c.inv == m) c.done = true; }
	IEnumerator Later(string m, float t) {
		yield return new WaitForSeconds(t);
		EngineHost.Message(go, m, null, this);
	}
	public static void print(object m) => Debug.Log(m);
}

public class ScriptableObject : Object {
	public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	public static ScriptableObject CreateInstance(Type t) => EngineHost.NewAsset(t, null);
}

public class Transform : Component, IEnumerable {
	internal Transform p;
	internal List<Transform> kids = new List<Transform>();
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	public Vector3 localPosition { get => lp; set => lp = value; }
	public Quaternion localRotation { get => lr; set => lr = Quaternion.Normalize(value); }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
	public Vector3 position { get => p is null ? lp : p.TransformPoint(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
	public Quaternion rotation { get => p is null ? lr : p.rotation * lr; set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
	public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up => rotation * Vector3.up;
	public Transform parent { get => p; set => SetParent(value); }
	public Transform root { get { var t = this; while (t.p is object) t = t.p; return t; } }
	public int childCount => kids.Count;
	public Transform GetChild(int i) => kids[i];
	public IEnumerator GetEnumerator() => new List<Transform>(kids).GetEnumerator();
	public void SetParent(Transform np) => SetParent(np, true);
	public void SetParent(Transform np, bool stay) {
		if (ReferenceEquals(np, p)) return;
		bool was = go.activeInHierarchy;
		Vector3 wp = position, ws = lossyScale;
		Quaternion wr = rotation;
		p?.kids.Remove(this);
		p = np;
		np?.kids.Add(this);
		if (stay) {
			position = wp; rotation = wr;
			ls = np is null ? ws : new Vector3(ws.x / np.lossyScale.x, ws.y / np.lossyScale.y, ws.z / np.lossyScale.z);
		}
		EngineHost.Changed(go, was);
	}
	public Transform Find(string n) {
		Transform t = this;
		foreach (var s in n.Split('/')) {
			Transform f = null;
			foreach (var k in t.kids) if (k.go._name == s) { f = k; break; }
			if (f is null) return null;
			t = f;
		}
		return t;
	}
	public Vector3 TransformPoint(Vector3 v) { v = lp + lr * Vector3.Scale(ls, v); return p is null ? v : p.TransformPoint(v); }
	public Vector3 InverseTransformPoint(Vector3 v) {
		if (p is object) v = p.InverseTransformPoint(v);
		v = Quaternion.Inverse(lr) * (v - lp);
		return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
	}
	public Vector3 TransformDirection(Vector3 d) => rotation * d;
	public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
	public void Translate(Vector3 t, Space s = Space.Self) => position += s == Space.Self ? TransformDirection(t) : t;
	public void Translate(float x, float y, float z, Space s = Space.Self) => Translate(new Vector3(x, y, z), s);
	public void Rotate(Vector3 e, Space s = Space.Self) => Rotate(Quaternion.Euler(e), s);
	public void Rotate(float x, float y, float z, Space s = Space.Self) => Rotate(Quaternion.Euler(x, y, z), s);
	void Rotate(Quaternion q, Space s) { if (s == Space.Self) localRotation = lr * q; else rotation = q * rotation; }
	public void LookAt(Transform t) => LookAt(t.position, Vector3.up);
	public void LookAt(Transform t, Vector3 up) => LookAt(t.position, up);
	public void LookAt(Vector3 w) => LookAt(w, Vector3.up);
	public void LookAt(Vector3 w, Vector3 up) { if (w != position) rotation = Quaternion.LookRotation(w - position, up); }
}

public class YieldInstruction {}
public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal Stack<IEnumerator> st = new Stack<IEnumerator>();
	internal IEnumerator root;
	internal object w;
	internal int stamp;
	internal double until;
	internal bool done;
	internal string inv;
}
public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForSecondsRealtime : YieldInstruction { internal float s; public WaitForSecondsRealtime(float seconds) { s = seconds; } }
public sealed class WaitForFixedUpdate : YieldInstruction {}
public sealed class WaitForEndOfFrame : YieldInstruction {}

public static partial class EngineHost {
	internal static int ids, building, fixedPhase;
	internal static List<GameObject> objects = new List<GameObject>();
	internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	static List<MonoBehaviour> starts = new List<MonoBehaviour>(), spare = new List<MonoBehaviour>();
	internal static List<Coroutine> routines = new List<Coroutine>();
	static List<(Object o, double t)> doomed = new List<(Object, double)>();
	static List<Component> deferred = new List<Component>();
	internal static List<Rigidbody> bodies = new List<Rigidbody>();
	internal static List<Collider> colliders = new List<Collider>();
	internal static List<Camera> cameras = new List<Camera>();
	static bool killed;

	internal sealed class Msgs { internal MethodInfo awake, start, update, fixedUpdate, lateUpdate, onEnable, onDisable, onDestroy; }
	static readonly Dictionary<Type, Msgs> msgCache = new Dictionary<Type, Msgs>();
	static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
	static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

	internal static MethodInfo Method(Type t, string n) {
		if (methods.TryGetValue((t, n), out var m)) return m;
		for (var b = t; b != null && m == null && b != typeof(MonoBehaviour); b = b.BaseType)
			foreach (var x in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (x.Name == n && x.GetParameters().Length <= 1) { m = x; break; }
		return methods[(t, n)] = m;
	}
	static Msgs MsgsOf(Type t) {
		if (!msgCache.TryGetValue(t, out var m))
			msgCache[t] = m = new Msgs { awake = Method(t, "Awake"), start = Method(t, "Start"), update = Method(t, "Update"), fixedUpdate = Method(t, "FixedUpdate"),
				lateUpdate = Method(t, "LateUpdate"), onEnable = Method(t, "OnEnable"), onDisable = Method(t, "OnDisable"), onDestroy = Method(t, "OnDestroy") };
		return m;
	}
	internal static void Call(object o, MethodInfo m, object arg = null) {
		if (m == null) return;
		try {
			var r = m.Invoke(o, m.GetParameters().Length == 0 ? null : new[] { arg });
			if (r is IEnumerator e && o is MonoBehaviour b) b.StartCoroutine(e);
		} catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
	}
	static void Call0(MonoBehaviour b, MethodInfo m) {
		if (m == null) return;
		try {
			var r = m.Invoke(b, null);
			if (r is IEnumerator e) b.StartCoroutine(e);
		} catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
	}
	// Calls m on every MonoBehaviour of g (or only on `only`); true when some receiver had it.
	internal static bool Message(GameObject g, string m, object arg, MonoBehaviour only = null) {
		bool any = false;
		for (int i = 0; i < g.comps.Count; i++)
			if (g.comps[i] is MonoBehaviour b && !b.dead && (only is null || b == only)) {
				var mi = Method(b.GetType(), m);
				if (mi != null) { any = true; Call(b, mi, arg); }
			}
		return any;
	}

	internal static void Add(GameObject g, Component c) {
		c.go = g;
		g.comps.Add(c);
		switch (c) {
			case MonoBehaviour b: b.msgs = MsgsOf(b.GetType()); behaviours.Add(b); break;
			case Rigidbody r: bodies.Add(r); break;
			case Collider k: colliders.Add(k); break;
			case Camera k: cameras.Add(k); break;
		}
		if (building > 0) deferred.Add(c);
		else if (c is MonoBehaviour m && g.activeInHierarchy) Activate(m);
	}
	internal static void EndBuild() {
		if (--building > 0) return;
		var l = deferred;
		deferred = new List<Component>();
		foreach (var c in l) if (c is MonoBehaviour b && !b.dead && b.go.activeInHierarchy) Activate(b);
	}
	static void Activate(MonoBehaviour b) {
		if (!b.awoken) { b.awoken = true; Call0(b, b.msgs.awake); }
		if (b.en && !b.on && !b.dead && b.go.activeInHierarchy) {
			b.on = true;
			Call0(b, b.msgs.onEnable);
			if (!b.started) starts.Add(b);
		}
	}
	static void Deactivate(MonoBehaviour b, bool stop) {
		if (b.on) { b.on = false; Call0(b, b.msgs.onDisable); }
		if (stop) StopRoutines(b, null);
	}
	internal static void StopRoutines(MonoBehaviour b, bool? invokes) {
		foreach (var c in routines) if (c.owner == b && (invokes is null || invokes == (c.inv != null))) c.done = true;
	}
	internal static void EnabledChanged(MonoBehaviour b) {
		if (!b.en) Deactivate(b, false);
		else if (b.go.activeInHierarchy && (building == 0 || b.awoken)) Activate(b);
	}
	internal static void Changed(GameObject g, bool was) {
		bool now = g.activeInHierarchy;
		if (now != was) Walk(g.transform, now);
	}
	static void Walk(Transform t, bool on) {
		var cs = t.go.comps;
		for (int i = 0; i < cs.Count; i++)
			if (cs[i] is MonoBehaviour b) {
				if (!on) Deactivate(b, true);
				else if (building == 0 || b.awoken) Activate(b);
			}
		for (int i = 0; i < t.kids.Count; i++) if (t.kids[i].go.self) Walk(t.kids[i], on);
	}
	static void RunStarts() {
		if (starts.Count == 0) return;
		var l = starts;
		starts = spare;
		foreach (var b in l) if (!b.started && b.on) { b.started = true; Call0(b, b.msgs.start); }
		l.Clear();
		spare = l;
	}
	static void Each(int k) {
		int n = behaviours.Count;
		for (int i = 0; i < n; i++) {
			var b = behaviours[i];
			if (!b.on || !b.started) continue;
			Call0(b, k == 0 ? b.msgs.fixedUpdate : k == 1 ? b.msgs.update : b.msgs.lateUpdate);
		}
	}

	internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator r, string inv) {
		if (!b.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!"); return null; }
		var c = new Coroutine { owner = b, root = r, inv = inv };
		c.st.Push(r);
		routines.Add(c);
		Step(c);
		return c;
	}
	static void Step(Coroutine c) {
		while (!c.done) {
			var e = c.st.Peek();
			bool more;
			try { more = e.MoveNext(); } catch (Exception x) { Debug.LogException(x); c.done = true; return; }
			if (c.done) return;
			if (!more) {
				c.st.Pop();
				if (c.st.Count > 0) continue;
				c.done = true;
				for (int i = 0; i < routines.Count; i++) if (routines[i].w == c && !routines[i].done) Step(routines[i]);
				return;
			}
			var y = e.Current;
			if (y is IEnumerator n) { c.st.Push(n); continue; }
			c.w = y;
			c.stamp = y is WaitForFixedUpdate ? fixedPhase : Time.frameCount;
			if (y is WaitForSeconds s) c.until = Time.t + s.s;
			if (y is WaitForSecondsRealtime u) c.until = Time.ut + u.s;
			return;
		}
	}
	// k: 0 after a fixed step, 1 after Update, 2 at the end of the frame.
	static void Resume(int k) {
		int n = routines.Count;
		for (int i = 0; i < n; i++) {
			var c = routines[i];
			if (c.done) continue;
			bool go = c.w switch {
				WaitForFixedUpdate _ => k == 0 && c.stamp < fixedPhase,
				WaitForEndOfFrame _ => k == 2,
				WaitForSeconds _ => k == 1 && c.stamp < Time.frameCount && Time.t >= c.until - 1e-5,
				WaitForSecondsRealtime _ => k == 1 && c.stamp < Time.frameCount && Time.ut >= c.until - 1e-5,
				Coroutine o => k == 1 && o.done,
				_ => k == 1 && c.stamp < Time.frameCount
			};
			if (go) Step(c);
		}
	}

	internal static void Destroy(Object o, float t) {
		if (o is null || o.dead) return;
		if (o is GameObject g && t <= 0) g.gone = true;
		doomed.Add((o, Time.t + t));
	}
	internal static void Kill(Object o) {
		if (o is null || o.dead) return;
		killed = true;
		if (o is GameObject g) {
			g.transform.p?.kids.Remove(g.transform);
			KillTree(g.transform);
		} else if (o is Component c) {
			if (c is MonoBehaviour b) { Deactivate(b, true); if (b.awoken) Call0(b, b.msgs.onDestroy); }
			c.go.comps.Remove(c);
			c.dead = true;
		} else o.dead = true;
	}
	static void KillTree(Transform t) {
		var g = t.go;
		g.gone = true;
		foreach (var c in g.comps) if (c is MonoBehaviour b) { Deactivate(b, true); if (b.awoken) Call0(b, b.msgs.onDestroy); }
		foreach (var k in t.kids.ToArray()) KillTree(k);
		foreach (var c in g.comps) c.dead = true;
		g.dead = true;
		g.self = false;
	}
	static void EndFrameDestroy() {
		for (int i = 0; i < doomed.Count; i++)
			if (doomed[i].t <= Time.t) { var o = doomed[i].o; doomed.RemoveAt(i--); Kill(o); }
		Compact();
	}
	static void Compact() {
		routines.RemoveAll(c => c.done);
		if (!killed) return;
		killed = false;
		objects.RemoveAll(x => x.dead);
		behaviours.RemoveAll(x => x.dead);
		bodies.RemoveAll(x => x.dead);
		colliders.RemoveAll(x => x.dead);
		cameras.RemoveAll(x => x.dead);
	}

	internal static ScriptableObject NewAsset(Type t, Action<object> fill) {
		var s = (ScriptableObject)Activator.CreateInstance(t, true);
		s._name = "";
		fill?.Invoke(s);
		Call(s, Method(t, "Awake"));
		Call(s, Method(t, "OnEnable"));
		return s;
	}

	internal static Object Clone(Object o, Transform parent, bool at, Vector3 pos, Quaternion rot) {
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		if (o is Material mt) return new Material(mt) { name = mt.name + "(Clone)" };
		if (!(o is GameObject) && !(o is Component)) {
			var s = (Object)Activator.CreateInstance(o.GetType(), true);
			Copy(o, s, map);
			s._name = o._name + "(Clone)";
			return s;
		}
		var src = o as GameObject ?? ((Component)o).go;
		var pairs = new List<(Component, Component)>();
		building++;
		var g = CloneTree(src, map, pairs);
		foreach (var (a, b) in pairs) {
			Copy(a, b, map);
			if (a is Behaviour x) ((Behaviour)b).en = x.en;
		}
		g._name += "(Clone)";
		var t = g.transform;
		if (parent is null) { t.lp = src.transform.position; t.lr = src.transform.rotation; }
		else { t.p = parent; parent.kids.Add(t); }
		if (at) { t.position = pos; t.rotation = rot; }
		EndBuild();
		return (Object)map[o];
	}
	static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs) {
		var g = new GameObject(s._name) { self = s.self, tag = s.tag, layer = s.layer };
		Transform st = s.transform, t = g.transform;
		map[s] = g;
		map[st] = t;
		t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
		for (int i = 1; i < s.comps.Count; i++) {
			var c = s.comps[i];
			var d = (Component)Activator.CreateInstance(c.GetType(), true);
			Add(g, d);
			map[c] = d;
			pairs.Add((c, d));
		}
		foreach (var k in st.kids) {
			var kt = CloneTree(k.go, map, pairs).transform;
			kt.p = t;
			t.kids.Add(kt);
		}
		return g;
	}
	static void Copy(object s, object d, Dictionary<object, object> map) {
		foreach (var f in Fields(s.GetType())) f.SetValue(d, Value(f.GetValue(s), map));
	}
	static object Value(object v, Dictionary<object, object> map) {
		if (v is null) return null;
		if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
		var t = v.GetType();
		if (t.IsValueType || v is string) return v;
		if (v is Array a) {
			var r = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) r.SetValue(Value(a.GetValue(i), map), i);
			return r;
		}
		if (v is IList l) {
			var r = (IList)Activator.CreateInstance(t);
			foreach (var x in l) r.Add(Value(x, map));
			return r;
		}
		var n = Activator.CreateInstance(t, true);
		Copy(v, n, map);
		return n;
	}
	static readonly Assembly engine = typeof(Object).Assembly;
	// Serialized fields as Unity picks them: public or [SerializeField], not [NonSerialized], of a serializable type;
	// engine classes keep all their fields but [NonSerialized] ones.
	internal static FieldInfo[] Fields(Type t) {
		if (fieldCache.TryGetValue(t, out var r)) return r;
		var l = new List<FieldInfo>();
		for (var b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour) && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject); b = b.BaseType)
			foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsNotSerialized && !f.IsInitOnly && (b.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true)) l.Add(f);
		return fieldCache[t] = l.ToArray();
	}
	static bool Serializable(Type t, bool outer) {
		if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
		if (t.IsArray) return outer && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
		if (t.IsGenericType) return outer && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0], false);
		return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
	}
}
}
