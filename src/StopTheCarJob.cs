using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class StopTheCarJob : MonoBehaviour {

	public Transform car;

	Transform curJob;

	[SerializeField]
	private Transform _spawnPoint;

	Rigidbody rbCar;



	void Start(){

		curJob = Instantiate(car, _spawnPoint.position, _spawnPoint.rotation);

		RCC_CarControllerV3 carController = curJob.gameObject.GetComponent<RCC_CarControllerV3> ();
		carController.canControl = true;
		curJob.GetComponent<Rigidbody> ().velocity = curJob.forward * 10;

		AddRandomHumanDriverInCar (curJob);

		curJob.GetComponent<Rigidbody> ().velocity = curJob.forward * 10;
	    

		curJob.gameObject.AddComponent<IndicateObjOnMap> ();

		rbCar = curJob.GetComponent<Rigidbody> ();


	}

	void OnDestroy(){
		if (curJob) {
			Destroy ( curJob.gameObject.GetComponent<IndicateObjOnMap> ());
		}
	}

	void Update(){
		if (rbCar.velocity.magnitude < 0.5f && Vector3.Distance (curJob.position, Camera.main.transform.position) < 30) {
			GetComponent<BaseQuest>().Completed (true);
			Destroy (curJob.gameObject, 3);
		}
	}

    void AddRandomHumanDriverInCar(Transform car)
	{
		CarSeatsSystem ccv3 = car.GetComponentInChildren<CarSeatsSystem>();
		if (ccv3.DriverDoor)
			ccv3.DriverDoor.IsOpened = false;
		if (ccv3.DriverPassangerDoor)
			ccv3.DriverPassangerDoor.IsOpened = false;
		if (ccv3.HumanDriver != null)
			return;

		Transform htr = GameObject.Instantiate(NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.footPassangers), Vector3.one*5000, new Quaternion());
		htr.GetComponent<GTAThirdPersonCharacter>().SitInCar(car, true);
	}
}
