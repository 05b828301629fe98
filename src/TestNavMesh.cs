/*
 * Every three seconds, asks the road path builder for a route from the car to the target and marks
 * each returned point with a cube parented to this object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class TestNavMesh : MonoBehaviour {



	void Start () {

		InvokeRepeating ("Work", 0, 3);

	}

	public Transform _targetPos;
	public Transform _car;

	void Work() {

		Vector3[] points;


		StaticDrivingByRoadsPathBuilder.CalculatePathByRoads (_car, _targetPos.position, out points);

		// Old cubes are destroyed first, so only the latest route stays visible.
		ClearPrimitives ();

		foreach (var point in points) {
			CreatePrimitive (point);
		}

	}

	List<GameObject> pimitives = new List<GameObject>();
	void ClearPrimitives() {
		foreach (var item in pimitives) {
			Destroy (item);
		}
		pimitives.Clear ();
	}

	void CreatePrimitive(Vector3 pos) {

		GameObject cube = GameObject.CreatePrimitive (PrimitiveType.Cube);
		pimitives.Add(cube);
		cube.transform.SetParent (transform);
		cube.transform.position = pos;

	}


	void Update () {
	
	}
}
