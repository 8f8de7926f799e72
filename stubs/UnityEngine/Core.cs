// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, messages, coroutines and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute {}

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
	public static T Instantiate<T>(T o) where T : Object => (T)EngineHost.Clone(o);
	public static void Destroy(Object o) => EngineHost.Destroy(o);
	/// <summary>
	/// Unity warns and does nothing for an object that is not a root, but this stub marks the
	/// object's root as kept.
	/// </summary>
	public static void DontDestroyOnLoad(Object o) { var g = o as GameObject ?? (o as Component)?.go; if (g) g.transform.root.go.keep = true; }
	public static T FindObjectOfType<T>() where T : Object {
		foreach (var g in EngineHost.objects)
			if (!g.dead && g.activeInHierarchy) {
				if (g is T x) return x;
				foreach (var c in g.comps) if (c is T y && !c.dead) return y;
			}
		return null;
	}
}

public sealed class GameObject : Object {
	internal List<Component> comps = new List<Component>();
	internal bool self = true, prefab, keep, gone;
	public Transform transform { get; }
	public string tag { get; set; } = "Untagged";
	public GameObject(string name) {
		_name = name;
		transform = new Transform();
		EngineHost.objects.Add(this);
		EngineHost.Add(this, transform);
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
	public T AddComponent<T>() where T : Component { var c = (T)Activator.CreateInstance(typeof(T), true); EngineHost.Add(this, c); return c; }
	public T GetComponent<T>() { foreach (var c in comps) if (c is T x && !c.dead) return x; return default; }
	public static GameObject Find(string name) {
		// Only whole names match here, unlike Unity's GameObject.Find, which also takes a path
		// with '/' and walks the hierarchy.
		foreach (var g in EngineHost.objects) if (!g.gone && g._name == name && g.activeInHierarchy) return g;
		return null;
	}
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public string tag { get => go.tag; set => go.tag = value; }
	public T GetComponent<T>() => go.GetComponent<T>();
	public T GetComponentInChildren<T>() => InChildren<T>(transform);
	static T InChildren<T>(Transform t) {
		if (!t.go.activeInHierarchy) return default;
		foreach (var c in t.go.comps) if (c is T x && !c.dead) return x;
		foreach (var k in t.kids) { var x = InChildren<T>(k); if (x != null) return x; }
		return default;
	}
	/// <summary>
	/// Unlike Unity, which by default returns only components on active objects, this search
	/// ignores whether objects are active.
	/// </summary>
	public T GetComponentInParent<T>() {
		for (var t = transform; t != null; t = t.p) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
		return default;
	}
	public void SendMessage(string m, object arg) { if (!EngineHost.Message(go, m, arg)) Debug.LogError("SendMessage " + m + " has no receiver!"); }
}

/// <summary>
/// This stub has no enabled flag, so a behaviour is on only while its object is active in the
/// hierarchy, unlike Unity, where each component can be disabled on its own.
/// </summary>
public class MonoBehaviour : Component {
	internal bool awoken, on, started;
	internal EngineHost.Msgs msgs;
	public Coroutine StartCoroutine(IEnumerator r) => EngineHost.StartRoutine(this, r);
	public void StopAllCoroutines() => EngineHost.StopRoutines(this);
}

/// <summary>
/// Empty in this stub; Unity's ScriptableObject also has CreateInstance, which is absent here.
/// </summary>
public class ScriptableObject : Object {}

public class Transform : Component, IEnumerable {
	internal Transform p;
	internal List<Transform> kids = new List<Transform>();
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	public Vector3 localPosition { get => lp; set => lp = value; }
	public Quaternion localRotation { get => lr; set => lr = Quaternion.Normalize(value); }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 position { get => p is null ? lp : p.TransformPoint(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
	public Quaternion rotation { get => p is null ? lr : p.rotation * lr; set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
	public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
	public Transform parent { get => p; set => SetParent(value, true); }
	public Transform root { get { var t = this; while (t.p is object) t = t.p; return t; } }
	public int childCount => kids.Count;
	public Transform GetChild(int i) => kids[i];
	public IEnumerator GetEnumerator() => new List<Transform>(kids).GetEnumerator();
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
}

public sealed class Coroutine {
	internal MonoBehaviour owner;
	internal IEnumerator e;
	internal object w;
	internal int stamp;
	internal double until;
	internal bool done;
}
public sealed class WaitForSeconds { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForFixedUpdate {}

public static partial class EngineHost {
	internal static int ids, building, fixedPhase;
	internal static List<GameObject> objects = new List<GameObject>();
	internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	static List<MonoBehaviour> starts = new List<MonoBehaviour>(), spare = new List<MonoBehaviour>();
	internal static List<Coroutine> routines = new List<Coroutine>();
	static List<Object> doomed = new List<Object>();
	static List<MonoBehaviour> deferred = new List<MonoBehaviour>();
	internal static List<Rigidbody> bodies = new List<Rigidbody>();
	internal static List<Collider> colliders = new List<Collider>();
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
		} catch (Exception e) { Debug.LogError(e.InnerException ?? e); }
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
		if (c is Rigidbody r) bodies.Add(r);
		if (c is Collider k) colliders.Add(k);
		if (c is MonoBehaviour b) {
			b.msgs = MsgsOf(b.GetType());
			behaviours.Add(b);
			if (building > 0) deferred.Add(b);
			else if (g.activeInHierarchy) Activate(b);
		}
	}
	internal static void EndBuild() {
		if (--building > 0) return;
		var l = deferred;
		deferred = new List<MonoBehaviour>();
		foreach (var b in l) if (!b.dead && b.go.activeInHierarchy) Activate(b);
	}
	static void Activate(MonoBehaviour b) {
		if (!b.awoken) { b.awoken = true; Call(b, b.msgs.awake); }
		if (!b.on && !b.dead && b.go.activeInHierarchy) {
			b.on = true;
			Call(b, b.msgs.onEnable);
			if (!b.started) starts.Add(b);
		}
	}
	static void Deactivate(MonoBehaviour b) {
		if (b.on) { b.on = false; Call(b, b.msgs.onDisable); }
		StopRoutines(b);
	}
	internal static void StopRoutines(MonoBehaviour b) {
		foreach (var c in routines) if (c.owner == b) c.done = true;
	}
	internal static void Changed(GameObject g, bool was) {
		bool now = g.activeInHierarchy;
		if (now != was) Walk(g.transform, now);
	}
	static void Walk(Transform t, bool on) {
		var cs = t.go.comps;
		for (int i = 0; i < cs.Count; i++)
			if (cs[i] is MonoBehaviour b) {
				if (!on) Deactivate(b);
				else if (building == 0 || b.awoken) Activate(b);
			}
		for (int i = 0; i < t.kids.Count; i++) if (t.kids[i].go.self) Walk(t.kids[i], on);
	}
	static void RunStarts() {
		if (starts.Count == 0) return;
		var l = starts;
		starts = spare;
		foreach (var b in l) if (!b.started && b.on) { b.started = true; Call(b, b.msgs.start); }
		l.Clear();
		spare = l;
	}
	static void Each(int k) {
		int n = behaviours.Count;
		for (int i = 0; i < n; i++) {
			var b = behaviours[i];
			if (!b.on || !b.started) continue;
			Call(b, k == 0 ? b.msgs.fixedUpdate : k == 1 ? b.msgs.update : b.msgs.lateUpdate);
		}
	}

	internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator r) {
		if (!b.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!"); return null; }
		var c = new Coroutine { owner = b, e = r };
		routines.Add(c);
		Step(c);
		return c;
	}
	static void Step(Coroutine c) {
		bool more;
		try { more = c.e.MoveNext(); } catch (Exception x) { Debug.LogError(x); c.done = true; return; }
		if (!more) c.done = true;
		if (c.done) return;
		var y = c.w = c.e.Current;
		c.stamp = y is WaitForFixedUpdate ? fixedPhase : Time.frameCount;
		if (y is WaitForSeconds s) c.until = Time.t + s.s;
	}
	// k: 0 after a fixed step, 1 after Update.
	static void Resume(int k) {
		int n = routines.Count;
		for (int i = 0; i < n; i++) {
			var c = routines[i];
			if (c.done) continue;
			bool go = c.w switch {
				WaitForFixedUpdate _ => k == 0 && c.stamp < fixedPhase,
				WaitForSeconds _ => k == 1 && c.stamp < Time.frameCount && Time.t >= c.until - 1e-5,
				_ => k == 1 && c.stamp < Time.frameCount
			};
			if (go) Step(c);
		}
	}

	internal static void Destroy(Object o) {
		if (o is null || o.dead) return;
		if (o is GameObject g) g.gone = true;
		doomed.Add(o);
	}
	internal static void Kill(Object o) {
		if (o is null || o.dead) return;
		killed = true;
		if (o is GameObject g) {
			g.transform.p?.kids.Remove(g.transform);
			KillTree(g.transform);
		} else if (o is Component c) {
			if (c is MonoBehaviour b) { Deactivate(b); if (b.awoken) Call(b, b.msgs.onDestroy); }
			c.go.comps.Remove(c);
			c.dead = true;
		} else o.dead = true;
	}
	static void KillTree(Transform t) {
		var g = t.go;
		g.gone = true;
		foreach (var c in g.comps) if (c is MonoBehaviour b) { Deactivate(b); if (b.awoken) Call(b, b.msgs.onDestroy); }
		foreach (var k in t.kids.ToArray()) KillTree(k);
		foreach (var c in g.comps) c.dead = true;
		g.dead = true;
		g.self = false;
	}
	static void EndFrameDestroy() {
		for (int i = 0; i < doomed.Count; i++) Kill(doomed[i]);
		doomed.Clear();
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
	}

	internal static Object Clone(Object o) {
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var src = o as GameObject ?? ((Component)o).go;
		var pairs = new List<(Component, Component)>();
		building++;
		var g = CloneTree(src, map, pairs);
		foreach (var (a, b) in pairs) Copy(a, b, map);
		g._name += "(Clone)";
		g.transform.lp = src.transform.position;
		g.transform.lr = src.transform.rotation;
		EndBuild();
		return (Object)map[o];
	}
	static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs) {
		var g = new GameObject(s._name) { self = s.self, tag = s.tag };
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
		// A null field stays null in a clone here, whereas Unity's serializer does not keep null
		// for a custom serializable class and fills in a new instance.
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
	// Serialized fields as Unity picks them: public, not [NonSerialized], of a serializable type;
	// engine classes keep all their fields but [NonSerialized] ones.
	internal static FieldInfo[] Fields(Type t) {
		if (fieldCache.TryGetValue(t, out var r)) return r;
		var l = new List<FieldInfo>();
		// Unity also serializes private fields marked [SerializeField], but this stub copies only
		// the public fields of game types, so such private values are not carried into a clone.
		for (var b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(Component) && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject); b = b.BaseType)
			foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsNotSerialized && !f.IsInitOnly && (b.Assembly == engine || f.IsPublic) && Serializable(f.FieldType, true)) l.Add(f);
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
