/*
 * Checks that quitting saves the player's whole state and that the next start loads it back. It
 * also checks that the stored preference keys and values cannot be read as plain text, how the
 * typed getters fall back to defaults for missing keys, and how the crash flag is set and cleared.
 * InMenu gives the other tests a save past the first ride, with the daily bonus already claimed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Saving and loading: SaveAll on quit, LoadAll at the next start, the encrypted preferences and the crash flag.</summary>
public class SaveTests
{
	/// <summary>A player past the first ride: the second start, in the menu, with the daily bonus claimed.</summary>
	public static string InMenu()
	{
		string save = Harness.Boot();
		Harness.Do("run 3", "quit");
		Harness.Boot(save);
		Harness.Do("run 3", "tap ClaimButton Press", "run 1");
		return save;
	}

	[Fact]
	public void QuitSavesEverythingEncryptedAndTheNextStartLoadsIt()
	{
		string save = InMenu();
		// Playing, opening the store and buying Car1 spends 1500 of the 2100 coins.
		Harness.Do("tap MenuCanvas/MainMenu/PlayButton Press", "run 1.5", "tap ButtonStore Press", "run 1", "tap Car1/BuyButton Press", "run 1");
		GameSettings gs = Singleton<GameSettings>.Instance;
		// BuyMap unlocks level 1, which the reload checks below.
		gs.LevelPreferences.BuyMap();
		gs.LevelPreferences.levelSettings[0].percentCompleted = 7f;
		gs.LevelPreferences.levelSettings[0].rewards[0].isRewarded = true;
		Singleton<AchievementsPreferences>.Instance.achievementSettings[2].state = AchievementState.claimed;
		int coins = gs.data.coins;
		string[] cars = gs.CarPreferences.carSettings.Select(c => c.state.ToString()).ToArray();
		// One claimed bonus leaves the streak day at 1.
		int day = gs.DailyBonusPreferences.currentDay, taken = gs.DailyBonusPreferences.lastDayTaken;
		Assert.Equal(2100 - 1500, coins);
		Assert.Equal("bought", cars[1]);
		Assert.Equal(1, day);
		Harness.Do("quit");

		// The names of the saved keys must not appear in the raw prefs file, because both keys and
		// values are stored encrypted.
		string file = File.ReadAllText(Path.Combine(save, "playerprefs.json"));
		foreach (string plain in new[] { "savedata", "coins", "levels", "dailyBonus", "achievementsStates", "batteryRefillTime" })
			Assert.DoesNotContain(plain, file);

		Harness.Boot(save);
		Harness.Do("run 2");
		gs = Singleton<GameSettings>.Instance;
		Assert.Equal(coins, (int)gs.data.coins);
		Assert.Equal(cars, gs.CarPreferences.carSettings.Select(c => c.state.ToString()).ToArray());
		Assert.Equal(1, gs.CarPreferences.selectedCarIndex);
		Assert.Equal(LevelState.unlocked, gs.LevelPreferences.levelSettings[1].state);
		Assert.Equal(7f, gs.LevelPreferences.levelSettings[0].percentCompleted);
		Assert.True(gs.LevelPreferences.levelSettings[0].rewards[0].isRewarded);
		Assert.Equal(day, gs.DailyBonusPreferences.currentDay);
		Assert.Equal(taken, gs.DailyBonusPreferences.lastDayTaken);
		Assert.Equal(AchievementState.claimed, Singleton<AchievementsPreferences>.Instance.achievementSettings[2].state);
		// The start after the quit lands in the menu, not in a ride.
		Assert.Equal(SceneType.Menu, Singleton<UiLoader>.Instance.sceneLoaded);
	}

	[Fact]
	public void ValuesRoundTripUnderEncryptedKeysAndMissingKeysGiveTheDefault()
	{
		string save = Harness.Boot();
		Harness.Do("run 1");
		GameSettings gs = Singleton<GameSettings>.Instance;
		gs.SetIntValue("int", -42);
		gs.SetBoolValue("bool", true);
		gs.SetFloatValue("float", 2.5f);
		gs.SetStringValue("string", "a b");
		PlayerPrefs.Save();
		// A raw lookup under the plain key finds nothing and returns the null default.
		Assert.Null(PlayerPrefs.GetString("int", null));   // kept under its encrypted key

		Harness.Boot(save);
		Harness.Do("run 1");
		gs = Singleton<GameSettings>.Instance;
		Assert.Equal(-42, gs.GetIntValue("int"));
		// A stored value wins over the given default "5".
		Assert.Equal(-42, gs.GetIntValue("int", true, "5"));
		Assert.True(gs.GetBoolValue("bool"));
		Assert.Equal(2.5f, gs.GetFloatValue("float"));
		Assert.Equal("a b", gs.GetStringValue("string"));

		// A missing key falls back to the type's default: 0 for ints and "" for strings. When true
		// is passed without a default, the string getter gives "-1", and a default, when given, is
		// parsed into the asked type.
		Assert.Equal(0, gs.GetIntValue("missing"));
		Assert.Equal(5, gs.GetIntValue("missing", true, "5"));
		Assert.True(gs.GetBoolValue("missing", true, "True"));
		Assert.Equal(1.5f, gs.GetFloatValue("missing", true, "1.5"));
		Assert.Equal("-1", gs.GetStringValue("missing", true));
		Assert.Equal("", gs.GetStringValue("missing"));
	}

	[Fact]
	public void AStartNeverPausedOrQuitIsSeenAsACrashAtTheNextStart()
	{
		string save = Harness.Boot();
		Harness.Do("run 1");
		Assert.False(Singleton<GameSettings>.Instance.CrashedLastTime);

		// Booting again without a quit or a pause first leaves the flag set from the last start,
		// which is read as a crash.
		Harness.Boot(save);   // the last run ended without pause or quit
		Harness.Do("run 1");
		Assert.True(Singleton<GameSettings>.Instance.CrashedLastTime);
		// A pause clears the flag while the game runs, and a proper quit keeps it clear for the
		// next start.
		Harness.Do("pause", "resume");
		Assert.False(Singleton<GameSettings>.Instance.CrashedLastTime);
		Harness.Do("quit");

		Harness.Boot(save);
		Harness.Do("run 1");
		Assert.False(Singleton<GameSettings>.Instance.CrashedLastTime);
	}
}
