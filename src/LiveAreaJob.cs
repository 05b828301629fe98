/*
 * Completes the parent BaseQuest when the player leaves this trigger volume, either on foot with
 * an enabled third-person controller or in the car that the main camera's RCC_Camera reports as
 * playerCar. If the option is set, Start first moves the area's centre to the main camera's
 * position.
 */
using UnityEngine;

public class LiveAreaJob : MonoBehaviour {

	public bool startCenterInPlayerPos;

	void Start(){
		if (startCenterInPlayerPos) {
			transform.position = Camera.main.transform.position;
		}
	}

	void OnTriggerExit(Collider other){

		if (other.transform.root.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl> () && other.transform.root.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl> ().enabled) {
			GetComponentInParent<BaseQuest>().Completed(true);
		}

		// The car check compares the instance ID of the camera's playerCar with that of the
		// exiting collider's root transform; it is done even when the on-foot check has already
		// matched.
		if (Camera.main.transform.root.GetComponent<RCC_Camera> () && Camera.main.transform.root.GetComponent<RCC_Camera> ().enabled) {
			if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar != null) 
				if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar.GetInstanceID() == other.transform.root.GetInstanceID ())
					GetComponentInParent<BaseQuest>().Completed(true);
		}

	}
}
