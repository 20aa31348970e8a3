using UnityEngine;

public class UiScreenMainMenu : UiScreen
{
	public void ExecutePlay()
	{
		SwitchTo(UiManagerMenu.Screens.Lobby);
	}

	public void ExecuteOptions()
	{
		SwitchTo(UiManagerMenu.Screens.Options);
	}

	public void ExecuteAchievements()
	{
		SwitchTo(UiManagerMenu.Screens.Achievements);
	}

	/// <summary>
	/// Opens the daily bonus strip. Once today's bonus is taken (CheckDailyBonus, run after every screen
	/// switch, then leaves isAvailableToday false) it opens only to look, and the popup's button closes it.
	/// </summary>
	public void ExecuteDailyBonus()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		DailyBonusPreferences dailyBonus = Singleton<DailyBonusPreferences>.Instance;
		if(!dailyBonus.isAvailableToday)
		{
			dailyBonus.justLooking = true;
		}
		dailyBonus.SetVisualData();
		Singleton<PopupManager>.Instance.ShowDailyBonusPopup();
	}

	void SwitchTo(UiManagerMenu.Screens screen)
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		Singleton<UiManagerMenu>.Instance.SwitchToScreen(screen);
	}
}
