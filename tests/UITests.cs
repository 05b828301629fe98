/*
 * Tests for Unity UI and gameplay components, built in code through the Scene helper, whose Set
 * and Get reach named fields and whose Set hands back the object it was given so calls can chain.
 * EngineLoop.Step advances game time by the given seconds. Each test begins with Scene.New() so
 * that no objects carry over between tests. The assertions cover pill trading and pill use, dialog
 * pausing, NPC text typing, HUD flashes and combo sliding, FX cleanup, and the fountain, pinning
 * and viewport checks.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class UITests
{
	// PillsController with its info text and pills button.
	static PillsController Pills()
	{
		var pills = Scene.Build("Pills", Vector3.zero, typeof(PillsController)).GetComponent<PillsController>();
		Scene.Set(pills, "_pillsControllerInfo", new GameObject("Info").AddComponent<Text>());
		// _pillsText takes the button's GameObject rather than its Text; the buy test reads the
		// Text component back from it.
		return Scene.Set(pills, "_pillsText", Scene.Build("PillsButton", Vector3.zero, typeof(Text), typeof(PillsInventoryButton)));
	}

	[Fact]
	public void PillsTradeTrigger_asks_and_BuyPill_needs_200_gold()
	{
		Scene.New();
		var pills = Pills();
		var info = (Text)Scene.Get(pills, "_pillsControllerInfo");
		var trader = Scene.Build("Trader", new Vector3(10, 1, 0), typeof(BoxCollider), typeof(PillsTradeTrigger));
		trader.GetComponent<BoxCollider>().isTrigger = true;
		var player = Scene.Player(Vector3.zero).transform;
		// The trader's trigger sits at x 10, so moving the player there and stepping opens the
		// prompt. After Yes, walking back to the origin and stepping once more destroys the
		// dialog, and Unity's null check on a destroyed object then reads false.
		void BuyAtTrader()
		{
			player.position = new Vector3(10, 0, 0);
			EngineLoop.Step(0.1f);
			var dialog = Object.FindObjectOfType<DialogWindow>();
			Assert.Equal("You want to buy a pill for 200 gold?", ((Text)Scene.Get(dialog, "_text")).text);
			((Button)Scene.Get(dialog, "_yesButton")).onClick.Invoke();
			player.position = Vector3.zero;
			EngineLoop.Step(0.1f);
			Assert.False(dialog);
		}
		// The first purchase starts with no gold: the info text reports the shortfall and
		// PillsNumbers stays at 0.
		BuyAtTrader();
		Assert.True(info.gameObject.activeSelf);
		Assert.Equal("Not enough gold", info.text);
		Assert.Equal(0, PlayerPrefs.GetInt("PillsNumbers"));
		// Within five seconds the info text hides itself again.
		EngineLoop.Step(5);
		Assert.False(info.gameObject.activeSelf);
		// With 250 gold the purchase costs 200, leaving 50, and the pill count and the button
		// label both become 1.
		AchievementsManager.AddGold(250);
		BuyAtTrader();
		Assert.Equal(50, AchievementsManager.CurrentGold);
		Assert.Equal(1, PlayerPrefs.GetInt("PillsNumbers"));
		Assert.Equal("1", ((GameObject)Scene.Get(pills, "_pillsText")).GetComponent<Text>().text);
	}

	[Fact]
	public void UsePill_boosts_the_player_until_its_timer_runs_out()
	{
		Scene.New();
		// Seeds one pill in stock so that UsePill has something to consume.
		PlayerPrefs.SetInt("PillsNumbers", 1);
		var player = Scene.Player(Vector3.zero);
		player.SitInCar(Scene.Car(new Vector3(3, 0, 0)), true);
		var pills = Pills();
		var timer = new GameObject("Timer").AddComponent<Text>();
		var prefabs = new GameObject("Prefabs"); // out of play
		// With the parent inactive, the template's PillStatistic is not active in the scene, so
		// the later FindObjectOfType, which skips inactive objects, can only find the spent pill.
		prefabs.SetActive(false);
		var pill = new GameObject("Pill");
		pill.transform.SetParent(prefabs.transform);
		pill.AddComponent<PillStatistic>();
		// The pill lasts two seconds and also grants flight.
		Scene.Set(Scene.Set(Scene.Set(Scene.Set(pills, "_pillsPrefab", pill), "_timerUI", timer), "_timerMax", 2f), "_pillsTakeFlying", true);
		EngineLoop.Step(0.1f);
		var head = player.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
		var kostil = CharParameters_Kostil.inst;
		// Rounding to three decimals lets float sums compare exactly, for example a maximum of 1.0
		// read back as 1.2 after the pill.
		double[] Maxima() => new[] { kostil.Max_health, kostil.Max_speed, kostil.Max_stamina, kostil.Max_strangth }.Select(m => Math.Round(m, 3)).ToArray();
		var before = Maxima();
		Assert.True(player.SitInCarController);

		pills.UsePill();
		// At 1.5 s the two-second timer is still running, so every maximum is raised by 0.2, the
		// head is doubled, car detection is off and the player is out of the car.
		EngineLoop.Step(1.5f);
		Assert.Equal(before.Select(m => m + 0.2), Maxima());
		Assert.True(player.canFly);
		Assert.Equal(Vector3.one * 2, head.localScale);
		Assert.False(player.GetComponent<CarDetecting>().enabled);
		Assert.False(player.SitInCarController);
		Assert.True(timer.gameObject.activeSelf);

		// At 3.5 s the timer has run out, and every effect must be undone to the values recorded
		// before the pill.
		EngineLoop.Step(2);
		Assert.Equal(before, Maxima());
		Assert.False(player.canFly);
		Assert.Equal(Vector3.one, head.localScale);
		Assert.True(player.GetComponent<CarDetecting>().enabled);
		Assert.False(timer.gameObject.activeSelf);
		// The spent pill stays; its OnDestroy needs the player, so it goes now.
		Object.Destroy(Object.FindObjectOfType<PillStatistic>().gameObject);
		// One short step lets the queued Destroy run while the player still exists.
		EngineLoop.Step(0.02f);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void GTADialogWindow_Show_pauses_the_game_until_a_button_closes_it(bool bonus)
	{
		Scene.New();
		var clicked = 0;
		// The bonus variant passes its callback as the accept action, and the other variant passes
		// it as the discard action.
		var dialog = bonus ? GTADialogWindow.Show("Title", "Descr", 50, 10, true, () => clicked++)
			: GTADialogWindow.Show("Title", "Descr", 50, 10, false, null, () => clicked++);
		Assert.Equal(new[] { "Title", "Descr", "50", "10" }, new[] { dialog.titleText, dialog.descrText, dialog.goldText, dialog.expText }.Select(t => t.text));
		Assert.Equal(bonus, dialog.transform.Find("Bonus") != null);
		Assert.Equal(bonus, dialog.acceptButton.gameObject.activeSelf);
		Assert.Equal(!bonus, dialog.discardButton.gameObject.activeSelf);
		Assert.Equal(UIPanelState.missionAccept, GTAUIManager.Instance.UIType);
		// Time.time stays the same across a one-second step because the dialog has paused the
		// game.
		var time = Time.time;
		EngineLoop.Step(1);
		Assert.Equal(time, Time.time);
		(bonus ? dialog.acceptButton : dialog.discardButton).onClick.Invoke();
		EngineLoop.Step(0.1f);
		Assert.Equal(1, clicked);
		Assert.False(dialog);
		// Closing the dialog restores the time scale to 1.
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TalkingWithNPC_is_typed_letter_by_letter_step_by_step_then_closed()
	{
		Scene.New();
		Scene.Set(Scene.Build("Npc", Vector3.zero, typeof(TalkingWithNPC)).GetComponent<TalkingWithNPC>(), "_steps", new[] { "Hi", "Bye" }.Select(m => new TalkingWithNPC.TalkingStep { message = m }).ToArray());
		EngineLoop.Step(0.02f);
		var ui = Object.FindObjectOfType<TalkingUI>();
		var text = (Text)Scene.Get(ui, "_talkingText");
		// After 0.02 s only one letter has been typed; 0.2 s later the whole word is shown.
		Assert.Equal("H", text.text);
		EngineLoop.Step(0.2f);
		Assert.Equal("Hi", text.text);
		// NextStepButton starts the next message at once, before any step, so its first letter is
		// already visible.
		ui.NextStepButton();
		Assert.Equal("B", text.text);
		EngineLoop.Step(0.2f);
		Assert.Equal("Bye", text.text);
		// Advancing past the last step closes the UI, and the destruction is visible after the
		// next step.
		ui.NextStepButton();
		EngineLoop.Step(0.02f);
		Assert.False(ui);
	}

	/// <summary>
	/// The object stays inactive until both sprites are set, so T's Awake and OnEnable already see
	/// them when it is activated.
	/// </summary>
	static Image Shadow<T>(Sprite black, Sprite red) where T : MonoBehaviour
	{
		var shadow = new GameObject(typeof(T).Name);
		shadow.SetActive(false);
		var image = shadow.AddComponent<Image>();
		Scene.Set(Scene.Set(shadow.AddComponent<T>(), "_blackShadow", black), "_redShadow", red);
		shadow.SetActive(true);
		return image;
	}

	[Fact]
	public void HUD_flashes_while_the_player_is_hurt_and_slides_the_combo_in_and_out()
	{
		Scene.New();
		var player = Scene.Player(Vector3.zero);
		var npc = Scene.Npc(new Vector3(0, 0, 3));
		Sprite black = new Sprite(), red = new Sprite();
		var fighting = Shadow<FightingShadow>(black, red);
		var fly = Shadow<FlyShadow>(black, red);
		var panel = Scene.Build("Panel", Vector3.zero, typeof(RectTransform), typeof(ChangePositionTargetGameObject)).GetComponent<ChangePositionTargetGameObject>();
		// The panel has no target objects, only the fly image. Its up position is set to one unit,
		// which the hurt assertions read back as y 1.
		Scene.Set(Scene.Set(panel, "targets", new GameObject[0]), "targetsImages", new[] { fly }).test_anchoredPosition_up = Vector3.up;
		var combo = Scene.Build("Combo", Vector3.zero, typeof(RectTransform), typeof(ComboUI)).GetComponent<RectTransform>();
		var comboText = new GameObject("Text").AddComponent<Text>();
		comboText.transform.SetParent(combo);
		EngineLoop.Step(0.1f);

		// While the player is hurt, the fighting shadow turns red, the fly image shows and the
		// panel moves up. All three revert within a second.
		player.GetComponent<CharLife>().TakeDamage(1, npc.gameObject, 0);
		EngineLoop.Step(0.1f);
		Assert.Same(red, fighting.sprite);
		Assert.True(fly.enabled);
		Assert.Equal(1, ((RectTransform)panel.transform).anchoredPosition.y);
		EngineLoop.Step(1);
		Assert.Same(black, fighting.sprite);
		Assert.False(fly.enabled);
		Assert.Equal(0, ((RectTransform)panel.transform).anchoredPosition.y);

		// Two hits by the player make a combo of 2, and the combo box slides to x -120. By about
		// five seconds it slides out to x 185.
		for (int i = 0; i < 2; i++)
			npc.GetComponent<CharLife>().TakeDamage(1, player.gameObject, 0);
		EngineLoop.Step(0.4f);
		Assert.Equal("Combo X 2", comboText.text);
		Assert.Equal(-120, combo.anchoredPosition.x);
		EngineLoop.Step(4.5f);
		Assert.Equal(185, combo.anchoredPosition.x);
	}

	[Fact]
	public void FightingFX_sounds_and_particles_go_afterwards()
	{
		Scene.New();
		var fx = FightingFX.Instance;
		string[] names = { "_hitParticles", "_superParticles", "_useHealthConsumablesParticles", "_stunParticles" };
		foreach (var name in names)
			((ParticleSystem)Scene.Get(fx, name)).gameObject.SetActive(true); // live prefabs, findable clones
		var at = new Vector3(1, 2, 3);
		fx.CreateHitFX(at);
		fx.CreateSuperFX(at);
		fx.CreateUseConsumablesEffect(at, ItemInventory.TypeAction.Health);
		var stun = fx.CreateStunFX(at, 2);
		// Names of the particle systems placed exactly at the spawn point, so only the clones made
		// by the calls above are matched.
		string[] Particles() => Object.FindObjectsOfType<ParticleSystem>().Where(p => p.transform.position == at).Select(p => p.name).ToArray();
		Assert.Equal(names.Select(n => n + "(Clone)"), Particles());
		var sounds = new[] { "HitAudio", "SuperHitAudio", "UseConsumablesAudio" }.Select(n => GameObject.Find(n).GetComponent<AudioSource>()).ToArray();
		Assert.All(sounds, s => Assert.True(s.isPlaying));
		Assert.Same(((AudioClip[])Scene.Get(fx, "_hitSounds"))[0], sounds[0].clip);
		// After 1.1 s only the stun clone remains; its two-second duration ends before 2.1 s, when
		// stun reads as destroyed.
		EngineLoop.Step(1.1f);
		Assert.Equal(new[] { "_stunParticles(Clone)" }, Particles());
		EngineLoop.Step(1);
		Assert.False(stun);
		// By 3.1 s every audio object has been destroyed, so each reads false.
		EngineLoop.Step(1);
		Assert.All(sounds, s => Assert.False(s));
	}

	[Fact]
	public void FontanForce_pushes_up_ForcedSetLocalPosition_pins_and_TransformInViewport()
	{
		Scene.New();
		// The fountain starts at y 0.5 with the body one unit above it. One step settles the
		// fountain at y 0 and gives the body an upward velocity.
		var fontan = Scene.Build("Fontan", new Vector3(2, 0.5f, 0), typeof(FontanForce)).transform;
		var body = Scene.Build("Body", new Vector3(2, 1.5f, 0), typeof(Rigidbody), typeof(BoxCollider)).GetComponent<Rigidbody>();
		var pinned = new GameObject("Pinned").transform;
		pinned.SetParent(fontan, false);
		pinned.localPosition = new Vector3(1, 2, 3);
		pinned.gameObject.AddComponent<ForcedSetLocalPosition>();
		EngineLoop.Step(0.02f);
		Assert.Equal(0, fontan.position.y);
		Assert.True(body.velocity.y > 0);
		// ForcedSetLocalPosition restores the local position set before it was added, (1, 2, 3),
		// and resets the rotation to identity on the next step.
		pinned.localPosition = Vector3.zero;
		pinned.localRotation = Quaternion.Euler(0, 90, 0);
		EngineLoop.Step(0.02f);
		Assert.Equal(new Vector3(1, 2, 3), pinned.localPosition);
		Assert.Equal(Quaternion.identity, pinned.localRotation);

		// The main camera sees the fountain where it stands, but not after it is moved to (0, 5,
		// -20).
		Assert.True(GTAUtility.TransformInViewport(fontan, Camera.main));
		fontan.position = new Vector3(0, 5, -20);
		Assert.False(GTAUtility.TransformInViewport(fontan, Camera.main));
	}
}
