// Stand-in for the Unity engine API (UnityEngine): the player loop (EngineLoop, stand-in only), Time, Input, PlayerPrefs, Screen, Debug, Gizmos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine;

// The host's handle on the stand-in: steps frames, resets the scene, sets input and adds navmesh areas.
public static class EngineLoop
{
	internal static readonly List<GameObject> s_scene = new();
	internal static readonly List<(Object obj, double due)> s_destroy = new();
	static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> s_pairs = new();
	static readonly Dictionary<(Type, string), MethodInfo> s_methods = new();

	// Runs max(1, round(seconds / Time.fixedDeltaTime)) frames, each Time.fixedDeltaTime of unscaled time long.
	public static void Step(float seconds)
	{
		for (int n = Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime)); n > 0; n--) Frame();
	}

	public static void Reset()
	{
		// As in Unity, what a message throws while the scene unloads does not stop the unload.
		foreach (var g in s_scene.ToArray()) try { Object.Kill(g); } catch (Exception) { }
		foreach (var o in Resources.s_cache.Values) Dead(o);
		s_scene.Clear();
		s_destroy.Clear();
		s_pairs.Clear();
		Resources.s_cache.Clear();
		Time.Reset();
		PlayerPrefs.DeleteAll();
		Input.s_axes.Clear();
		Input.s_buttons.Clear();
		NavMesh.s_areas.Clear();
		LayerMask.Reset();
		LeanTween.Clear();
	}

	static void Dead(Object o)
	{
		o.m_dead = true;
		if (o is GameObject g) { foreach (var c in g.comps) c.m_dead = true; foreach (var k in g.transform.kids) Dead(k.gameObject); }
	}

	public static void SetAxis(string name, float value) => Input.s_axes[name] = value;
	public static void SetButton(string name, bool pressed)
	{
		Input.s_buttons.TryGetValue(name, out var b);
		if (b.on != pressed) Input.s_buttons[name] = (pressed, pressed ? Time.frameCount + 1 : b.down);
	}
	// A walkable rectangle of size.x by size.z around center, at the height of center.
	public static void AddNavMeshArea(Vector3 center, Vector3 size) => NavMesh.s_areas.Add(new Bounds(center, size));

	static void Frame()
	{
		Time.frameCount++;
		Time.s_dt = Time.fixedDeltaTime * Time.timeScale;
		Time.s_time += Time.s_dt;
		Time.s_acc += Time.s_dt;
		while (Time.s_acc >= Time.fixedDeltaTime - 1e-6) { Time.s_acc -= Time.fixedDeltaTime; FixedStep(); }
		Starts();
		Each("Update");
		LeanTween.Tick(Time.deltaTime);
		foreach (var b in Behaviours())
			if (b && b.gameObject.activeInHierarchy) { b.TickRoutines(); b.TickTimers(); }
		Each("LateUpdate");
		foreach (var d in s_destroy.ToArray())
			if (d.due <= Time.s_time + 1e-6) { s_destroy.Remove(d); Object.Kill(d.obj); }
	}

	static void FixedStep()
	{
		Time.s_fixed += Time.fixedDeltaTime;
		Time.inFixed = true;
		Starts();
		Each("FixedUpdate");
		foreach (var rb in Active<Rigidbody>()) if (!rb.isKinematic) rb.transform.position += rb.velocity * Time.fixedDeltaTime;
		Contacts();
		// Animator callbacks run in every physics step whatever updateMode is, unlike Unity, where
		// Normal mode runs them with each frame's animation update.
		foreach (var an in Active<Animator>())
			if (an && an.enabled)
				foreach (var b in an.gameObject.GetComponents<MonoBehaviour>())
					if (b.isActiveAndEnabled) { Call(b, "OnAnimatorMove", null); Call(b, "OnAnimatorIK", 0); }
		Time.inFixed = false;
	}

	static MonoBehaviour[] Behaviours() => Active<MonoBehaviour>();
	internal static T[] Active<T>() => s_scene.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

	static void Starts()
	{
		foreach (var b in Behaviours())
			if (b && !b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Call(b, "Start", null); }
	}

	static void Each(string message)
	{
		foreach (var b in Behaviours()) if (b && b.started && b.isActiveAndEnabled) Call(b, message, null);
	}

	// Trigger messages when either collider is a trigger and one has a Rigidbody; collision messages when neither is
	// a trigger and one has a non-kinematic Rigidbody. Sent to both objects and to their rigidbodies' objects.
	static void Contacts()
	{
		var cols = Active<Collider>().Where(c => c.enabled).Select(c => (c, b: c.bounds, rb: c.attachedRigidbody)).ToArray();
		var now = new Dictionary<(int, int), (Collider, Collider, bool)>();
		for (int i = 0; i < cols.Length; i++)
			for (int j = i + 1; j < cols.Length; j++)
			{
				var (a, ba, ra) = cols[i];
				var (b, bb, rb) = cols[j];
				if (ra is not null && ReferenceEquals(ra, rb)) continue;
				bool trig = a.isTrigger || b.isTrigger;
				bool ok = trig ? ra is not null || rb is not null : ra is not null && !ra.isKinematic || rb is not null && !rb.isKinematic;
				// Overlap is tested on the colliders' bounding boxes, unlike Unity, which tests
				// their actual shapes.
				if (ok && ba.Intersects(bb)) now[a.m_id < b.m_id ? (a.m_id, b.m_id) : (b.m_id, a.m_id)] = (a, b, trig);
			}
		foreach (var kv in now) if (!s_pairs.ContainsKey(kv.Key)) Contact(kv.Value, "Enter");
		// As in Unity, a collider that is disabled, deactivated or destroyed sends no exit.
		foreach (var kv in s_pairs) if (!now.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b)) Contact(kv.Value, "Exit");
		s_pairs = now;
	}

	static bool Live(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;

	static void Contact((Collider a, Collider b, bool trigger) p, string kind)
	{
		Tell(p.a, p.b, p.trigger, kind);
		Tell(p.b, p.a, p.trigger, kind);
	}

	static void Tell(Collider self, Collider other, bool trigger, string kind)
	{
		if (!self || !other) return;
		object arg = trigger ? other : new Collision(other, self);
		string m = (trigger ? "OnTrigger" : "OnCollision") + kind;
		var rb = self.attachedRigidbody;
		self.gameObject.SendMessage(m, arg);
		if (rb && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(m, arg);
	}

	// Calls a Unity message by name (any access level).
	internal static void Call(MonoBehaviour b, string name, object arg)
	{
		var t = b.GetType();
		if (!s_methods.TryGetValue((t, name), out var m))
		{
			for (var k = t; m == null && k != typeof(MonoBehaviour); k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			s_methods[(t, name)] = m;
		}
		if (m == null) return;
		// An exception thrown by a message escapes and ends the frame, unlike Unity, which logs it
		// and goes on calling the other scripts.
		m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
	}
}

public static class Time
{
	internal static double s_time, s_fixed, s_acc;
	internal static float s_dt;
	internal static bool inFixed;
	internal static double Now => inFixed ? s_fixed : s_time;

	public static float fixedDeltaTime = 0.02f;
	public static float timeScale = 1;
	public static float time => (float)Now;
	public static float fixedTime => (float)s_fixed;
	public static float deltaTime => inFixed ? fixedDeltaTime : s_dt;
	public static int frameCount { get; internal set; }

	internal static void Reset()
	{
		s_time = s_fixed = s_acc = 0;
		s_dt = 0;
		frameCount = 0;
		timeScale = 1;
	}
}

// Axes and buttons are set by the host (EngineLoop.SetAxis / SetButton).
public static class Input
{
	internal static readonly Dictionary<string, float> s_axes = new();
	internal static readonly Dictionary<string, (bool on, int down)> s_buttons = new();
	public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0;
	public static bool GetButton(string buttonName) => s_buttons.TryGetValue(buttonName, out var b) && b.on;
	public static bool GetButtonDown(string buttonName) => s_buttons.TryGetValue(buttonName, out var b) && b.down == Time.frameCount;
}

public static class PlayerPrefs
{
	/// <summary>
	/// Values live only in memory, unlike Unity, which saves them between runs.
	/// </summary>
	static readonly Dictionary<string, object> s_p = new();
	public static int GetInt(string key, int defaultValue = 0) => s_p.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
	public static float GetFloat(string key) => s_p.TryGetValue(key, out var v) && v is float f ? f : 0;
	public static void SetInt(string key, int value) => s_p[key] = value;
	public static void SetFloat(string key, float value) => s_p[key] = value;
	public static void DeleteAll() => s_p.Clear();
}

public static class Screen
{
	/// <summary>
	/// A fixed 1920 by 1080 size, unlike Unity, where it is the real window's size.
	/// </summary>
	public static int width => 1920;
	public static int height => 1080;
}

public static class Debug
{
	public static void Log(object message) => Console.WriteLine(message);
	/// <summary>
	/// Draws nothing, unlike Unity, which shows the ray in the Scene view.
	/// </summary>
	public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
}

public static class Gizmos
{
	public static Color color { get; set; }
	/// <summary>
	/// Both draw nothing, unlike Unity's editor gizmos.
	/// </summary>
	public static void DrawCube(Vector3 center, Vector3 size) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
}
