// The GameGUI scene, loaded over a level: the "Canvas" with GUIGame and everything it references — the HUD (paint, health,
// fuel, coins, pause button, goal notices, finish-now, power-up badge), tap to ride, out of gas, the pause screen with its
// sound/music/zoom toggles, the last chance (UiScreenLastSave), the meters screen (UiScreenMeters), the after screen
// (ride text, snapshot, rewards bar, the offered car, menu/car store/share buttons) and the main bar — plus the snapshot
// camera and frame, the "CoinsContainer" of floating +N labels and the "Diffusion" sharing object.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build is the only entry point, and each helper fills GUIGame's fields in turn, so the order of
/// calls matters. The main bar is created before After, whose three emitters fly toward
/// gui.uiMainBar's coins, blueprints and battery texts. If After ran first, those reads would fail
/// on a null bar. Hud likewise has to run before the out-of-gas object is parented to
/// gui.hudScreen.
/// </summary>
public static class GameGuiScene
{
	/// <summary>
	/// Shared by every Build call: LastSave creates it on the first call, under an asset from
	/// Engine.NewAsset rather than under the canvas, and later builds hand the same item to their
	/// UiRewards.
	/// </summary>
	static GameObject rewardPrefab;

	public static void Build()
	{
		// The root has no parent and a 1920 by 1080 rect, and everything else in the GUI hangs
		// under root.
		GameObject canvas = SceneKit.Ui("Canvas", null, 1920, 1080);
		canvas.AddComponent<Canvas>();
		GUIGame gui = canvas.AddComponent<GUIGame>();
		// The raycaster is added to the canvas and also kept on GUIGame, which can then reach it
		// without a lookup.
		gui.myRaycaster = canvas.AddComponent<GraphicRaycaster>();
		Transform root = canvas.transform;

		// The snapshot camera is a separate root object, not a canvas child. Its 1024 by 1024
		// render texture, with a 24-bit depth buffer, is only handed to GUIGame here and is not
		// assigned to the camera.
		GameObject snap = SceneKit.Go("SnapCamera");
		gui.snapCamera = snap.AddComponent<Camera>();
		gui.snapRenderTexture = new RenderTexture(1024, 1024, 24);
		// The frame gets no field on GUIGame, so its tag is the only handle this code gives it,
		// and that tag must be defined in the project.
		SceneKit.Go("SnapshotFrame").tag = "SnapshotFrame";
		SceneKit.Go("Diffusion").AddComponent<Diffusion>();

		// Background is the canvas's first child, so it is drawn beneath every later sibling.
		gui.background = SceneKit.Image("Background", root).gameObject;
		Hud(gui, root);
		// Parented under the HUD, so the HUD group's alpha also hides this notice; gui.hudScreen
		// is only set once Hud has run.
		gui.outOfGasObject = SceneKit.Ui("OutOfGas", gui.hudScreen.transform);
		SceneKit.Text("Text", gui.outOfGasObject.transform, "OUT OF GAS!");
		gui.tapToRideObject = SceneKit.Ui("TapToRide", root);
		// The pulsing component goes on the caption's own object, not on the TapToRide container.
		SceneKit.Text("Text", gui.tapToRideObject.transform, "TAP TO RIDE").gameObject.AddComponent<AlphaPulseUIObject>();
		Pause(gui, root);
		// In a race the bar shows no home/back button (UiMainBar.SetVisual places them in the menu only), and no STORE: its
		// button switches the menu's screens.
		gui.uiMainBar = MenuScene.MainBar(root);
		gui.uiMainBar.buttonHome.SetActive(false);
		gui.uiMainBar.buttonBack.SetActive(false);
		// MainBar keeps no field for the STORE button, so it is found by the child name MainBar
		// gives it, and renaming it there would make this lookup return null.
		gui.uiMainBar.transform.FindChild("ButtonStore").gameObject.SetActive(false);
		After(gui, root);
		Meters(gui, root);
		gui.uiScreenLastSave = LastSave(root);
		// The floating labels sit under their own root object, outside the canvas, with no
		// reference stored on GUIGame.
		CoinsContainer();
	}

	static void Hud(GUIGame gui, Transform root)
	{
		// The HUD starts fully transparent (alpha 0).
		gui.hudScreen = Group(SceneKit.Ui("Hud", root), 0f);
		Transform h = gui.hudScreen.transform;

		// Bar gives PaintBar a 400 by 40 rect, and Size stretches the progress image to that same
		// 400 by 40 so the fill covers the bar.
		gui.paintRectTransform = Bar("PaintBar", h);
		gui.paintProgressBar = SceneKit.Image("PaintProgress", gui.paintRectTransform);
		Size(gui.paintProgressBar.transform);
		gui.paintIconRectTransform = (RectTransform)SceneKit.Image("PaintIcon", gui.paintRectTransform).transform;
		gui.paintText = SceneKit.Text("PaintText", gui.paintRectTransform);
		// Three marker lines, PaintLine0 to PaintLine2, sit over the paint bar in index order.
		gui.paintLinesRectTransform = new RectTransform[3];
		for (int i = 0; i < 3; i++) gui.paintLinesRectTransform[i] = (RectTransform)SceneKit.Image("PaintLine" + i, gui.paintRectTransform).transform;

		gui.healthRectTransform = Bar("HealthBar", h);
		gui.healthProgressBar = SceneKit.Image("HealthProgress", gui.healthRectTransform);
		Size(gui.healthProgressBar.transform);
		GameObject icon = SceneKit.Image("HealthIcon", gui.healthRectTransform).gameObject;
		gui.healthIconRectTransform = (RectTransform)icon.transform;
		// The icon and the text each get their own Animator, so GUIGame can drive them apart.
		gui.healthIconAnimator = icon.AddComponent<Animator>();
		gui.healthText = SceneKit.Text("HealthText", gui.healthRectTransform);
		gui.healthTextAnimator = gui.healthText.gameObject.AddComponent<Animator>();

		gui.fuelSliderContainer = Bar("Fuel", h);
		gui.fuelSlider = (RectTransform)SceneKit.Image("FuelSlider", gui.fuelSliderContainer).transform;
		gui.fuelIcon = SceneKit.Image("FuelIcon", gui.fuelSliderContainer);

		// The in-race rewards strip gets a single item built with the flag true, whereas the after
		// screen's three items use false.
		UiRewards rewards = SceneKit.Ui<UiRewards>("Rewards", h);
		rewards.rewards.Add(SceneKit.RewardItem("Reward", rewards.transform, true));
		gui.uiRewardsGame = rewards;

		GameObject finish = SceneKit.Hidden("FinishNow", h);
		gui.finishNowAnimation = finish.AddComponent<Animator>();
		// The button reaches GUIGame through the method name, so renaming ExecuteFinishNow breaks
		// the tap with no compile error.
		SceneKit.Button("FinishNowButton", finish.transform, "FINISH NOW", gui, "ExecuteFinishNow");

		UiPowerUp powerUp = SceneKit.Ui<UiPowerUp>("PowerUp", h);
		powerUp.container = SceneKit.Ui("Badge", powerUp.transform);
		powerUp.animation = SceneKit.Animation(powerUp.container, "Show", 0.3f);
		powerUp.icon = SceneKit.Image("Icon", powerUp.container.transform);
		powerUp.timeLabel = SceneKit.Text("Time", powerUp.container.transform);
		// Each of the eight power-up sprite fields gets its own blank sprite, so none of them is
		// left null.
		powerUp.BrushUP = SceneKit.BlankSprite();
		powerUp.CashOMagnet = SceneKit.BlankSprite();
		powerUp.CopFreezer = SceneKit.BlankSprite();
		powerUp.CopTime = SceneKit.BlankSprite();
		powerUp.Invisible = SceneKit.BlankSprite();
		powerUp.Micromachine = SceneKit.BlankSprite();
		powerUp.SuperSwitch = SceneKit.BlankSprite();
		powerUp.Turbo = SceneKit.BlankSprite();

		// The top strip moves in with the HUD: coins and the pause button (pulsing once the ride starts).
		CanvasGroup top = Group(SceneKit.Ui("HudTop", root), 0f);
		// The top strip is the only group in hudScreenMove and also starts at alpha 0.
		gui.hudScreenMove = new[] { top };
		gui.coinText = SceneKit.Text("CoinText", top.transform, "0");
		gui.pauseButton = SceneKit.Button("PauseButton", top.transform, "II", gui, "ExecutePauseButton");
		// The pulse is built but left disabled, and GUIGame reaches it only through
		// playHudAnimation.
		PlayAnimation pulse = gui.pauseButton.gameObject.AddComponent<PlayAnimation>();
		pulse.anim = SceneKit.Animation(gui.pauseButton.gameObject, "Pulse", 1f);
		pulse.enabled = false;
		gui.playHudAnimation = new[] { pulse };
	}

	static void Pause(GUIGame gui, Transform root)
	{
		// Unlike the HUD, its group alpha is 1, so the screen shows in full as soon as the object
		// is made active.
		gui.pauseScreen = Group(SceneKit.Hidden("Pause", root), 1f);
		Transform p = gui.pauseScreen.transform;
		SceneKit.Text("Title", p, "PAUSE");
		// Each toggle sends its GUIGame handler by name when it flips; see Switch for how the
		// caption and graphics follow.
		gui.toggleSound = Switch("ToggleSound", p, "SOUND", gui, "OptionsOnToggleValueChangedSound");
		gui.toggleMusic = Switch("ToggleMusic", p, "MUSIC", gui, "OptionsOnToggleValueChangedMusic");
		gui.toggleZoomSize = Switch("ToggleZoom", p, "ZOOM OUT", gui, "OptionsOnToggleValueChangedZoomSize");
		SceneKit.Button("ResumeButton", p, "RESUME", gui, "ExecuteResumeButton");
		SceneKit.Button("QuitButton", p, "QUIT", gui, "ExecuteQuitButton");
	}

	static void After(GUIGame gui, Transform root)
	{
		// Built after the main bar on purpose: the emitters below read gui.uiMainBar.
		gui.afterScreen = Group(SceneKit.Hidden("After", root), 1f);
		Transform a = gui.afterScreen.transform;
		gui.rideText = SceneKit.Text("RideText", a);
		gui.snapshotImage = SceneKit.Ui<RawImage>("Snapshot", a);
		gui.snapshotFlash = SceneKit.Image("Flash", gui.snapshotImage.transform);
		gui.infoCoinsText = SceneKit.Text("InfoCoins", a);
		gui.infoBlueprintsText = SceneKit.Text("InfoBlueprints", a);
		gui.inGameCoins = SceneKit.Image("InGameCoins", a).gameObject;
		gui.animatorInGameCoins = gui.inGameCoins.AddComponent<Animator>();
		gui.inGameBlueprints = SceneKit.Image("InGameBlueprints", a).gameObject;
		gui.animatorInGameBlueprints = gui.inGameBlueprints.AddComponent<Animator>();

		// This UiRewards differs from the HUD's: three items built with the flag false, plus a 400
		// by 40 bar with a progress fill and a labelled slider inside it.
		UiRewards rewards = SceneKit.Ui<UiRewards>("Rewards", a);
		Transform r = rewards.transform;
		for (int i = 0; i < 3; i++) rewards.rewards.Add(SceneKit.RewardItem("Reward" + i, r, false));
		rewards.barRT = Bar("Bar", r);
		rewards.progressBar = SceneKit.Image("ProgressBar", rewards.barRT);
		Size(rewards.progressBar.transform);
		rewards.sliderTransform = SceneKit.Ui("Slider", rewards.barRT).transform;
		rewards.sliderLabel = SceneKit.Text("SliderLabel", rewards.sliderTransform);
		// Each emitter starts at its own From point and targets a main bar text, e.g. coins fly to
		// uiMainBar.coinsText.
		rewards.coinsParticleEmitter = Emitter("CoinsEmitter", r, gui.uiMainBar.coinsText.transform);
		rewards.blueprintParticleEmitter = Emitter("BlueprintsEmitter", r, gui.uiMainBar.blueprintsText.transform);
		rewards.batteryParticleEmitter = Emitter("BatteryEmitter", r, gui.uiMainBar.batteryValue.transform);
		gui.uiRewardsMenu = rewards;

		// The offer of a car (SetCar); its content shows once the count-up is over.
		gui.canvasGroup = SceneKit.Ui("Content", a).AddComponent<CanvasGroup>();
		gui.carObject = SceneKit.Ui("CarOffer", gui.canvasGroup.transform);
		Transform car = gui.carObject.transform;
		gui.carImage = SceneKit.Image("CarImage", car);
		gui.carScaleAnimation = SceneKit.Animation(gui.carImage.gameObject, "CarScale", 0.3f);
		// Both light objects are children of the car image and are created hidden.
		gui.carLightLeft = SceneKit.Hidden("CarLightLeft", gui.carImage.transform);
		gui.carLightRight = SceneKit.Hidden("CarLightRight", gui.carImage.transform);
		gui.carName = SceneKit.Text("CarName", car);
		gui.carEngine = SceneKit.Text("CarEngine", car);
		gui.carRareObject = SceneKit.Ui("Rare", car);
		SceneKit.Text("Text", gui.carRareObject.transform, "RARE");
		// The price and BUY button live under Unlocked, so that object shows or hides them
		// together.
		gui.carContentUnlocked = SceneKit.Ui("Unlocked", car);
		gui.carPrice = SceneKit.Text("CarPrice", gui.carContentUnlocked.transform);
		SceneKit.Button("BuyCarButton", gui.carContentUnlocked.transform, "BUY", gui, "ExecuteButtonBuyCar");

		// The buttons fade in (their clip) at the end of the after screen, which lets them take taps.
		gui.buttonsCanvasGroup = Group(SceneKit.Ui("Buttons", a), 0f);
		gui.buttonsCanvasGroup.blocksRaycasts = false;
		GameObject buttons = gui.buttonsCanvasGroup.gameObject;
		gui.buttonsAnimation = buttons.AddComponent<Animation>();
		// The event name must match Fade.CurveAlphaOne, which sets this group's alpha to 1. Fade
		// finds the group with GetComponent, so the CanvasGroup has to be on the same object.
		gui.buttonsAnimation.AddClip(SceneKit.Clip("ButtonsIn", 0.3f, 0.3f, "CurveAlphaOne"), "ButtonsIn");
		buttons.AddComponent<Fade>();
		SceneKit.Button("MenuButton", buttons.transform, "MENU", gui, "ExecuteMenuButton");
		SceneKit.Button("CarStoreButton", buttons.transform, "CAR STORE", gui, "ExecuteCarStoreButton");
		Button share = SceneKit.Button("ShareButton", buttons.transform, "SHARE", gui, "ExecuteShareButton");
		// Unlike the other Animation calls in this file, this one passes no duration.
		gui.shareAnimation = SceneKit.Animation(share.gameObject, "SharePulse");
	}

	static void Meters(GUIGame gui, Transform root)
	{
		// The meters screen gets its own UiScreenMeters component, linked back to GUIGame and to
		// the same main bar the race GUI uses.
		gui.metersScreen = Group(SceneKit.Hidden("Meters", root), 1f);
		UiScreenMeters m = gui.metersScreen.gameObject.AddComponent<UiScreenMeters>();
		Transform t = m.transform;
		m.guiGame = gui;
		m.uiMainBar = gui.uiMainBar;
		// OK is wired to the meters component, not to GUIGame, and only its GameObject is kept.
		m.nextButton = SceneKit.Button("OkButton", t, "OK", m, "ExecuteButtonOK").gameObject;

		GameObject dt = SceneKit.Ui("DailyTask", t);
		m.dtAnimator = dt.AddComponent<Animator>();
		SceneKit.Text("Title", dt.transform, "DAILY TASK");
		m.dtProgressBar = SceneKit.Image("Progress", dt.transform);
		Size(m.dtProgressBar.transform);
		// The current-meters label is a child of the marker, so it follows the marker wherever the
		// marker is placed.
		m.dtBar = (RectTransform)SceneKit.Ui("Marker", dt.transform).transform;
		m.dtCurrentMeters = SceneKit.Text("CurrentMeters", m.dtBar);
		m.dtMaxMeters = SceneKit.Text("MaxMeters", dt.transform);
		m.dtRewardCoins = SceneKit.Ui("RewardCoins", dt.transform);
		m.dtRewardCoinsText = SceneKit.Text("Value", m.dtRewardCoins.transform);
		m.dtRewardBlueprint = SceneKit.Ui("RewardBlueprints", dt.transform);
		m.dtRewardBlueprintText = SceneKit.Text("Value", m.dtRewardBlueprint.transform);
		m.dtClaimButton = SceneKit.Button("ClaimDailyTaskButton", dt.transform, "CLAIM", m, "ExecuteButtonClaimDailyTask").gameObject;
		m.dtTimer = SceneKit.Text("Timer", dt.transform);

		// The Achievement root holds two siblings: Main, with the progress and claim controls, and
		// the hidden CompletedAll notice.
		Transform ach = SceneKit.Ui("Achievement", t).transform;
		m.aMainContainer = SceneKit.Ui("Main", ach);
		Transform a = m.aMainContainer.transform;
		SceneKit.Text("Title", a, "ACHIEVEMENT");
		m.aCount = SceneKit.Text("Count", a);
		m.aProgressBar = SceneKit.Image("Progress", a);
		Size(m.aProgressBar.transform);
		m.aBar = (RectTransform)SceneKit.Ui("Marker", a).transform;
		m.aCurrentMeters = SceneKit.Text("CurrentMeters", m.aBar);
		m.aFromMeters = SceneKit.Text("FromMeters", a);
		m.aToMeters = SceneKit.Text("ToMeters", a);
		m.aReward = SceneKit.Text("Reward", a);
		m.aRewardContainer = SceneKit.Ui("PowerUpReward", a);
		m.aPowerUpImage = SceneKit.Image("Icon", m.aRewardContainer.transform);
		m.aPowerUpText = SceneKit.Text("Text", m.aRewardContainer.transform);
		m.aClaimButton = SceneKit.Button("ClaimAchievementButton", a, "CLAIM", m, "ExecuteButtonClaimAchievement").gameObject;
		m.aCompletedAll = SceneKit.Hidden("CompletedAll", ach);
		SceneKit.Text("Text", m.aCompletedAll.transform, "ALL ACHIEVEMENTS COMPLETED");
		// As in the HUD's UiPowerUp, each power-up reward sprite is filled so none is null.
		m.aPuBrushUP = SceneKit.BlankSprite();
		m.aPuCashOMagnet = SceneKit.BlankSprite();
		m.aPuCopFreezer = SceneKit.BlankSprite();
		m.aPuCopTime = SceneKit.BlankSprite();
		m.aPuInvisible = SceneKit.BlankSprite();
		m.aPuMicromachine = SceneKit.BlankSprite();
		m.aPuSuperSwitch = SceneKit.BlankSprite();
		m.aPuTurbo = SceneKit.BlankSprite();
	}

	// Hidden (alpha 0) until its FadeIn clip; its own UiRewards builds the goals from the reward prefab.
	static UiScreenLastSave LastSave(Transform root)
	{
		GameObject go = SceneKit.Ui("LastSave", root);
		// Only the group's alpha is set here; its return value is not needed.
		Group(go, 0f);
		go.AddComponent<Fade>();
		Animator animator = go.AddComponent<Animator>();
		// The FadeIn and FadeOut event names match Fade's two methods, which set the group's alpha
		// to 1 and 0.
		animator.AddClip(SceneKit.Clip("FadeIn", 0.25f, 0f, "CurveAlphaOne"), "FadeIn");
		animator.AddClip(SceneKit.Clip("FadeOut", 0.25f, 0.25f, "CurveAlphaZero"), "FadeOut");
		UiScreenLastSave last = go.AddComponent<UiScreenLastSave>();
		Transform t = go.transform;
		last.animators = new[] { animator };
		SceneKit.Text("Title", t, "LAST CHANCE");
		last.textRefillFuel = SceneKit.Text("RefillText", t, "REFILL FUEL");
		last.totalCoinsText = SceneKit.Text("TotalCoins", t);
		// BuyLabel holds the whole buy button's GameObject, and FreeLabel below does the same for
		// the free button.
		last.BuyLabel = SceneKit.Button("LastSaveBuyButton", t, "BUY FUEL", last, "LastSaveWithCoins").gameObject;
		last.PriceLabel = SceneKit.Ui("Price", t);
		last.priceText = SceneKit.Text("Value", last.PriceLabel.transform);
		last.FreeLabel = SceneKit.Button("LastSaveFreeButton", t, "FREE", last, "FreeLastSave").gameObject;
		last.remainingFreeText = SceneKit.Text("Remaining", last.FreeLabel.transform);
		GameObject video = SceneKit.Ui("Bg2", t);
		// The video button sits inside Bg2, and only the button's child Text is kept, as it is for
		// GiveUp.
		last.textWatchVideo = SceneKit.Button("LastSaveVideoButton", video.transform, "WATCH VIDEO", last, "LastSaveWithVideo").GetComponentInChildren<Text>();
		last.countdownLabel = SceneKit.Text("Countdown", t);
		last.countdownLabelAnimation = SceneKit.Animation(last.countdownLabel.gameObject, "Tick", 0.3f);
		last.countdownCircle = SceneKit.Image("CountdownCircle", t);
		last.freeRepairAnimation = SceneKit.Animation(SceneKit.Ui("FreeRepairHint", t), "FreeRepair", 1f);
		last.giveUpLabel = SceneKit.Button("GiveUpButton", t, "GIVE UP", last, "ContinueWithoutLastSave").GetComponentInChildren<Text>();
		last.uiRewards = SceneKit.Ui<UiRewards>("Rewards", t);
		// Created once under an asset object, then reused by every later LastSave.
		if (rewardPrefab == null) rewardPrefab = SceneKit.RewardItem("Reward", Engine.NewAsset("RewardPrefab").transform, false);
		last.uiRewards.prefab = rewardPrefab;
		return last;
	}

	// Floating "+N" labels over picked coins and blueprints (Ui3DCoinLabel): each fades in and out with its clip.
	static void CoinsContainer()
	{
		Ui3DCoinContainer container = SceneKit.Go("CoinsContainer").AddComponent<Ui3DCoinContainer>();
		// A fixed pool of four labels, CoinLabel0 to CoinLabel3, held in index order.
		container.objects = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject label = SceneKit.Ui("CoinLabel" + i, container.transform);
			// Each label starts invisible, and only the Float clip's events bring it to alpha 1
			// and back to 0 through Fade.
			Group(label, 0f);
			label.AddComponent<Fade>();
			label.AddComponent<Animation>().AddClip(SceneKit.Clip("Float", 1f, 0f, "CurveAlphaOne", 0.9f, "CurveAlphaZero"), "Float");
			SceneKit.Text("Text1", label.transform);
			SceneKit.Text("Text2", label.transform);
			container.objects[i] = label;
		}
	}

	/// <summary>
	/// This always adds a new CanvasGroup, so each object should pass through it only once.
	/// </summary>
	static CanvasGroup Group(GameObject go, float alpha)
	{
		CanvasGroup g = go.AddComponent<CanvasGroup>();
		g.alpha = alpha;
		return g;
	}

	/// <summary>
	/// Every bar is 400 by 40; Size uses the same numbers so fills match their bars.
	/// </summary>
	static RectTransform Bar(string name, Transform parent)
	{
		return (RectTransform)SceneKit.Ui(name, parent, 400, 40).transform;
	}

	static void Size(Transform t)
	{
		((RectTransform)t).sizeDelta = new Vector2(400, 40);
	}

	/// <summary>
	/// The particle image starts inactive, and the emitter's From child is the start point while
	/// target is the end.
	/// </summary>
	static UiParticleEmitter Emitter(string name, Transform parent, Transform target)
	{
		UiParticleEmitter e = SceneKit.Ui<UiParticleEmitter>(name, parent);
		e.from = SceneKit.Ui("From", e.transform).transform;
		e.target = target;
		e.particle = SceneKit.Image("Particle", e.transform).gameObject;
		e.particle.SetActive(false);
		return e;
	}

	// A toggle whose changes go to GUIGame (as the scene's listener); its caption shows the state ("SOUND ON").
	static Toggle Switch(string name, Transform parent, string caption, GUIGame gui, string method)
	{
		// The toggle is created in the on state.
		Toggle toggle = SceneKit.Toggle(name, parent, true);
		// The bool is ignored: SendMessage calls the named method on every component of GUIGame's
		// object, so the handler has to read the toggle's state itself.
		toggle.onValueChanged.AddListener(on => gui.SendMessage(method));
		ToggleSwitch s = toggle.gameObject.AddComponent<ToggleSwitch>();
		s.caption = caption;
		s.label = SceneKit.Text("Label", toggle.transform);
		// Its graphics: the On / Off marks and the label's colour follow the state (UiToggle, hooked to the change).
		UiToggle graphics = toggle.gameObject.AddComponent<UiToggle>();
		graphics.toggle = toggle;
		graphics.visibleAtToggleOn = new[] { SceneKit.Image("On", toggle.transform).gameObject };
		graphics.visibleAtToggleOff = new[] { SceneKit.Image("Off", toggle.transform).gameObject };
		// The label is white when the toggle is on and grey when it is off.
		graphics.textColorAtToggleOn = new[] { new UiToggle.ToggleTextColor { text = s.label, color = Color.white } };
		graphics.textColorAtToggleOff = new[] { new UiToggle.ToggleTextColor { text = s.label, color = Color.grey } };
		// This is added after the GUIGame listener, so the graphics update runs after the handler
		// on each change.
		toggle.onValueChanged.AddListener(on => graphics.OnValueChanged());
		return toggle;
	}

	/// <summary>
	/// Stands in for the clips' alpha curves: events CurveAlphaOne / CurveAlphaZero set the CanvasGroup's alpha.
	/// </summary>
	public class Fade : MonoBehaviour
	{
		/// <summary>
		/// Both events assume a CanvasGroup on the same object; every caller in this file adds one
		/// first.
		/// </summary>
		void CurveAlphaOne() { GetComponent<CanvasGroup>().alpha = 1f; }
		void CurveAlphaZero() { GetComponent<CanvasGroup>().alpha = 0f; }
	}

	/// <summary>
	/// Stands in for the toggle's checkmark and click: the label shows the state, "tap TOGGLE Press" flips it.
	/// </summary>
	public class ToggleSwitch : MonoBehaviour
	{
		public string caption;
		public Text label;

		void Update()
		{
			// The label is rebuilt every frame, e.g. caption "MUSIC" with isOn false shows "MUSIC
			// OFF".
			label.text = caption + (GetComponent<Toggle>().isOn ? " ON" : " OFF");
		}

		void Press()
		{
			Toggle toggle = GetComponent<Toggle>();
			// A non-interactable toggle is left as it is; setting isOn to a new value raises
			// onValueChanged, which in turn runs Switch's listeners.
			if (toggle.IsInteractable()) toggle.isOn = !toggle.isOn;
		}
	}
}
