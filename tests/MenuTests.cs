/*
 * Drives the menu through Harness commands and checks the popup queue, each popup's labels and
 * buttons, screen navigation with Back, the main bar and the store bar. Pm, Menu and Gs read the
 * singletons on every use, so they follow a reboot. Open and Active test whether GameObject.Find
 * finds a path, Txt reads a label, Playing scans MusicManager's sources, and Log captures what
 * commands write to the console, which is how toasts and OpenURL calls are seen.
 */
using System;
using System.IO;
using System.Linq;
using Brarozo.InAppPurchase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The popup queue, each popup, menu navigation, the main bar and the store bar.</summary>
public class MenuTests
{
	static PopupManager Pm { get { return Singleton<PopupManager>.Instance; } }
	static UiManagerMenu Menu { get { return Singleton<UiManagerMenu>.Instance; } }
	static GameSettings Gs { get { return Singleton<GameSettings>.Instance; } }

	static bool Open(string popup) { return Active("PopupCanvas/" + popup); }
	static bool Active(string path) { return GameObject.Find(path) != null; }
	static string Txt(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

	static bool Playing(string sound)
	{
		// True when any source under MusicManager, inactive ones included, is playing a clip with
		// the given name.
		return Singleton<MusicManager>.Instance.GetComponentsInChildren<AudioSource>(true).Any(s => s.isPlaying && s.clip != null && s.clip.name == sound);
	}

	/// <summary>Console lines the commands print (toasts, OpenURL).</summary>
	static string Log(params string[] commands)
	{
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		// Console.Out is restored in finally, so a failing command does not leave later output
		// going into this writer.
		try { Harness.Do(commands); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	/// <summary>
	/// The second boot of a save opens the menu with a claimable DailyBonusPopup that neither a
	/// background tap nor Back closes. Four requests are then queued on the Options screen; only
	/// the first shows, over a background at alpha 0.7. After Continue the popup is still fading at
	/// 0.1 s and the next appears only by 0.5 s; Back and a background tap each close one popup
	/// without leaving Options, and the background hides once the queue is empty.
	/// </summary>
	[Fact]
	public void PopupsQueueOneAtATimeAndBackOrATapOutsideClosesThem()
	{
		string save = Harness.Boot();
		Harness.Do("run 3", "quit");
		Harness.Boot(save);
		Harness.Do("run 3", "tap PopupBackground Press", "key Escape", "run 1");
		Assert.True(Open("DailyBonusPopup"));   // a claimable bonus stays
		Harness.Do("tap ClaimButton Press", "run 1", "tap OptionsButton Press", "run 1");
		Pm.ShowSimplePopup("HELLO", "first of three");
		Pm.ShowRateAppPopup();
		Pm.ShowiCloudPopup();
		Pm.ShowLastSavePopup();
		Harness.Do("run 0.5");
		Assert.Equal("HELLO", Txt("SimplePopup/Title"));
		Assert.Equal("first of three", Txt("SimplePopup/Text"));
		Assert.True(Pm.popupBackground.gameObject.activeSelf);
		Assert.Equal(0.7f, Pm.popupBackground.color.a, 3);

		Harness.Do("tap SimplePopup/ContinueButton Press", "run 0.1");
		Assert.True(Open("SimplePopup"));   // fading out
		Assert.False(Open("RateAppPopup"));
		Harness.Do("run 0.4");
		Assert.False(Open("SimplePopup"));
		Assert.True(Open("RateAppPopup"));

		Harness.Do("key Escape", "run 0.6");
		Assert.False(Open("RateAppPopup"));
		Assert.True(Open("iCloudPopup"));
		Assert.Equal(UiManagerMenu.Screens.Options, Menu.CurrentScreen);   // Back only closed the popup
		Harness.Do("tap PopupBackground Press", "run 0.6");
		Assert.False(Open("iCloudPopup"));
		Assert.False(Pm.popupBackground.gameObject.activeSelf);

		// The LastSave request showed nothing: Back navigates again.
		Harness.Do("key Escape", "run 1");
		Assert.Equal(UiManagerMenu.Screens.MainMenu, Menu.CurrentScreen);
	}

	/// <summary>
	/// Five batteries and a refill 10 minutes ahead put the first coin price at 25. With 2100 coins
	/// the buy gives a sixth battery for 25 (2075 left) and the popup closes; with 10 nothing
	/// changes, NoCoins plays, the price turns red and the popup stays, its coin total back to
	/// black. With no catalogue loaded the video button is disabled and the store price reads "-";
	/// once battery_refill is loaded, reopening shows the next coin price, 50, and the store's
	/// price string.
	/// </summary>
	[Theory]
	[InlineData(2100, true)]
	[InlineData(10, false)]
	public void EnergyRefillBuysABatteryForCoinsAtTheNextPrice(int coins, bool enough)
	{
		SaveTests.InMenu();
		Gs.data.battery = 5;
		Gs.data.batteryRefillTime = DateTime.UtcNow.AddMinutes(10);
		Gs.data.coins = coins;
		Pm.ShowEnergyRefillPopup();
		Harness.Do("run 0.5");
		Assert.Equal("25", Txt("EnergyRefillPopup/PriceText"));
		Assert.Equal(coins.ToString(), Txt("EnergyRefillPopup/TotalCoinsText"));
		Assert.Equal("1 / 8", Txt("EnergyRefillPopup/BatteryAmountText"));
		Assert.False(GameObject.Find("EnergyRefillPopup/WatchVideoButton").GetComponent<Button>().interactable);
		Assert.Equal("-", Txt("EnergyRefillPopup/PriceInAppText"));

		Harness.Do("tap EnergyRefillPopup/BuyButton Press");
		Assert.Equal(enough ? 6 : 5, (int)Gs.data.battery);
		Assert.Equal(enough ? 2075 : 10, (int)Gs.data.coins);
		Assert.Equal(!enough, Playing("NoCoins"));
		Assert.Equal(!enough, Pm.energyRefillPopup.priceText.color.r > 0.5f && Pm.energyRefillPopup.priceText.color.g == 0f);
		Harness.Do("run 0.6");
		Assert.Equal(!enough, Open("EnergyRefillPopup"));
		if (!enough)
		{
			Assert.Equal(Color.black, Pm.energyRefillPopup.totalCoinsText.color);   // after a red flash
			return;
		}

		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<PurchaseController>()
			.LoadInAppPurchasesCallbackOK("[{\"id\":\"battery_refill\",\"formattedPrice\":\"0,99 €\"}]");
		Pm.ShowEnergyRefillPopup();
		Harness.Do("run 0.5");
		Assert.Equal("50", Txt("EnergyRefillPopup/PriceText"));
		Assert.Equal("0,99 €", Txt("EnergyRefillPopup/PriceInAppText"));
	}

	/// <summary>
	/// With 5 finished levels, RateButton marks the app rated and keeps the count, LaterButton
	/// leaves it unrated and resets the count to 0; in both cases the captured console holds no
	/// OpenURL.
	/// </summary>
	[Theory]
	[InlineData("RateButton", true, 5)]
	[InlineData("LaterButton", false, 0)]
	public void RatePopupTellsRateAppManagerAndOpensNoStoreOffAPhone(string button, bool rated, int levelsAfter)
	{
		SaveTests.InMenu();
		Gs.data.rateApp.finishedLevels = 5;
		Pm.ShowRateAppPopup();
		Harness.Do("run 0.5");
		string log = Log("tap RateAppPopup/" + button + " Press", "run 0.5");
		Assert.DoesNotContain("OpenURL", log);
		Assert.False(Open("RateAppPopup"));
		Assert.Equal(rated, Gs.data.rateApp.rated);
		Assert.Equal(levelsAfter, Gs.data.rateApp.finishedLevels);
	}

	/// <summary>
	/// With the regular and sale packs loaded, activating the sale shows nothing at once; the popup
	/// is expected on the next menu load only, with a 24-hour countdown and both prices. A buy
	/// shows the loading screen, and a later menu load does not reopen it. Opened directly, the
	/// popup closes once the sale start is moved 25 hours back, leaving no current popup.
	/// </summary>
	[Fact]
	public void InAppSalePopupCountsDownAndClosesWhenTheSaleEnds()
	{
		SaveTests.InMenu();
		GameObject.Find("BrarozoInAppPurchaseController").GetComponent<PurchaseController>().LoadInAppPurchasesCallbackOK(
			"[{\"id\":\"coins_pack_1\",\"formattedPrice\":\"$2\"},{\"id\":\"coins_pack_1_sale\",\"formattedPrice\":\"$1\"}]");
		Singleton<InAppSales>.Instance.ActivateInApp1Sale();
		Harness.Do("run 0.5");
		Assert.False(Open("InApp1SalePopUp"));
		Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.MainMenu);   // it opens on the next menu, once
		Harness.Do("run 1");
		Assert.Matches("^23:59:[0-5]\\d$", Txt("InApp1SalePopUp/Time"));
		Assert.Equal("10 000", Txt("InApp1SalePopUp/CoinReward"));
		Assert.Equal("$2", Txt("InApp1SalePopUp/OldPrice"));
		Assert.Equal("NOW $1", Txt("InApp1SalePopUp/NewPrice"));
		int coins = Gs.data.coins;
		Harness.Do("tap InApp1SalePopUp/BuyButton Press", "run 0.5");
		Assert.True(Menu.LoadingScreenVisibility);
		Assert.Equal(coins, (int)Gs.data.coins);   // the billing stand-in answers unpaid
		Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.MainMenu);
		Harness.Do("run 1");
		Assert.False(Open("InApp1SalePopUp"));

		Pm.ShowInApp1SalePopup();
		Harness.Do("run 0.5");
		Assert.True(Open("InApp1SalePopUp"));
		Gs.data.inApp1SaleTime = DateTime.UtcNow.AddHours(-25);
		Harness.Do("run 1");
		Assert.False(Open("InApp1SalePopUp"));
		Assert.Null(Pm.GetActualPopup);
	}

	/// <summary>
	/// Starts with no cloud data, saves, and expects the data label to show the save's date; after
	/// coins are set to 1, loading restores the saved coins.
	/// </summary>
	[Fact]
	public void ICloudPopupSavesAndLoadsTheGame()
	{
		SaveTests.InMenu();
		Harness.Do("tap OptionsButton Press", "run 1", "tap ICloudButton Press", "run 0.5");
		Assert.Equal("iCLOUD DATA: NONE", Txt("iCloudPopup/DataText"));
		Harness.Do("tap SaveButton Press", "run 1");
		Assert.Equal("SAVED!", Txt("iCloudPopup/StatusText"));
		Assert.Equal("iCLOUD DATA: " + Singleton<iCloudSave>.Instance.GetiCloudSaveDate(), Txt("iCloudPopup/DataText"));
		int coins = Gs.data.coins;
		Gs.data.coins = 1;
		Harness.Do("tap iCloudPopup/CloseButton Press", "run 0.5", "tap ICloudButton Press", "run 0.5", "tap LoadButton Press", "run 1");
		Assert.Equal("LOADED!", Txt("iCloudPopup/StatusText"));
		Assert.Equal(coins, (int)Gs.data.coins);
	}

	/// <summary>
	/// The left light is sampled 45 times at 0.03 s after a 0.5 s wait, counting off-to-on changes;
	/// the test expects 3 blinks, ending with the light off, and car 3's sprite in the popup.
	/// </summary>
	[Fact]
	public void FreeCarPopupShowsTheCarAndBlinksItsLights()
	{
		SaveTests.InMenu();
		Gs.data.gotFreeCarLevel10 = true;
		Gs.data.gotFreeCarLevel10CarIndex = 3;
		Harness.Do("tap PlayButton Press", "run 0.5");
		int blinks = 0;
		bool on = false;
		for (int i = 0; i < 45; i++)
		{
			Harness.Do("run 0.03");
			if (Pm.freeCarPopup.carLightLeft.activeSelf && !on) blinks++;
			on = Pm.freeCarPopup.carLightLeft.activeSelf;
		}
		Assert.True(Open("FreeCarPopup"));
		Assert.Same(Gs.CarPreferences.carSettings[3].uiSprite, Pm.freeCarPopup.carImage.sprite);
		Assert.Equal(3, blinks);
		Assert.False(on);
	}

	/// <summary>
	/// While Play switches to the lobby, a second tap is refused, the two screens are never active
	/// together and raycasting returns only with the lobby. Deep in the store, one Back from the
	/// coins screen returns to the lobby and hides the store bar and the no-internet screen.
	/// </summary>
	[Fact]
	public void SwitchingBlocksInputAndBackReturnsThroughTheVisitedScreens()
	{
		SaveTests.InMenu();
		Harness.Do("tap PlayButton Press");
		Harness.Do("tap AchievementsButton Press");   // refused: the canvas takes no input during a switch
		for (int i = 0; i < 20; i++)
		{
			Assert.False(Active("MenuCanvas/MainMenu") && Active("MenuCanvas/Lobby"));
			Assert.Equal(Active("MenuCanvas/Lobby"), Menu.AllowRaycasting);
			Harness.Do("run 0.03");
		}
		Assert.Equal(UiManagerMenu.Screens.Lobby, Menu.CurrentScreen);
		Assert.True(Active("MainBar/ButtonHome") && !Active("MainBar/ButtonBack"));

		Harness.Do("tap ButtonStore Press", "run 1", "tap MapsButton Press", "run 1", "tap ButtonBattery Press", "run 1");
		Assert.True(Active("MainBar/ButtonBack") && !Active("MainBar/ButtonHome") && Active("MenuCanvas/StoreBar"));
		Assert.Equal("BATTERY", Txt("StoreBar/Title"));
		Harness.Do("tap CoinsButton Press", "run 1");
		Assert.True(Menu.NoInternetScreenVisibility);   // no catalogue loaded
		Harness.Do("key Escape", "run 1");
		Assert.Equal(UiManagerMenu.Screens.Lobby, Menu.CurrentScreen);
		Assert.False(Menu.NoInternetScreenVisibility || Active("MenuCanvas/StoreBar"));
		Harness.Do("key Escape", "run 1", "tap AchievementsButton Press", "run 1", "key Escape", "run 1");
		Assert.Equal(UiManagerMenu.Screens.MainMenu, Menu.CurrentScreen);

		// Two Back presses 2.1 s apart each show the exit toast, so the exit window is shorter
		// than that; a third press 1.9 s after the second requests the quit.
		Assert.Contains("Toast: Press BACK again to exit", Log("key Escape", "run 2.1"));
		Assert.Contains("Toast: Press BACK again to exit", Log("key Escape", "run 1.9"));
		Assert.False(Engine.QuitRequested);
		Harness.Do("key Escape");
		Assert.True(Engine.QuitRequested);
	}

	/// <summary>
	/// Loading Menu directly after a manual engine reset is expected to bring in the loader first,
	/// so the GameSettings object exists and the screen at 1920x1080 reads as 16:9. The canvas is
	/// then resized to a height of 768 and detection rerun by name: widths 1024, 1152 and 768 give
	/// 4:3, 3:2 and Other.
	/// </summary>
	[Fact]
	public void MenuOpenedWithoutTheLoaderLoadsItFirstAndReadsTheAspectRatio()
	{
		string save = Harness.Boot();
		Harness.Do("run 3", "quit");
		Engine.Reset();
		Engine.PersistentDataPath = save;
		Engine.SetScreenSize(1920, 1080);
		Scenes.Register();
		Application.LoadLevel("Menu");
		Harness.Do("run 3");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.NotNull(GameObject.FindWithTag("GameSettings"));
		Assert.Equal(UiManagerMenu.Screens.MainMenu, Menu.CurrentScreen);
		Assert.Equal(UiManagerMenu.ScreenAspectRatio._16_9, Menu.screenAspectRatio);
		RectTransform canvas = (RectTransform)Menu.transform;
		foreach (var c in new[] { (1024, UiManagerMenu.ScreenAspectRatio._4_3), (1152, UiManagerMenu.ScreenAspectRatio._3_2), (768, UiManagerMenu.ScreenAspectRatio.Other) })
		{
			canvas.sizeDelta = new Vector2(c.Item1, 768);
			Menu.SendMessage("DetectScreenAspectRatio");
			Assert.Equal(c.Item2, Menu.screenAspectRatio);
		}
	}

	/// <summary>
	/// The first start is in the race, whose main bar has no STORE button; its battery button loads
	/// the menu on StoreBattery, or on StoreCars when a car sale has been found.
	/// </summary>
	[Theory]
	[InlineData(false, UiManagerMenu.Screens.StoreBattery)]
	[InlineData(true, UiManagerMenu.Screens.StoreCars)]
	public void MainBarInTheRaceLoadsTheMenuOnItsStore(bool carSale, UiManagerMenu.Screens screen)
	{
		Harness.Boot();
		Harness.Do("run 2");
		Gs.data.carSale.foundCar = carSale;
		Gs.data.carSale.carIndex = 4;
		Assert.False(Active("MainBar/ButtonStore"));   // STORE switches the menu's screens
		Harness.Do("tap MainBar ExecuteButtonBattery", "run 3");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(screen, Menu.CurrentScreen);
	}

	/// <summary>
	/// During a car sale the main bar's battery button and all store bar tabs but cars are
	/// disabled, and even a forced Maps tab leaves StoreCars. Back asks through
	/// LeavingCarSalePopup: No keeps the sale and the screen, Yes ends it, returns to the lobby and
	/// counts one rejected car.
	/// </summary>
	[Fact]
	public void DuringACarSaleOnlyTheCarStoreOpensAndLeavingItAsksFirst()
	{
		SaveTests.InMenu();
		Gs.data.carSale.foundCar = true;
		Gs.data.carSale.carIndex = 4;
		Harness.Do("tap PlayButton Press", "run 1", "tap ButtonStore Press", "run 1");
		Assert.False(Menu.uiMainBar.buttonBattery.interactable);
		Assert.False(Menu.uiStoreBar.buttonMaps.interactable || Menu.uiStoreBar.buttonBattery.interactable || Menu.uiStoreBar.buttonCoins.interactable);
		Harness.Do("tap StoreBar ExecuteMaps", "run 1", "tap ButtonBack Press", "run 0.5");
		Assert.Equal(UiManagerMenu.Screens.StoreCars, Menu.CurrentScreen);
		Harness.Do("tap LeavingCarSalePopup/NoButton Press", "run 0.5");
		Assert.Equal(UiManagerMenu.Screens.StoreCars, Menu.CurrentScreen);
		Assert.True(Gs.CarPreferences.carSaleManager.IsActive);
		Harness.Do("tap ButtonBack Press", "run 0.5", "tap LeavingCarSalePopup/YesButton Press", "run 1");
		Assert.Equal(UiManagerMenu.Screens.Lobby, Menu.CurrentScreen);
		Assert.False(Gs.CarPreferences.carSaleManager.IsActive);
		Assert.Equal(1, Gs.data.carSale.rejectedCarsCount);
		Assert.True(Menu.uiMainBar.buttonBattery.interactable);   // the main bar opens the energy store again
	}

	/// <summary>
	/// A refill 125.5 s ahead is expected to read 02:04 or 02:05 after the second of switching. A
	/// half-second green battery colour is still green at 0.4 s and white at 0.6 s. With unlimited
	/// batteries the main bar swaps in its own button, whose popup is fully shown at 0.5 s and
	/// faded out by 2 s.
	/// </summary>
	[Fact]
	public void MainBarShowsUnlimitedBatteriesTheCountdownAndTurnsTheColourBack()
	{
		SaveTests.InMenu();
		Gs.data.battery = 5;
		Gs.data.batteryRefillTime = DateTime.UtcNow.AddSeconds(125.5);
		Harness.Do("tap PlayButton Press", "run 1");
		Assert.Matches("^02:0[45]$", Txt("MainBar/ButtonBattery/BatteryTime"));
		Menu.uiMainBar.SetBatteryTextColor(0.5f, Color.green);
		Harness.Do("run 0.4");
		Assert.Equal(Color.green, Menu.uiMainBar.batteryValue.color);
		Harness.Do("run 0.2");
		Assert.Equal(Color.white, Menu.uiMainBar.batteryValue.color);

		Gs.UnlimitedBatteries = true;
		Harness.Do("tap ButtonStore Press", "run 1");
		Assert.True(Active("MainBar/ButtonUnlimitedBatt") && !Active("MainBar/ButtonBattery"));
		Harness.Do("tap ButtonUnlimitedBatt Press", "run 0.5");
		Assert.Equal(1f, Menu.uiMainBar.unlimitedBattPopUp.alpha, 3);
		Harness.Do("run 1.5");
		Assert.Equal(0f, Menu.uiMainBar.unlimitedBattPopUp.alpha, 3);
		Harness.Do("tap ButtonBack Press", "run 1");
		Assert.Equal(UiManagerMenu.Screens.Lobby, Menu.CurrentScreen);
		Harness.Do("tap ButtonHome Press", "run 1");
		Assert.Equal(UiManagerMenu.Screens.MainMenu, Menu.CurrentScreen);
	}
}
