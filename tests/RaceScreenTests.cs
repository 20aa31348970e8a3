/*
 * Drives the race screens on the first level of a fresh save: the HUD bars and goal lines, the
 * pause menu and its saved toggles, the last-chance revive screen in its first-time, paid, free
 * and video forms, the meters and after screens, and the snapshot that is shared as a PNG. The
 * static properties re-read the singletons on every access, so they always reflect the objects of
 * the current boot. RideDry and QuitToAfterScreen are the two shared paths into the last-chance
 * screen and the after screen; the tests call Harness.Boot before either.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The race screens on Level_01 of a fresh save: HUD, pause, last chance, meters, after screen, snapshot and share.
public class RaceScreenTests
{
	static GUIGame Gui { get { return Singleton<GameController>.Instance.GuiGame; } }
	static GameSettings Gs { get { return Singleton<GameSettings>.Instance; } }
	static Car CarScript { get { return Singleton<GameController>.Instance.CarScript; } }

	/// <summary>
	/// Looks through all the music manager's audio sources, inactive ones included, for a playing
	/// source whose clip has exactly this name.
	/// </summary>
	static bool Playing(string clip) { return Singleton<MusicManager>.Instance.GetComponentsInChildren<AudioSource>(true).Any(s => s.clip != null && s.clip.name == clip && s.isPlaying); }

	/// <summary>
	/// Advances the game a quarter second at a time until the condition holds or the time runs out;
	/// it does not fail on timeout, so callers assert the condition afterwards.
	/// </summary>
	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.25f)
			Harness.Do("run 0.25");
	}

	static bool Active(string path) { return GameObject.Find(path) != null; }

	// The pause toggle's mark for its state is shown and the other hidden (UiToggle).
	static bool Shows(Transform toggle, string mark) { return toggle.Find(mark).gameObject.activeSelf && !toggle.Find(mark == "On" ? "Off" : "On").gameObject.activeSelf; }
	/// <summary>
	/// The label colour is how the pause menu shows a toggle's state: white when on, grey when off.
	/// </summary>
	static Color Label(Transform toggle) { return toggle.Find("Label").GetComponent<Text>().color; }

	// Starts the ride, burns the fuel fast and waits for the last chance.
	static void RideDry()
	{
		Harness.Do("run 2", "touch", "run 0.5");
		// A consumption of 40 empties the tank within a few seconds, well inside the 15-second
		// wait.
		CarScript.fuelConsumption = 40f;
		RunUntil(() => Gui.uiScreenLastSave.isShowing, 15f);
		Assert.True(Gui.uiScreenLastSave.isShowing);
	}

	// Ends the ride through pause and quit, waits for the meters screen's OK and opens the after screen.
	static void QuitToAfterScreen()
	{
		Harness.Do("tap PauseButton Press", "run 0.2", "tap QuitButton Press");
		// Both the OK button and an enabled GUI raycaster are awaited, so the OK tap comes when
		// the screen can take input.
		RunUntil(() => Active("Canvas/Meters/OkButton") && Gui.myRaycaster.enabled, 8f);
		Harness.Do("tap OkButton Press");
	}

	[Fact]
	public void HudShowsHealthPaintFuelAndNotifiesEachGoalOnce()
	{
		Harness.Boot();
		Harness.Do("run 2");
		GUIGame gui = Gui;
		Assert.Equal("100%", gui.healthText.text);
		// One line per goal (5, 15, 30 %) on the 400-wide bar.
		Assert.Equal(new[] { 20, 60, 120 }, gui.paintLinesRectTransform.Select(r => Mathf.RoundToInt(r.anchoredPosition.x)));

		Harness.Do("touch");
		bool star = false;
		for (int i = 0; i < 20; i++) { Harness.Do("run 0.1"); star |= Playing("RewardStar1"); }
		// Advancing 0.1 s per frame, the star sound is OR-ed over all 20 steps because it plays
		// only briefly once the first goal is reached.
		Assert.Equal("98%", gui.healthText.text);   // one barrier hit: 1/50 of the health
		Assert.Equal(0.98f, gui.healthProgressBar.fillAmount, 3);

		float paint = Singleton<GameController>.Instance.maskCamera.PercentCompleted;
		Assert.InRange(paint - int.Parse(gui.paintText.text.TrimEnd('%')), 0f, 1.5f);   // shown a frame behind the paint
		Assert.Equal(40f, gui.paintIconRectTransform.anchoredPosition.x, 2);   // the icon is held at 10% of the bar
		Assert.True(star);
		Assert.Equal("+100", GameObject.Find("Canvas/Hud/Rewards/Reward/Panel/CoinValue").GetComponent<Text>().text);
		// A 200 x 200 patch at the origin takes the paint to 100%, which shows the icon held at
		// the upper end of the bar.
		Singleton<GameController>.Instance.maskCamera.UpdateGrid(Vector3.zero, new Vector2(200f, 200f));
		Harness.Do("run 0.1");
		Assert.Equal("100%", gui.paintText.text);
		Assert.Equal(360f, gui.paintIconRectTransform.anchoredPosition.x, 2);   // and at 90%

		float fuel = CarScript.CurrentFuel / CarScript.fuelCapacity;
		// The slider maps the fuel fraction onto -200..200 across the 400-wide bar, e.g. a half
		// tank sits at 0; the 8-unit tolerance allows for the easing.
		Assert.InRange(gui.fuelSlider.anchoredPosition.x - (400f * fuel - 200f), -8f, 8f);   // eases toward the fuel left
		Assert.Equal(Color.white, gui.fuelIcon.color);
		CarScript.fuelConsumption = 40f;
		bool red = false, lowGas = false;
		// Both flags are OR-ed over the loop because the red icon and the low-gas sound need only
		// appear at some point while the tank drains.
		for (int i = 0; i < 30; i++) { Harness.Do("run 0.1"); red |= gui.fuelIcon.color == Color.red; lowGas |= Playing("LowGas"); }
		Assert.True(red && lowGas);
	}

	[Fact]
	public void PauseOnlyAfterStartTogglesAreSavedResumeQuitAndSnapshotAtTheEnd()
	{
		string save = Harness.Boot();
		// Pausing before the first touch does nothing, so the ride must be started before the
		// pause menu can open.
		Harness.Do("run 2", "tap PauseButton Press", "run 0.2");
		Assert.False(GameController.isPaused);
		Harness.Do("touch", "run 1", "tap PauseButton Press", "run 0.2");
		Assert.True(GameController.isPaused && Active("Canvas/Pause"));
		Assert.Null(Gui.snapCamera.targetTexture);   // nothing hit yet: no snapshot
		Transform zoom = GameObject.Find("Canvas/Pause/ToggleZoom").transform, sound = GameObject.Find("Canvas/Pause/ToggleSound").transform;
		Assert.True(Shows(zoom, "Off") && Shows(sound, "On"));   // the saved options
		// The zoom toggle starts off, so its label is grey.
		Assert.Equal(Color.grey, Label(zoom));

		Harness.Do("tap ToggleZoom Press", "tap ToggleSound Press", "run 1");
		Assert.True(Gs.data.options.zoomSize);
		Assert.False(Gs.data.options.sound);
		Assert.True(Shows(zoom, "On") && Shows(sound, "Off"));
		Assert.Equal(Color.white, Label(zoom));
		Assert.Equal(Color.grey, Label(sound));
		Assert.True(Camera.main.orthographicSize > 21f);   // zooms out to sizeFar at once

		Harness.Do("tap ResumeButton Press", "run 0.2");
		Assert.False(GameController.isPaused || Active("Canvas/Pause"));
		Harness.Do("tap PauseButton Press", "run 0.2", "tap QuitButton Press", "run 0.5");
		Assert.True(Active("Canvas/Meters"));
		// Quitting from pause takes a snapshot even though no hit took one earlier in this ride.
		Assert.Same(Gui.snapRenderTexture, Gui.snapCamera.targetTexture);   // one is taken at the end

		// The options are checked again after a reboot on the same save, proving the pause toggles
		// were written to it.
		Harness.Do("quit");
		Harness.Boot(save);
		Harness.Do("run 1");
		Assert.True(Gs.data.options.zoomSize);
		Assert.False(Gs.data.options.sound);
	}

	[Fact]
	public void LastChanceFirstTimeHintThenCoinsReviveAndSecondEmptyTankEnds()
	{
		Harness.Boot();
		RideDry();
		UiScreenLastSave last = Gui.uiScreenLastSave;
		// The first revive costs 50 coins out of the fresh save's 2000, and no free save or video
		// offer is shown.
		Assert.Equal("50", last.priceText.text);
		Assert.Equal("2000", last.totalCoinsText.text);
		Assert.False(Active("Canvas/LastSave/Bg2") || Active("Canvas/LastSave/LastSaveFreeButton"));
		Assert.Equal(3, last.uiRewards.rewards.Count);
		Harness.Do("run 1.2");
		Assert.True(last.freeRepairAnimation.isPlaying);
		Assert.Equal("", last.countdownLabel.text);
		// With 1.2 s already passed, another 11 s would outlast a 10-second countdown, yet the
		// first showing stays open.
		Harness.Do("run 11");
		Assert.True(last.isShowing);   // no countdown the first time

		Harness.Do("tap LastSaveBuyButton Press", "run 0.5");
		// 2000 - 50 = 1950, and the revive also restores full health and fuel and unpauses the
		// ride.
		Assert.Equal(1950, (int)Gs.data.coins);
		Assert.Equal(1, (int)Gs.data.lastSavesUsed);   // the next revive costs more
		Assert.Equal(1f, CarScript.Health);
		Assert.True(CarScript.CurrentFuel > 0f && !GameController.isPaused);
		// The second empty tank is not offered another chance and goes straight to the meters
		// screen.
		RunUntil(() => Active("Canvas/Meters"), 10f);
		Assert.True(Active("Canvas/Meters"));
	}

	[Fact]
	public void LastChanceLaterCountsDownToGiveUpAndSaysFinishOnceLastGoalMet()
	{
		Harness.Boot();
		Harness.Do("run 1");
		// Marking the screen as already seen brings back the countdown, one revive used doubles
		// the price to 100, and 30% is this level's last goal, so giving up reads FINISH.
		Gs.data.showedLastScreen = true;
		Gs.data.lastSavesUsed = 1;
		Gs.LevelPreferences.CurrentLevel.percentCompleted = 30f;
		RideDry();
		UiScreenLastSave last = Gui.uiScreenLastSave;
		Assert.Equal("100", last.priceText.text);
		Assert.Equal("FINISH", last.giveUpLabel.text);
		Assert.Equal("10", last.countdownLabel.text);
		// After 9.5 s the 10-second countdown is still running, after 10.5 s it has closed, and
		// half a second later the meters screen is up.
		Harness.Do("run 9.5");
		Assert.True(last.isShowing);
		Harness.Do("run 1");
		Assert.False(last.isShowing);
		Harness.Do("run 0.5");
		Assert.True(Active("Canvas/Meters"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FreeReviveOrTheVideoRefillOfCoinBuyers(bool coinsBought)
	{
		Harness.Boot();
		Harness.Do("run 1");
		Gs.data.freeSaves = 1;
		Gs.data.coinsBought = coinsBought ? 1 : 0;
		RideDry();
		UiScreenLastSave last = Gui.uiScreenLastSave;
		Assert.Equal("1 FREE SAVE REMAINING", last.remainingFreeText.text);
		Assert.False(Active("Canvas/LastSave/LastSaveBuyButton"));
		// The video button appears only for players who have bought coins, and using it leaves the
		// free save unspent.
		Assert.Equal(coinsBought, Active("Canvas/LastSave/Bg2/LastSaveVideoButton"));
		Harness.Do(coinsBought ? "tap LastSaveVideoButton Press" : "tap LastSaveFreeButton Press", "run 0.5");
		Assert.Equal(coinsBought ? 1 : 0, (int)Gs.data.freeSaves);
		// Neither revive costs coins, so the fresh save's 2000 are untouched.
		Assert.Equal(2000, (int)Gs.data.coins);
		Assert.True(CarScript.CurrentFuel > 0f && !GameController.isPaused && !last.isShowing);
	}

	[Fact]
	public void AfterScreenCountsUpOnceGrantsGoalsAndMovesTutorial()
	{
		Harness.Boot();
		Harness.Do("run 2", "touch", "run 2");
		GameController gc = Singleton<GameController>.Instance;
		float paint = gc.maskCamera.PercentCompleted;
		QuitToAfterScreen();
		// The tap lands during the after screen's opening delay and jumps the counters to their
		// final values with the buttons fully shown.
		Harness.Do("run 0.8", "touch", "run 0.2");   // a tap before the count-up starts skips it
		Assert.Equal("+" + gc.CoinsCollected, Gui.infoCoinsText.text);
		Assert.Equal("+" + gc.BlueprintsCollected, Gui.infoBlueprintsText.text);
		Assert.Equal(1f, Gui.buttonsCanvasGroup.alpha);
		Harness.Do("run 3");

		Assert.Equal("ARTISTIC BABY STEPS!", Gui.rideText.text);
		// The fresh 2000 coins plus the ride's coins plus the 100 for the 5% goal, which is also
		// marked as rewarded.
		Assert.Equal(2000 + gc.CoinsCollected + 100, (int)Gs.data.coins);   // the 5% goal's 100 coins
		Assert.Equal(gc.BlueprintsCollected, (int)Gs.data.blueprints);
		Assert.True(Gs.LevelPreferences.CurrentLevel.rewards[0].isRewarded);
		Assert.Equal(paint, Gs.LevelPreferences.CurrentLevel.percentCompleted);
		Assert.Equal(TutorialState.GoToMainMenu, Singleton<Tutorial>.Instance.State);
		Assert.Equal("PICKUP", Gui.carName.text);
		// PICKUP at 1500 is shown as the next car, and with at least 2000 coins the car icon
		// notification says it is affordable.
		Assert.Equal(Functions.GetCurrencyFormat(1500), Gui.carPrice.text);

		Assert.True(Gs.data.carIconNotification.show && Gs.data.carIconNotification.hasEnoughtCoins);   // PICKUP is affordable
		Harness.Do("tap MenuButton Press", "run 3");
		Assert.True(Active("MenuCanvas/StoreCars"));
	}

	[Fact]
	public void SnapshotPriorityAndShareWritesPng()
	{
		string save = Harness.Boot();
		Harness.Do("run 2", "touch", "run 2");   // the rigid crate takes a snapshot (priority 2)
		GUIGame gui = Gui;
		Assert.Same(gui.snapRenderTexture, gui.snapCamera.targetTexture);
		float size = gui.snapCamera.orthographicSize;
		Camera.main.orthographicSize = 40f;
		// A priority-1 request may not replace a priority-2 snapshot, while a second priority-2
		// request does and re-frames the snapshot camera.
		gui.RenderSnapshot(1);
		Assert.Equal(size, gui.snapCamera.orthographicSize);   // a lower one never replaces it
		gui.RenderSnapshot(2);
		Assert.Equal(30f, gui.snapCamera.orthographicSize);

		QuitToAfterScreen();
		Harness.Do("run 8");
		Assert.NotNull(gui.snapshotImage.texture);
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);   // the JNI stand-in logs each call
		try { Harness.Do("tap ShareButton Press"); } finally { Console.SetOut(console); }
		// Sharing writes snapshot.png into the save folder and passes its file URI in a
		// startActivity call, both read back here.
		byte[] png = File.ReadAllBytes(Path.Combine(save, "snapshot.png"));
		// PNG signature, then the IHDR chunk of a 1024 x 1024 image
		Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 4, 0, 0, 0, 4, 0 }, png.Take(24));
		Assert.Contains("startActivity", log.ToString());
		Assert.Contains("file://" + save + "/snapshot.png", log.ToString());
	}
}
