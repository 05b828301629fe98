// Stand-in for the Unity engine API (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, coroutines, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

/// <summary>
/// Objects here carry an id and a dead flag, and the == and bool operators treat a destroyed object
/// like null. A GameObject keeps its Transform first in its component list. Adding a MonoBehaviour,
/// toggling active state or enabled, and killing an object all go through Refresh or Kill, which
/// send Awake, OnEnable, OnDisable and OnDestroy. Destroy only queues the object with a due time in
/// EngineLoop. Instantiate builds the clone outside the scene, copies fields, and only then enters
/// the scene and refreshes, so clones get Awake after all their fields are set.
/// </summary>
public class Object
{
	static int s_ids;
	[NonSerialized] internal int m_id = ++s_ids;
	[NonSerialized] internal bool m_dead;

	public virtual string name { get; set; } = "";
	public int GetInstanceID() => m_id;

	static bool Alive(Object o) => o is not null && !o.m_dead;
	public static implicit operator bool(Object o) => Alive(o);
	public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
	public override int GetHashCode() => m_id;

	public static void Destroy(Object obj, float t = 0) { if (obj) EngineLoop.s_destroy.Add((obj, Time.Now + t)); }

	internal static void Kill(Object o)
	{
		if (!o) return;
		if (o is GameObject g) g.Kill();
		else if (o is not Transform) ((Component)o).Kill();
	}

	public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
	public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.Active<T>();

	public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

	// Clones a GameObject tree: component fields are copied as Unity serializes them
	// (values, Object references re-pointed into the clone, arrays/lists/[Serializable] classes copied);
	// other references (dictionaries, delegates, plain classes) and [NonSerialized] fields keep the fresh instance's values.
	static Object Clone(Object o, Vector3? pos, Quaternion? rot)
	{
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var src = o as GameObject ?? ((Component)o).gameObject;
		var g = CloneTree(src, map);
		foreach (var kv in map.ToArray())
			if (kv.Key is Component sc && sc is not Transform) CopyFields(sc, kv.Value, map);
		g.name = src.name + "(Clone)";
		g.transform.position = pos ?? src.transform.position;
		g.transform.rotation = rot ?? src.transform.rotation;
		g.EnterScene();
		g.Refresh();
		return (Object)map[o];
	}

	static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
	{
		var g = new GameObject(s.name, false) { tag = s.tag, layer = s.layer, m_active = s.m_active };
		map[s] = g;
		foreach (var c in s.comps)
		{
			var n = g.Add(c.GetType(), false);
			map[c] = n;
			if (c is Transform st) ((Transform)n).CopyLocal(st);
		}
		foreach (var k in s.transform.kids) CloneTree(k.gameObject, map).transform.SetParent(g.transform, false);
		return g;
	}

	static void CopyFields(object a, object b, Dictionary<object, object> map)
	{
		for (var t = a.GetType(); t != null; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsDefined(typeof(NonSerializedAttribute)) && Copy(f.GetValue(a), map, out var v)) f.SetValue(b, v);
	}

	static bool Copy(object v, Dictionary<object, object> map, out object r)
	{
		r = v;
		switch (v)
		{
			case null: case string: return true;
			case Delegate: return false;
			case Object o: if (map.TryGetValue(o, out var m)) r = m; return true;
			case Array a:
				var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { Copy(a.GetValue(i), map, out var e); n.SetValue(e, i); }
				r = n; return true;
			case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) { Copy(x, map, out var e); nl.Add(e); }
				r = nl; return true;
		}
		var t = v.GetType();
		if (t.IsPrimitive || t.IsEnum) return true;
		if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace?.StartsWith("System") == true) return t.IsValueType;
		r = RuntimeHelpers.GetUninitializedObject(t);
		CopyFields(v, r, map);
		return true;
	}
}

public sealed class GameObject : Object
{
	internal readonly List<Component> comps = new();
	internal bool inScene, m_active = true;
	public string tag = "Untagged";
	public int layer;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) : this(name, true) { }
	internal GameObject(string name, bool scene)
	{
		this.name = name;
		comps.Add(new Transform { m_go = this });
		inScene = scene;
		if (scene) EngineLoop.s_scene.Add(this);
	}

	public Transform transform => (Transform)comps[0];
	public bool activeSelf => m_active;
	public bool activeInHierarchy => m_active && (transform.m_parent is null || transform.m_parent.gameObject.activeInHierarchy);
	public void SetActive(bool value) { if (m_active != value) { m_active = value; Refresh(); } }
	public bool CompareTag(string t) => tag == t;

	internal void Refresh()
	{
		foreach (var c in comps.ToArray()) (c as MonoBehaviour)?.Refresh();
		foreach (var k in transform.kids.ToArray()) k.gameObject.Refresh();
	}

	internal void EnterScene()
	{
		inScene = true;
		EngineLoop.s_scene.Add(this);
		foreach (var k in transform.kids) k.gameObject.EnterScene();
	}

	internal void Kill()
	{
		foreach (var k in transform.kids.ToArray()) k.gameObject.Kill();
		foreach (var c in comps.ToArray()) if (c is not Transform) c.Kill();
		transform.m_parent?.kids.Remove(transform);
		transform.m_dead = m_dead = true;
		EngineLoop.s_scene.Remove(this);
	}

	public T AddComponent<T>() where T : Component => (T)Add(typeof(T), true);
	public Component AddComponent(Type t) => Add(t, true);
	internal Component Add(Type t, bool require)
	{
		foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
			if ((require || typeof(Transform).IsAssignableFrom(r.type)) && GetComponent(r.type) is null) Add(r.type, require);
		if (typeof(Transform).IsAssignableFrom(t))
		{
			var o = transform;
			if (o.GetType() != t)
			{
				var n = (Transform)Activator.CreateInstance(t, true);
				n.m_go = this;
				n.CopyLocal(o);
				n.m_parent = o.m_parent;
				n.kids.AddRange(o.kids);
				foreach (var k in o.kids) k.m_parent = n;
				if (o.m_parent is not null) o.m_parent.kids[o.m_parent.kids.IndexOf(o)] = n;
				comps[0] = n;
				o.m_dead = true;
			}
			return transform;
		}
		var c = (Component)Activator.CreateInstance(t, true);
		c.m_go = this;
		comps.Add(c);
		(c as MonoBehaviour)?.Refresh();
		return c;
	}

	public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
	public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
	public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
	public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();
	public T GetComponentInParent<T>()
	{
		for (var t = transform; t is not null; t = t.m_parent)
		{
			var c = t.gameObject.GetComponent<T>();
			if (c != null) return c;
		}
		return default;
	}

	IEnumerable<GameObject> Tree(bool inactive)
	{
		if (!inactive && !activeInHierarchy) yield break;
		yield return this;
		foreach (var k in transform.kids.ToArray())
			foreach (var g in k.gameObject.Tree(inactive)) yield return g;
	}

	public void SendMessage(string methodName, object value = null)
	{
		foreach (var b in comps.OfType<MonoBehaviour>().ToArray()) EngineLoop.Call(b, methodName, value);
	}

	static IEnumerable<GameObject> Active => EngineLoop.s_scene.Where(g => g.activeInHierarchy);
	/// <summary>
	/// Only an exact name match counts here; Unity also accepts a path with slashes to look down
	/// the hierarchy.
	/// </summary>
	public static GameObject Find(string name) => Active.FirstOrDefault(g => g.name == name);
	/// <summary>
	/// A tag that is not defined gives null here, where Unity throws.
	/// </summary>
	public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(g => g.tag == tag);

	public static GameObject CreatePrimitive(PrimitiveType type)
	{
		var g = new GameObject(type.ToString());
		g.AddComponent<BoxCollider>();
		return g;
	}
}

public class Component : Object
{
	[NonSerialized] internal GameObject m_go;
	public GameObject gameObject => m_go;
	public Transform transform => m_go.transform;
	public override string name { get => m_go.name; set => m_go.name = value; }
	public string tag => m_go.tag;
	public bool CompareTag(string t) => m_go.tag == t;
	public T GetComponent<T>() => m_go.GetComponent<T>();
	public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
	public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
	public void SendMessage(string methodName) => m_go.SendMessage(methodName);
	internal virtual void Kill() { m_go.comps.Remove(this); m_dead = true; }
}

public class Behaviour : Component
{
	bool m_Enabled = true;
	public bool enabled
	{
		get => m_Enabled;
		set { if (m_Enabled != value) { m_Enabled = value; (this as MonoBehaviour)?.Refresh(); } }
	}
	public bool isActiveAndEnabled => m_Enabled && m_go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
	[NonSerialized] internal bool awoken, started, enableSent;
	[NonSerialized] internal List<Coroutine> routines = new();
	[NonSerialized] internal List<(string name, double due, float rate)> timers = new();

	// Sends Awake / OnEnable / OnDisable so that they follow the object's active state and enabled flag.
	internal void Refresh()
	{
		if (!m_go.inScene || m_dead) return;
		bool on = m_go.activeInHierarchy;
		if (on && !awoken) { awoken = true; EngineLoop.Call(this, "Awake", null); }
		bool want = on && enabled;
		if (want != enableSent) { enableSent = want; EngineLoop.Call(this, want ? "OnEnable" : "OnDisable", null); }
		if (!on) StopAllCoroutines();
	}

	internal override void Kill()
	{
		if (enableSent) { enableSent = false; EngineLoop.Call(this, "OnDisable", null); }
		if (awoken) EngineLoop.Call(this, "OnDestroy", null);
		StopAllCoroutines();
		timers.Clear();
		base.Kill();
	}

	/// <summary>
	/// The coroutine starts even when the object is inactive, where Unity refuses with an error and
	/// does not run it.
	/// </summary>
	public Coroutine StartCoroutine(IEnumerator routine)
	{
		var c = new Coroutine { e = routine };
		routines.Add(c);
		c.Advance();
		return c;
	}
	public void StopAllCoroutines() { foreach (var c in routines) c.done = true; routines.Clear(); }

	internal void TickRoutines()
	{
		foreach (var c in routines.ToArray())
			if (!c.done && c.Ready && m_go.activeInHierarchy && !m_dead) c.Advance();
		routines.RemoveAll(c => c.done);
	}

	public void Invoke(string methodName, float time) => timers.Add((methodName, Time.Now + time, 0));
	public void InvokeRepeating(string methodName, float time, float repeatRate) => timers.Add((methodName, Time.Now + time, repeatRate));
	public void CancelInvoke(string methodName) => timers.RemoveAll(t => t.name == methodName);

	internal void TickTimers()
	{
		foreach (var t in timers.ToArray())
		{
			int i = timers.IndexOf(t);
			if (i < 0 || t.due > Time.Now + 1e-6 || m_dead) continue;
			if (t.rate > 0) timers[i] = (t.name, t.due + t.rate, t.rate); else timers.RemoveAt(i);
			EngineLoop.Call(this, t.name, null);
		}
	}
}

public class ScriptableObject : Object
{
	/// <summary>
	/// Only the constructor runs here; Unity also calls Awake and OnEnable on the new instance.
	/// </summary>
	public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}

public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

// A running coroutine: resumes on the frame after a yield (null), or after WaitForSeconds of scaled time.
public sealed class Coroutine
{
	internal IEnumerator e;
	internal bool done;
	int frame;
	double until;

	internal bool Ready => frame < Time.frameCount && Time.Now >= until - 1e-6;

	internal void Advance()
	{
		frame = Time.frameCount;
		if (!e.MoveNext()) { done = true; return; }
		until = e.Current is WaitForSeconds w ? Time.Now + w.seconds : 0;
	}
}

public sealed class SerializeField : Attribute { }
public sealed class HideInInspector : Attribute { }
/// <summary>
/// The limits are discarded here, whereas Unity keeps them in the attribute's min and max fields.
/// </summary>
public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public sealed class RequireComponent : Attribute { internal Type type; public RequireComponent(Type type) => this.type = type; }
