using UnityEngine;

public class QuestRaceStartPoint : MonoBehaviour {

	public Transform enemieCarPref;
	public Transform finish_point;

	public static Transform carEnemInst;

	bool isStarted = false;

	void Start () {
		isStarted = false;
	}

	void OnTriggerEnter(Collider c){
		
		if (!isStarted && Camera.main.transform.root.GetComponent<RCC_Camera> () && Camera.main.transform.root.GetComponent<RCC_Camera> ().enabled) {
			if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar != null) 
				if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar.GetInstanceID () == c.transform.root.GetInstanceID ()) {

					isStarted = true;

					GetComponent<IndicateObjOnMap> ().enabled = false;
					finish_point.GetComponent<IndicateObjOnMap> ().enabled = true;
					finish_point.GetComponent<Collider> ().enabled = true;

					Transform carEnem = Instantiate (enemieCarPref, transform.position, transform.rotation);
					RCC_AICarController AIController = carEnem.gameObject.AddComponent<RCC_AICarController> ();
					RCC_CarControllerV3 carController = carEnem.gameObject.GetComponent<RCC_CarControllerV3> ();
					carController.canControl = true;
					AIController.limitSpeed = true;
					AIController.maximumSpeed = 100;
					AIController.nextWaypointPassRadius = 3;
					AIController.sideRayLength = 3;
					AIController.tightRayLength = 5;
					AIController.wideRayLength = 5;
					AIController.SetTarget (finish_point);

					if (!carController.engineRunning) {
						StartCoroutine (carController.StartEngine ());
					}

					carEnem.GetComponent<Rigidbody> ().velocity = carEnem.forward * 3;

					carEnemInst = carEnem;

					Destroy (this, 3f); // мы больше не нужны!

				}
		
		}

	}

}
