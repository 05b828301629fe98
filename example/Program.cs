/*
 * Builds a small scene by hand and drives it frame by frame as the engine would. The systems,
 * ground, navmesh, camera, player, a kill-enemies quest, the authority bar and the combo text are
 * each made inactive, given their private fields, then activated. Main feeds axis input and walks
 * the player to the quest until its spawned enemies target him. It then fights each enemy until
 * its health reaches zero, printing damage, positions and results. Frame stands in for the
 * animator's hit event, sending MakeUdar to a character whose attack has lasted 0.3 s.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

// The host's part, as Unity would do it: load a small scene, step the frames, feed the input and the animation events.
static class Program
{
	static void Main()
	{
		// The object is built inactive so its private fields can be filled through Set before its
		// components wake on SetActive(true).
		var systems = Inactive("Systems", Vector3.zero, typeof(NPCEventMaster), typeof(TrafficEventMaster), typeof(GTAQuestSystem), typeof(FightingFX));
		var fx = systems.GetComponent<FightingFX>();
		Set(fx, "_hitSounds", new[] { new AudioClip() });
		foreach (var name in new[] { "_hitParticles", "_superParticles", "_stunParticles", "_useHealthConsumablesParticles", "_useEnergyConsumablesParticles" })
		{
			var particles = new GameObject(name).AddComponent<ParticleSystem>();
			particles.gameObject.SetActive(false);
			Set(fx, name, particles);
		}
		systems.SetActive(true);

		var ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.transform.localScale = new Vector3(200, 1, 200);
		// The navmesh area matches the 200 by 200 ground cube; with its centre at y = -0.5 and a
		// height of 1, the cube's top lies at y = 0.
		EngineLoop.AddNavMeshArea(Vector3.zero, new Vector3(200, 0, 200));
		var camera = new GameObject("Main Camera");
		// Tagged MainCamera so that Camera.main finds it.
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 3, -6);
		camera.AddComponent<Camera>();

		var player = Inactive("Player", Vector3.zero, typeof(Animator), typeof(GTAThirdPersonUserControl), typeof(GTAThirdPersonCharacter), typeof(FightningController));
		player.tag = "Player";
		player.GetComponent<GTAThirdPersonCharacter>().characterFraction = CharacterFraction.Player;
		foreach (var bone in new[] { "Spine", "RightHand", "LeftHand" })
			Child(player, bone).transform.localPosition = new Vector3(0, 1.2f, 0);
		player.SetActive(true);
		var character = player.GetComponent<GTAThirdPersonCharacter>();

		var quest = Inactive("Quest", new Vector3(0, 0, 40), typeof(BaseQuest), typeof(KillEnemiesJob));
		quest.GetComponent<KillEnemiesJob>()._OnSpawnAllEnemies = new UnityEvent();
		// Two spawn points, 2 m to the left and right of the quest, which stands 40 m ahead.
		Child(quest, "SpawnPoint").AddComponent<SpawnPointNPCAsset>().transform.localPosition = new Vector3(-2, 0, 0);
		Child(quest, "SpawnPoint").AddComponent<SpawnPointNPCAsset>().transform.localPosition = new Vector3(2, 0, 0);
		quest.SetActive(true);

		var authority = Inactive("Authority", Vector3.zero, typeof(AuthorityController), typeof(AuthorityGiver));
		var slider = Child(authority, "Slider").AddComponent<Image>();
		Set(authority.GetComponent<AuthorityController>(), "_authorityPanel", Child(authority, "Panel"));
		Set(authority.GetComponent<AuthorityController>(), "_authoritySlider", slider);
		authority.SetActive(true);

		var combo = Inactive("ComboUI", Vector3.zero, typeof(RectTransform), typeof(ComboUI));
		var comboText = Child(combo, "Text").AddComponent<Text>();
		combo.SetActive(true);

		NPCEventMaster.Instance.OnNPCDamaged += (life, source, damage) =>
			Console.WriteLine($"{source.name} hits {life.name}: {damage:0.#} damage, health {life.currentHealth:0.#}");
		GTAQuestSystem.OnQuestCompleted += ok => Console.WriteLine("Quest completed: " + ok);

		// The player's input: forward and to the right for one second.
		EngineLoop.SetAxis("Vertical", 1);
		EngineLoop.SetAxis("Horizontal", 0.5f);
		EngineLoop.Step(1);
		Console.WriteLine($"Player at {player.transform.position}, facing {player.transform.eulerAngles.y:0} deg, Forward {player.GetComponent<Animator>().GetFloat("Forward"):0.00}");

		// The player walks to the quest on his input until its enemies come for him.
		var job = quest.GetComponent<KillEnemiesJob>();
		// Loops until the job has spawned at least one enemy and the first enemy has taken the
		// player as its attack target; the count check keeps Enems[0] from being read on an empty
		// list.
		while (job.Enems.Count == 0 || job.Enems[0].GetComponent<AICharacter>().AttackTarget != player.transform)
		{
			Steer(player.transform, quest.transform.position);
			Frame();
		}
		// ToArray copies the enemies, so the fight loops below walk a fixed set.
		var enemies = job.Enems.ToArray();
		Console.WriteLine($"Player at {player.transform.position}, at the quest");
		foreach (var enemy in enemies)
			Console.WriteLine($"{enemy.name}: {enemy.GetComponent<AICharacter>().CurrentState}");

		// He steers to each enemy in turn and hits it when it is within reach; the enemies walk to him and hit back.
		foreach (var enemy in enemies)
		{
			var life = enemy.GetComponent<CharLife>();
			while (life.currentHealth > 0)
			{
				// Beyond 1.5 m he walks toward the enemy. Within it he stops, since steering to
				// his own position gives zero axes, and calls MeleeAttack with multiplier 1 on
				// every frame.
				if (Vector3.Distance(enemy.position, player.transform.position) > 1.5f)
					Steer(player.transform, enemy.position);
				else
				{
					Steer(player.transform, player.transform.position);
					character.MeleeAttack(1, enemy);
				}
				Frame();
			}
			Console.WriteLine($"{enemy.name} is down; combo: {comboText.text}");
		}
		// Two more seconds of steps run before the authority value stored in PlayerPrefs is read.
		EngineLoop.Step(2);
		Console.WriteLine($"Authority: {PlayerPrefs.GetFloat("AuthorityCurrent")} (slider {slider.fillAmount:0.00})");
	}

	// The player's axes toward a point (the camera looks along +z); none when he is there.
	static void Steer(Transform player, Vector3 point)
	{
		// Example: a point 3 m to the right and 4 m ahead gives (0.6, 0.8), so Horizontal 0.6 and
		// Vertical 0.8. Within 0.5 m both axes are 0. A height difference counts toward the length
		// but is never sent.
		var to = point - player.position;
		to = to.magnitude > 0.5f ? to.normalized : Vector3.zero;
		EngineLoop.SetAxis("Horizontal", to.x);
		EngineLoop.SetAxis("Vertical", to.z);
	}

	// One frame, with the animator's hit event: MakeUdar 0.3 s into every melee attack that plays.
	static void Frame()
	{
		EngineLoop.Step(0.02f);
		foreach (var fighter in UnityEngine.Object.FindObjectsOfType<GTAThirdPersonCharacter>())
		{
			// On the first frame a fighter's Attack flag is seen, TryAdd stores the time and
			// nothing fires. On later frames the stored time stays, and once 0.3 s have passed
			// (about 15 steps of 0.02 s) the entry is removed and MakeUdar is sent. If the flag is
			// still set, the next frame starts a new count; a cleared flag drops the fighter.
			if (!fighter.M_Animator.GetBool("Attack"))
				s_attackStarted.Remove(fighter);
			else if (!s_attackStarted.TryAdd(fighter, Time.time) && Time.time - s_attackStarted[fighter] >= 0.3f)
			{
				s_attackStarted.Remove(fighter);
				fighter.SendMessage("MakeUdar");
			}
		}
	}

	/// <summary>
	/// The game time at which each fighter's current Attack flag was first seen.
	/// </summary>
	static readonly Dictionary<GTAThirdPersonCharacter, float> s_attackStarted = new();

	static GameObject Inactive(string name, Vector3 position, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		foreach (var type in components)
			go.AddComponent(type);
		return go;
	}

	/// <summary>
	/// With worldPositionStays false the child starts at the parent's own position, so its
	/// localPosition is relative to the parent.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>
	/// Reaches a private instance field by name. GetField returns null for an unknown name, so
	/// SetValue then throws.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
