/*
 * Starts a race the first time the player's car enters this trigger. It swaps the map marker from
 * the start to the finish, enables the finish trigger, spawns an AI rival car at this position,
 * and sends that car toward finish_point. The rival is stored in the static carEnemInst for
 * QuestRaceFinishPoint to read.
 */
using UnityEngine;

public class QuestRaceStartPoint : MonoBehaviour {

	public Transform enemieCarPref;
	public Transform finish_point;

	/// <summary>
	/// Static, so only one rival car can be tracked at a time across all start points.
	/// </summary>
	public static Transform carEnemInst;

	bool isStarted = false;

	void Start () {
		isStarted = false;
	}

	void OnTriggerEnter(Collider other){
		
		if (!isStarted && Camera.main.transform.root.GetComponent<RCC_Camera> () && Camera.main.transform.root.GetComponent<RCC_Camera> ().enabled) {
			if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar != null) 
				if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar.GetInstanceID () == other.transform.root.GetInstanceID ()) {

					// Setting the flag first stops a second trigger contact during the three
					// seconds before this component is removed from starting another race.
					isStarted = true;

					GetComponent<IndicateObjOnMap> ().enabled = false;
					finish_point.GetComponent<IndicateObjOnMap> ().enabled = true;
					finish_point.GetComponent<Collider> ().enabled = true;

					// The AI controller is added at runtime and tuned here: speed is capped at
					// 100, a waypoint counts as passed within 3 units, and the obstacle rays are 3
					// to 5 units long.
					Transform carEnem = Instantiate (enemieCarPref, transform.position, transform.rotation);
					RCC_AICarController aiController = carEnem.gameObject.AddComponent<RCC_AICarController> ();
					RCC_CarControllerV3 carController = carEnem.gameObject.GetComponent<RCC_CarControllerV3> ();
					carController.canControl = true;
					aiController.limitSpeed = true;
					aiController.maximumSpeed = 100;
					aiController.nextWaypointPassRadius = 3;
					aiController.sideRayLength = 3;
					aiController.tightRayLength = 5;
					aiController.wideRayLength = 5;
					aiController.SetTarget (finish_point);

					if (!carController.engineRunning) {
						StartCoroutine (carController.StartEngine ());
					}

					// A forward push of 3 units per second gets the rival moving at once instead
					// of starting from rest.
					carEnem.GetComponent<Rigidbody> ().velocity = carEnem.forward * 3;

					carEnemInst = carEnem;

					Destroy (this, 3f); // мы больше не нужны!

				}
		
		}

	}

}
