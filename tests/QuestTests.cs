/*
 * A job completes its quest by destroying the BaseQuest above it, so QuestLives is the usual
 * check; OnQuestCompleted is listened to directly where the result matters. QuestLives uses
 * Unity's bool conversion and is true while any BaseQuest is in the scene. Private fields are set
 * by reflection, on objects kept inactive until they are filled, so the values are in place before
 * the components start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class QuestTests
{
	// A quest (BaseQuest) whose child "Job" holds the given components.
	static GameObject Job(Vector3 position, params Type[] components)
	{
		var job = Scene.Build("Job", position, components);
		job.transform.SetParent(Scene.Build("Quest", position, typeof(BaseQuest)).transform);
		return job;
	}

	static bool QuestLives => Object.FindObjectOfType<BaseQuest>();

	[Fact]
	public void A_quest_completes_once_raising_authority_and_the_pills_trader()
	{
		Scene.New();
		var results = new List<bool>();
		Action<bool> listen = results.Add;
		GTAQuestSystem.OnQuestCompleted += listen;
		var quest = Scene.Build("Quest", Vector3.zero, typeof(BaseQuest));
		var panel = new GameObject("Panel");
		var slider = new GameObject("Slider").AddComponent<Image>();
		var authority = new GameObject("Authority");
		authority.SetActive(false);
		Scene.Set(Scene.Set(authority.AddComponent<AuthorityController>(), "_authorityPanel", panel), "_authoritySlider", slider);
		authority.AddComponent<AuthorityGiver>();
		authority.SetActive(true);
		var trader = new GameObject("Trader");
		trader.SetActive(false);
		Scene.Set(Scene.Build("Pills", Vector3.zero, typeof(PillsController), typeof(PillsActivator)).GetComponent<PillsController>(), "_pillsTradeTrigger", trader);
		EngineLoop.Step(0.1f);

		var complete = quest.AddComponent<CompleteBaseQuest>();
		complete.Complete(true);
		// A second Complete on the same quest adds no result. One true is heard, the quest is
		// gone, authority is 1, the slider shows 1/7, and the panel and pills trader are shown.
		complete.Complete(true);
		EngineLoop.Step(0.1f);
		Assert.Equal(new[] { true }, results);
		Assert.False(quest);
		Assert.Equal(1f, PlayerPrefs.GetFloat("AuthorityCurrent"));
		Assert.Equal(1f / 7, slider.fillAmount);
		Assert.True(panel.activeSelf);
		Assert.True(trader.activeSelf);

		var other = Scene.Build("Other", Vector3.zero, typeof(BaseQuest)).GetComponent<BaseQuest>();
		var list = Scene.Set(Scene.Build("List", Vector3.zero, typeof(QuestList)).GetComponent<QuestList>(), "_questes", new[] { other });
		EngineLoop.Step(0.1f);
		// With one quest in its list, GetRandomQuest can only return it; a failed QuestCompleted
		// reports false and leaves the slider as it was.
		Assert.Same(other, QuestList.GetRandomQuest());
		Assert.Same(list, QuestList.GetQuestList());
		list.QuestCompleted(false);
		Assert.Equal(new[] { true, false }, results);
		Assert.Equal(1f / 7, slider.fillAmount);
		GTAQuestSystem.OnQuestCompleted -= listen;
	}

	[Fact]
	public void KillEnemiesJob_spawns_marked_enemies_on_the_player_and_completes_when_all_die()
	{
		Scene.New();
		var kill = Job(Vector3.zero, typeof(KillEnemiesJob)).GetComponent<KillEnemiesJob>();
		var spawned = 0;
		SpawnPoints(kill, -3, 3);
		kill._OnSpawnAllEnemies.AddListener(() => spawned++);
		EngineLoop.Step(1.1f);
		Assert.True(QuestLives); // it waits for the player
		var player = Scene.Player(new Vector3(0, 0, -5));
		EngineLoop.Step(1.1f);
		Assert.Equal(1, spawned);
		// Both enemies stand at their spawn points, marked red on the map, and a second later they
		// target the player.
		Assert.Equal(new[] { -3f, 3f }, kill.Enems.Select(e => (float)Math.Round(e.position.x)));
		Assert.All(kill.Enems, e => Assert.Equal(Color.red, e.GetComponent<IndicateObjOnMap>().Color));
		EngineLoop.Step(1);
		Assert.All(kill.Enems, e => Assert.Equal(player.transform, e.GetComponent<AICharacter>().AttackTarget));
		// Iterates a copy because kills can change Enems. The quest must outlive every kill but
		// the last.
		foreach (var enemy in kill.Enems.ToArray())
		{
			Assert.True(QuestLives);
			enemy.GetComponent<CharLife>().TakeDamage(1000, player.gameObject, 0);
			EngineLoop.Step(2.1f);
		}
		Assert.False(QuestLives);
	}

	[Fact]
	public void KillEnemiesJob_loop_spawn_replaces_each_dead_enemy()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(0, 0, -5));
		var kill = Scene.Set(Job(Vector3.zero, typeof(KillEnemiesJob)).GetComponent<KillEnemiesJob>(), "_loopSpawn", true);
		SpawnPoints(kill, -3, 3);
		EngineLoop.Step(1.1f);
		var first = kill.Enems[0];
		first.GetComponent<CharLife>().TakeDamage(1000, player.gameObject, 0);
		EngineLoop.Step(1.1f);
		// The dead enemy is replaced within 1.1 s: there are still two enemies, the first is not
		// among them, and the quest goes on.
		Assert.Equal(2, kill.Enems.Count);
		Assert.DoesNotContain(first, kill.Enems);
		Assert.True(QuestLives);
		Assert.Equal(0, kill.CountEnemes); // no kill count while it loops
	}

	static void SpawnPoints(KillEnemiesJob kill, params float[] xs)
	{
		// A new UnityEvent gives the test something to add its listener to; each spawn point is a
		// foot-passenger type and a child of the job.
		kill._OnSpawnAllEnemies = new UnityEvent();
		foreach (var x in xs)
			Scene.Set(Scene.Build("Spawn", new Vector3(x, 0, 0), typeof(SpawnPointNPCAsset)).GetComponent<SpawnPointNPCAsset>(),
				"_npcType", NpcTypes.NpcType.footPassangers).transform.SetParent(kill.transform);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LiveAreaJob_completes_when_the_player_or_his_car_leaves(bool inCar)
	{
		Scene.New();
		var area = Job(Vector3.zero, typeof(BoxCollider), typeof(LiveAreaJob)).GetComponent<BoxCollider>();
		area.isTrigger = true;
		// The trigger covers x and z from -10 to 10 around the quest.
		area.size = new Vector3(20, 10, 20);
		var player = Scene.Player(Vector3.zero);
		var car = Scene.Car(new Vector3(3, 0, 0));
		if (inCar)
			player.SitInCar(car, true);
		EngineLoop.Step(0.1f);
		Assert.True(QuestLives);
		if (inCar)
			car.GetComponent<Rigidbody>().velocity = Vector3.forward * 10;
		else
			EngineLoop.SetAxis("Vertical", 1);
		// At 10 m/s the car is at z 10 after 1 s and the quest still lives; 2 s later the car, or
		// the walking player, is outside and the quest is gone.
		EngineLoop.Step(1);
		Assert.True(QuestLives);
		EngineLoop.Step(2);
		Assert.False(QuestLives);
	}

	[Fact]
	public void A_thrown_molotov_hitting_MolotovDetect_completes_and_takes_the_molotovs()
	{
		Scene.New();
		var player = Scene.Player(Vector3.zero);
		var detect = Job(new Vector3(0, 1, 5), typeof(BoxCollider), typeof(MolotovDetect));
		detect.transform.parent.gameObject.AddComponent<TakeMolotovInQuest>();
		EngineLoop.Step(0.1f);
		var inventory = player.GetComponent<Inventory>();
		Assert.Equal(10, inventory.BulletsCount(Weapon.WeaponID.molotov));
		player.TakeWeapon(Weapon.WeaponID.molotov);
		player.AimTargetPos = detect.transform.position;
		player.currentWeapon.StartAttack(1);
		EngineLoop.Step(0.6f);
		// A molotov thrown at the solid box 5 m ahead completes the quest within 0.6 s and takes
		// back all 10 molotovs that TakeMolotovInQuest gave.
		Assert.False(QuestLives);
		Assert.False(inventory.HasWeapon(Weapon.WeaponID.molotov));
		Assert.Equal(0, inventory.BulletsCount(Weapon.WeaponID.molotov));
	}

	[Fact]
	public void ListnerInventar_gives_100_gold_and_completes_on_a_weapon_change()
	{
		Scene.New();
		Scene.Build("Quest", Vector3.zero, typeof(BaseQuest), typeof(ListnerInventar));
		EngineLoop.Step(0.1f); // before the player
		var player = Scene.Player(Vector3.zero);
		player.GetComponent<Inventory>().AddWeapon(Weapon.WeaponID.knife); // held when it is found
		EngineLoop.Step(0.1f);
		// The quest exists before the player. Once he appears holding a knife it pays 100 gold,
		// and the next weapon change completes it.
		Assert.Equal(100, AchievementsManager.CurrentGold);
		Assert.True(QuestLives);
		player.GetComponent<Inventory>().AddWeapon(Weapon.WeaponID.pistol);
		EngineLoop.Step(0.1f);
		Assert.False(QuestLives);
	}

	[Fact]
	public void BombPlaced_drops_the_bomb_and_CasinoKostil_hides_CasinoTrigger_while_it_lives()
	{
		Scene.New();
		var casinoTrigger = new GameObject("CasinoTrigger");
		var kostil = Scene.Build("Kostil", Vector3.zero, typeof(CasinoKostil));
		var place = Scene.Build("Place", new Vector3(10, 1, 0), typeof(BoxCollider), typeof(BombPlaced));
		place.GetComponent<BoxCollider>().isTrigger = true;
		var bomb = new GameObject("Bomb");
		bomb.transform.SetParent(place.transform, false);
		Scene.Set(place.GetComponent<BombPlaced>(), "_bombModel", bomb);
		var player = Scene.Player(Vector3.zero);
		EngineLoop.Step(0.1f);
		Assert.False(bomb.activeSelf);
		Assert.False(casinoTrigger.activeSelf);
		player.transform.position = new Vector3(10, 0, 0);
		EngineLoop.Step(0.1f);
		// Walking into the trigger at x 10 shows the bomb and detaches it from the place, and 10 s
		// later it is destroyed. CasinoTrigger stays off until the CasinoKostil object is
		// destroyed.
		Assert.True(bomb.activeSelf);
		Assert.Null(bomb.transform.parent);
		EngineLoop.Step(10);
		Assert.False(bomb);
		Object.Destroy(kostil);
		EngineLoop.Step(0.1f);
		Assert.True(casinoTrigger.activeSelf);
	}
}
