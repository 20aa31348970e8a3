using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level goals and rewards after a ride, the garage (car states, car store, after screen offer) and car sales.</summary>
public class GarageTests
{
	static GameSettings Gs { get { return Singleton<GameSettings>.Instance; } }
	static CarPreferences Cars { get { return Gs.CarPreferences; } }

	// A player past the first ride, in the lobby (the daily bonus claimed).
	static void StartInLobby()
	{
		string save = Harness.Boot();
		Harness.Do("run 1", "quit");
		Harness.Boot(save);
		Harness.Do("run 2", "tap ClaimButton Press", "run 1", "tap MenuCanvas/MainMenu/PlayButton Press", "run 1");
	}

	static void Play(int level)
	{
		Gs.LevelPreferences.levelSettings[level].state = LevelState.unlocked;
		Gs.LevelPreferences.selectedLevelIndex = level;
		Harness.Do("tap MenuCanvas/Lobby/PlayButton Press", "run 3");
	}

	static void SetCars(params CarState[] states)
	{
		for (int i = 0; i < states.Length; i++) Cars.carSettings[i].state = states[i];
	}

	static CarState[] States() { return Cars.carSettings.ConvertAll(c => c.state).ToArray(); }

	// Rides the loaded level, quits it with at least `percent` of the MaskCamera painted, and runs the meters and the
	// after screen up to its buttons (GUIGame calls CheckSettingsAfterGame on the way).
	static void Ride(float percent)
	{
		Harness.Do("touch", "run 0.3", "tap PauseButton Press", "run 0.2", "tap QuitButton Press");
		MaskCamera m = Singleton<GameController>.Instance.maskCamera;
		for (float z = 0.5f; z < m.areaSize.y && m.PercentCompleted < percent; z++)
			for (float x = 0.5f; x < m.areaSize.x && m.PercentCompleted < percent; x++)
				m.UpdateGrid(m.areaCenter + new Vector3(x - m.areaSize.x / 2, 0, z - m.areaSize.y / 2), new Vector2(0f, 0f));
		Harness.Do("run 1.5", "tap OkButton Press", "run 1", "touch", "run 3");
	}

	// The in-app sale starts after the first unfinished ride; its popup opens on the next menu, other popups queue behind it.
	static void CloseSalePopup()
	{
		Harness.Do("tap InApp1SalePopUp/CloseButton Press", "run 0.5");
	}

	static void ToLobby(bool salePopup = false)
	{
		Harness.Do("tap MenuButton Press", "run 2");
		if (salePopup) CloseSalePopup();
		if (Singleton<UiManagerMenu>.Instance.CurrentScreen != UiManagerMenu.Screens.Lobby)
			Harness.Do("tap ButtonBack Press", "run 1");
	}

	static int Collected { get { return Singleton<GameController>.Instance.CoinsCollected; } }

	[Fact]
	public void GoalsAreGrantedOnceWithTheLoweredRequirementAndTheBestPercentKept()
	{
		string save = Harness.Boot();
		Harness.Do("run 3");
		Singleton<AchievementsPreferences>.Instance.ClaimCompletedAchievement(7);   // paintRequirements 5: 15% -> 10%
		Ride(11);
		LevelSettings level = Gs.LevelPreferences.levelSettings[0];
		Assert.Equal(2000 + Collected + 100, (int)Gs.data.coins);
		Assert.Equal(2, (int)Gs.data.blueprints);
		Assert.False(level.rewards[2].isRewarded);
		Assert.Equal(LevelState.locked, Gs.LevelPreferences.levelSettings[1].state);
		Assert.True(Gs.data.inApp1SaleActivated);
		Assert.DoesNotContain("SPECIAL OFFER", Harness.Screen());   // the sale popup waits for the menu
		Harness.Do("quit");

		Harness.Boot(save);
		Harness.Do("run 2");
		Assert.Contains("InApp1SalePopUp/Title: SPECIAL OFFER", Harness.Screen());
		CloseSalePopup();
		Harness.Do("tap ClaimButton Press", "run 1", "tap MenuCanvas/MainMenu/PlayButton Press", "run 1");
		int coins = Gs.data.coins;
		Play(0);
		Ride(30);
		level = Gs.LevelPreferences.levelSettings[0];
		Assert.Equal(coins + Collected, (int)Gs.data.coins);
		Assert.Equal(2, (int)Gs.data.blueprints);
		Assert.True(level.rewards[2].isRewarded);
		Assert.Equal(LevelState.unlocked, Gs.LevelPreferences.levelSettings[1].state);
		Assert.True(level.percentCompleted >= 30);
	}

	[Fact]
	public void FailingLevel10TwiceGivesABetterCarOnceAndTheLobbyShowsItOnce()
	{
		StartInLobby();
		Play(10);
		Ride(3);
		int coins = Gs.data.coins;
		Assert.Equal(1, Gs.data.notFinishedLevel10Count);
		Assert.False(Gs.data.gotFreeCarLevel10);
		ToLobby(true);
		Play(10);
		Ride(1);
		Assert.Equal(coins + Collected, (int)Gs.data.coins);   // no goal reached
		Assert.True(Gs.LevelPreferences.levelSettings[10].percentCompleted >= 3);
		Assert.True(Gs.data.gotFreeCarLevel10);
		Assert.Equal(1, Gs.data.gotFreeCarLevel10CarIndex);
		Assert.Equal(CarState.bought, Cars.carSettings[1].state);
		Assert.Equal(1, Cars.selectedCarIndex);
		ToLobby();
		Assert.True(GameObject.Find("FreeCarPopup") != null);
		Assert.Contains("CarSelector/CarName: PICKUP", Harness.Screen());
		Harness.Do("tap FreeCarPopup/ContinueButton Press", "run 1", "tap ButtonHome Press", "run 1",
			"tap MenuCanvas/MainMenu/PlayButton Press", "run 1");
		Assert.Null(GameObject.Find("FreeCarPopup"));
		Play(10);
		Ride(1);
		Assert.Equal(CarState.earlyAccess, Cars.carSettings[2].state);   // no second free car
	}

	[Fact]
	public void CarStoreBuysUnlocksAndSelectsTheCarTheNextRideDrives()
	{
		StartInLobby();
		Harness.Do("tap ButtonStore Press", "run 1");
		Gs.data.blueprints = 10;
		int coins = Gs.data.coins;
		Harness.Do("tap Car1/BuyButton Press", "run 0.5", "tap Car2/UnlockButton Press", "run 0.5");
		Assert.Contains("UnlockItemPopup/Price: 10", Harness.Screen());
		Harness.Do("tap UnlockItemPopup/YesButton Press", "run 0.5");
		Assert.Equal(coins - 1500, (int)Gs.data.coins);
		Assert.Equal(0, (int)Gs.data.blueprints);
		Assert.Contains("Car2/SelectButton/Text: BUY", Harness.Screen());   // the store shows the unlocked car at once
		Assert.Equal(new[] { CarState.bought, CarState.bought, CarState.unlocked, CarState.earlyAccess, CarState.locked, CarState.locked }, States());
		Harness.Do("tap Car0/SelectButton Press", "tap Car1/SelectButton Press", "run 0.5");
		Cars.order.Reverse();   // the lobby lists the bought cars in the garage's order
		Harness.Do("tap ButtonBack Press", "run 1");
		Assert.Contains("CarSelector/CarCount: 1 / 2", Harness.Screen());
		Play(0);
		Assert.StartsWith("Car_02_Pickup", Singleton<GameController>.Instance.CarScript.name);
	}

	[Theory]
	[InlineData(2000, CarState.unlocked, 1, "1 500", true)]
	[InlineData(7000, CarState.bought, 2, "6 000", true)]      // an early-access car at its early-access price
	[InlineData(100, CarState.unlocked, 1, "1 500", false)]    // too few coins: TriedBuy opens the coin store
	public void AfterScreenOffersACarAndBuysIt(int coins, CarState car1, int offered, string price, bool buys)
	{
		Harness.Boot();
		Harness.Do("run 3");
		Gs.data.coins = coins;
		SetCars(CarState.bought, car1);
		Ride(1);
		Assert.Contains("CarOffer/Unlocked/CarPrice: " + price, Harness.Screen());
		int before = Gs.data.coins;
		Harness.Do("tap BuyCarButton Press", "run 2");
		Assert.Equal(buys, Cars.carSettings[offered].state == CarState.bought);
		if (buys)
		{
			Assert.Equal(offered, Cars.selectedCarIndex);
			Assert.Equal(before - int.Parse(price.Replace(" ", "")), (int)Gs.data.coins);
			Harness.Do("tap MenuButton Press", "run 3");   // the bought car's notice is gone: the menu opens on the lobby
		}
		Assert.Equal(buys ? UiManagerMenu.Screens.Lobby : UiManagerMenu.Screens.StoreCoins, Singleton<UiManagerMenu>.Instance.CurrentScreen);
	}

	[Fact]
	public void CarStatesFollowTheRulesAndEachNoticeFiresOnce()
	{
		Harness.Boot();
		Harness.Do("run 3");
		Gs.data.coins = 1500;
		Cars.CheckAndSetStates();
		Assert.True(Gs.data.carIconNotification.show && Gs.data.carIconNotification.hasEnoughtCoins);
		Assert.Equal(1, Gs.data.carIconNotification.index);
		Gs.data.carIconNotification.show = false;
		Cars.CheckAndSetStates();
		Assert.False(Gs.data.carIconNotification.show);
		Gs.data.coins = 6000;   // the early-access tier of car 2
		Cars.CheckAndSetStates();
		Assert.Equal(2, Gs.data.carIconNotification.index);
		Assert.Equal(1, Cars.FindCarForSale());

		Cars.UnlockCar();        // the early-access car 2 -> unlocked, car 3 early access
		Assert.Equal(2, Cars.FindCarForSale());   // the highest affordable unlocked car
		Assert.Equal(1, Cars.FreeCar());          // the first unlocked car, selection kept
		Assert.Equal(0, Cars.selectedCarIndex);
		Cars.FreeCar(4);
		Assert.Equal(4, Cars.selectedCarIndex);
		Cars.UnlockCar(5);       // a locked car is bought outright
		Assert.Equal(new[] { CarState.bought, CarState.bought, CarState.unlocked, CarState.earlyAccess, CarState.bought, CarState.bought }, States());
		Assert.Equal(-1, Cars.FreeBetterCar());   // nothing at or after the highest bought car
		Assert.Equal(4, Cars.GetBoughtCarsCount());
		Assert.Equal(4, Cars.GetBoughtCars().Length);
	}

	[Fact]
	public void UnlockingACarStartsASaleTheCarStoreAccepts()
	{
		StartInLobby();
		SetCars(CarState.bought, CarState.bought, CarState.bought, CarState.bought, CarState.earlyAccess);
		Play(3);
		Ride(25);   // the UnlockCarPrice goal: car 4 unlocked, 8000 coins, half price 4000 is out of reach
		Assert.True(Cars.carSaleManager.IsActive);
		Assert.Equal(4, Cars.carSaleManager.CarIndex);
		Assert.Equal(4000, Cars.carSaleManager.SalePrice);
		Harness.Do("tap MenuButton Press", "run 2");
		CloseSalePopup();
		Assert.Equal(UiManagerMenu.Screens.StoreCars, Singleton<UiManagerMenu>.Instance.CurrentScreen);
		Assert.Contains("Car4/BuyButton/Text: 4 000", Harness.Screen());
		Button battery = GameObject.Find("MenuCanvas/MainBar/ButtonBattery").GetComponent<Button>();
		Assert.False(battery.interactable);
		Gs.data.coins = 4000;
		Harness.Do("tap Car4/BuyButton Press", "run 1");
		Assert.Equal(CarState.bought, Cars.carSettings[4].state);
		Assert.Equal(0, (int)Gs.data.coins);
		Assert.Equal(1, Gs.data.carSale.boughtCarsCount);
		Assert.False(Cars.carSaleManager.IsActive);
		Assert.True(battery.interactable);
	}

	[Theory]
	[InlineData(0, 0, false, 3999, true)]
	[InlineData(0, 0, false, 4000, false)]   // half price affordable: no sale
	[InlineData(1, 1, false, 0, false)]      // two offers taken or refused: no more
	[InlineData(0, 1, true, 0, false)]       // an older save's rejected flag counts as one refusal
	public void CarSaleCheck(int rejected, int bought, bool rejectedFlag, int coins, bool found)
	{
		Harness.Boot();
		Harness.Do("run 3");
		SetCars(CarState.bought, CarState.bought, CarState.bought, CarState.bought, CarState.unlocked, CarState.unlocked);
		Gs.data.carSale.rejectedCarsCount = rejected;
		Gs.data.carSale.boughtCarsCount = bought;
		Gs.data.carSale.rejected = rejectedFlag;
		Gs.data.coins = coins;
		Cars.carSaleManager.Check();
		Assert.Equal(found, Cars.carSaleManager.IsActive);
		if (found)
			Assert.Equal(4, Cars.carSaleManager.CarIndex);   // car 5 is rare
	}
}
