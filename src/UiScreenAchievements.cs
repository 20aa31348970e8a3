/*
 * Shows each achievement's reward beside either its claim state or its unlock distance, and claims
 * an unlocked achievement on request. Activate and ClaimAchievement both end by redrawing from the
 * shared AchievementsPreferences list, so the texts always follow that list. A claim is saved
 * before the redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Achievements list: each reward with its distance, and claiming of the unlocked ones.
/// </summary>
public class UiScreenAchievements : UiScreen
{
	public Text[] rewardTexts;
	public Text[] stateTexts;

	public override void Activate()
	{
		base.Activate();
		UpdateVisual();
	}

	void UpdateVisual()
	{
		List<AchievementSettings> achievements = Singleton<AchievementsPreferences>.Instance.achievementSettings;
		// Rows past the end of either the achievement list or rewardTexts are left untouched.
		// stateTexts is indexed with the same i, so it must be at least as long as the rows drawn.
		for(int i = 0; i < achievements.Count && i < rewardTexts.Length; i++)
		{
			rewardTexts[i].text = achievements[i].GetRewardString();
			switch(achievements[i].state)
			{
				case AchievementState.unlocked:
					stateTexts[i].text = "CLAIM";
					break;
				case AchievementState.claimed:
					stateTexts[i].text = "CLAIMED";
					break;
				default:
					stateTexts[i].text = Functions.GetMetersFormat(achievements[i].unlockMeters);
					break;
			}
		}
	}

	public void ClaimAchievement(int index)
	{
		AchievementsPreferences achievementsPreferences = Singleton<AchievementsPreferences>.Instance;
		// Out-of-range indexes and achievements that are locked or already claimed are ignored, so
		// a second press on the same row cannot claim it twice.
		if(index < 0 || index >= achievementsPreferences.achievementSettings.Count || achievementsPreferences.achievementSettings[index].state != AchievementState.unlocked) return;
		achievementsPreferences.ClaimCompletedAchievement(index);
		Singleton<GameSettings>.Instance.SaveAll();
		UpdateVisual();
	}
}
