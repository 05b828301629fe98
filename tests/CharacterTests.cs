/*
 * Each test starts from Level, which resets the scene and places the player at a given height, and
 * then drives him by EngineLoop axes and buttons. Animation events are sent with SendMessage, so
 * their effects are checked within the call and without playing clips. Climber and
 * PlayerWithParameters are further fixtures: a player falling before a wall, and a player whose
 * parameters come from PlayerPrefs.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// The character's jobs through GTAThirdPersonCharacter; animation events by SendMessage.
public class CharacterTests
{
	static GTAThirdPersonCharacter Level(float height = 0)
	{
		Scene.New();
		return Scene.Player(new Vector3(0, height, 0));
	}

	[Fact]
	public void Move_by_input_runs_turns_and_jumps()
	{
		var player = Level();
		var animator = player.M_Animator;
		EngineLoop.SetAxis("Vertical", 1);
		EngineLoop.Step(0.1f);
		// One 0.1 s step at full Vertical puts Forward at 1 and moves the player 0.3 to 0.5 m,
		// which is 3 to 5 m/s.
		Assert.Equal(1, animator.GetFloat("Forward"), 3);
		Assert.True(animator.GetBool("OnGround"));
		Assert.InRange(player.transform.position.z, 0.3f, 0.5f);
		EngineLoop.SetAxis("Vertical", 0);
		EngineLoop.SetAxis("Horizontal", 1);
		EngineLoop.Step(1);
		Assert.True(Vector3.Angle(Vector3.right, player.transform.forward) < 5);
		var far = new GameObject("Far").transform;
		far.position = new Vector3(20, 0, 0);
		player.MeleeAttack(1, far); // a jump attack at range: its state ends before the jump
		EngineLoop.Step(1.1f);
		EngineLoop.SetButton("Jump", true);
		EngineLoop.Step(0.1f);
		// Jump gives an upward speed of 5 within one step and clears OnGround.
		Assert.Equal(5, player.M_Rigidbody.velocity.y, 3);
		Assert.False(animator.GetBool("OnGround"));
	}

	[Fact]
	public void MeleeAttack_and_MakeUdar_hit_the_NPC_in_front()
	{
		var player = Level();
		var npc = Scene.Npc(Vector3.forward).GetComponent<CharLife>();
		CharLife damaged = null;
		NPCEventMaster.Instance.OnNPCDamaged += (life, source, damage) => damaged = life;
		EngineLoop.Step(0.1f);
		player.MeleeAttack();
		Assert.True(player.M_Animator.GetBool("Attack"));
		// MakeUdar applies the hit inside the call: the NPC 1 m ahead is already at 90 health, the
		// damage event names it and a HitAudio object exists, all before any step.
		player.SendMessage("MakeUdar");
		Assert.Equal(90, npc.CurrentHealth, 3);
		Assert.Same(npc, damaged);
		Assert.NotNull(GameObject.Find("HitAudio"));
		EngineLoop.Step(3.1f);
		Assert.True(player.M_Animator.GetFloat("ResetAttack") <= 0); // the combo's reset time has run out
		player.MeleeAttack(1, null, true); // gives back the hit's stamina, spends 17 %
		Assert.Equal(1 - 0.17f, ControllerEnegryPlayer.CurrentEnergy, 3);
	}

	[Fact]
	public void Damage_marks_the_character_and_death_ends_the_NPC_AI()
	{
		var player = Level();
		var npc = Scene.ArmedNpc(new Vector3(0, 0, -5));
		var life = npc.GetComponent<CharLife>();
		CharLife died = null;
		NPCEventMaster.Instance.OnNPCDied += dead => died = dead;
		EngineLoop.Step(0.1f);
		npc.Attack(player.transform);
		life.TakeDamage(40, player.gameObject, 0);
		Assert.True(npc.TPC.IsResivingDamage());
		EngineLoop.Step(1.1f);
		Assert.False(npc.TPC.IsResivingDamage());
		var pistol = npc.TPC.currentWeapon;
		// Steps 0.02 s until the NPC's pistol ammo drops, which marks its first shot; the
		// Time.time < 10 bound ends the loop even if it does not fire.
		for (var ammo = pistol.WeaponAmmo; pistol.WeaponAmmo == ammo && Time.time < 10;)
			EngineLoop.Step(0.02f); // a shot
		// With 40 already taken, 70 more must kill it. Three seconds later the NPC object is
		// destroyed and the pistol's ammo has not changed.
		life.TakeDamage(70, player.gameObject, 0);
		Assert.Same(life, died);
		var left = pistol.WeaponAmmo;
		EngineLoop.Step(3);
		Assert.True(npc == null);
		Assert.Equal(left, pistol.WeaponAmmo); // a dead gunman fires no more
	}

	[Fact]
	public void Pistol_shoots_the_aimed_NPC_and_reloads_from_the_inventory()
	{
		var player = Level();
		var npc = Scene.Npc(new Vector3(0, 0, 5)).GetComponent<CharLife>();
		var inventory = player.GetComponent<Inventory>();
		inventory.AddWeapon(Weapon.WeaponID.pistol);
		inventory.AddBullets(Weapon.WeaponID.pistol, 2);
		inventory.AddWeapon(Weapon.WeaponID.knife);
		EngineLoop.Step(0.1f);
		player.NextWeapon();
		Assert.Equal(Weapon.WeaponID.knife, player.currentWeapon.weaponID);
		player.NextWeapon();
		inventory.AddBullets(Weapon.WeaponID.pistol, 5);
		player.AimTargetPos = npc.transform.position + Vector3.up;
		player.currentWeapon.StartAttack(1);
		// In 1.2 s of firing at the NPC's chest it loses 20 health and stamina falls to 0.98. The
		// emptied gun then reloads, taking all 5 bullets added after the switch.
		EngineLoop.Step(1.2f);
		player.currentWeapon.StopAttack();
		Assert.Equal(80, npc.CurrentHealth, 3);
		Assert.Equal(0.98f, player.staminaParam, 3);
		Assert.True(player.currentWeapon.reloading);
		EngineLoop.Step(1.5f);
		Assert.Equal(5, player.currentWeapon.WeaponAmmo);
		Assert.Equal(0, inventory.BulletsCount(Weapon.WeaponID.pistol));
	}

	[Fact]
	public void Carries_ObjectInHand_then_lifts_holds_and_throws_a_PickableObject()
	{
		var player = Level();
		var hand = player.M_Animator.GetBoneTransform(HumanBodyBones.RightHand);
		var crate = Scene.Build("Crate", new Vector3(0, 0, 1), typeof(Rigidbody), typeof(CarrybleObject));
		EngineLoop.Step(0.1f);
		player.ObjectInHand = crate.GetComponent<CarrybleObject>();
		EngineLoop.Step(0.1f);
		// The crate set as ObjectInHand snaps to the right-hand bone, which Scene.Player puts 1.2
		// m up; destroying the crate clears ObjectInHand within a step.
		Assert.Equal(1, player.M_Animator.GetFloat("Carrying"));
		Assert.Equal(hand.position, crate.transform.position);
		Object.Destroy(crate);
		EngineLoop.Step(0.1f);
		Assert.Null(player.ObjectInHand);
		var box = Scene.Build("Box", new Vector3(0, 0, 1), typeof(Rigidbody), typeof(PickableObject)).transform;
		// Each PickUpObject call moves the state on: the first starts lifting, the second holds
		// the box parented to the hand. A null argument throws the box, unparented, at 10 m/s
		// along z.
		Assert.Equal(CharPickingUpObject.PickingState.lifting, player.PickUpObject(box).PickingUpState);
		Assert.Equal(CharPickingUpObject.PickingState.holding, player.PickUpObject(box).PickingUpState);
		Assert.Same(hand, box.parent);
		player.PickUpObject(null);
		Assert.Null(box.parent);
		Assert.Equal(10, box.GetComponent<Rigidbody>().velocity.z, 3);
	}

	[Fact]
	public void ThrowShield_takes_it_in_arm_throws_it_and_TakeGun_hides_it()
	{
		var player = Level();
		var shield = new GameObject("Shield").transform;
		shield.SetParent(player.transform, false);
		var controller = shield.gameObject.AddComponent<ShieldController>();
		EngineLoop.Step(0.1f);
		player.ThrowShield();
		// The first ThrowShield takes the shield into the arm. The second throws it past z 3
		// within 0.3 s, and 1.5 s later it is back on the LeftHand bone; TakeGun then puts it on
		// the Spine bone.
		Assert.Equal(ShieldController.ShieldPosition.inArm, controller.ActualShieldPosition);
		player.ThrowShield();
		EngineLoop.Step(0.3f);
		Assert.True(shield.position.z > 3);
		EngineLoop.Step(1.5f);
		Assert.Equal("LeftHand", shield.parent.name);
		player.TakeGun();
		Assert.Equal(ShieldController.ShieldPosition.onBack, controller.ActualShieldPosition);
		Assert.Equal("Spine", shield.parent.name);
	}

	[Fact]
	public void SetStun_stuns_with_FX_until_it_ends_or_is_cleared_and_FlyState_is_flying()
	{
		var player = Level();
		EngineLoop.Step(0.1f);
		player.SetStun(true, 1, 0.5f);
		// After 0.6 s the stun effect sits 2 m above the player; after another second the stun is
		// over and TPCState is null.
		EngineLoop.Step(0.6f);
		var fx = (ParticleSystem)Scene.Get(player.TPCState, "_stunFX");
		Assert.Equal(player.transform.position + Vector3.up * 2, fx.transform.position);
		EngineLoop.Step(1);
		Assert.Null(player.TPCState);
		player.SetStun(true, 5, 0);
		EngineLoop.Step(0.1f);
		fx = (ParticleSystem)Scene.Get(player.TPCState, "_stunFX");
		// Clearing the stun early removes the state and destroys its effect within one 0.02 s
		// step.
		player.SetStun(false, 0, 0);
		EngineLoop.Step(0.02f);
		Assert.Null(player.TPCState);
		Assert.True(fx == null);
		player.TPCState = new FlyState();
		Assert.True(player.IsFlying);
	}

	[Fact]
	public void Knocked_down_character_stands_after_2s_and_knocks_an_NPC_it_hits()
	{
		var player = Level();
		var npc = Scene.Npc(new Vector3(0, 0, 3)).TPC;
		bool ragdolled = false;
		player.OnRagdolled += () => ragdolled = true;
		EngineLoop.Step(2);
		// Knocking him down after 2 s raises OnRagdolled and leaves 0.9 stamina.
		player.SetIsStandable(false);
		Assert.True(ragdolled);
		Assert.Equal(0.9f, player.staminaParam, 3);
		npc.transform.position = new Vector3(0, 0, 0.5f);
		// The NPC, placed 0.5 m ahead and moving at 2 m/s toward him, must be knocked down by the
		// contact within one 0.02 s step.
		npc.M_Rigidbody.velocity = Vector3.back * 2;
		EngineLoop.Step(0.02f);
		Assert.False(npc.GetIsStandable());
		// Standing is refused straight after the fall and allowed once 2 s have passed.
		player.SetIsStandable(true);
		Assert.False(player.GetIsStandable());
		EngineLoop.Step(2);
		player.SetIsStandable(true);
		Assert.True(player.GetIsStandable());
	}

	// A player in the air before a 5 m wall, climbing it.
	static GTAThirdPersonCharacter Climber()
	{
		var player = Level(2);
		player.canClimbing = true;
		var wall = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		// The wall spans y 0 to 5 and z 0.8 to 1.8, and the player starts at y 2 just in front of
		// it.
		wall.position = new Vector3(0, 2.5f, 1.3f);
		wall.localScale = new Vector3(4, 5, 1);
		EngineLoop.SetAxis("Vertical", 1);
		EngineLoop.Step(0.2f);
		return player;
	}

	[Fact]
	public void Airborne_character_climbs_a_wall_and_over_its_top()
	{
		var player = Climber();
		Assert.True(player.IsClimbing);
		Assert.True(player.M_Animator.GetBool("Climbing"));
		EngineLoop.Step(2);
		// Two seconds of climbing must bring him above the 5 m top and past the wall's far face at
		// z 1.8.
		Assert.True(player.transform.position.y > 5);
		Assert.True(player.transform.position.z > 1.8f);
	}

	[Fact]
	public void Climber_jumping_while_moving_down_leaps_away_from_the_wall()
	{
		var player = Climber();
		EngineLoop.SetAxis("Vertical", -1);
		EngineLoop.SetButton("Jump", true);
		EngineLoop.Step(0.02f);
		Assert.False(player.IsClimbing);
		// Negative z is away from the wall, whose near face is at z 0.8.
		Assert.True(player.M_Rigidbody.velocity.z < 0);
	}

	[Fact]
	public void DrinkConsumables_plays_Drink_and_the_event_shows_its_effect()
	{
		var player = Level();
		Scene.Set(FightingFX.Instance, "_useHealthConsumablesParticles", new GameObject("Health").AddComponent<ParticleSystem>());
		EngineLoop.Step(0.1f);
		player.DrinkConsumables(ItemInventory.TypeAction.Health);
		Assert.True(player.M_Animator.GetBool("Drink"));
		player.SendMessage("DrinkConsumablesEvent");
		// The private particle field is set by reflection, and the event spawns its clone 1 m
		// above the player standing at the origin.
		Assert.Equal(Vector3.up, GameObject.Find("Health(Clone)").transform.position);
	}

	// The player with CheckPlayerParameters, one parameter kept in PlayerPrefs from an earlier scene.
	static GTAThirdPersonCharacter PlayerWithParameters(string kept, int value)
	{
		var player = Level();
		// The value is stored before CheckPlayerParameters is added, so it is already in
		// PlayerPrefs when the component first runs.
		PlayerPrefs.SetInt(kept, value);
		player.gameObject.AddComponent<CheckPlayerParameters>();
		EngineLoop.Step(0.1f);
		return player;
	}

	[Fact]
	public void Kept_parameters_are_clamped_and_applied_to_the_player()
	{
		var player = PlayerWithParameters("Player_Agility", 5);
		// Agility 5 gives a 1.5 move multiplier, fly speed 24 and max speed 20; setting -3 clamps
		// Agility to 0, and the multiplier falls back to 1.
		Assert.Equal(1.5f, player.m_MoveSpeedMultiplier, 3);
		Assert.Equal(24, player.m_FlySpeed);
		Assert.Equal(20, CharacterParameters.CurrentMaxSpeed);
		CharacterParameters.Agility = -3;
		Assert.Equal(0, CharacterParameters.Agility);
		Assert.Equal(1, player.m_MoveSpeedMultiplier, 3);
	}

	[Fact]
	public void Damage_taken_is_scaled_by_the_stamina_multiplier()
	{
		var player = PlayerWithParameters("Player_Stamina", 3);
		CharacterParameters.Stamina = 3; // applied again on change, not compounded
		var life = player.GetComponent<CharLife>();
		life.TakeDamage(10, player.gameObject, 0);
		// With Stamina 3, the 10-point hit leaves 93 health, with the multiplier applied only
		// once.
		Assert.Equal(93, life.CurrentHealth, 3);
	}

	[Fact]
	public void Magic_ball_events_hit_the_attack_target()
	{
		var player = Level();
		var npc = Scene.Npc(new Vector3(0, 0, 3));
		var hand = new GameObject("Hand");
		hand.transform.SetParent(npc.transform, false);
		// MagicAttack sits on a child of the NPC, with its private ball set to an empty object.
		// The two events create the ball and throw it at the attack target, and a second later the
		// player is at 80.
		Scene.Set(hand.AddComponent<MagicAttack>(), "_magicBall", new GameObject("Ball"));
		EngineLoop.Step(0.1f);
		npc.Attack(player.transform);
		npc.SendMessage("OnCreateMagicBall");
		npc.SendMessage("OnThrowMagicBall");
		EngineLoop.Step(1);
		Assert.Equal(80, player.GetComponent<CharLife>().CurrentHealth, 3);
	}
}
