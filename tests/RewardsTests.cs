/*
 * Drives the daily bonus, daily task and achievements through the running game, the way a player
 * meets them. Harness.Boot starts the game and returns the save folder; passing that folder back
 * to Boot restarts on the same save. Harness.Do plays timed steps and taps, and Harness.Screen
 * gives the visible UI as text for the asserts. Stored state is changed through the singletons,
 * then saved, and the game is quit and booted again to check what the next start does with it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Daily bonus, daily task and achievements, from the start as a player meets them.</summary>
public class RewardsTests
{
	/// <summary>
	/// These are properties, not fields, so each use reads the singleton's Instance at that moment,
	/// after any reboot the test has done.
	/// </summary>
	static GameSettings Gs { get { return Singleton<GameSettings>.Instance; } }
	static DailyBonusPreferences Bonus { get { return Singleton<DailyBonusPreferences>.Instance; } }
	static DailyTaskPreferences Task { get { return Singleton<DailyTaskPreferences>.Instance; } }
	static AchievementsPreferences Ach { get { return Singleton<AchievementsPreferences>.Instance; } }
	static UiScreenMeters Meters { get { return Singleton<GameController>.Instance.GuiGame.metersScreen.GetComponent<UiScreenMeters>(); } }

	// A new player's first start rides the first level; the second start opens the menu.
	static string ToMenu()
	{
		// The first boot plays one second and quits; the reboot on the same save opens the menu
		// and its daily bonus popup.
		string save = Harness.Boot();
		Harness.Do("run 1", "quit");
		Harness.Boot(save);
		Harness.Do("run 3");
		return save;
	}

	// The next start after moving the stored claim time back (and, if given, the streak day and the best day).
	static void NextStart(string save, int daysAgo, int day = -1, int maxDay = -1)
	{
		// The claim time is counted in seconds, so going back one day subtracts 86400. Going back
		// 0 days still saves and restarts, which checks a same-day start.
		Bonus.lastDayTaken -= daysAgo * 24 * 3600;
		// The -1 defaults leave the streak day and the best day as they are, because 0 is a real
		// streak day.
		if (day >= 0) Bonus.currentDay = day;
		if (maxDay >= 0) Gs.data.dailyBonus.maxDayReached = maxDay;
		// The edited values are saved before the quit, so the next boot loads them.
		Gs.SaveAll();
		Harness.Do("quit");
		Harness.Boot(save);
		Harness.Do("run 3");
	}

	// The first start's ride, ended after a few seconds; the meters screen follows (its count-up is done after 4 s).
	static void RideToMeters(string run = "run 4")
	{
		// The touch starts the ride and SetGameOver(false) ends it. The run that follows sets how
		// far the meters screen's count-up has gone; callers pass "run 1" to check it halfway.
		Harness.Do("touch", "run 3");
		Singleton<GameController>.Instance.SetGameOver(false);
		Harness.Do(run);
	}

	static bool Playing(string sound)
	{
		// Passing true to GetComponentsInChildren also searches inactive children. A source counts
		// only while it plays a clip with that exact name.
		return GameObject.Find("MusicManager").GetComponentsInChildren<AudioSource>(true).Any(s => s.isPlaying && s.clip != null && s.clip.name == sound);
	}

	[Fact]
	public void DailyBonusIsClaimedOnceADayAndTheStreakFollowsTheClaimTime()
	{
		string save = ToMenu();
		string screen = Harness.Screen();
		Assert.Contains("Day1/DayText: TODAY", screen);
		Assert.Contains("Day1/RewardText: 100 \\ncoins", screen);
		Assert.Contains("Day2/DayText: TOMORROW", screen);
		Assert.Contains("Day3/DayText: BONUS 3", screen);
		int coins = Gs.data.coins;

		// Escape and a tap outside the popup do not claim anything: the button still reads CLAIM
		// afterwards.
		Harness.Do("key Escape", "run 1", "tap PopupBackground Press", "run 1");
		Assert.Contains("ClaimButton/Text: CLAIM", Harness.Screen());
		Harness.Do("tap ClaimButton Press");
		Assert.Equal(coins + 100, (int)Gs.data.coins);
		Assert.True(Playing("BuyCoins"));

		// After a claim, coming back from the options screen does not bring the popup up again.
		Harness.Do("run 2", "tap MenuCanvas/MainMenu/OptionsButton Press", "run 2");
		Assert.DoesNotContain("DailyBonusPopup", Harness.Screen());
		// Opened by hand after the claim, the popup only offers CLOSE, and closing it pays nothing
		// more.
		Harness.Do("key Escape", "run 2", "tap MenuCanvas/MainMenu/DailyBonusButton Press", "run 2");
		Assert.Contains("ClaimButton/Text: CLOSE", Harness.Screen());
		Harness.Do("tap PopupBackground Press", "run 2");
		Assert.DoesNotContain("DailyBonusPopup", Harness.Screen());
		Assert.Equal(coins + 100, (int)Gs.data.coins);

		NextStart(save, 0);
		Assert.DoesNotContain("DailyBonusPopup", Harness.Screen());

		// One day later the streak goes on, and its second prize, one blueprint, is shown in the
		// first slot.
		NextStart(save, 1);
		Assert.Contains("Day1/RewardText: +1 \\nBLUEPRINT", Harness.Screen());
		int blueprints = Gs.data.blueprints;
		Harness.Do("tap ClaimButton Press", "run 1");
		Assert.Equal(blueprints + 1, (int)Gs.data.blueprints);

		// A gap of two days breaks the streak: the streak day goes back to 0 and the first prize,
		// 100 coins, is offered again.
		NextStart(save, 2);
		Assert.Contains("Day1/RewardText: 100 \\ncoins", Harness.Screen());
		Assert.Equal(0, Bonus.currentDay);
	}

	/// <summary>
	/// The parameters are the stored streak day and best day, whether car 2 is owned beforehand,
	/// the expected text, the coin and blueprint gains, and the 1-based slot marked TODAY. For
	/// example, day 2 with best day 3 pays 150 coins from slot 1.
	/// </summary>
	[Theory]
	[InlineData(2, 3, false, "Day1/RewardText: 150 \\ncoins", 150, 0, 1)]      // reached in an earlier streak
	[InlineData(6, 6, true, "Day3/RewardText: +3 \\nBLUEPRINTS", 0, 3, 4)]     // the free car is owned already
	[InlineData(6, 6, false, "Day3/Free/Text: FREE", 0, 0, 4)]                 // the free car
	[InlineData(7, 8, false, "Day4/RewardText: 300 \\ncoins", 300, 0, 5)]      // seen again in the strip's last slot
	[InlineData(9, 9, false, "Day5/RewardText: 500 \\ncoins", 500, 0, 5)]      // past the end: the last prize again
	public void DailyBonusGivesThePrizeOfTheStreakDay(int day, int maxDay, bool ownCar, string shown, int addCoins, int addBlueprints, int todaySlot)
	{
		string save = ToMenu();
		// The first day is claimed so that the restart one day later keeps the streak going.
		Harness.Do("tap ClaimButton Press", "run 2");
		// If car 2 is already owned, its free-car prize turns into 3 blueprints.
		if (ownCar) Gs.CarPreferences.FreeCar(2);
		NextStart(save, 1, day, maxDay);
		Assert.Contains(shown, Harness.Screen());
		int coins = Gs.data.coins, blueprints = Gs.data.blueprints;

		Harness.Do("tap ClaimButton Press");
		Assert.Equal(coins + addCoins, (int)Gs.data.coins);
		Assert.Equal(blueprints + addBlueprints, (int)Gs.data.blueprints);
		// Car 2 ends up bought only if it was owned before or the prize was the free car.
		Assert.Equal(ownCar || shown.Contains("FREE"), Gs.data.cars[2] == CarState.bought);
		if (shown.Contains("FREE")) Assert.True(Playing("BuyCar"));

		// Looked at again from the menu: today's prize, claimed, is marked in the same slot.
		Harness.Do("run 2", "tap MenuCanvas/MainMenu/DailyBonusButton Press", "run 2");
		Assert.Contains("Day" + todaySlot + "/DayText: TODAY", Harness.Screen());
		// Exactly one of the five slot images is tinted away from white: the TODAY slot. todaySlot
		// - 1 turns its 1-based number into an index.
		for (int i = 0; i < 5; i++)
			Assert.Equal(i == todaySlot - 1, Bonus.daysTransforms[i].GetComponent<Image>().color != Color.white);
	}

	[Fact]
	public void RideMetersFillTheDailyTaskWhichIsClaimedThenWaits()
	{
		string save = Harness.Boot();
		Harness.Do("run 1");
		// The task is put 10 m short of its 500 m goal, so one short ride completes it.
		Task.GeneratedMeters = 500;
		Task.CurrentMeters = 490;
		int coins = Gs.data.coins;
		RideToMeters("run 1");
		// Halfway through the count-up the marker still shows the stored 490.
		Assert.Contains("DailyTask/Marker/CurrentMeters: 490 m", Harness.Screen());   // counts up from the stored meters
		Harness.Do("run 3");
		Assert.Equal(500, Task.CurrentMeters);
		Assert.Contains("DailyTask/Marker/CurrentMeters: 500 m", Harness.Screen());
		Assert.Equal(1f, Meters.dtProgressBar.fillAmount);

		// Claiming pays the first reward, 200 coins, moves RewardIndex to 1, resets the meters,
		// draws a new goal within the min-max range and starts a wait of about twelve hours.
		Harness.Do("tap ClaimDailyTaskButton Press", "run 1");
		Assert.Equal(coins + 200, (int)Gs.data.coins);
		Assert.Equal(1, Task.RewardIndex);
		Assert.Equal(0, Task.CurrentMeters);
		Assert.InRange(Task.GeneratedMeters, Task.generateMetersMin, Task.generateMetersMax);
		Assert.Matches(@"DailyTask/Timer: 11:59:[0-5]\d", Harness.Screen());

		// The wait is kept across a restart: the task is still unavailable, with more than 11.9
		// hours left.
		Harness.Do("quit");
		Harness.Boot(save);
		Harness.Do("run 1");
		Assert.False(Task.IsAvailable);
		Assert.True(Task.RemainingTime.TotalHours > 11.9);
	}

	[Fact]
	public void DailyTaskRewardsFollowTheSettingsInOrderAndWrap()
	{
		Harness.Boot();
		Harness.Do("run 1");
		Assert.True(Task.IsAvailable);
		// The expected coins and blueprints for each claim. The fourth claim pays the first reward
		// again.
		int[] coins = { 200, 0, 400, 200 }, blueprints = { 0, 2, 0, 0 };
		for (int i = 0; i < coins.Length; i++)
		{
			int c = Gs.data.coins, b = Gs.data.blueprints;
			// Setting the meters to the goal makes each ClaimReward call count as a finished task,
			// without any ride or wait in between.
			Task.CurrentMeters = Task.GeneratedMeters;
			Task.ClaimReward();
			Assert.Equal(c + coins[i], (int)Gs.data.coins);
			Assert.Equal(b + blueprints[i], (int)Gs.data.blueprints);
		}
	}

	[Fact]
	public void MetersScreenShowsAndClaimsOneAchievementAtATime()
	{
		Harness.Boot();
		Harness.Do("run 1");
		// 300 m already travelled passes the first two achievement distances, and the claims below
		// reach the third.
		Gs.data.totalMetersTraveled = 300;
		RideToMeters();
		string screen = Harness.Screen();
		// Only one achievement is shown at a time. Its marker is held at its own distance with the
		// bar full, while the player's total is higher.
		Assert.Contains("Achievement/Main/Count: 1 / 26", screen);
		Assert.Contains("Achievement/Main/Marker/CurrentMeters: 100 m", screen);   // held at the achievement's distance
		Assert.Equal(1f, Meters.aProgressBar.fillAmount);
		Assert.Contains("PowerUpReward/Text: BRUSH UP POWER-UP", screen);
		Assert.False(Singleton<PowerUpManager>.Instance.IsPowerUpUnlocked(PowerUpType.BrushUP));

		// Each claim shows the next achievement. The second claim stores 0.1 for the coin upgrade,
		// shown as +10% MORE COINS.
		Harness.Do("tap ClaimAchievementButton Press", "run 3");
		Assert.True(Singleton<PowerUpManager>.Instance.IsPowerUpUnlocked(PowerUpType.BrushUP));
		Assert.Contains("Achievement/Main/Reward: +10% MORE COINS", Harness.Screen());
		Harness.Do("tap ClaimAchievementButton Press", "run 3");
		Assert.Equal(0.1f, Ach.GetAchievementValue(AchievementType.coinUpgrade), 3);
		screen = Harness.Screen();
		Assert.Contains("Achievement/Main/Count: 3 / 26", screen);
		// The next one, at 600 m, is beyond the 300 m plus the ride, so no claim button is shown.
		Assert.Contains("Achievement/Main/ToMeters: 600 m", screen);
		Assert.DoesNotContain("ClaimAchievementButton", screen);
	}

	[Fact]
	public void MetersScreenSaysWhenAllAchievementsAreDone()
	{
		Harness.Boot();
		Harness.Do("run 1");
		// With every achievement claimed, the meters screen shows the completed message in place
		// of an achievement.
		foreach (AchievementSettings a in Ach.achievementSettings) a.state = AchievementState.claimed;
		// The task's meters are read before the ride, to check what the ride adds.
		int taskMeters = Task.CurrentMeters;
		RideToMeters("run 1");
		string screen = Harness.Screen();
		Assert.Contains("CompletedAll/Text: ALL ACHIEVEMENTS COMPLETED", screen);
		Assert.DoesNotContain("Achievement/Main", screen);
		Assert.Contains("Meters/OkButton", screen);

		// OK at once, before the daily task's bar has counted up: the ride still counts.
		Harness.Do("tap OkButton Press", "run 3");
		// MetersTravelled is cast to int before it is added, the same way the task stores whole
		// meters.
		Assert.Equal(taskMeters + (int)Singleton<GameController>.Instance.MetersTravelled, Task.CurrentMeters);
	}

	[Fact]
	public void AchievementsScreenClaimsUnlockedOnesAndTheBonusLastsAcrossStarts()
	{
		string save = ToMenu();
		// The daily bonus is claimed first so that its popup does not cover the menu.
		Harness.Do("tap ClaimButton Press", "run 2");
		// Achievements 0 to 7 are unlocked and 8 is left locked. The goal is read before any
		// claim.
		for (int i = 0; i <= 7; i++) Ach.achievementSettings[i].state = AchievementState.unlocked;
		float goal = Gs.LevelPreferences.levelSettings[0].rewards[2].GetUnlockPercent();
		Harness.Do("tap MenuCanvas/MainMenu/AchievementsButton Press", "run 2");
		Assert.Contains("Achievement7/ClaimButton/Text: CLAIM", Harness.Screen());

		// Tapping the locked Achievement8 does nothing: its button keeps showing its 4 000 m
		// distance.
		Harness.Do("tap MenuCanvas/Achievements/Achievement7/ClaimButton Press", "tap MenuCanvas/Achievements/Achievement8/ClaimButton Press");
		string screen = Harness.Screen();
		Assert.Contains("Achievement7/ClaimButton/Text: CLAIMED", screen);
		Assert.Contains("Achievement8/ClaimButton/Text: 4 000 m", screen);
		// Claiming Achievement7 lowers the third reward's unlock percent by 5, its
		// paintRequirements value.
		Assert.Equal(goal - 5, Gs.LevelPreferences.levelSettings[0].rewards[2].GetUnlockPercent());

		Harness.Do("quit");
		Harness.Boot(save);
		Harness.Do("run 3");
		// After a restart the claimed value, the level's bonusPercent of 5, and achievement 0's
		// unclaimed unlocked state are all kept.
		Assert.Equal(5f, Ach.GetAchievementValue(AchievementType.paintRequirements));
		Assert.Equal(5, Gs.LevelPreferences.levelSettings[0].bonusPercent);
		Assert.Equal(AchievementState.unlocked, Ach.achievementSettings[0].state);
	}

	[Theory]
	[InlineData(AchievementType.fuelUpgrade, 0.1f, "+10% CANISTER SIZE")]
	[InlineData(AchievementType.unlockCopTime, 1f, "COP TIME POWER-UP")]
	[InlineData(AchievementType.turboTime, 2f, "+2S EXTRA TURBO TIME")]
	[InlineData(AchievementType.micromachineSizeBonus, 0.1f, "10% SMALLER MICROMACHINE")]
	[InlineData(AchievementType.count, 1f, "undefined")]
	public void RewardStringNamesEachType(AchievementType type, float value, string text)
	{
		// The text comes from the type and the value. For example, 0.1 becomes +10% and 2 becomes
		// +2S, while the count type gives "undefined".
		AchievementSettings a = new AchievementSettings(type);
		a.value = value;
		Assert.Equal(text, a.GetRewardString());
	}
}
