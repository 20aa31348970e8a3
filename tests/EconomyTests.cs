/*
 * Checks the economy kept in GameSettings as the tests expect it: a lobby ride costs one of 8
 * batteries, a spent battery comes back every 20 minutes while away or running up to the cap,
 * capacity upgrades stop at 13, purchases go through only with enough coins or blueprints, the
 * coin bonus lasts a day, and price indexes stop at the last price. Most tests reach the lobby
 * through Lobby, edit gs.data directly to set up the case, and let time pass with run commands
 * before reading both the data and the main bar labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Energy (batteries), coins, blueprints and the coin bonus.</summary>
public class EconomyTests
{
	/// <summary>
	/// Starts from a saved menu start, taps the main menu's Play button and waits 1.5 s for the
	/// switch to the lobby; the returned GameSettings is the live singleton, so edits to its data
	/// act on the running game.
	/// </summary>
	static GameSettings Lobby()
	{
		SaveTests.InMenu();
		Harness.Do("tap MenuCanvas/MainMenu/PlayButton Press", "run 1.5");
		return Singleton<GameSettings>.Instance;
	}

	/// <summary>Rides spent as the lobby spends them, so the refill time runs from the first one.</summary>
	static void Spend(GameSettings gs, int batteries)
	{
		for (int i = 0; i < batteries; i++) gs.UseBattery();
	}

	/// <summary>
	/// Reads a main bar label by its path under MainBar, such as the battery count or the refill
	/// countdown.
	/// </summary>
	static string Bar(string text)
	{
		return GameObject.Find("MainBar/" + text).GetComponent<Text>().text;
	}

	/// <summary>
	/// Spend(gs, 8 - battery) brings a full supply down to the case's count: from 8 the ride costs
	/// one, leaving 7 and loading Level_01; at 0 without the unlimited flag the menu stays with
	/// EnergyRefillPopup open; at 0 with UnlimitedBatteries Level_01 loads and nothing is spent.
	/// </summary>
	[Theory]
	[InlineData(8, false, 7, "Level_01")]
	[InlineData(0, false, 0, "Menu")]
	[InlineData(0, true, 0, "Level_01")]
	public void PlayFromTheLobbyUsesOneBatteryOrOpensTheRefillPopup(int battery, bool unlimited, int left, string scene)
	{
		GameSettings gs = Lobby();
		Spend(gs, 8 - battery);
		gs.UnlimitedBatteries = unlimited;
		Harness.Do("tap MenuCanvas/Lobby/PlayButton Press", "run 1");
		Assert.Equal(left, (int)gs.data.battery);
		Assert.Equal(scene, Application.loadedLevelName);
		Assert.Equal(scene == "Menu", GameObject.Find("EnergyRefillPopup") != null);
		// From a full supply the spent battery starts the refill timer, expected between 19.9 and
		// 20 minutes ahead.
		if (battery == 8)
			Assert.InRange((gs.data.batteryRefillTime - DateTime.UtcNow).TotalMinutes, 19.9, 20);
	}

	[Theory]
	[InlineData(45, false, 5, "1[45]:\\d\\d")]   // refills due at -45, -25 and -5 minutes; the next one in 15
	[InlineData(45, true, 5, "1[45]:\\d\\d")]
	[InlineData(600, false, 8, "")]
	public void ResumeAndStartRefillOneBatteryPerRefillTimeAwayUpToTheMaximum(int minutesAway, bool restart, int expected, string countdown)
	{
		// Spending 6 leaves 2 of 8; in the 600-minute case 30 refills are due but the count caps
		// at 8, so the countdown pattern reduces to ^$ and only an empty label matches.
		string save = SaveTests.InMenu();
		GameSettings gs = Singleton<GameSettings>.Instance;
		Spend(gs, 6);
		// Without a restart the app is paused before the refill time is moved back and resumed
		// afterwards, so the refills are expected to be counted on resume; with a restart the game
		// quits and boots the same save.
		if (!restart) Harness.Do("pause");
		gs.data.batteryRefillTime = DateTime.UtcNow.AddMinutes(-minutesAway);   // the time away
		if (restart)
		{
			Harness.Do("quit");
			Harness.Boot(save);
			Harness.Do("run 3");
			// After the reboot the singleton is read again instead of keeping the reference from
			// before it.
			gs = Singleton<GameSettings>.Instance;
		}
		else Harness.Do("resume", "run 0.1");
		Assert.Equal(expected, (int)gs.data.battery);
		Assert.Equal(expected + " / 8", Bar("ButtonBattery/BatteryValue"));
		Assert.Matches("^" + countdown + "$", Bar("ButtonBattery/BatteryTime"));
	}

	/// <summary>
	/// Spending 5 leaves 3; a refill time 1 s in the past gives back one battery within a frame and
	/// restarts the timer over 19 minutes ahead. Capacity goes 8 + 4 = 12, then 12 + 4 stops at 13,
	/// and EnergyRefill fills the supply up to that 13.
	/// </summary>
	[Fact]
	public void BatteriesRefillWhileRunningCapacityStopsAt13AndRefillFillsUp()
	{
		GameSettings gs = Lobby();
		Spend(gs, 5);
		gs.data.batteryRefillTime = DateTime.UtcNow.AddSeconds(-1);
		Harness.Do("run 0.1");
		Assert.Equal(4, (int)gs.data.battery);
		Assert.Equal("4 / 8", Bar("ButtonBattery/BatteryValue"));
		Assert.True(gs.data.batteryRefillTime > DateTime.UtcNow.AddMinutes(19));

		gs.IncreaseBatteryCapacity(4);
		Assert.Equal(12, (int)gs.data.maxBattery);
		gs.IncreaseBatteryCapacity(4);
		Assert.Equal(13, (int)gs.data.maxBattery);
		Assert.Equal("4 / 13", Bar("ButtonBattery/BatteryValue"));
		gs.EnergyRefill();
		Assert.Equal(13, (int)gs.data.battery);
	}

	/// <summary>
	/// The coin counter is expected at 2100 after Car2's refused buy, which leaves the car
	/// earlyAccess, opens StoreCoins and, with no blueprints yet, also fails
	/// UnlockForBlueprints(1). With 12 blueprints Car1 costs 1500 (2100 to 600) and Car2's unlock
	/// 10 (12 to 2); each spent counter is red at once and shows its new value in white a second
	/// later.
	/// </summary>
	[Fact]
	public void BuyingRefusesWhenShortAndOtherwiseTakesThePrice()
	{
		GameSettings gs = Lobby();
		Harness.Do("tap ButtonStore Press", "run 1", "tap Car2/BuyButton Press", "run 1");
		Assert.Equal(2100, (int)gs.data.coins);
		Assert.Equal(CarState.earlyAccess, gs.CarPreferences.carSettings[2].state);
		Assert.Equal(UiManagerMenu.Screens.StoreCoins, Singleton<UiManagerMenu>.Instance.CurrentScreen);
		Assert.False(gs.UnlockForBlueprints(1));

		gs.AddBlueprint(12);   // as earned in a ride
		Harness.Do("tap ButtonStore Press", "run 1", "tap Car1/BuyButton Press", "run 0.2");
		Assert.Equal(600, (int)gs.data.coins);
		Assert.Equal(CarState.bought, gs.CarPreferences.carSettings[1].state);
		Text coins = GameObject.Find("MainBar/ButtonCoins/Text").GetComponent<Text>();
		Assert.Equal(Color.red, coins.color);
		Harness.Do("run 1");
		Assert.Equal("600", coins.text);
		Assert.Equal(Color.white, coins.color);

		Harness.Do("tap Car2/UnlockButton Press", "run 1", "tap UnlockItemPopup/YesButton Press", "run 0.2");
		Assert.Equal(2, (int)gs.data.blueprints);
		Assert.Equal(Color.red, GameObject.Find("MainBar/BlueprintsText").GetComponent<Text>().color);
		Harness.Do("run 1");
		Assert.Equal("2", Bar("BlueprintsText"));
		Assert.Equal(CarState.unlocked, gs.CarPreferences.carSettings[2].state);

		// 600 + 400 = 1000 is expected as "1 000", with a space as thousands separator, once the
		// counter has caught up.
		gs.AddCoins(400);
		Harness.Do("run 1");
		Assert.Equal("1 000", coins.text);
	}

	[Fact]
	public void CoinBonusHoldsForTheDayAndThenResets()
	{
		GameSettings gs = Lobby();
		// A bonus given as 10 is read back as the fraction 0.1.
		gs.SetPercentualCoinBonus(10);
		Harness.Do("run 0.1");
		Assert.True(gs.isCoinBonusAvailable);
		Assert.Equal(0.1f, gs.GetCoinBonusPercentage());

		// 2 * 86400 is two days in seconds, which puts the stored date outside the bonus day, so
		// the bonus is expected unavailable and read as 0.
		gs.data.bonusCoinsDate = gs.data.bonusCoinsDate - 2 * 86400;
		Harness.Do("run 0.1");
		Assert.False(gs.isCoinBonusAvailable);
		Assert.Equal(0f, gs.GetCoinBonusPercentage());
	}

	/// <summary>
	/// Both counters index a price list: 1 reads back as 1, but 9 reads back as 3, the last index.
	/// </summary>
	[Theory]
	[InlineData(1, 1)]
	[InlineData(9, 3)]
	public void PricesStopAtTheLastOne(int used, int index)
	{
		Harness.Boot();
		Harness.Do("run 1");
		GameSettings gs = Singleton<GameSettings>.Instance;
		gs.data.lastSavesUsed = used;
		gs.data.batteriesBought = used;
		Assert.Equal(index, gs.GetLastSavesUsedCount());
		Assert.Equal(index, gs.GetBatteriesBought());
	}
}
