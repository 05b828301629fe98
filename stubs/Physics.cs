// Stand-in for the Unity engine API (UnityEngine physics): Rigidbody, colliders as world axis-aligned boxes, Physics queries, LayerMask.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Rigidbodies, box-shaped colliders and layer masks are held as plain data, and ray, sphere-cast
/// and overlap queries are answered by testing each active collider's world axis-aligned box.
/// </summary>
public enum ForceMode { Force, Impulse }
public enum CollisionDetectionMode { Discrete, ContinuousDynamic }
[System.Flags]
public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

// Moves by its velocity each fixed step (EngineLoop) unless kinematic; no gravity, no contact response.
public class Rigidbody : Component
{
	public Vector3 velocity;
	public float mass = 1, drag, angularDrag = 0.05f;
	public bool isKinematic, useGravity = true;
	public RigidbodyConstraints constraints;
	public CollisionDetectionMode collisionDetectionMode;
	public Vector3 position => transform.position;
	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
		velocity += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime : force / mass;
	/// <summary>
	/// The position is ignored, so no torque results, unlike Unity, which also turns the body when
	/// the point is off its centre of mass.
	/// </summary>
	public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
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

public class CapsuleCollider : Collider
{
	public Vector3 center;
	public float radius = 0.5f, height = 2;
	public int direction = 1;
	internal override Vector3 Center => center;
	internal override Vector3 Size { get { var s = Vector3.one * (2 * radius); s[direction] = Mathf.Max(height, 2 * radius); return s; } }
}

public class MeshCollider : Collider { }

public class Collision
{
	public Collider collider;
	public Rigidbody rigidbody;
	public Vector3 relativeVelocity;
	public Transform transform => rigidbody ? rigidbody.transform : collider.transform;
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
	public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	// Built-in names, and a user layer from 8 up for each further name.
	public static int NameToLayer(string layerName)
	{
		// An unknown name gets a fresh layer here, one above the highest so far and at least 8,
		// where Unity returns -1.
		if (!s_names.TryGetValue(layerName, out var l)) s_names[layerName] = l = Mathf.Max(7, s_names.Values.Max()) + 1;
		return l;
	}
	public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
	internal static void Reset() => s_names = new(s_builtin);
}

// Queries test the colliders' boxes (enabled colliders on active objects); rays starting inside a box miss it.
public static class Physics
{
	public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer;
	public static Vector3 gravity = new(0, -9.81f, 0);

	public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers) =>
		Cast(origin, direction, maxDistance, layerMask, 0).Count > 0;
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
	{
		hitInfo = Cast(origin, direction, maxDistance, layerMask, 0).FirstOrDefault();
		return hitInfo.collider is not null;
	}
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers) =>
		Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
	public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers) =>
		Cast(origin, direction, maxDistance, layerMask, 0).ToArray();
	public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask) =>
		Cast(ray.origin, ray.direction, maxDistance, layerMask, radius).Count > 0;
	public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
		Colliders(layerMask).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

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
