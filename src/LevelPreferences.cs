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

    /// <summary>
    /// unlockLevel defaults to -1 while every other number starts at 0.
    /// </summary>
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
        // The required percent is lowered by the paintRequirements achievement value and clamped
        // to 0..100; e.g. 80 required with a value of 15 gives 65.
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
    /// Three reward slots per level by default.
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
    /// A positive percentFromGame lets the current run's result count as well as the stored best;
    /// zero or less checks only percentCompleted.
    /// </summary>
    public bool IsGoalCompleted(int rewardIndex, float percentFromGame = 0) {
        if (percentFromGame > 0) {
            // A goal whose lowered requirement clamps to 0 is always completed.
            if (rewards[rewardIndex].GetUnlockPercent() <= percentFromGame || rewards[rewardIndex].GetUnlockPercent() <= percentCompleted) {
                return true;
            }
        }
        else if (rewards[rewardIndex].GetUnlockPercent() <= percentCompleted) {
            return true;
        }
        return false;
    }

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
        List<PowerUpType> forbiden = new List<PowerUpType>(forbiddenPowerUps);

        // Only power-up indices 0 to 7 are considered; a type numbered 8 or higher is never
        // offered.
        for (int i = 0; i < 8; i++) {
            if (forbiden.Contains((PowerUpType)i))
                continue;

            if (Singleton<PowerUpManager>.Instance.IsPowerUpUnlocked((PowerUpType)i) == false)
                continue;

            allowedPowerUps.Add((PowerUpType)i);
        }

        return allowedPowerUps;
    }
}
