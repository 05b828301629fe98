using System;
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
		EngineLoop.AddNavMeshArea(Vector3.zero, new Vector3(200, 0, 200));
		var camera = new GameObject("Main Camera");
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

		var quest = Inactive("Quest", new Vector3(0, 0, 15), typeof(BaseQuest), typeof(KillEnemiesJob));
		quest.GetComponent<KillEnemiesJob>()._OnSpawnAllEnemies = new UnityEvent();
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
		EngineLoop.SetAxis("Vertical", 0);
		EngineLoop.SetAxis("Horizontal", 0);
		Console.WriteLine($"Player at {player.transform.position}, facing {player.transform.eulerAngles.y:0} deg, Forward {player.GetComponent<Animator>().GetFloat("Forward"):0.00}");

		// Root motion is zero on the stand-in, so the host walks the player into the quest area by position.
		player.transform.position = new Vector3(0, 0, 5);
		EngineLoop.Step(2.5f);
		var enemies = quest.GetComponent<KillEnemiesJob>().Enems.ToArray();
		foreach (var enemy in enemies)
			Console.WriteLine($"{enemy.name}: {enemy.GetComponent<AICharacter>().CurrentState}");

		foreach (var enemy in enemies)
		{
			var life = enemy.GetComponent<CharLife>();
			while (life.currentHealth > 0)
			{
				// Stand one metre before the enemy, facing it; the animator's hit event lands the blow.
				var toEnemy = enemy.position - player.transform.position;
				toEnemy.y = 0;
				player.transform.position = enemy.position - toEnemy.normalized;
				player.transform.rotation = Quaternion.LookRotation(toEnemy);
				character.MeleeAttack(1, enemy);
				EngineLoop.Step(0.3f);
				player.SendMessage("MakeUdar");
				EngineLoop.Step(0.2f);
			}
			Console.WriteLine($"{enemy.name} is down; combo: {comboText.text}");
		}
		EngineLoop.Step(2);
		Console.WriteLine($"Authority: {PlayerPrefs.GetFloat("AuthorityCurrent")} (slider {slider.fillAmount:0.00})");
	}

	static GameObject Inactive(string name, Vector3 position, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		foreach (var type in components)
			go.AddComponent(type);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
