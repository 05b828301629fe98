using System;
using System.Collections.Generic;
using CharacterAIBehaviour.OnFixedUpdate;
using UnityEngine;
using Xunit;
using static AICharacterState;
using static CharacterFraction;

public class AITests : IDisposable
{
	public void Dispose()
	{
		Array.Clear(FractionMap.Instance.fractionRelations); // a new map for the next test
		FractionMap.Instance.Save();
	}

	static object Behaviour(AICharacter npc)
	{
		return Scene.Get(npc, "_currentAIBehaviour");
	}

	static void Relation(CharacterFraction a, CharacterFraction b, float fear, float respect)
	{
		var m = FractionMap.Instance;
		m.SetRelation(a, b, new CharacterRelation { fear = fear, respect = respect });
		m.Save();
	}

	[Fact]
	public void Neutral_NPCs_walk_from_way_point_to_way_point_and_stop_without_stamina()
	{
		Scene.New();
		var npc = Scene.Npc(new Vector3(5, 0, 5));
		var tired = Scene.Npc(new Vector3(0, 0, -5));
		tired.TPC.staminaMaxParam = 0.05f;
		EngineLoop.Step(0.1f);
		Assert.IsType<WalkingOnSideWalkAIBehaviour>(Behaviour(npc));
		var point = npc.FollowPoint;
		Assert.InRange(Vector3.Distance(point, npc.transform.position), 0.01f, 10);
		Assert.Equal(npc.walkSpeed, npc.CurrentSpeed);
		Assert.NotEqual(0, npc.GetComponent<Animator>().GetFloat("Forward"));
		while (npc.FollowPoint == point && Time.time < 10)
			EngineLoop.Step(0.02f);
		Assert.InRange(Vector3.Distance(point, npc.transform.position), 0, 1);
		Assert.Equal(Vector3.zero, tired.FollowPoint);
	}

	[Fact]
	public void Orders_stop_walk_and_follow_a_target_or_a_point()
	{
		Scene.New();
		var npc = Scene.Npc(new Vector3(5, 0, 5));
		var target = new GameObject("Target").transform;
		target.position = new Vector3(5, 0, 15);
		EngineLoop.Step(0.02f);
		npc.Stop();
		EngineLoop.Step(0.1f);
		Assert.Equal((None, Vector3.zero), (npc.CurrentState, npc.FollowPoint));
		npc.Follow(target);
		EngineLoop.Step(0.02f);
		Assert.Equal((target.position, npc.walkSpeed), (npc.FollowPoint, npc.CurrentSpeed));
		while (npc.FollowPoint != Vector3.zero && Time.time < 10)
			EngineLoop.Step(0.02f);
		Assert.InRange(Vector3.Distance(target.position, npc.transform.position), 1, 1.5f);
		npc.FollowRun(new Vector3(0, 0, 20));
		EngineLoop.Step(0.02f);
		Assert.Equal((FollowRun, new Vector3(0, 0, 20), npc.runSpeed), (npc.CurrentState, npc.FollowPoint, npc.CurrentSpeed));
		npc.Walk();
		EngineLoop.Step(0.02f);
		Assert.IsType<WalkingOnSideWalkAIBehaviour>(Behaviour(npc));
	}

	[Fact]
	public void Enemy_NPC_fights_the_player_in_view_by_tactic_until_the_player_dies()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(2, 0, 2));
		var npc = Scene.Npc(new Vector3(2, 0, 10), Enemy);
		EngineLoop.Step(0.02f);
		Assert.Equal(Attack, npc.CurrentState);
		var tactic = Assert.IsType<TacticFightStateAIBehaviour>(Behaviour(npc));
		var states = new List<TacticFightStateAIBehaviour.TacticFightAIState>();
		for (int i = 0; i < 300 && !npc.TPC.melleAttackInProgress; i++)
		{
			EngineLoop.Step(0.02f);
			if (states.Count == 0 || states[^1] != tactic.State)
				states.Add(tactic.State);
		}
		Assert.Equal(Enum.GetValues<TacticFightStateAIBehaviour.TacticFightAIState>(), states);
		player.GetComponent<CharLife>().currentHealth = 0;
		EngineLoop.Step(0.5f);
		Assert.Equal(Attack, npc.CurrentState);
		EngineLoop.Step(0.7f);
		Assert.Equal(Neutral, npc.CurrentState);
	}

	[Fact]
	public void NPC_takes_its_ranged_weapon_aims_and_shoots_the_player()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(2, 0, 2));
		var npc = Scene.ArmedNpc(new Vector3(2, 0, 0));
		EngineLoop.Step(0.02f);
		npc.Attack(player.transform);
		EngineLoop.Step(3);
		Assert.IsType<AttackStateAIBehaviour>(Behaviour(npc));
		Assert.InRange(Assert.IsType<RangedWeapon>(npc.TPC.currentWeapon).WeaponAmmo, 1, 11);
		Assert.True(player.GetComponent<CharLife>().CurrentHealth < 100);
	}

	// The player's FightningController lets only its first two enemies hit.
	[Fact]
	public void NPCs_prepare_and_hit_the_player_only_as_active_enemies()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(2, 0, 2));
		var npcs = new[] { Scene.Npc(new Vector3(2, 0, 3)), Scene.Npc(new Vector3(3, 0, 2)), Scene.Npc(new Vector3(1, 0, 2)) };
		EngineLoop.Step(0.02f);
		foreach (var npc in npcs)
			npc.Attack(player.transform);
		EngineLoop.Step(0.5f);
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(npcs, n => n.PreperingMeleeAttackNow));
		Assert.True(Vector3.Dot(npcs[1].transform.forward, Vector3.left) > 0.9f); // turned to the player at its side
		EngineLoop.Step(2);
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(npcs, n => n.TPC.melleAttackInProgress));
	}

	[Fact]
	public void AIFakeAttackHelper_makes_its_NPC_fake_attack_the_target()
	{
		Scene.New();
		var npc = Scene.Npc(new Vector3(2, 0, 10));
		var target = new GameObject("Target").transform;
		target.position = new Vector3(2, 0, 2);
		Scene.Set(npc.gameObject.AddComponent<AIFakeAttackHelper>(), "_attackTarget", target);
		EngineLoop.Step(0.02f);
		Assert.Equal((FakeAttack, target, target.position), (npc.CurrentState, npc.AttackTarget, npc.FollowPoint));
		EngineLoop.Step(npc.PreperingMeleeAttackTime + 4);
		Assert.True(npc.TPC.melleAttackInProgress);
	}

	[Fact]
	public void NPC_hit_by_a_feared_player_escapes_until_escapeDistance()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(2, 0, 2));
		var npc = Scene.Npc(new Vector3(2, 0, 2.8f));
		Relation(Civilian, Player, -1, 0);
		EngineLoop.Step(0.02f);
		player.MeleeAttack();
		player.SendMessage("MakeUdar");
		EngineLoop.Step(1);
		Assert.Equal((Escape, player.transform, npc.runSpeed), (npc.CurrentState, npc.AttackTarget, npc.CurrentSpeed));
		Assert.NotEqual(Vector3.zero, npc.FollowPoint);
		npc.escapeDistance = 5; // it runs from random way point to way point
		while (npc.CurrentState == Escape && Time.time < 60)
			EngineLoop.Step(0.02f);
		Assert.Equal(Neutral, npc.CurrentState);
		Assert.InRange(Vector3.Distance(player.transform.position, npc.transform.position), npc.escapeDistance, npc.escapeDistance + 1);
	}

	// A witness (out of an Enemy's sight) sees the player hit a pedestrian.
	[Theory]
	[InlineData(Civilian, 1, 0, 0, Attack)] // the victim's fraction fights the player it fears,
	[InlineData(Civilian, -1, 0, 0, Escape)] // else runs away
	[InlineData(Enemy, 1, 0, 1, Attack)] // another fraction sides with the one it respects more
	[InlineData(Enemy, 1, 2, 1, Neutral)]
	public void Witness_reacts_by_relations(CharacterFraction fraction, float fear, float respectPlayer, float respectVictim, AICharacterState expected)
	{
		Scene.New();
		var player = Scene.Player(new Vector3(2, 0, 2));
		var victim = Scene.Npc(new Vector3(2, 0, 3));
		var witness = Scene.Npc(new Vector3(2, 0, 30), fraction);
		Relation(fraction, Player, fear, respectPlayer);
		Relation(fraction, Civilian, 0, respectVictim);
		EngineLoop.Step(0.02f);
		victim.GetComponent<CharLife>().TakeDamage(10, player.gameObject, 0);
		Assert.Equal(expected, witness.CurrentState);
	}

	[Fact]
	public void NPC_ignores_a_hit_from_its_own_fraction()
	{
		Scene.New();
		var victim = Scene.Npc(new Vector3(2, 0, 3));
		var source = Scene.Npc(new Vector3(2, 0, 2));
		Relation(Civilian, Civilian, -1, 0);
		EngineLoop.Step(0.02f);
		victim.GetComponent<CharLife>().TakeDamage(10, source.gameObject, 0);
		Assert.Equal(Neutral, victim.CurrentState);
	}

	// Of two pedestrians run into by the player's car, the one with a pistol in hand attacks the driver.
	[Fact]
	public void Armed_NPC_run_into_by_a_car_attacks_its_driver()
	{
		Scene.New();
		var player = Scene.Player(new Vector3(-10, 0, 0));
		var car = Scene.Car(new Vector3(2, 0, -2));
		var armed = Scene.ArmedNpc(new Vector3(1.6f, 0, 2));
		var unarmed = Scene.Npc(new Vector3(2.4f, 0, 2));
		armed.TPC.startingWeapon = Weapon.WeaponID.pistol;
		EngineLoop.Step(0.02f);
		player.SitInCar(car, true);
		EngineLoop.Step(0.1f);
		car.GetComponent<Rigidbody>().velocity = Vector3.forward * 10;
		EngineLoop.Step(1);
		Assert.True(unarmed.GetComponent<CharLife>().CurrentHealth < 100);
		Assert.Equal((Neutral, Attack, player.transform), (unarmed.CurrentState, armed.CurrentState, armed.AttackTarget));
	}

	[Fact]
	public void FractionMap_keeps_saved_relations_one_way()
	{
		Relation(Enemy, Player, 1, -1);
		Assert.Equal(new CharacterRelation { fear = 1, respect = -1 }, FractionMap.Instance.GetRelation(Enemy, Player));
		Assert.Equal(default, FractionMap.Instance.GetRelation(Player, Enemy));
		FractionMap.Instance.SetRelation(Player, Enemy, new CharacterRelation { fear = -1 }); // kept until Load
		Assert.Equal(-1, FractionMap.Instance.GetRelation(Player, Enemy).fear);
		FractionMap.Instance.Load();
		Assert.Equal(default, FractionMap.Instance.GetRelation(Player, Enemy));
	}

	[Fact]
	public void AICarTrigger_detects_colliders_of_its_layers_ahead()
	{
		EngineLoop.Reset();
		var trigger = Scene.Build("Car", Vector3.zero, typeof(AICarTrigger)).GetComponent<AICarTrigger>();
		trigger.mask = LayerMask.GetMask("Vehicles");
		var other = GameObject.CreatePrimitive(PrimitiveType.Cube);
		other.transform.position = new Vector3(0, 0, 7);
		EngineLoop.Step(0.02f);
		Assert.False(trigger.Detect);
		other.layer = LayerMask.NameToLayer("Vehicles");
		EngineLoop.Step(0.02f);
		Assert.True(trigger.Detect);
	}
}
