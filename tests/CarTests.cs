/*
 * Each test builds a fresh level with Scene, starts an action, then steps EngineLoop for a set
 * number of seconds before checking states, the seat's driver, the camera's target and the traffic
 * or quest events. The actions are SitInCar, the Use button, an NPC attack or a quest component.
 * The asserts sit between steps, so the step lengths are the timings the code is expected to meet:
 * about one second per SitInCar phase and 1.1 s to get out. QuestResult and PressUse wrap
 * EngineLoop so that a quest outcome or a one-step button press is seen within a bounded stretch
 * of time.
 */
using UnityEngine;
using Xunit;
using State = CharSitInCarController.CharState;

public class CarTests
{
	[Fact]
	public void SitInCar_walks_in_sits_drives_and_gets_out()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(-5, 0, 0));
		var car = Scene.Car(Vector3.zero);
		CharLife gotIn = null, gotOut = null;
		TrafficEventMaster.Instance.OnGetInTheCar += (c, _) => gotIn = c;
		TrafficEventMaster.Instance.OnGetOutTheCar += (c, _) => gotOut = c;
		// SitInCar hands back the controller, whose state is read after each one-second step:
		// idle, then entering, then sitting. The player starts 3.5 m from the driver door, which
		// Scene.Car puts at local x -1.5.
		var sitting = player.SitInCar(car);
		EngineLoop.Step(1);
		Assert.Equal(State.idle, sitting.CurState);
		EngineLoop.Step(1);
		Assert.Equal(State.entering, sitting.CurState);
		// While entering, the player's Rigidbody must be kinematic and its capsule collider off;
		// both are checked again once he is out.
		Assert.True(player.GetComponent<Rigidbody>().isKinematic);
		Assert.False(player.GetComponent<CapsuleCollider>().enabled);
		EngineLoop.Step(1);
		Assert.Equal(State.sitting, sitting.CurState);
		Assert.Equal(player.transform, car.GetComponentInChildren<CarSeatsSystem>().HumanDriver);
		Assert.Equal(car.GetComponent<GTAVehicleAdapter>(), sitting.Vehicle);
		Assert.Equal(car, Object.FindObjectOfType<RCC_Camera>().playerCar);
		Assert.True(car.GetComponent<RCC_CarControllerV3>().canControl);
		Assert.Equal(player.GetComponent<CharLife>(), gotIn);
		// At 10 m/s along z the car moves 10 m in the next second, and the seated player's
		// position must match the car's exactly.
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
		EngineLoop.Step(1);
		Assert.Equal(car.position, player.transform.position);

		car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		var body = new GameObject("Body").AddComponent<MeshCollider>().transform; // the car's own part by the driver side
		body.SetParent(car, false);
		// Local (-1.2, 0.3, -1) puts this collider between the car's box (x -1 to 1) and the
		// driver door at x -1.5. The expected exit by that door shows that a collider under the
		// car itself does not block it.
		body.localPosition = new Vector3(-1.2f, 0.3f, -1);
		player.SitInCar(null);
		EngineLoop.Step(1.1f);
		Assert.Equal(car.position + new Vector3(-1.5f, 0, 0), player.transform.position);
		Assert.False(player.GetComponent<Rigidbody>().isKinematic);
		Assert.True(player.GetComponent<CapsuleCollider>().enabled);
		// Compared with == null so that Unity's overloaded check also counts a destroyed
		// controller as gone.
		Assert.True(player.SitInCarController == null);
		Assert.Null(Object.FindObjectOfType<RCC_Camera>().playerCar);
		Assert.Equal(player.GetComponent<CharLife>(), gotOut);
	}

	// CarDetecting: the Use button gets in; with the driver side blocked by a body, out by the passenger door.
	[Fact]
	public void Use_button_gets_in_and_out_by_the_passenger_door_when_the_driver_side_is_blocked()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(-3, 0, 0));
		var car = Scene.Car(Vector3.zero);
		PressUse();
		EngineLoop.Step(2);
		Assert.Equal(State.sitting, player.SitInCarController.CurState);
		// A 1 by 2 by 4 box centred at x -2.2 covers x -2.7 to -1.7 and z -2 to 2, beside the
		// driver door, so getting out must use the passenger door at car x 1.5.
		var box = Scene.Build("Box", new Vector3(-2.2f, 0, 0), typeof(Rigidbody), typeof(BoxCollider));
		box.transform.localScale = new Vector3(1, 2, 4);
		PressUse();
		EngineLoop.Step(1.1f);
		Assert.Equal(new Vector3(1.5f, 0, 0), player.transform.position);
		Assert.True(player.SitInCarController == null);
	}

	[Fact]
	public void Criminal_pulls_the_player_out_of_the_car_and_attacks()
	{
		Scene.New();
		var player = Scene.Player(Vector3.zero);
		var car = Scene.Car(Vector3.zero);
		var npc = Scene.Npc(new Vector3(-3, 0, 2), CharacterFraction.Enemy);
		EngineLoop.Step(0.1f);
		npc.Attack(player.transform);
		player.SitInCar(car, true);
		// The NPC switches to GetOutFromCar within the SitInCar call itself, before any step.
		Assert.Equal(AICharacterState.GetOutFromCar, npc.CurrentState);
		EngineLoop.Step(2.5f);
		Assert.Equal(player.transform, car.GetComponentInChildren<CarSeatsSystem>().HumanDriver);
		EngineLoop.Step(2);
		Assert.True(player.SitInCarController == null);
		Assert.Equal(AICharacterState.Attack, npc.CurrentState);
		Assert.Equal(player.transform, npc.AttackTarget);
	}

	[Fact]
	public void NPC_walks_into_a_car_drives_by_roads_and_goes_neutral_out_of_it()
	{
		Scene.New();
		var car = Scene.Car(Vector3.zero);
		var npc = Scene.Npc(new Vector3(-4, 0, 0));
		EngineLoop.Step(1); // it walks about
		npc.TPC.SitInCar(car);
		// Starting 2.5 m from the driver door, the NPC must be at the wheel and in DrivingCar
		// within 5 s.
		EngineLoop.Step(5);
		Assert.Equal(npc.transform, car.GetComponentInChildren<CarSeatsSystem>().HumanDriver);
		Assert.Equal(AICharacterState.DrivingCar, npc.CurrentState);
		EngineLoop.Step(1);
		var target = GameObject.Find("DrivingByRoadsTarget").transform.position;
		Assert.True(Vector3.Dot(car.GetComponent<Rigidbody>().velocity, target - car.position) > 0);
		npc.TPC.SitInCar(null);
		EngineLoop.Step(1.1f);
		Assert.Equal(AICharacterState.Neutral, npc.CurrentState);
		Assert.False(car.GetComponent<RCC_AICarController>().enabled);
	}

	[Theory]
	[InlineData(50, true)]
	[InlineData(10, false)]
	public void Race_is_won_by_the_first_car_at_the_finish(float playerSpeed, bool won)
	{
		Scene.New();
		var player = Scene.Player(Vector3.zero);
		var car = Scene.Car(Vector3.zero);
		var quest = Scene.Build("Race", Vector3.zero, typeof(BaseQuest)).transform;
		var start = Trigger(quest, 10, typeof(QuestRaceStartPoint)).GetComponent<QuestRaceStartPoint>();
		var finish = Trigger(quest, 80, typeof(QuestRaceFinishPoint));
		finish.GetComponent<Collider>().enabled = false;
		start.finish_point = finish.transform;
		start.enemieCarPref = Scene.Car(new Vector3(50, 0, -50));
		EngineLoop.Step(0.1f);
		player.SitInCar(car, true);
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, playerSpeed);
		EngineLoop.Step(1);
		Assert.True(QuestRaceStartPoint.carEnemInst != null);
		Assert.Equal(won, QuestResult(8));
	}

	[Fact]
	public void SitInCar_quest_marks_the_next_point_while_driving_and_completes_there()
	{
		Scene.New();
		var player = Scene.Player(Vector3.zero);
		var car = Scene.Car(Vector3.zero);
		car.SetParent(Scene.Build("Quest", Vector3.zero, typeof(BaseQuest)).transform);
		var marker = car.gameObject.AddComponent<IndicateObjOnMap>();
		var next = new GameObject("Next").transform;
		next.position = new Vector3(0, 0, 50);
		car.gameObject.AddComponent<SitInCar>().nextPoint = next;
		EngineLoop.Step(0.1f);
		Assert.Equal(car, marker.externalTarget);
		player.SitInCar(car, true);
		EngineLoop.Step(0.1f);
		Assert.Equal(next, marker.externalTarget);
		Object.Destroy(marker); // it goes on without a marker
		// At 20 m/s the car is near z 40 after 2 s, short of the point at z 50, so there is no
		// result. One more second takes it to z 60, and the quest completes true while the car
		// stays in the scene.
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20);
		Assert.Null(QuestResult(2));
		Assert.True(QuestResult(1));
		Assert.True(car != null);
	}

	[Fact]
	public void StopTheCarJob_spawns_a_driven_car_and_completes_when_it_stops_near_the_camera()
	{
		Scene.New(10); // a road
		var job = Scene.Build("Quest", Vector3.zero, typeof(BaseQuest), typeof(StopTheCarJob)).GetComponent<StopTheCarJob>();
		job.car = Scene.Car(new Vector3(0, 0, -90));
		var spawn = new GameObject("Spawn").transform;
		spawn.position = new Vector3(2, 0, 0);
		Scene.Set(job, "_spawnPoint", spawn);
		Assert.Null(QuestResult(0.5f)); // it drives off, near the camera
		var car = (Transform)Scene.Get(job, "spawnedCar");
		var driver = car.GetComponentInChildren<CarSeatsSystem>().HumanDriver;
		Assert.StartsWith("Pedestrian", driver.name);
		Assert.Equal(AICharacterState.DrivingCar, driver.GetComponent<AICharacter>().CurrentState);
		// With the AI off and the car stopped, only the camera's distance decides: the camera root
		// 40 m away gives no result, 20 m away completes the job.
		car.GetComponent<RCC_AICarController>().enabled = false;
		car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		var camera = Camera.main.transform.root;
		camera.position = car.position + new Vector3(0, 0, 40);
		Assert.Null(QuestResult(0.1f));
		camera.position = car.position + new Vector3(0, 0, 20);
		Assert.True(QuestResult(0.1f));
	}

	static GameObject Trigger(Transform quest, float z, System.Type script)
	{
		var trigger = Scene.Build(script.Name, new Vector3(0, 0, z), typeof(BoxCollider), typeof(IndicateObjOnMap), script);
		trigger.transform.SetParent(quest);
		trigger.GetComponent<BoxCollider>().isTrigger = true;
		trigger.GetComponent<BoxCollider>().size = new Vector3(20, 2, 4);
		return trigger;
	}

	/// <summary>
	/// Returns null if no quest completed within the given seconds, otherwise the last result
	/// reported. The handler is removed because OnQuestCompleted is static and would otherwise keep
	/// it across tests.
	/// </summary>
	static bool? QuestResult(float seconds)
	{
		bool? result = null;
		System.Action<bool> done = r => result = r;
		GTAQuestSystem.OnQuestCompleted += done;
		EngineLoop.Step(seconds);
		GTAQuestSystem.OnQuestCompleted -= done;
		return result;
	}

	/// <summary>
	/// One press: Use is held for a single 0.1 s step, then released.
	/// </summary>
	static void PressUse()
	{
		EngineLoop.SetButton("Use", true);
		EngineLoop.Step(0.1f);
		EngineLoop.SetButton("Use", false);
	}
}
