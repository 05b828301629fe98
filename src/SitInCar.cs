/*
 * Completes the scene's BaseQuest when this object, a car, comes within 5 units of nextPoint.
 * Awake detaches it from its parent, and SetParent with its default argument keeps the world
 * position. Each frame, the map marker points at nextPoint while this is the camera's playerCar
 * and at the car itself otherwise.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class SitInCar : MonoBehaviour {

	public Transform nextPoint;


	void Awake() {
		transform.SetParent (null);
	}

	void Update () {

		if (GetComponent<IndicateObjOnMap>() && Camera.main.transform.root.GetComponent<RCC_Camera> () && Camera.main.transform.root.GetComponent<RCC_Camera> ().enabled
			&& Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar != null
			&& Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar.GetInstanceID () == transform.GetInstanceID ()) {
					
			GetComponent<IndicateObjOnMap>().externalTarget = nextPoint;

		} else if (GetComponent<IndicateObjOnMap>()) {
			GetComponent<IndicateObjOnMap>().externalTarget = transform;
		}

		// Removing the component after completing the quest makes sure the completion fires only
		// once.
		if (Vector3.Distance (nextPoint.position, transform.position) < 5f) {
			FindObjectOfType<BaseQuest> ().Completed (true);

			Destroy (GetComponent<SitInCar>());
		}

	}

}
