/*
 * Ends a race at the trigger. If the player's car, as reported by the main camera's RCC_Camera,
 * arrives first, the rival car stored by QuestRaceStartPoint is destroyed and the scene's
 * BaseQuest succeeds. If the rival car arrives first, it is destroyed and the quest fails.
 */
using UnityEngine;

public class QuestRaceFinishPoint : MonoBehaviour {

	void Start () {
	
	}



	void OnTriggerEnter(Collider other){

		if (Camera.main.transform.root.GetComponent<RCC_Camera> () && Camera.main.transform.root.GetComponent<RCC_Camera> ().enabled) {
			if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar != null) 
				if (Camera.main.transform.root.GetComponent<RCC_Camera> ().playerCar.GetInstanceID () == other.transform.root.GetInstanceID ()) {

					if (QuestRaceStartPoint.carEnemInst) {
						Destroy (QuestRaceStartPoint.carEnemInst.gameObject);
					}

					FindObjectOfType<BaseQuest> ().Completed (true);
				}
					
		}

		if (QuestRaceStartPoint.carEnemInst) {
			// A match needs the rival's root transform itself to enter, because instance IDs are
			// compared against carEnemInst.
			if (other.transform.root.GetInstanceID () == QuestRaceStartPoint.carEnemInst.GetInstanceID ()) {

				if (QuestRaceStartPoint.carEnemInst) {
					Destroy (QuestRaceStartPoint.carEnemInst.gameObject);
				}

				FindObjectOfType<BaseQuest> ().Completed (false);
			}
		}

	}
}
