/*
 * Keeps a list of distance-based achievements whose states are saved by list position in
 * GameSettings data. It also keeps a cache with one slot per AchievementType that sums the rewards
 * of claimed achievements. Load must run first. It pads and reads the saved states, numbers each
 * entry by its list index, builds the cache and pushes the paintRequirements total into every
 * level. CheckAchievements unlocks entries as distance grows, ClaimCompletedAchievement claims one
 * and adds its reward to the cache, and Save writes the states back in list order.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class AchievementSettings
{
	public AchievementType type;
	public AchievementState state;
	/// <summary>
	/// Reward amount, whose unit depends on type: a fraction multiplied by 100 for most percent
	/// upgrades, seconds for the time bonuses, and a plain percent for paintRequirements and
	/// magnetSizeBonus.
	/// </summary>
	public float value;
	public int unlockMeters;
	public int achiID;
	
	public AchievementSettings (AchievementType _type)
	{
		this.type = _type;
	}
	
	/// <summary>
	/// For example fuelUpgrade with value 0.5 gives "+50% CANISTER SIZE" and magnetTime with value
	/// 3 gives "+3S EXTRA MAGNET TIME". The unlock types ignore value, and a type with no case,
	/// such as count, gives "undefined".
	/// </summary>
	public string GetRewardString ()
	{
		switch (this.type) {
		case AchievementType.fuelUpgrade:
			return "+" + this.value * 100 + "% CANISTER SIZE";
		case AchievementType.slowCops:
			return "SLOWING ALL COPS BY " + this.value * 100 + "%";
		case AchievementType.coinUpgrade:
			return "+" + this.value * 100 + "% MORE COINS";
		case AchievementType.cisternColliderUpgrade:
			return "+" + this.value * 100 + "% TRUCK CATCH ZONE";
		case AchievementType.paintRequirements:
			return this.value + "% EASIER OBJECTIVES";
		case AchievementType.policeTrigger:
			return "SHORTER POLICE RADAR";
		case AchievementType.unlockCopFreezer:
			return "COP FREEZER POWER-UP";
		case AchievementType.unlockCopTime:
			return "COP TIME POWER-UP";
		case AchievementType.unlockMicromachine:
			return "MICROMACHINE POWER-UP";
		case AchievementType.unlockBrushUP:
			return "BRUSH UP POWER-UP";
		case AchievementType.unlockSuperSwitch:
			return "SUPER SWITCH POWER-UP";
		case AchievementType.unlockMagnet:
			return "MAGNET POWER-UP";
		case AchievementType.unlockTurbo:
			return "TURBO POWER-UP";
		case AchievementType.unlockInvisibility:
			return "INVISIBILITY POWER-UP";

		case AchievementType.copFreezerTime:
			return "+" + this.value + "S EXTRA FREEZE TIME";
		case AchievementType.copTimeTime:
			return "+" + this.value + "S EXTRA COP TIME";
		case AchievementType.micromachineTime:
			return "+" + this.value + "S EXTRA MICROMACHINE";
		case AchievementType.brushUpTime:
			return "+" + this.value + "S EXTRA BRUSH UP";
		case AchievementType.superSwitchTime:
			return "+" + this.value + "S EXTRA SUPER SWITCH";
		case AchievementType.magnetTime:
			return "+" + this.value + "S EXTRA MAGNET TIME";
		case AchievementType.turboTime:
			return "+" + this.value + "S EXTRA TURBO TIME";

		case AchievementType.micromachineSizeBonus:
			return this.value * 100 + "% SMALLER MICROMACHINE";
		case AchievementType.brushUPSizeBonus:
			return this.value * 100 + "% BIGGER BRUSH UP";
		case AchievementType.magnetSizeBonus:
			return "+" + this.value + "% MAGNET PULL";

		case AchievementType.invisibilityTime:
			return "+" + this.value + "S EXTRA INVISIBILITY TIME";
		case AchievementType.lastSaveFuelBonus:
			return this.value * 100 + "% MORE REVIVE FUEL";
		default:
			return "undefined";
		}
	}
}

public class AchievementsPreferences : Singleton<AchievementsPreferences>
{
	/// <summary>
	/// Indexed by the enum's integer value. Each slot's value is the sum over claimed achievements
	/// of that type, and its state becomes unlocked once any of them is claimed. It stays null
	/// until Load runs.
	/// </summary>
	private AchievementSettings[] cachedAchievements;
	public	List<AchievementSettings>	achievementSettings = new List<AchievementSettings>();

	public AchievementsPreferences ()
	{
	}
	
	public void Load ()
	{
		CheckAchievementsArray();

		for (var i = 0; i < achievementSettings.Count; i++) {
			achievementSettings[i].achiID = i;
			if (Singleton<GameSettings>.Instance.data.achievementsStates != null) {
				// States are matched by position, so entries must keep their list order between
				// saves. With no saved array, the states set on the list are kept.
				achievementSettings[i].state = Singleton<GameSettings>.Instance.data.achievementsStates[i];
			}
		}

		int achievementTypesCount = System.Enum.GetValues (typeof(AchievementType)).Length;
		cachedAchievements = new AchievementSettings[achievementTypesCount];
		for (int i = 0; i < achievementTypesCount; i++) {
			cachedAchievements[i] = new AchievementSettings((AchievementType)i);
		}

		// Two claimed fuelUpgrade entries worth 0.1 and 0.15 leave the fuelUpgrade slot at 0.25
		// and unlocked; unclaimed entries add nothing.
		for (var i = 0; i < achievementSettings.Count; i++) {
			for (int j = 0; j < achievementTypesCount; j++) {
				if (achievementSettings [i].state == AchievementState.claimed &&
				    cachedAchievements [j].type == achievementSettings [i].type) {
					cachedAchievements [j].value += achievementSettings [i].value;
					cachedAchievements [j].state = AchievementState.unlocked;
				}
			}
		}

		List<LevelSettings> levelSettings = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings;
		for (int i = 0; i < levelSettings.Count; i++) {
			// The total is truncated: 7.5 becomes a bonusPercent of 7.
			levelSettings[i].bonusPercent = (int)cachedAchievements[(int)AchievementType.paintRequirements].value;
		}
	}

	/// <summary>
	/// For 10 entries and 8 saved states, the array grows to 10 and slots 9 and 8 become locked. A
	/// longer saved array is left alone, and Load reads only its first entries.
	/// </summary>
	private void CheckAchievementsArray () 
	{
		if (Singleton<GameSettings>.Instance.data.achievementsStates == null) {
			return;
		}

		int delta = achievementSettings.Count - Singleton<GameSettings>.Instance.data.achievementsStates.Length;
		if (delta > 0) {
			System.Array.Resize (ref Singleton<GameSettings>.Instance.data.achievementsStates, Singleton<GameSettings>.Instance.data.achievementsStates.Length + delta);
			for (int i = 0; i < delta; i++){
				Singleton<GameSettings>.Instance.data.achievementsStates[Singleton<GameSettings>.Instance.data.achievementsStates.Length - i - 1] = AchievementState.locked;
			}
		}
	}
	
	/// <summary>
	/// The new array has exactly the list's length, so entries removed from the list's end drop out
	/// of the save.
	/// </summary>
	public void Save ()
	{
		Singleton<GameSettings>.Instance.data.achievementsStates = new AchievementState[achievementSettings.Count];
		for (int i=0; i<achievementSettings.Count; i++) {
			Singleton<GameSettings>.Instance.data.achievementsStates [i] = achievementSettings [i].state;
		}
	}

	public float GetAchievementValue (AchievementType forType)
	{
		if ((int)forType >= cachedAchievements.Length) {
			return 0;
		}
		return cachedAchievements [(int)forType].value;
	}

	/// <summary>
	/// CheckAchievements unlocks at most one entry per call, so when two thresholds were passed
	/// since the last check, only the first is counted on this call.
	/// </summary>
	public	int GetNotClaimedCount ()
	{
		CheckAchievements();
		int count = 0;
		for (int i=0; i<achievementSettings.Count; i++) {
			if (achievementSettings [i].state == AchievementState.unlocked) {
				++count;
			}
		}
		return count;
	}

	public	bool IsAchievementUnlocked (AchievementType type)
	{
		if ((int)type >= cachedAchievements.Length) {
			return false;
		}

		for (int i = 0; i < cachedAchievements.Length; i++) {
			if (cachedAchievements[i].type == type) {
				return cachedAchievements[i].state == AchievementState.unlocked;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the first locked entry whose threshold is met is unlocked and returned, or null if none
	/// qualifies. Callers wanting every reached entry unlocked must repeat the call until it
	/// returns null.
	/// </summary>
	public	AchievementSettings CheckAchievements ()
	{
		for (int i=0; i<achievementSettings.Count; i++) {
			// The distance is kept in whole meters (truncated as each ride is added), so 99.9 meters
			// does not reach a threshold of 100.
			if (achievementSettings [i].state == AchievementState.locked && achievementSettings [i].unlockMeters <= Singleton<GameSettings>.Instance.data.totalMetersTraveled) {
				achievementSettings [i].state = AchievementState.unlocked;
				return achievementSettings[i];
			}
		}
		return null;
	}

	public AchievementSettings AchievementInProgress()
	{
		for (int i=0; i<achievementSettings.Count; i++) {
			if (achievementSettings [i].state == AchievementState.locked) {
				return achievementSettings [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Uses achiID minus one as a list index, which holds only after Load numbered the entries; the
	/// first entry returns null.
	/// </summary>
	public	AchievementSettings GetPrevious (AchievementSettings achievement)
	{
		if (achievement.achiID - 1 >= 0) {
			return achievementSettings [achievement.achiID - 1];
		}
		return null;
	}

	/// <summary>
	/// The entry matched by achiID is then read at position index, which is the same entry because
	/// Load sets achiID to the position. Its reward is added to the cache at once, so
	/// GetAchievementValue reflects it without a reload.
	/// </summary>
	public void ClaimCompletedAchievement (int index)
	{
		// count serves as a no-match value: if no entry has this achiID, the level update is
		// skipped.
		AchievementType type = AchievementType.count;
		for (int i=0; i<achievementSettings.Count; i++) {
			if (index == achievementSettings [i].achiID) {
				achievementSettings [index].state = AchievementState.claimed;
				cachedAchievements [(int)achievementSettings [index].type].value += achievementSettings [index].value;
				cachedAchievements [(int)achievementSettings [index].type].state = AchievementState.unlocked;
				type = achievementSettings[index].type;
				Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.ClaimCoin);
				break;
			}
		}
		if (type == AchievementType.paintRequirements) {
			List<LevelSettings> levelSettings = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings;
			for (int i = 0; i < levelSettings.Count; i++) {
				levelSettings[i].bonusPercent = (int)cachedAchievements[(int)AchievementType.paintRequirements].value;
			}
		}
	}

	/// <summary>
	/// Entries that are unlocked but not claimed count as completed; an empty list returns true.
	/// </summary>
	public bool IsAllAchievementCompleted()
	{
		for (int i=0; i<achievementSettings.Count; i++) {
			if (achievementSettings [i].state == AchievementState.locked) {
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// Saved as a number in SaveData.achievementsStates: append new values only.
/// </summary>
public enum AchievementState
{
	locked,
	unlocked,
	claimed,
}

/// <summary>
/// Values run 0, 1, 2... without gaps (the cache is indexed by them); count stays last.
/// </summary>
public enum AchievementType
{
	fuelUpgrade,
	slowCops,
	coinUpgrade,
	cisternColliderUpgrade,
	paintRequirements,
	policeTrigger,
	unlockCopFreezer,
	unlockCopTime,
	unlockMicromachine,
	unlockBrushUP,
	unlockSuperSwitch,
	unlockMagnet,
	unlockTurbo,
	unlockInvisibility,
	copFreezerTime,
	copTimeTime,
	micromachineTime,
	brushUpTime,
	superSwitchTime,
	magnetTime,
	turboTime,
	micromachineSizeBonus,
	brushUPSizeBonus,
	magnetSizeBonus,
	invisibilityTime,
	lastSaveFuelBonus,
	count,
}
