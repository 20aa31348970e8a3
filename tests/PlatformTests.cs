/*
 * Checks the game's platform layer through script-driven runs of the game: static calls into the
 * Android bridge, callbacks and JSON coming back from the native side, local notifications
 * scheduled on pause, and a few small UI behaviours. Each test boots a fresh save with
 * Harness.Boot, drives frames and taps with Harness.Do, and reads results from the scene, from
 * Engine.Errors or from console output captured by Log. The bridge tests depend on Boot having
 * opened the native class before any static AndroidPlugin call is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Android bridge, JSON, local notifications and the small UI components.</summary>
public class PlatformTests
{
	/// <summary>
	/// Runs the action with Console.Out swapped for a StringWriter and returns everything it
	/// printed; the finally block puts the old writer back even when the action throws, so later
	/// output is not lost.
	/// </summary>
	static string Log(Action a)
	{
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try { a(); }
		finally { Console.SetOut(old); }
		return w.ToString();
	}

	[Fact]
	public void BootOpensTheBridgeAndStaticCallsReachTheNativeClass()
	{
		// With the class handle cleared, a bridge call has nothing to call into and must throw,
		// which shows that the later calls only work because Boot sets it.
		AndroidPlugin.JNIclass = null;
		Assert.Throws<NullReferenceException>(() => AndroidPlugin.showAchievementDialog());

		string log = Log(() => { Harness.Boot(); Harness.Do("run 1"); });
		// Carriage returns are stripped so the two-line expectation matches whatever line ending
		// the writer used.
		Assert.Contains("AndroidJNI.AttachCurrentThread()\n[Android] com.brarozo.services.UnityCall class", log.Replace("\r", ""));
		Assert.NotNull(GameObject.Find("BrarozoInAppPurchaseController"));   // Loader is up

		log = Log(() =>
		{
			AndroidPlugin.setNotification(60, 1, "hi", 7);
			AndroidPlugin.unlockAch("ach1", 100f);
			AndroidPlugin.updateLeaderboard(5, "best");
			AndroidPlugin.buyProduct("coins1");
			AndroidPlugin.saveToPrefs("f", "d");
			AndroidPlugin.logAnalyticsEvent("ride", new Dictionary<string, object> { { "level", 3 } });
			AndroidPlugin.showErrorDialog("oops", true);
			AndroidPlugin.getDeviceID();
			AndroidPlugin.universalCall("_rateApp");
		});
		// Each expected line shows how arguments are printed: strings quoted, a float such as 100f
		// as "100", a bool as "True", and the analytics dictionary turned into a JSON object
		// string; calls with no arguments are logged by name alone.
		foreach (string call in new[] { "_setNotification(60, 1, \"hi\", 7)", "_unockAch(\"ach1\", 100)", "_updateLeaderboard(5, \"best\")",
			"_buyProduct(\"coins1\")", "_saveToPrefs(\"f\", \"d\")", "_logAnalyticsEvent(\"ride\", \"{\"level\":3}\")",
			"_showErrorDialog(\"oops\", True)", "_getDeviceID", "_rateApp" })
			Assert.Contains("[Android] com.brarozo.services.UnityCall " + call, log);
	}

	[Fact]
	public void NativeCallbacksReachThePurchaseControllerAndReadTheirJson()
	{
		Harness.Boot();
		Harness.Do("run 1");
		// Each tap sends a callback name plus its payload, so these exercise the JSON reading on
		// the receiving side; a cancelled purchase is only logged, and well-formed payloads leave
		// Engine.Errors empty.
		string log = Log(() => Harness.Do(
			"tap AndroidPlugin _buyPurchaseCallbackCancelled coins1",
			"tap AndroidPlugin _addOkCancelPopup {\"text\": \"Quit?\", \"onOk\": \"quit\"}",
			"tap AndroidPlugin OnMessage {\"message\": \"hello\"}"));
		Assert.Contains("purchase cancelled: coins1", log);
		Assert.Empty(Engine.Errors);

		// A failing callback is recorded in Engine.Errors rather than thrown out of Harness.Do,
		// which is why the test can assert on it afterwards.
		Harness.Do("tap AndroidPlugin _addOkCancelPopup {\"text\": \"Quit?\"}");   // no onOk: its read fails
		Assert.Contains(Engine.Errors, e => e.Contains("NullReferenceException"));
	}

	[Fact]
	public void CatalogueJsonFromTheNativeSideSetsTheCoinStorePrices()
	{
		Harness.Boot();
		// Only the first and third coin packs come back in the catalogue, and the store is opened
		// only after the callback, so the shown prices must come from this JSON.
		Harness.Do("run 1", "tap AndroidPlugin _loadInAppPurchasesCallbackOK [{\"id\": \"coins_pack_1\", \"formattedPrice\": \"0,99\\u00a0\\u20ac\"}, "
			+ "{\"id\": \"coins_pack_3\", \"formattedPrice\": \"4,99\\u00a0\\u20ac\"}]", "tap MainBar ExecuteButtonCoins", "run 3");
		string screen = Harness.Screen();
		Assert.Contains("StoreCoins/Product0/BuyButton/Text: 0,99\u00a0€", screen);
		Assert.Contains("StoreCoins/Product1/BuyButton/Text: -", screen);   // not in the catalogue
		Assert.Contains("StoreCoins/Product2/BuyButton/Text: 4,99\u00a0€", screen);
	}

	[Theory]
	[InlineData(true, false, 1)]    // battery empty: the battery-full notification too
	[InlineData(true, true, 0)]     // unlimited batteries: none for the battery
	[InlineData(false, false, -1)]  // notifications off: nothing scheduled
	public void PauseSchedulesTheNotifications(bool enabled, bool unlimited, int batteryNotes)
	{
		Harness.Boot();
		Harness.Do("run 1");
		// Everything the pause handler reads is set here, after boot, so the scheduled text
		// depends only on these values.
		GameSettings gs = Singleton<GameSettings>.Instance;
		gs.data.notificationsEnabled = enabled;
		gs.data.battery = 0;
		gs.data.batteryRefillTime = DateTime.UtcNow.AddMinutes(10.5);   // full after 10 + 7 x 20 min
		gs.data.coins = 0;
		gs.data.totalMetersTraveled = 428;   // past the first two achievements
		gs.UnlimitedBatteries = unlimited;
		gs.CarPreferences.carSettings[1].state = CarState.unlocked;
		string log = Log(() => Harness.Do("pause"));
		if (batteryNotes < 0)
		{
			Assert.DoesNotContain("Notification", log);
			return;
		}
		Assert.Contains("Notification #0 in ", log);
		Assert.Contains(" min: Splash Cars - Grab your pocket money to enjoy the day!", log);
		// The battery is empty with 10.5 minutes to the next unit, so it is full after 10.5 + 7 x
		// 20 = 150.5 minutes, which the expected text gives as 151.
		Assert.Equal(batteryNotes == 1, log.Contains("Notification #1 in 151 min: Splash Cars - You got the power! Battery fully charged."));
		// Reminder numbering follows the battery note: with it the three reminders are #2 to #4,
		// without it #1 to #3.
		int first = 1 + batteryNotes;
		string reminders = "";
		for (int i = 0; i < 3; i++)
		{
			// Reminders are two, four and six days out (2880 minutes each), and the rest of each
			// log line after its header is collected so the three messages can be checked in any
			// order.
			string head = "Notification #" + (first + i) + " in " + (2880 * (i + 1)) + " min: Splash Cars - ";
			int at = log.IndexOf(head);
			Assert.True(at >= 0, head);
			reminders += log.Substring(at + head.Length, log.IndexOf('\n', at) - at - head.Length);
		}
		Assert.Contains("You're only 172 meters from your destination - MAGNET POWER-UP", reminders);
		Assert.Contains("more blueprints, you'll unlock a new ride!", reminders);
		Assert.Contains("Just 1500 more coins", reminders);
	}

	[Theory]
	[InlineData(2, 1.5, false)]   // shown fewer than 3 times: waits a day
	[InlineData(3, 1.5, true)]    // 3 to 5 times: two days
	[InlineData(5, 2.5, false)]
	[InlineData(6, 2.5, true)]    // 6 and more: three days
	public void ResumeWaitsOneTwoOrThreeDaysForTheNotificationPopup(int shown, double daysAgo, bool stillWaiting)
	{
		Harness.Boot();
		Harness.Do("run 1");
		GameSettings gs = Singleton<GameSettings>.Instance;
		gs.data.showedNotifPopupCounter = shown;
		// The popup time is stored as whole seconds since the Unix epoch, so daysAgo = 1.5 gives a
		// stamp 129600 seconds ago.
		gs.data.showedNotifPopupTime = (int)(DateTime.UtcNow.AddDays(-daysAgo) - new DateTime(1970, 1, 1)).TotalSeconds;
		Harness.Do("pause", "resume");
		// With 3 showings the wait is two days, so 1.5 days ago is still too soon and the flag
		// stays true; with 2 showings one day has passed and it is cleared.
		Assert.Equal(stillWaiting, gs.ShowedNotifPopups);
	}

	[Fact]
	public void SponsorPayWarningNamesTheCallingMethod()
	{
		Harness.Boot();
		Harness.Do("run 1");
		// On this platform the ads video call does nothing but log a warning that also names the
		// method it came from.
		string log = Log(() => Singleton<AdsController>.Instance.callVideo());
		Assert.Contains("WARNING: SponsorPay plugin is not available on this platform.", log);
		Assert.Contains("WARNING: the \"callVideo\" method does not do anything", log);
	}

	[Fact]
	public void RideShowsCoinLabelsAndPulsesTapToRide()
	{
		Harness.Boot();
		Harness.Do("run 2");
		Text tap = GameObject.Find("Canvas/TapToRide/Text").GetComponent<Text>();
		// The tap prompt's alpha follows Lerp(0.2, 1, PingPong(time, 1)); at time 2.3 PingPong
		// gives 0.3 and the alpha is 0.2 + 0.8 x 0.3 = 0.44. It is checked twice so a fixed alpha
		// cannot pass.
		Assert.Equal(Mathf.Lerp(0.2f, 1f, Mathf.PingPong(Time.time, 1f)), tap.color.a, 3);
		Harness.Do("run 0.3");
		Assert.Equal(Mathf.Lerp(0.2f, 1f, Mathf.PingPong(Time.time, 1f)), tap.color.a, 3);

		Harness.Do("touch", "run 0.5");   // the lane's first two coins (value 2)
		Assert.Contains("CoinsContainer/CoinLabel0/Text1: +2", Harness.Screen());
		Assert.Contains("CoinsContainer/CoinLabel1/Text2: +2", Harness.Screen());
	}

	[Fact]
	public void MenuPulsesPlayAndSpinsTheLoadingScreen()
	{
		// The save made on the first boot is reused so the second boot starts past the first-run
		// flow and lands on the main menu.
		string save = Harness.Boot();
		Harness.Do("run 3", "quit");
		Harness.Boot(save);
		Harness.Do("run 3.5");
		Transform play = GameObject.Find("MenuCanvas/MainMenu/PlayButton").transform;
		// A pulse between 1 and 1.1 times its size; exactly 1 would mean the pulse is not running.
		Assert.True(play.localScale.x > 1f && play.localScale.x <= 1.1f);
		Harness.Do("tap ClaimButton Press", "run 1", "tap PlayButton Press", "run 1");   // the daily bonus popup first   // the main menu closes: its scale comes back
		Assert.Equal(Vector3.one, play.localScale);

		Singleton<UiManagerMenu>.Instance.LoadingScreenVisibility = true;
		Transform spinner = GameObject.Find("MenuCanvas/LoadingScreen/Spinner").transform;
		Harness.Do("run 0.1");
		Vector3 before = spinner.up;
		Engine.Step();
		// The sign of the cross product's z component gives the turn direction, so the angle alone
		// is not enough to prove the spin is clockwise.
		Assert.Equal(5f, Vector3.Angle(before, spinner.up), 2);   // 5 degrees a frame, clockwise
		Assert.True(Vector3.Cross(before, spinner.up).z < 0f);
	}

	[Fact]
	public void AnchorMovesOntoTheCanvasAndControllerHidesOrDestroys()
	{
		Harness.Boot();
		Transform badge = null;
		GameObjectController hide = null, kill = null;
		// The scene is built by hand so SetUIAnchor and GameObjectController are tested apart from
		// any level content.
		Engine.Build(() =>
		{
			GameObject canvas = SceneKit.Ui("Canvas", null);
			canvas.AddComponent<Canvas>();
			GameObject panel = SceneKit.Ui("Panel", canvas.transform);
			panel.transform.localPosition = new Vector3(300, 100, 0);
			badge = SceneKit.Ui("Badge", panel.transform).transform;
			badge.localPosition = new Vector3(10, 20, 0);
			badge.gameObject.AddComponent<SetUIAnchor>();
			hide = SceneKit.Ui("Hint", canvas.transform).AddComponent<GameObjectController>();
			kill = SceneKit.Ui("Burst", canvas.transform).AddComponent<GameObjectController>();
		});
		Engine.Step();
		Assert.Equal("Canvas", badge.parent.name);
		// The badge is reparented to the canvas but keeps its local offset (10, 20) rather than
		// its world place under the panel at (300, 100).
		Assert.Equal(new Vector3(10, 20, 0), badge.localPosition);

		hide.SendMessage("Deactivate");
		kill.SendMessage("Destroy");
		Engine.Step();
		Assert.False(hide.gameObject.activeSelf);
		// Unity's overloaded == reports a destroyed component as null, so this proves the object
		// was destroyed, not only disabled.
		Assert.True(kill == null);
	}
}
