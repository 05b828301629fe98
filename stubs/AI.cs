// Stand-in for the Unity engine API (UnityEngine.AI): a navmesh of walkable rectangles added by the host; agents that point at their destination but do not move.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI;

public enum ObstacleAvoidanceType { LowQualityObstacleAvoidance, HighQualityObstacleAvoidance }

public struct NavMeshHit
{
	public Vector3 position, normal;
	public float distance;
	public bool hit;
}

public class NavMeshPath
{
	public Vector3[] corners = new Vector3[0];
}

public static class NavMesh
{
	public const int AllAreas = -1;
	internal static readonly List<Bounds> s_areas = new();

	internal static bool Inside(Bounds a, Vector3 p) => p.x >= a.min.x && p.x <= a.max.x && p.z >= a.min.z && p.z <= a.max.z;
	static Vector3 Clamp(Bounds a, Vector3 p) => new(Mathf.Clamp(p.x, a.min.x, a.max.x), a.center.y, Mathf.Clamp(p.z, a.min.z, a.max.z));

	// The nearest point of any area (at the area's height) within maxDistance.
	public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
	{
		hit = default;
		foreach (var a in s_areas)
		{
			var q = Clamp(a, sourcePosition);
			float d = Vector3.Distance(sourcePosition, q);
			if (d <= maxDistance && (!hit.hit || d < hit.distance)) hit = new NavMeshHit { position = q, normal = Vector3.up, distance = d, hit = true };
		}
		return hit.hit;
	}

	// The nearest point on the border of the area holding the point (else the nearest area); normal points into the area.
	public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
	{
		hit = default;
		if (s_areas.Count == 0) return false;
		var a = s_areas.Where(x => Inside(x, sourcePosition)).Concat(s_areas.OrderBy(x => Vector3.Distance(Clamp(x, sourcePosition), sourcePosition))).First();
		var q = Clamp(a, sourcePosition);
		float[] d = { q.x - a.min.x, a.max.x - q.x, q.z - a.min.z, a.max.z - q.z };
		int k = System.Array.IndexOf(d, d.Min());
		var n = k == 0 ? Vector3.right : k == 1 ? Vector3.left : k == 2 ? Vector3.forward : Vector3.back;
		var e = q - n * d[k];
		hit = new NavMeshHit { position = e, normal = n, distance = Vector3.Distance(new(sourcePosition.x, e.y, sourcePosition.z), e), hit = true };
		return true;
	}

	// A straight path when both ends lie on the navmesh (within 1 unit).
	public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
	{
		bool ok = SamplePosition(sourcePosition, out _, 1, areaMask) && SamplePosition(targetPosition, out _, 1, areaMask);
		path.corners = ok ? new[] { sourcePosition, targetPosition } : new Vector3[0];
		return ok;
	}
}

public class NavMeshAgent : Behaviour
{
	public float speed = 3.5f, stoppingDistance;
	public bool updatePosition = true, updateRotation = true, hasPath;
	public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
	public Vector3 nextPosition;
	Vector3 m_destination;

	public bool isOnNavMesh => enabled && NavMesh.s_areas.Any(a => NavMesh.Inside(a, transform.position));
	public bool SetDestination(Vector3 target) { m_destination = target; hasPath = true; return true; }
	public Vector3 desiredVelocity =>
		!hasPath || Vector3.Distance(transform.position, m_destination) <= stoppingDistance ? Vector3.zero : (m_destination - transform.position).normalized * speed;
}
