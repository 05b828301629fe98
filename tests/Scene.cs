using System;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The host's part for the tests, as a Unity scene would hold it: a level with its hubs, the player, NPCs and cars.
static class Scene
{
	// A new level: event hubs, quest system, UI manager, app info, hit effects, the ground (Default layer) with a
	// navmesh area (a road of the given width along z), and the main camera with RCC_Camera and PickingUpObjectCamera
	// on its root.
	public static void New(float navMeshWidth = 200)
	{
		EngineLoop.Reset();
		var fx = Build("Systems", Vector3.zero, typeof(NPCEventMaster), typeof(TrafficEventMaster), typeof(GTAQuestSystem),
			typeof(GTAUIManager), typeof(AppInfo), typeof(FightingFX));
		// With a single clip, the hit sound is always this one, as the FightingFX test checks.
		Set(fx.GetComponent<FightingFX>(), "_hitSounds", new[] { new AudioClip() });
		foreach (var name in new[] { "_hitParticles", "_superParticles", "_stunParticles", "_useHealthConsumablesParticles", "_useEnergyConsumablesParticles" })
			Set(fx.GetComponent<FightingFX>(), name, Particles(name));
		var ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.transform.localScale = new Vector3(200, 1, 200);
		EngineLoop.AddNavMeshArea(Vector3.zero, new Vector3(navMeshWidth, 0, 200));
		var camera = Build("Camera", new Vector3(0, 5, -10), typeof(RCC_Camera), typeof(PickingUpObjectCamera));
		var main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.transform.SetParent(camera.transform, false);
		main.AddComponent<Camera>();
	}

	static ParticleSystem Particles(string name)
	{
		var particles = new GameObject(name).AddComponent<ParticleSystem>();
		// Inactive, so a template neither plays nor shows up in FindObjectsOfType. The FightingFX
		// test switches them on.
		particles.gameObject.SetActive(false);
		return particles;
	}

	// An object whose components all exist before their Awake, as in a loaded scene.
	public static GameObject Build(string name, Vector3 position, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		foreach (var type in components)
			go.AddComponent(type);
		// Activating runs each Awake with every listed component already added.
		go.SetActive(true);
		return go;
	}

	// The player: tagged "Player", with input, the character, the fight controller and hands at a real height.
	public static GTAThirdPersonCharacter Player(Vector3 position)
	{
		var go = new GameObject("Player");
		go.tag = "Player";
		go.SetActive(false);
		go.transform.position = position;
		foreach (var bone in new[] { "Spine", "RightHand", "LeftHand" })
		{
			var b = new GameObject(bone).transform;
			b.SetParent(go.transform, false);
			b.localPosition = new Vector3(0, 1.2f, 0);
		}
		go.AddComponent<Animator>();
		go.AddComponent<GTAThirdPersonUserControl>();
		go.AddComponent<GTAThirdPersonCharacter>().characterFraction = CharacterFraction.Player;
		go.AddComponent<FightningController>();
		go.SetActive(true);
		return go.GetComponent<GTAThirdPersonCharacter>();
	}

	// An NPC from the game's prefab (Npc/Pedestrian, or Npc/Criminal for the Enemy fraction).
	public static AICharacter Npc(Vector3 position, CharacterFraction fraction = CharacterFraction.Civilian)
	{
		// The prefab must be under a Resources folder. Instantiate throws if the load returns
		// null.
		var prefab = Resources.Load<GameObject>(fraction == CharacterFraction.Enemy ? "Npc/Criminal" : "Npc/Pedestrian");
		var npc = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity).GetComponent<AICharacter>();
		npc.GetComponent<GTAThirdPersonCharacter>().characterFraction = fraction;
		return npc;
	}

	// A car facing +z: the driver's seat, the driver door on its left side and the passenger door on its right.
	public static Transform Car(Vector3 position)
	{
		var car = Build("Car", position, typeof(Rigidbody), typeof(BoxCollider), typeof(CarLife), typeof(GTAVehicleAdapter), typeof(RCC_CarControllerV3));
		// The collider is 2 × 1.5 × 4, raised by 0.75, so its bottom sits at the car's origin.
		car.GetComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
		car.GetComponent<BoxCollider>().center = new Vector3(0, 0.75f, 0);
		var seats = new GameObject("Seats").AddComponent<CarSeatsSystem>();
		seats.transform.SetParent(car.transform, false);
		// The doors sit 1.5 m to either side, just outside the 1 m half-width of the collider.
		seats.DriverDoor = Door(car.transform, -1.5f);
		seats.DriverPassangerDoor = Door(car.transform, 1.5f);
		return car.transform;
	}

	static CarDoor Door(Transform car, float x)
	{
		var door = new GameObject("Door").AddComponent<CarDoor>();
		door.transform.SetParent(car, false);
		door.transform.localPosition = new Vector3(x, 0, 0);
		return door;
	}

	// Sets or reads a serialized (private) field, as the inspector would.
	public static T Set<T>(T target, string field, object value)
	{
		Field(target.GetType(), field).SetValue(target, value);
		return target;
	}

	public static object Get(object target, string field)
	{
		return Field(target.GetType(), field).GetValue(target);
	}

	static FieldInfo Field(Type type, string name)
	{
		// GetField does not return a base class's private fields, so each type up the chain is
		// searched.
		for (; type != null; type = type.BaseType)
		{
			var f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null)
				return f;
		}
		// A renamed field fails the test here and does not go unnoticed.
		throw new MissingFieldException(name);
	}

	// A pedestrian whose inventory holds a pistol with bullets (it starts with no weapon in hand).
	public static AICharacter ArmedNpc(Vector3 position)
	{
		var inventory = Build("Npc", position, typeof(Animator), typeof(Inventory), typeof(GTAThirdPersonCharacter), typeof(AICharacter)).GetComponent<Inventory>();
		inventory.AddWeapon(Weapon.WeaponID.pistol);
		inventory.AddBullets(Weapon.WeaponID.pistol, 24);
		return inventory.GetComponent<AICharacter>();
	}
}
