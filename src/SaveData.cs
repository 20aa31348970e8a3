/*
 * Declares the serializable game save: one SaveData object plus small structs that group each
 * feature's stored state. Currency and counter fields use SecuredInt, while plain flags, times and
 * counters stay ordinary types. Features such as the daily bonus and the daily task read and write
 * their sections through GameSettings.
 */
using System;

[Serializable]

public struct SL_CarIconNotification
{
	public bool show;
	public int index;
	public CarState previousState;
	public CarState currentState;
	public bool hasEnoughtCoins;

	/// <summary>
	/// A notification made with this constructor is always marked to show.
	/// </summary>
	public SL_CarIconNotification(int index, CarState previousState, CarState currentState, bool hasEnoughtCoins)
	{
		show = true;
		this.index = index;
		this.previousState = previousState;
		this.currentState = currentState;
		this.hasEnoughtCoins = hasEnoughtCoins;
	}
}

/// <summary>
/// Save data
/// </summary>
[Serializable]
public class SaveData
{
	/// <summary>
	/// Level progress
	/// </summary>
	public SL_Level [] levels;

	/// <summary>
	/// Cars bought
	/// </summary>
	public CarState [] cars;
	/// <summary>
	/// Per-car flags, kept alongside cars and presumably indexed the same way.
	/// </summary>
	public bool [] carsNotifiedEnoughtCoins;
	public bool [] carsNotifiedEnoughtEarlyAccessCoins;

	/// <summary>
	/// Coins
	/// </summary>
	public SecuredInt coins;
	public SecuredInt blueprints;

	/// <summary>
	/// Battery
	/// </summary>
	public SecuredInt battery;
	public SecuredInt maxBattery;
	public DateTime batteryRefillTime;

	/// <summary>
	/// Streak state for the daily bonus: lastDayTaken is a time in seconds, currentDay is the next
	/// prize index, and maxDayReached is the highest currentDay saved.
	/// </summary>
	public SL_DailyBonus dailyBonus;
	public SL_Options options;
	public SecuredInt bonusCoinsDate;
	public SecuredInt bonusCoinsPercentage;

	public SecuredInt lastSavesUsed;

	public SecuredInt selectedLevelIndex;
	public SecuredInt selectedCarIndex;

	public SecuredInt batteriesBought;

	public SecuredInt freeSaves;

	public SL_Tutorial tutorial;

	public AchievementState [] achievementsStates;
	public SecuredInt totalMetersTraveled;

	/// <summary>
	/// Daily distance task state; its time field is the UTC moment the next task becomes available.
	/// </summary>
	public SL_DailyTask dailyTask;
	
	public SecuredInt coinsBought;
	public SecuredInt batteryBought;
	public float usdSpent;
	public int notFinishedLevelCount; // A job counter, no problem if serialized not encrypted
	public bool showTryOldLevels;
	public bool boughtNewCar;

	public DateTime inApp1SaleTime;
	public bool inApp1SaleActivated;
	public bool wasShowedInApp1SalePopUp;

	public SL_RateApp rateApp;

	public int applicationStartupsCount;

	public SL_CarIconNotification carIconNotification;
	public bool showedLastScreen;

	public double showedNotifPopupTime;
	public int showedNotifPopupCounter;

	public bool notificationsEnabled;
	/// <summary>
	/// New SaveData objects start with this popup enabled, while every other flag starts false.
	/// </summary>
	public bool showEnableNotificationsPopup = true;

	public SL_CarSale carSale;

	public int gameCountAfterInApp1Sale;
	public bool gotFreeCarLevel10;
	public int gotFreeCarLevel10CarIndex;
	public int notFinishedLevel10Count;
	public bool showedFreeCarLevel10;
	public bool unlimitedBatteries;
}

[Serializable]
public struct SL_Level
{
	public LevelState state;
	public float percentCompleted;
	public int playedCount;
	/// <summary>
	/// Per-level reward flags, one entry per reward of that level.
	/// </summary>
	public bool[] isRewarded;
	public bool[] rewardingAnimation;
}

[Serializable]
public struct SL_DailyBonus
{
	public int currentDay;
	public int lastDayTaken;
	public int maxDayReached;
}

[Serializable]
public struct SL_Options
{
	public bool sound;
	public bool music;
	public bool zoomSize;
}

[Serializable]
public struct SL_Tutorial
{
	public TutorialState state;
}

[Serializable]
public struct SL_DailyTask
{
	public SecuredInt currentMeters;
	public SecuredInt generatedMeters;
	public SecuredInt rewardIndex;
	public DateTime time;
}

[Serializable]
public struct SL_RateApp
{
	public int finishedLevels;
	public int boughtCars;
	public bool rated;
}

[Serializable]
public struct SL_CarSale
{
	public int boughtCarsCount;
	public int carIndex;
	public bool foundCar;
	public bool rejected;
	public int rejectedCarsCount;
}
