/*
 * Static NavMesh helpers for road traffic. GetPointOnNavMeshEdge finds a spawn point on a NavMesh
 * edge, refusing points inside registered blocked areas or under any collider, and
 * GetRandomTargetPosition picks a far NavMesh point. CalculatePathByRoads plans a NavMesh path,
 * splits it into steps of at most 15 units, shifts points to the right side of the road, adds turn
 * points before corners and thins the result with OptimizePath. A temporary GameObject serves as
 * the oriented probe and is destroyed before returning.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class StaticDrivingByRoadsPathBuilder {

	/// <summary>
	/// Each Transform defines a box: a point within ±0.5 on every axis in its local space, which is
	/// inside its scaled unit cube, is refused.
	/// </summary>
	private static List<Transform> areasBlockedForSpawn = new List<Transform>();
	public static List<Transform> AreasBlockedForSpawn {
		get{return areasBlockedForSpawn;}
	}

	public static bool GetPointOnNavMeshEdge(Vector3 centrForSearch, float radius, out Vector3 position, out Vector3 normal, int areaMask = NavMesh.AllAreas) {

		position = Vector3.zero;
		normal = Vector3.zero;

		NavMeshHit hit = new NavMeshHit();

		if (NavMesh.SamplePosition(centrForSearch, out hit, radius, areaMask) && NavMesh.FindClosestEdge(hit.position, out hit, areaMask)) {
			position = hit.position;
			normal = hit.normal;

			if (areasBlockedForSpawn.Count > 0) {
				foreach (Transform blockedArea in areasBlockedForSpawn) {
					Vector3 relativPos = blockedArea.InverseTransformPoint (position);
					if (Mathf.Abs (relativPos.x) < 0.5f && Mathf.Abs (relativPos.y) < 0.5f && Mathf.Abs (relativPos.z) < 0.5f) {
						return false;
					}
				}
			}

			// A hit cast from 100 units above and reaching 99 units down means something covers
			// the point, so it is refused; the last unit above the point is not tested.
			if (Physics.Raycast (position + Vector3.up * 100f, Vector3.down, 99f)) {
				return false;
			}

			return true;

		}

		return false;
	}

	public static Vector3 GetRandomTargetPosition(Vector3 center, Vector3 dirrection) {

		Vector3 anotherPoint;

		if (dirrection == Vector3.zero) {
			// Without a direction, a random horizontal one is used. The point 1000 units away is
			// snapped to the NavMesh within 1000 units, or Vector3.zero is returned.
			anotherPoint = center + new Vector3 (Random.value - 0.5f, 0, Random.value - 0.5f).normalized * 1000;
		} else {
			anotherPoint = center + dirrection.normalized * 1000;
		}


		NavMeshHit hit = new NavMeshHit ();

		if (NavMesh.SamplePosition (anotherPoint, out hit, 1000, NavMesh.AllAreas)) {

			// The point is lifted 2 units along the surface normal.
			return hit.position + hit.normal * 2;

		}

		return Vector3.zero;

	}


	public static bool CalculatePathByRoads(Transform carTransform, Vector3 target, out Vector3[] pathForDriving) {

		NavMeshHit destination = new NavMeshHit ();
		NavMeshHit startPoint = new NavMeshHit ();

		NavMeshPath path = new NavMeshPath ();
		// Start and end are snapped to the NavMesh within 100 units; the sample results are not
		// checked.
		NavMesh.SamplePosition (target, out destination, 100, NavMesh.AllAreas);
		NavMesh.SamplePosition (carTransform.position, out startPoint, 100, NavMesh.AllAreas);

		NavMesh.CalculatePath (startPoint.position, destination.position, NavMesh.AllAreas, path);

		Transform raycast = new GameObject ().transform;
		raycast.position = startPoint.position;
		raycast.forward = carTransform.forward;

		Vector3[] pathCorners = path.corners;

		Vector3 previosePoint = Vector3.zero;
		Vector3 newPoint = Vector3.zero;

		List<Vector3> tempCorners = new List<Vector3> ();
		tempCorners.AddRange (pathCorners);

		int index = 1;
		// Inserts a point every 15 units along each long segment, with index tracking positions in
		// the growing tempCorners. A 40-unit segment gets points at 15 and 30, as dist goes
		// 40→25→10.
		for (int i = 0; i < pathCorners.Length - 1; i++) {
			float dist = Vector3.Distance (pathCorners [i], pathCorners [i + 1]);

			while (dist > 15) {
				dist -= 15;
				tempCorners.Insert (index, tempCorners [index - 1] + (pathCorners [i + 1] - pathCorners [i]).normalized * 15);
				index++;
			}

			index++;

		}

		pathCorners = tempCorners.ToArray ();

		for (int i = 0; i < pathCorners.Length; i++) {
			Vector3 cornerPoint = pathCorners [i];

			raycast.position = cornerPoint;

			if (previosePoint != Vector3.zero) {
				Vector3 dirrection = cornerPoint - previosePoint;
				dirrection.Normalize ();
				raycast.forward = dirrection;
			}

			// The right-side lookup is made from 2 units behind the corner, and the result is
			// pushed forward 2 units again.
			raycast.position -= raycast.forward * 2f;

			if (FindRoadRightSidePosition(raycast, out newPoint, 1)) {
				pathCorners[i] = newPoint + raycast.forward*2f;
			}

			// The probe's position, not the shifted corner, sets the next travel direction.
			previosePoint = raycast.position;

		}

		pathForDriving = pathCorners;

		if (pathForDriving.Length == 0) {
			Object.Destroy (raycast.gameObject);
			return false;
		}

		// add points for turns on corners

		int arrayLength = pathForDriving.Length + (pathForDriving.Length - 1);

		if (Vector3.Distance (target, destination.position) > 1) {
			arrayLength++;
		}

		pathCorners = new Vector3[arrayLength];

		int pathCornerIndex = 0;
		for (int i = 0; i < pathCorners.Length; i++) {

			if (i == 0) {
				pathCorners [i] = pathForDriving [pathCornerIndex];
				pathCornerIndex++;
				continue;
			}

			if (i == pathCorners.Length - 1) {

				if (Vector3.Distance (target, destination.position) > 1) {
					pathCorners [i] = target;
				} else {
					pathCorners [i] = pathForDriving [pathCornerIndex];
				}
				break;
			}

			Vector3 dirrection = (pathForDriving [pathCornerIndex] - pathForDriving [pathCornerIndex - 1]).normalized;
			float distance = Vector3.Distance (pathForDriving [pathCornerIndex], pathForDriving [pathCornerIndex - 1]);

			// Clamp(10, 0, d/2) equals min(10, d/2): a 30-unit segment gets its turn point 10 from
			// the previous corner, and an 8-unit segment gets it at 4.
			pathCorners [i] = pathForDriving [pathCornerIndex - 1] + dirrection * Mathf.Clamp (10f, 0f, distance / 2f);

			raycast.position = pathCorners [i];
			raycast.forward = dirrection;

			if (FindRoadRightSidePosition (raycast, out dirrection, 1)) {
				pathCorners[i] = dirrection;
			}

			// i is advanced inside the loop so the corner is written right after its turn point.
			i++;
			pathCorners [i] = pathForDriving [pathCornerIndex];
			pathCornerIndex++;
		}

		pathForDriving = OptimizePath(pathCorners);


		Object.Destroy (raycast.gameObject);

		return true;
	}

	static Vector3[] OptimizePath(Vector3[] path) {

		List<Vector3> points = new List<Vector3> ();

		points.AddRange (path);

		// remove points lying almost on one line with their neighbours
		int index = 0;
		// Drops a middle point lying within 2 units of its neighbours' midpoint, then steps back
		// one to recheck the new triple.
		while (index < points.Count - 2) {

			Vector3 tempPoint = points[index] + (points[index+2] - points[index])/2f;

			if ((points[index+1] - tempPoint).magnitude < 2f) {
				points.RemoveAt(index+1);

				if (index > 0) {
					index--;
				}

			} else {
				index++;
			}

		}

		for (index = 0; index < points.Count - 1; index++) {

			Vector3 interval = points[index+1] - points[index];

			// Points closer than 3 units merge into their midpoint.
			if (interval.magnitude < 3) {
				points[index] += interval/2;
				points.RemoveAt(index+1);
			}

		}

		return points.ToArray ();
	}


	/// <summary>
	/// Uses the nearest NavMesh edge if its normal points to the probe's left, which means the edge
	/// is on its right, and places the point 4*lineNum inside that edge. Otherwise it samples 10
	/// units to the right and checks once more. On failure it returns false with the probe's
	/// position.
	/// </summary>
	static bool FindRoadRightSidePosition(Transform carTransform, out Vector3 roadRightSide, int lineNum = 1) {
		NavMeshHit hit = new NavMeshHit();

		if (NavMesh.FindClosestEdge(carTransform.position, out hit, NavMesh.AllAreas)) {
			if (carTransform.InverseTransformDirection(hit.normal).x < 0) {
				roadRightSide = hit.position + hit.normal * 4 * lineNum;
				return true;
			} else {

				if (NavMesh.SamplePosition (carTransform.position + carTransform.right*10, out hit, 10, NavMesh.AllAreas)) {
					if (NavMesh.FindClosestEdge(hit.position - carTransform.right, out hit, NavMesh.AllAreas)) {
						if (carTransform.InverseTransformDirection(hit.normal).x < 0) {
							roadRightSide = hit.position + hit.normal * 4 * lineNum;
							return true;
						}
					}
				}

				roadRightSide = carTransform.position;


				return false;
			}

		} else {
			roadRightSide = carTransform.position;
		}

		return false;
	}

}
