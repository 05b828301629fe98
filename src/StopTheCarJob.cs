/*
 * Sets up a quest where a car must be stopped. Start spawns a car driven by a random NPC, moving
 * forward at 10 units per second, with a map marker. Update completes the BaseQuest on this object
 * once the car's speed falls below 0.5 while the main camera is within 30 units, then schedules
 * the car's removal after three seconds.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class StopTheCarJob : MonoBehaviour {

	public Transform car;

	Transform spawnedCar;

	[SerializeField]
	private Transform _spawnPoint;

	Rigidbody rbCar;



	void Start(){

		spawnedCar = Instantiate(car, _spawnPoint.position, _spawnPoint.rotation);

		RCC_CarControllerV3 carController = spawnedCar.gameObject.GetComponent<RCC_CarControllerV3> ();
		carController.canControl = true;
		spawnedCar.GetComponent<Rigidbody> ().velocity = spawnedCar.forward * 10;

		// The velocity is set both before and after the driver is seated, so the car is moving
		// forward at 10 units per second once the seating is done.
		AddRandomHumanDriverInCar (spawnedCar);

		spawnedCar.GetComponent<Rigidbody> ().velocity = spawnedCar.forward * 10;
	    

		spawnedCar.gameObject.AddComponent<IndicateObjOnMap> ();

		rbCar = spawnedCar.GetComponent<Rigidbody> ();


	}

	void OnDestroy(){
		if (spawnedCar) {
			Destroy ( spawnedCar.gameObject.GetComponent<IndicateObjOnMap> ());
		}
	}

	void Update(){
		// Both conditions must hold together, so a car that has stopped far from the camera does
		// not count.
		if (rbCar.velocity.magnitude < 0.5f && Vector3.Distance (spawnedCar.position, Camera.main.transform.position) < 30) {
			GetComponent<BaseQuest>().Completed (true);
			Destroy (spawnedCar.gameObject, 3);
		}
	}

    /// <summary>
    /// Closes the driver-side doors, then stops if a human driver is already seated. Otherwise it
    /// spawns a random foot-passenger NPC at (5000, 5000, 5000), away from the scene, and seats it
    /// as the driver.
    /// </summary>
    void AddRandomHumanDriverInCar(Transform car)
	{
		CarSeatsSystem seats = car.GetComponentInChildren<CarSeatsSystem>();
		if (seats.DriverDoor)
			seats.DriverDoor.IsOpened = false;
		if (seats.DriverPassangerDoor)
			seats.DriverPassangerDoor.IsOpened = false;
		if (seats.HumanDriver != null)
			return;

		Transform driver = GameObject.Instantiate(NpcAsset.Instance.GetRandomNpc(NpcTypes.NpcType.footPassangers), Vector3.one*5000, new Quaternion());
		driver.GetComponent<GTAThirdPersonCharacter>().SitInCar(car, true);
	}
}
