/*
 * Holds the level data: each level's settings and three-slot reward list, the enums they use, and
 * LevelPreferences, which copies level progress to and from the SL_Level array in
 * GameSettings.data by index. A reward's threshold comes from GetUnlockPercent, and
 * IsGoalCompleted compares that threshold with a percentage. Save and Load both call CheckArray
 * first, so the saved array is never shorter than levelSettings and index i always exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public struct RewardStruct {
    public Rewards rewardType;
    public float unlockPercent;
    public int coinsReward;
    public int blueprintsReward;
    public int unlockLevel;
    public bool rewardingAnimation;
    public bool isRewarded;
    public int carID;

    public RewardStruct(Rewards type = Rewards.none) {
        rewardType = type;
        coinsReward = 0;
        blueprintsReward = 0;
        unlockLevel = -1;
        unlockPercent = 0f;
        rewardingAnimation = false;
        isRewarded = false;
        carID = 0;
    }

    public float GetUnlockPercent() {
        // The threshold is lowered by the paintRequirements achievement value and clamped to
        // 0..100; for example, 80 minus 10 gives 70, and 80 minus 95 gives 0, which any
        // percentCompleted of 0 or more meets.
        return Mathf.Clamp(unlockPercent - Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.paintRequirements), 0f, 100f);
    }
}

[System.Serializable]
public class LevelSettings {
    public string name = "Level Name";
    public string resourceName = "bla";
    public Sprite sprite;

    public int fuelCanistersCount;
    public float fuelCanisterValue;
    public int coinsCount;
    public int coinsMin;
    public int coinsMax;

    /// <summary>
    /// Array elements are zero-initialised, not built by the RewardStruct constructor, so their
    /// unlockLevel starts at 0 rather than -1 until the inspector sets it.
    /// </summary>
    public RewardStruct[] rewards = new RewardStruct[3];
    public PowerUpType[] forbiddenPowerUps = new PowerUpType[] { };

    public string inAppKey = string.Empty;

    public LevelSizeType size = LevelSizeType.Small;

    public float percentCompleted = 0f;
    public LevelState state;

    public bool unlockingAnimation = false;

    public int bonusPercent = 0;

    public int playedCount = 0;

    /// <summary>
    /// With a positive percentFromGame the goal passes if either the run's percentage or the stored
    /// best reaches the threshold; for example, with a threshold of 50, a stored 40 and a run of
    /// 55, it returns true. With 0 or less, only percentCompleted is checked.
    /// </summary>
    public bool IsGoalCompleted(int rewardIndex, float percentFromGame = 0) {
        if (percentFromGame > 0) {
            if (rewards[rewardIndex].GetUnlockPercent() <= percentFromGame || rewards[rewardIndex].GetUnlockPercent() <= percentCompleted) {
                return true;
            }
        }
        else if (rewards[rewardIndex].GetUnlockPercent() <= percentCompleted) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A size value with no case here returns an empty string.
    /// </summary>
    public string GetSizeName() {
        string sizeName = string.Empty;
        switch (size) {
            case LevelSizeType.Small:
                sizeName = "SMALL";
                break;

            case LevelSizeType.ExtraSmall:
                sizeName = "EXTRA SMALL";
                break;

            case LevelSizeType.ExtraLarge:
                sizeName = "EXTRA LARGE";
                break;

            case LevelSizeType.Large:
                sizeName = "LARGE";
                break;

            case LevelSizeType.Medium:
                sizeName = "MEDIUM";
                break;
        }

        return sizeName;
    }

    public List<PowerUpType> GetAllowedPowerUps() {
        List<PowerUpType> allowedPowerUps = new List<PowerUpType>();
        List<PowerUpType> forbidden = new List<PowerUpType>(forbiddenPowerUps);

        // Only power-up indices below PowerUpType.Count (0 to 7) are considered; Count and anything
        // higher are never offered.
        for (int i = 0; i < (int)PowerUpType.Count; i++) {
            if (forbidden.Contains((PowerUpType)i))
                continue;

            if (Singleton<PowerUpManager>.Instance.IsPowerUpUnlocked((PowerUpType)i) == false)
                continue;

            allowedPowerUps.Add((PowerUpType)i);
        }

        return allowedPowerUps;
    }
}

public enum Rewards {
    none,
    Coins,
    EnergyIncrease,
    EnergyRefill,
    FreeCar,
    FreeSave,
    PercentualCoinBonus,
    UnlockCarPrice,
    UnlockMap,
    Blueprint,
}

/// <summary>
/// Saved as a number in SL_Level.state: append new values only.
/// </summary>
public enum LevelState {
    locked,
    unlocked,
}

public enum LevelSizeType {
    Small,
    ExtraSmall,
    Medium,
    Large,
    ExtraLarge,
}

/// <summary>
/// The eight power-ups are 0..7; Count marks "none".
/// </summary>
public enum PowerUpType {
    BrushUP,
    CashOMagnet,
    CopFreezer,
    CopTime,
    Invisible,
    Micromachine,
    SuperSwitch,
    Turbo,
    Count,
}

/// <summary>
/// The levels and their progress. Registers itself with GameSettings, which calls FirstStart, Save and Load.
/// </summary>
public class LevelPreferences : MonoBehaviour {
    public List<LevelSettings> levelSettings = new List<LevelSettings>();

    public int levelSettingsCount {
        get { return levelSettings.Count; }
    }

    /// <summary>
    /// Stored in the save data, so the selected level persists without a separate Save call.
    /// </summary>
    public int selectedLevelIndex {
        get { return (int)Singleton<GameSettings>.Instance.data.selectedLevelIndex; }
        set { Singleton<GameSettings>.Instance.data.selectedLevelIndex = value; }
    }

    public LevelSettings CurrentLevel {
        // selectedLevelIndex must be in 0..Count-1, because the List indexer throws outside that
        // range.
        get { return levelSettings[selectedLevelIndex]; }
    }

    void Awake() {
        // GameSettings reaches the levels only through this reference in LoadAll, SaveAll and the
        // reward code, so this must be set before those run.
        Singleton<GameSettings>.Instance.LevelPreferences = this;
    }

    public void FirstStart() {
        // Expects at least one level in the list.
        levelSettings[0].state = LevelState.unlocked;
    }

    public void Save() {
        SaveData data = Singleton<GameSettings>.Instance.data;
        CheckArray(data);
        for (int i = 0; i < levelSettings.Count; i++) {
            LevelSettings level = levelSettings[i];
            data.levels[i].state = level.state;
            data.levels[i].percentCompleted = level.percentCompleted;
            data.levels[i].playedCount = level.playedCount;
            // Flag arrays are replaced when missing or shorter than the level's rewards, never
            // shrunk; the loop below then fills every slot it uses.
            if (data.levels[i].isRewarded == null || data.levels[i].isRewarded.Length < level.rewards.Length)
                data.levels[i].isRewarded = new bool[level.rewards.Length];
            if (data.levels[i].rewardingAnimation == null || data.levels[i].rewardingAnimation.Length < level.rewards.Length)
                data.levels[i].rewardingAnimation = new bool[level.rewards.Length];
            for (int j = 0; j < level.rewards.Length; j++) {
                data.levels[i].isRewarded[j] = level.rewards[j].isRewarded;
                data.levels[i].rewardingAnimation[j] = level.rewards[j].rewardingAnimation;
            }
        }
    }

    /// <summary>
    /// Levels added since the save keep their inspector values.
    /// </summary>
    public void Load() {
        SaveData data = Singleton<GameSettings>.Instance.data;
        // The length is read before CheckArray grows the array. Otherwise the appended default
        // entries (state 0, which is locked, and 0 percent) would be copied over the inspector
        // values of levels that are newer than the save. For example, with 5 saved and 7 listed,
        // only indices 0 to 4 are loaded.
        int savedCount = data.levels == null ? 0 : data.levels.Length;
        CheckArray(data);
        for (int i = 0; i < savedCount && i < levelSettings.Count; i++) {
            LevelSettings level = levelSettings[i];
            SL_Level saved = data.levels[i];
            level.state = saved.state;
            level.percentCompleted = saved.percentCompleted;
            level.playedCount = saved.playedCount;
            for (int j = 0; j < level.rewards.Length; j++) {
                // A save with fewer flags than the level has rewards leaves the remaining rewards
                // at their inspector values.
                if (saved.isRewarded != null && j < saved.isRewarded.Length)
                    level.rewards[j].isRewarded = saved.isRewarded[j];
                if (saved.rewardingAnimation != null && j < saved.rewardingAnimation.Length)
                    level.rewards[j].rewardingAnimation = saved.rewardingAnimation[j];
            }
        }
    }

    /// <summary>
    /// Unlocks the first locked level.
    /// </summary>
    public void BuyMap() {
        // Levels are checked in list order; if none is locked, nothing changes.
        for (int i = 0; i < levelSettings.Count; i++) {
            if (levelSettings[i].state == LevelState.locked) {
                levelSettings[i].state = LevelState.unlocked;
                return;
            }
        }
    }

    void CheckArray(SaveData data) {
        if (data.levels == null)
            data.levels = new SL_Level[0];
        if (data.levels.Length < levelSettings.Count)
            Array.Resize(ref data.levels, levelSettings.Count);
    }
}
