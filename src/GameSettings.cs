using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameSettings : Singleton<GameSettings> {

    public const int BATTERY_REFILL_TIME = 20;
    public const int TRY_BUY_COUNT_MAX = 0;

    [Header("Last Save Nastaveni")]
    public int[] lastSavePrices;

    [Header("Nastaveni ceny baterek")]
    public int[] batteryPrices;
    [Header("Startovni hodnoty")]
    public int coinsAtStart = 2000;
    public int maxBatteryAtStart = 8;

    [Space(20)]
    public SaveData data;

    private LevelPreferences levelPreferences;
    private CarPreferences carPreferences;
    private DailyBonusPreferences dailyBonusPreferences;
    public DailyBonusPreferences DailyBonusPreferences {
        get { return dailyBonusPreferences; }
        set { dailyBonusPreferences = value; }
    }
    private bool appStarted;

    private bool crashedLastTime;
    [HideInInspector]
    public bool isCoinBonusAvailable;
    private DateTime epochTime;

    public bool UnlimitedBatteries {
        get { return data.unlimitedBatteries; } set { data.unlimitedBatteries = value; }
    }

    [HideInInspector]
    public int triedBuyCount;

    private int dayInSec = 60 * 60 * 24;

    [HideInInspector]
    public int lastReceivedStars = 0;

    [HideInInspector]
    public bool ShowedNotifPopups = false;

    [HideInInspector]
    public bool unlockedNewCar = false;

    void Awake() {
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (appStarted == false)
            ApplicationStarted();

        LoadAll();

        CheckBattery();

        if (Singleton<Tutorial>.Instance.State == TutorialState.Done || Singleton<Tutorial>.Instance.State == TutorialState.GoToMainMenu || Singleton<Tutorial>.Instance.State == TutorialState.FirstTime) {
            Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.MainMenu);
        }
        else if (Singleton<Tutorial>.Instance.State == TutorialState.NotStarted) {
            Singleton<UiLoader>.Instance.LoadLevel();
        }

        Singleton<MusicManager>.Instance.StartMenuMusic(Singleton<MusicManager>.Instance.defaultMusicVolume, true);

        epochTime = new DateTime(1970, 1, 1).ToLocalTime();

    }

    void Update() {
        if (data.battery < data.maxBattery) {
            TimeSpan timeToRefill = data.batteryRefillTime - DateTime.UtcNow;
            if (timeToRefill.TotalSeconds <= 0) {
                data.battery++;

                if (data.battery < data.maxBattery) {
                    data.batteryRefillTime = DateTime.UtcNow.AddMinutes(BATTERY_REFILL_TIME);
                }
                if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu) {
                    Singleton<UiManagerMenu>.Instance.uiMainBar.UpdateBattery();

                    if (Singleton<UiManagerMenu>.Instance.CurrentScreen == UiManagerMenu.Screens.Lobby) {
                        Singleton<UiManagerMenu>.Instance.uiScreenLobby.UpdateVisual();
                    }
                }
                else if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game) {
                    Singleton<UiLoader>.Instance.guiGame.uiMainBar.UpdateBattery();
                }
            }
        }

        int bonusCoinsDate = data.bonusCoinsDate / dayInSec;
        int actualDay = (int)(DateTime.UtcNow - epochTime).TotalSeconds / dayInSec;
        if (bonusCoinsDate + 1 > actualDay) {
            isCoinBonusAvailable = true;
        }
        else {
            isCoinBonusAvailable = false;
            data.bonusCoinsPercentage = 0;
            data.bonusCoinsDate = 0;
        }
    }

    public void LoadLevel() {
        StartCoroutine(IE_LoadLevel());
    }

    IEnumerator IE_LoadLevel() {
        string levelName = levelPreferences.levelSettings[levelPreferences.selectedLevelIndex].resourceName;
        levelPreferences.levelSettings[levelPreferences.selectedLevelIndex].playedCount++;
        AsyncOperation asyncLoadLevel = Application.LoadLevelAsync(levelName);
        asyncLoadLevel.allowSceneActivation = true;

        while (true) {
            if (asyncLoadLevel.isDone) {
                AsyncOperation asyncLoadGameGui = Application.LoadLevelAdditiveAsync("GameGUI");
                asyncLoadGameGui.allowSceneActivation = true;
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            SaveAll();

            appStarted = false;

            SetCrash(0);

            if (data.notificationsEnabled) {
                try {
                    SetNotifications();
                } 
                catch (System.Exception) {
                }
            }
        }
        else {

            if (appStarted == false)
                ApplicationStarted();

            CheckBattery();

            CheckShowNotifPopup();
        }
    }

    void CheckShowNotifPopup() {
        int daysToWait = 1;
        if (data.showedNotifPopupCounter >= 6) {
            daysToWait = 3;
        }
        else if (data.showedNotifPopupCounter >= 3) {
            daysToWait = 2;
        }

        DateTime nextPopupTime = new DateTime(1970, 1, 1).AddSeconds(data.showedNotifPopupTime).AddDays(daysToWait);

        if (nextPopupTime < DateTime.UtcNow) {
            ShowedNotifPopups = false;
        }
        else {
            ShowedNotifPopups = true;
        }
    }


    void SetNotifications() {

        List<string> notifications = new List<string>();

        int nextAchievementIndex = -1;

        for (int i = 0; i < Singleton<AchievementsPreferences>.Instance.achievementSettings.Count; i++) {
            if (Singleton<AchievementsPreferences>.Instance.achievementSettings[i].state == AchievementState.locked && Singleton<AchievementsPreferences>.Instance.achievementSettings[i].unlockMeters > (int)Singleton<GameSettings>.Instance.data.totalMetersTraveled) {
                nextAchievementIndex = i;
                break;
            }
        }

        if (nextAchievementIndex > -1) {
            string achievementReward = Singleton<AchievementsPreferences>.Instance.achievementSettings[nextAchievementIndex].GetRewardString();
            string metersLeft = (Singleton<AchievementsPreferences>.Instance.achievementSettings[nextAchievementIndex].unlockMeters - (int)Singleton<GameSettings>.Instance.data.totalMetersTraveled).ToString();
            notifications.Add("You're only " + metersLeft + " meters from your destination - " + achievementReward);
        }



        int earlyAccessCarIndex = -1;
        int unaffordableCarIndex = -1;
        for (int i = 0; i < Singleton<GameSettings>.Instance.carPreferences.carSettings.Count; i++) {
            CarSettings carSettings = Singleton<GameSettings>.Instance.carPreferences.carSettings[i];

            if (carSettings.state == CarState.earlyAccess || carSettings.state == CarState.unlocked) {
                if (carSettings.state == CarState.earlyAccess && Singleton<GameSettings>.Instance.data.blueprints < carSettings.blueprintPrice) {
                    earlyAccessCarIndex = i;
                }
                else if (Singleton<GameSettings>.Instance.data.coins < Singleton<GameSettings>.instance.carPreferences.carSettings[i].coinPrice) {
                    unaffordableCarIndex = i;
                }
            }
        }

        if (earlyAccessCarIndex > -1) {
            string blueprintsLeft = (Singleton<GameSettings>.Instance.carPreferences.carSettings[earlyAccessCarIndex].blueprintPrice - (int)Singleton<GameSettings>.Instance.data.blueprints).ToString();
            notifications.Add("If you get " + blueprintsLeft + " more blueprints, you'll unlock a new ride!");
        }

        if (unaffordableCarIndex > -1) {
            string coinsLeft = (Singleton<GameSettings>.instance.carPreferences.carSettings[unaffordableCarIndex].coinPrice - (int)Singleton<GameSettings>.Instance.data.coins).ToString();
            notifications.Add("Just " + coinsLeft + " more coins to get that new car that will change everything!");
        }

        for (int i = notifications.Count - 1; i > 0; i--) {
            int j = UnityEngine.Random.Range(0, i);

            string tmp = notifications[i];
            notifications[i] = notifications[j];
            notifications[j] = tmp;
        }


        DailyBonusPreferences dailyPreferences = Singleton<DailyBonusPreferences>.Instance;
        DailyBonusPreferences.DailyBonusData dailyReward = dailyPreferences.GetRewardData(dailyPreferences.currentDay);

        string dailyRewardString = string.Empty;
        switch (dailyReward.reward) {
            case Rewards.FreeCar:
                dailyRewardString = "A splashy new ride magically unlocked today. Check it out";
                break;
            case Rewards.EnergyIncrease:
                dailyRewardString = "Free +1 battery slot to energize your day. Come and get it";
                break;
            case Rewards.Coins:
                dailyRewardString = "Grab your pocket money to enjoy the day!";
                break;
            case Rewards.PercentualCoinBonus:
                dailyRewardString = "What a lovely day! " + (int)dailyReward.value + "% coin bonus every round.";
                break;
            case Rewards.Blueprint:
                dailyRewardString = "Out of the blue, free blueprint for you.";
                break;
        }

        DateTime actualTime = DateTime.UtcNow;
        double localSeconds = (actualTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        double lastLocalSecondForDay = (actualTime.Date.AddDays(1).AddHours(10) - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;

        int timeForNotificationInMins = (int)(lastLocalSecondForDay - localSeconds) / 60;

        bool batteryEmpty = Singleton<GameSettings>.Instance.data.battery == 0;
        string batteryString = "You got the power! Battery fully charged.";
        TimeSpan timeToRefill = Singleton<GameSettings>.Instance.data.batteryRefillTime - DateTime.UtcNow;
        int timeForBatteryNotificationInMins = ((Singleton<GameSettings>.Instance.data.maxBattery - Singleton<GameSettings>.Instance.data.battery - 1) * GameSettings.BATTERY_REFILL_TIME + (int)timeToRefill.TotalMinutes) + 1;


        int id = 0;

        if (!dailyRewardString.Equals(string.Empty))
            Notifications.ScheduleLocalNotificationAndroid(id++, timeForNotificationInMins, "Splash Cars", dailyRewardString, new Color32(1, 1, 1, 1), true, true, true);

        if (Singleton<GameSettings>.Instance.UnlimitedBatteries == false)
            if (batteryEmpty) {
                Notifications.ScheduleLocalNotificationAndroid(id++, timeForBatteryNotificationInMins, "Splash Cars", batteryString, new Color32(1, 1, 1, 1), true, true, true);
            }

        for (int i = 0; i < notifications.Count; i++) {
            Notifications.ScheduleLocalNotificationAndroid(id++, (60 * 24 * 2) + ((60 * 24 * 2) * i), "Splash Cars", notifications[i], new Color32(1, 1, 1, 1), true, true, true);
        }
    }

    void OnApplicationQuit() {
        OnApplicationPause(true);

#if UNITY_EDITOR
        SaveAll();
#endif
    }

    void ApplicationStarted() {
        appStarted = true;

        if (PlayerPrefs.GetInt("Crashed", 0) > 0) {
            crashedLastTime = true;
        }
        else {
            crashedLastTime = false;
        }

        data.applicationStartupsCount++;
        SetCrash(1);
    }

    public int GetIntValue(string stringKey, bool hasDefaultValue = false, string defaultValue = "0") {
        AESKrypto krypto = new AESKrypto();

        int result = 0;
        if (hasDefaultValue) {
            string loadedString = PlayerPrefs.GetString(krypto.Encrypt(stringKey), defaultValue);
            if (loadedString.Equals(defaultValue)) {
                int.TryParse(defaultValue, out result);
            }
            else {
                int.TryParse(krypto.Decrypt(loadedString), out result);

            }
        }
        else {
            int.TryParse(krypto.Decrypt(PlayerPrefs.GetString(krypto.Encrypt(stringKey))), out result);
        }

        return result;
    }

    public bool GetBoolValue(string stringKey, bool hasDefaultValue = false, string defaultValue = "0") {
        AESKrypto krypto = new AESKrypto();

        bool result = false;
        if (hasDefaultValue) {
            string loadedString = PlayerPrefs.GetString(krypto.Encrypt(stringKey), defaultValue);
            if (loadedString.Equals(defaultValue)) {
                bool.TryParse(defaultValue, out result);
            }
            else {
                bool.TryParse(krypto.Decrypt(loadedString), out result);

            }
        }
        else {
            bool.TryParse(krypto.Decrypt(PlayerPrefs.GetString(krypto.Encrypt(stringKey))), out result);
        }

        return result;
    }

    public float GetFloatValue(string stringKey, bool hasDefaultValue = false, string defaultValue = "0") {
        AESKrypto krypto = new AESKrypto();

        float result = 0;
        if (hasDefaultValue) {
            string loadedString = PlayerPrefs.GetString(krypto.Encrypt(stringKey), defaultValue);
            if (loadedString.Equals(defaultValue)) {
                float.TryParse(defaultValue, out result);
            }
            else {
                float.TryParse(krypto.Decrypt(loadedString), out result);

            }
        }
        else {
            float.TryParse(krypto.Decrypt(PlayerPrefs.GetString(krypto.Encrypt(stringKey))), out result);
        }

        return result;

    }

    public string GetStringValue(string stringKey, bool hasDefaultValue = false, string defaultValue = "-1") {
        AESKrypto krypto = new AESKrypto();
        if (hasDefaultValue) {
            string loadedString = PlayerPrefs.GetString(krypto.Encrypt(stringKey), defaultValue);
            if (loadedString.Equals(defaultValue)) {
                return defaultValue;
            }
            else {
                return krypto.Decrypt(loadedString);
            }
        }
        else return krypto.Decrypt(PlayerPrefs.GetString(krypto.Encrypt(stringKey)));

    }

    public void SetIntValue(string stringKey, int value) {
        AESKrypto krypto = new AESKrypto();
        PlayerPrefs.SetString(krypto.Encrypt(stringKey), krypto.Encrypt(value.ToString()));
    }

    public void SetBoolValue(string stringKey, bool value) {
        AESKrypto krypto = new AESKrypto();
        PlayerPrefs.SetString(krypto.Encrypt(stringKey), krypto.Encrypt(value.ToString()));
    }

    public void SetFloatValue(string stringKey, float value) {
        AESKrypto krypto = new AESKrypto();
        PlayerPrefs.SetString(krypto.Encrypt(stringKey), krypto.Encrypt(value.ToString()));
    }

    public void SetStringValue(string stringKey, string value) {
        AESKrypto krypto = new AESKrypto();
        PlayerPrefs.SetString(krypto.Encrypt(stringKey), krypto.Encrypt(value));
    }

    public void SaveAll() {
        levelPreferences.Save();
        carPreferences.Save();
        dailyBonusPreferences.Save();
        Singleton<AchievementsPreferences>.Instance.Save();

        SetStringValue("savedata", Serializer.SerializeObject<SaveData>(data));

        PlayerPrefs.Save();
    }

    public void LoadAll() {
        string dataString = GetStringValue("savedata", true, "-1");

        if (dataString.Equals("-1")) {
            data = new SaveData();

            data.levels = new SL_Level[levelPreferences.levelSettingsCount];
            for (int i = 0; i < levelPreferences.levelSettingsCount; i++) {
                data.levels[i].rewardingAnimation = new bool[3];
                data.levels[i].isRewarded = new bool[3];
            }

            data.cars = new CarState[carPreferences.carSettingsCount];
            data.carsNotifiedEnoughtCoins = new bool[carPreferences.carSettingsCount];
            data.carsNotifiedEnoughtEarlyAccessCoins = new bool[carPreferences.carSettingsCount];
            data.dailyBonus = new SL_DailyBonus();

            levelPreferences.FirstStart();
            carPreferences.FirstStart();
            dailyBonusPreferences.FirstStart();
            Singleton<AchievementsPreferences>.Instance.Load();
            Singleton<DailyTaskPreferences>.Instance.FirstStart();
            data.coins = coinsAtStart;
            data.maxBattery = maxBatteryAtStart;
            data.battery = data.maxBattery;
            data.batteryRefillTime = DateTime.UtcNow;
            data.options.sound = true;
            data.options.music = true;
            data.bonusCoinsDate = 0;
            data.lastSavesUsed = 0;
            data.batteriesBought = 0;
            data.freeSaves = 0;
            data.notificationsEnabled = true;
            data.showedNotifPopupTime = 0;
            data.showedNotifPopupCounter = 0;
            data.carIconNotification.show = false;

            ResetTryOldLevelsNotification();

            Singleton<Tutorial>.Instance.FirstStart();

            SaveAll();
        }
        else {
            data = Serializer.DeserializeObject<SaveData>(dataString);
            levelPreferences.Load();
            carPreferences.Load();
            dailyBonusPreferences.Load();
            Singleton<AchievementsPreferences>.Instance.Load();
        }
    }

    public void LoadAllWithData(string dataString) {
        data = Serializer.DeserializeObject<SaveData>(dataString);
        levelPreferences.Load();
        carPreferences.Load();
        dailyBonusPreferences.Load();
        Singleton<AchievementsPreferences>.Instance.Load();
    }

    public LevelPreferences LevelPreferences {
        get { return levelPreferences; }
        set { levelPreferences = value; }
    }

    public CarPreferences CarPreferences {
        get { return carPreferences; }
        set { carPreferences = value; }
    }

    public void CheckBattery() {

        int secondsSinceRefillDue = (int)(DateTime.UtcNow - data.batteryRefillTime).TotalSeconds;

        if (secondsSinceRefillDue > 0) {
            AddBattery((secondsSinceRefillDue + (BATTERY_REFILL_TIME * 60)) / (BATTERY_REFILL_TIME * 60));
            data.batteryRefillTime = DateTime.UtcNow.AddSeconds((BATTERY_REFILL_TIME * 60) - (secondsSinceRefillDue % (BATTERY_REFILL_TIME * 60)));
        }


    }

    public int GetActualTimeInSeconds() {
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
    }

    public void UseBattery() {
        if (data.battery > 0) {
            TimeSpan timeToRefill = data.batteryRefillTime - DateTime.UtcNow;

            if (timeToRefill.TotalSeconds <= 0 || data.battery == data.maxBattery) {
                data.batteryRefillTime = DateTime.UtcNow.AddMinutes(BATTERY_REFILL_TIME);
            }
            data.battery--;
        }
    }

    public void AddBattery(int amount) {
        data.battery += amount;

        if (data.battery > data.maxBattery) {
            data.battery = data.maxBattery;
        }
        if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu) {
            Singleton<UiManagerMenu>.Instance.uiMainBar.UpdateBattery();
        }
        else if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game) {
            Singleton<GameController>.Instance.GuiGame.uiMainBar.UpdateBattery();
        }
    }

    public void IncreaseBatteryCapacity(int amount) {
        data.maxBattery += amount;
        if (data.maxBattery > 13) {
            data.maxBattery = 13;
        }
        if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu) {
            Singleton<UiManagerMenu>.Instance.uiMainBar.UpdateBattery();
        }
        else if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game) {
            Singleton<GameController>.Instance.GuiGame.uiMainBar.UpdateBattery();
        }
    }

    public void EnergyRefill() {
        data.battery = data.maxBattery;
        data.batteryRefillTime = DateTime.UtcNow;
    }

    public bool BuyForPrice(int price) {
        if (price <= data.coins) {
            data.coins -= price;

            if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu) {
                Singleton<UiManagerMenu>.Instance.uiMainBar.UpdateCoins(true, true);
            }
            else if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game) {
                GUIGame guiGame = FindObjectOfType(typeof(GUIGame)) as GUIGame;
                if (guiGame != null)
                    guiGame.uiMainBar.UpdateCoins(true, true);
            }
            return true;
        }
        return false;
    }

    public bool UnlockForBlueprints(int blueprints) {
        if (blueprints <= data.blueprints) {
            data.blueprints -= blueprints;

            if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu) {
                Singleton<UiManagerMenu>.Instance.uiMainBar.UpdateBlueprints(true, true);
            }
            else if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game) {
                GUIGame guiGame = FindObjectOfType(typeof(GUIGame)) as GUIGame;
                if (guiGame != null)
                    guiGame.uiMainBar.UpdateBlueprints(true, true);
            }
            return true;
        }
        return false;
    }

    public void AddCoins(int amount) {
        data.coins += amount;

        if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu) {
            Singleton<UiManagerMenu>.Instance.uiMainBar.UpdateCoins(true, true);
        }
    }

    public void SetPercentualCoinBonus(int percentualBonus) {
        data.bonusCoinsDate = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        data.bonusCoinsPercentage = percentualBonus;
    }

    public bool CheckRewards(int levelIndex) {
        bool mapUnlocked = false;
        unlockedNewCar = false;

        lastReceivedStars = 0;
        for (int i = 0; i < levelPreferences.levelSettings[levelIndex].rewards.Length; i++) {
            RewardStruct reward = levelPreferences.levelSettings[levelIndex].rewards[i];

            if (levelPreferences.levelSettings[levelIndex].IsGoalCompleted(i) && reward.isRewarded == false) {
                levelPreferences.levelSettings[levelIndex].rewards[i].isRewarded = true;
                switch (reward.rewardType) {
                    case Rewards.Coins:
                        AddCoins(reward.coinsReward);
                        break;

                    case Rewards.EnergyIncrease:
                        IncreaseBatteryCapacity(1);
                        break;

                    case Rewards.EnergyRefill:
                        EnergyRefill();
                        break;

                    case Rewards.FreeCar:
                        carPreferences.FreeCar(reward.carID);
                        break;

                    case Rewards.FreeSave:
                        AddFreeSave(1);
                        break;

                    case Rewards.PercentualCoinBonus:
                        SetPercentualCoinBonus((int)reward.GetUnlockPercent());
                        break;

                    case Rewards.UnlockCarPrice:
                        carPreferences.UnlockCar();
                        unlockedNewCar = true;
                        break;

                    case Rewards.UnlockMap:
                        levelPreferences.BuyMap();
                        mapUnlocked = true;
                        break;

                    case Rewards.Blueprint:
                        AddBlueprint(reward.blueprintsReward);
                        break;
                }

                lastReceivedStars++;
            }
        }

        return mapUnlocked;
    }

    public bool IsNewRewardCompleted(int levelIndex, Rewards rewardtype) {
        bool returnValue = false;
        for (int i = 0; i < levelPreferences.levelSettings[levelIndex].rewards.Length; i++) {
            RewardStruct reward = levelPreferences.levelSettings[levelIndex].rewards[i];

            if (levelPreferences.levelSettings[levelIndex].IsGoalCompleted(i) && reward.isRewarded == false) {
                if (reward.rewardType == rewardtype)
                    returnValue = true;
            }
        }

        return returnValue;
    }

    public void CheckSettingsAfterGame() {
        bool newLevelUnlocked = CheckRewards(LevelPreferences.selectedLevelIndex);

        if (!newLevelUnlocked) {
            if (LevelPreferences.selectedLevelIndex + 1 < LevelPreferences.levelSettingsCount && LevelPreferences.levelSettings[LevelPreferences.selectedLevelIndex + 1].state == LevelState.unlocked) {
                data.notFinishedLevelCount++;
            }

            if (data.notFinishedLevelCount >= 3 || (data.notFinishedLevelCount >= 1 && data.boughtNewCar)) {
                data.showTryOldLevels = true;
            }

            Singleton<InAppSales>.Instance.ActivateInApp1Sale();

            if (LevelPreferences.selectedLevelIndex == 10) {
                bool finished = false;
                for (int i = 0; i < LevelPreferences.CurrentLevel.rewards.Length; i++) {
                    if (LevelPreferences.CurrentLevel.rewards[i].rewardType == Rewards.UnlockMap)
                        finished = LevelPreferences.CurrentLevel.rewards[i].isRewarded;
                }

                if (!finished) {
                    data.notFinishedLevel10Count++;

                    if (data.notFinishedLevel10Count >= 2) {
                        if (!data.gotFreeCarLevel10) {
                            data.gotFreeCarLevel10CarIndex = carPreferences.FreeBetterCar();
                            if (data.gotFreeCarLevel10CarIndex > 0) {
                                data.gotFreeCarLevel10 = true;
                            }
                        }
                    }
                }

            }
        }

        if (LevelPreferences.selectedLevelIndex != 10) {
            data.notFinishedLevel10Count = 0;
        }

        if (unlockedNewCar) {
            CarPreferences.carSaleManager.Check();
        }

        if (Singleton<InAppSales>.Instance.IsInApp1SaleFinished) {
            data.gameCountAfterInApp1Sale++;
        }
    }

    public float GetCoinBonusPercentage() {
        return ((int)data.bonusCoinsPercentage) / 100f;
    }

    public int GetLastSavesUsedCount() {
        int count = data.lastSavesUsed;
        if (count >= lastSavePrices.Length) {
            count = lastSavePrices.Length - 1;
        }
        return count;
    }

    public int GetBatteriesBought() {
        int count = data.batteriesBought;
        if (count >= batteryPrices.Length) {
            count = batteryPrices.Length - 1;
        }
        return count;
    }

    public void AddFreeSave(int value) {
        data.freeSaves += value;
    }

    public void UseFreeSave() {
        if (data.freeSaves > 0) {
            data.freeSaves -= 1;
        }
    }

    public bool IsFreeSaveAvailable() {
        if (data.freeSaves > 0) {
            return true;
        }
        return false;
    }

    public void AddBlueprint(int value) {
        data.blueprints += value;
    }

    void SetCrash(int value) {
        PlayerPrefs.SetInt("Crashed", value);
        PlayerPrefs.Save();
    }

    public bool CrashedLastTime {
        get {
            return crashedLastTime;
        }
    }

    public void TriedBuy() {
        if (triedBuyCount >= TRY_BUY_COUNT_MAX) {
            if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game) {
                Singleton<GameSettings>.Instance.SaveAll();

                Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
                Singleton<MusicManager>.Instance.AdjustVolume(Singleton<MusicManager>.Instance.defaultMusicVolume, 1.5f);
                Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.StoreCoins);
            }
            else {
                Singleton<UiManagerMenu>.Instance.SwitchToScreen(UiManagerMenu.Screens.StoreCoins, 0.3f);
            }
        }

        triedBuyCount++;
    }

    public void ResetTryOldLevelsNotification() {
        data.notFinishedLevelCount = 0;
        data.showTryOldLevels = false;
        data.boughtNewCar = false;
    }

    public void ShowEnableNotificationsPopup() {

    }

    public void ShowNativeEnableNotificationPopup() {

    }

    public void SetCarIconNotification(int index, CarState previousState, CarState currentState, bool hasEnoughtCoins) {
        if (data.carIconNotification.show && data.carIconNotification.currentState == currentState && data.carIconNotification.index == index && hasEnoughtCoins) {
            data.carIconNotification = new SL_CarIconNotification(index, data.carIconNotification.previousState, data.carIconNotification.currentState, true);
        }
        else if (data.carIconNotification.show && data.carIconNotification.previousState == CarState.earlyAccess && data.carIconNotification.currentState == CarState.unlocked) {
            if (previousState == data.carIconNotification.previousState && currentState == data.carIconNotification.currentState && data.carIconNotification.index < index) {
                data.carIconNotification = new SL_CarIconNotification(index, previousState, currentState, false);
            }
        }
        else if (!data.carIconNotification.show || data.carIconNotification.previousState != CarState.unlocked) {
            data.carIconNotification = new SL_CarIconNotification(index, previousState, currentState, hasEnoughtCoins);
        }
        else if (!data.carIconNotification.show) {
            data.carIconNotification = new SL_CarIconNotification(index, previousState, currentState, hasEnoughtCoins);
        }
    }
}
