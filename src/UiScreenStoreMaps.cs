/*
 * Lists each level as its name plus LOCKED, SELECTED or its completion percent. It selects
 * unlocked levels and shows the selected level's name and menu rewards. SelectLevel changes
 * selectedLevelIndex and redraws, but it does not save.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map choice: one row per level; an unlocked level can be chosen, and the chosen level's goals are shown.
/// </summary>
public class UiScreenStoreMaps : UiScreen
{
	public Text[] levelTexts;
	public Text levelNameText;
	public UiRewards uiRewards;

	public override void Activate()
	{
		base.Activate();
		UpdateVisual();
	}

	public void SelectLevel(int levelIndex)
	{
		LevelPreferences levelPreferences = Singleton<GameSettings>.Instance.LevelPreferences;
		// Out-of-range and not-unlocked levels get the no-coins sound and change nothing.
		if(levelIndex < 0 || levelIndex >= levelPreferences.levelSettings.Count || levelPreferences.levelSettings[levelIndex].state != LevelState.unlocked)
		{
			Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.NoCoins);
			return;
		}
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		levelPreferences.selectedLevelIndex = levelIndex;
		UpdateVisual();
	}

	void UpdateVisual()
	{
		LevelPreferences levelPreferences = Singleton<GameSettings>.Instance.LevelPreferences;
		for(int i = 0; i < levelPreferences.levelSettings.Count && i < levelTexts.Length; i++)
		{
			LevelSettings level = levelPreferences.levelSettings[i];
			string state;
			if(level.state != LevelState.unlocked) state = "LOCKED";
			else if(i == levelPreferences.selectedLevelIndex) state = "SELECTED";
			else state = (int)level.percentCompleted + "%";
			levelTexts[i].text = level.name + " - " + state;
		}
		levelNameText.text = levelPreferences.CurrentLevel.name;
		uiRewards.InitAsMenuReward(levelPreferences.selectedLevelIndex);
	}
}
