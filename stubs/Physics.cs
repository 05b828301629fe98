// Stand-in for the Unity engine API (UnityEngine physics): Rigidbody, colliders as world axis-aligned boxes, Physics queries, LayerMask.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
[System.Flags]
public enum RigidbodyConstraints
{
	None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
	FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
}

// Moves by its velocity each fixed step (EngineLoop) unless kinematic; no gravity, no contact response.
public class Rigidbody : Component
{
	public Vector3 velocity, angularVelocity;
	public float mass = 1, drag, angularDrag = 0.05f;
	public bool isKinematic, useGravity = true;
	public RigidbodyConstraints constraints;
	public CollisionDetectionMode collisionDetectionMode;
	public Vector3 position { get => transform.position; set => transform.position = value; }
	public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
		velocity += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime : mode == ForceMode.Impulse ? force / mass
			: mode == ForceMode.VelocityChange ? force : force * Time.fixedDeltaTime;
	public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
	public void MovePosition(Vector3 position) => this.position = position;
	public void MoveRotation(Quaternion rot) => rotation = rot;
}

public class Collider : Component
{
	public bool enabled = true, isTrigger;
	public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	internal virtual Vector3 Center => Vector3.zero;
	internal virtual Vector3 Size => Vector3.one;
	// The world axis-aligned box around the (scaled, rotated) local box.
	public Bounds bounds
	{
		get
		{
			var t = transform;
			var e = Vector3.Scale(Size, t.lossyScale) * 0.5f;
			var r = t.rotation;
			e = Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z));
			return new Bounds(t.TransformPoint(Center), e * 2);
		}
	}
	static Vector3 Abs(Vector3 v) => new(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
}

public class BoxCollider : Collider
{
	public Vector3 center, size = Vector3.one;
	internal override Vector3 Center => center;
	internal override Vector3 Size => size;
}

public class SphereCollider : Collider
{
	public Vector3 center;
	public float radius = 0.5f;
	internal override Vector3 Center => center;
	internal override Vector3 Size => Vector3.one * (2 * radius);
}

public class CapsuleCollider : Collider
{
	public Vector3 center;
	public float radius = 0.5f, height = 2;
	public int direction = 1;
	internal override Vector3 Center => center;
	internal override Vector3 Size { get { var s = Vector3.one * (2 * radius); s[direction] = Mathf.Max(height, 2 * radius); return s; } }
}

public class MeshCollider : Collider
{
	public bool convex;
}

public class Collision
{
	public Collider collider;
	public Rigidbody rigidbody;
	public Vector3 relativeVelocity;
	public Transform transform => rigidbody ? rigidbody.transform : collider.transform;
	public GameObject gameObject => transform.gameObject;
	internal Collision(Collider other, Collider self)
	{
		collider = other;
		rigidbody = other.attachedRigidbody;
		var own = self.attachedRigidbody;
		relativeVelocity = (rigidbody ? rigidbody.velocity : Vector3.zero) - (own ? own.velocity : Vector3.zero);
	}
}

public struct RaycastHit
{
	public Vector3 point, normal;
	public float distance;
	public Collider collider;
	public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
	public Transform transform => rigidbody ? rigidbody.transform : collider ? collider.transform : null;
}

public struct LayerMask
{
	static readonly Dictionary<string, int> s_builtin = new() { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5 };
	static Dictionary<string, int> s_names = new(s_builtin);
	public int value;
	public static implicit operator int(LayerMask mask) => mask.value;
	public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	// Built-in names, and a user layer from 8 up for each further name.
	public static int NameToLayer(string layerName)
	{
		if (!s_names.TryGetValue(layerName, out var l)) s_names[layerName] = l = Mathf.Max(7, s_names.Values.Max()) + 1;
		return l;
	}
	public static string LayerToName(int layer) => s_names.FirstOrDefault(kv => kv.Value == layer).Key ?? "";
	public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
	internal static void Reset() => s_names = new(s_builtin);
}

// Queries test the colliders' boxes (enabled colliders on active objects); rays starting inside a box miss it.
public static class Physics
{
	public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
	public static Vector3 gravity = new(0, -9.81f, 0);

	public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
		Cast(origin, direction, maxDistance, layerMask, 0).Count > 0;
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
		First(Cast(origin, direction, maxDistance, layerMask, 0), out hitInfo);
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
		Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
	public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
		Cast(origin, direction, maxDistance, layerMask, 0).ToArray();
	public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
		Cast(ray.origin, ray.direction, maxDistance, layerMask, radius).Count > 0;
	public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
		First(Cast(ray.origin, ray.direction, maxDistance, layerMask, radius), out hitInfo);
	public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
		Colliders(layerMask).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

	static bool First(List<RaycastHit> hits, out RaycastHit hit)
	{
		hit = hits.Count > 0 ? hits[0] : default;
		return hits.Count > 0;
	}

	static IEnumerable<Collider> Colliders(int mask) =>
		EngineLoop.Active<Collider>().Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0);

	// Nearest hit first; a sphere cast sweeps each box grown by the radius.
	static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int mask, float radius)
	{
		var d = direction.normalized;
		var hits = new List<RaycastHit>();
		foreach (var c in Colliders(mask))
		{
			var b = c.bounds;
			b.Expand(radius * 2);
			if (b.Ray(origin, d, out var t, out var n) && t <= maxDistance)
				hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
		}
		hits.Sort((a, b) => a.distance.CompareTo(b.distance));
		return hits;
	}
}
