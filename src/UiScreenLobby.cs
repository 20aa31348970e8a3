using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby: the car to ride, the chosen map and the play button, the one way from the menu into a ride.
/// </summary>
public class UiScreenLobby : UiScreen
{
	public UiCarSelector uiCarSelector;
	public Text playText;
	public Text levelText;

	bool starting;

	public override void Activate()
	{
		base.Activate();
		starting = false;
		GameSettings gs = Singleton<GameSettings>.Instance;
		uiCarSelector.InitAsSelector(gs.CarPreferences.selectedCarIndex);
		UpdateVisual();
		// UiManagerMenu leaves raycasting off when it opens the lobby; the lobby turns it back on.
		Singleton<UiManagerMenu>.Instance.AllowRaycasting = true;

		// The free car given after failing level index 10 is announced once, on the next lobby visit.
		if(gs.data.gotFreeCarLevel10 && !gs.data.showedFreeCarLevel10)
		{
			gs.data.showedFreeCarLevel10 = true;
			Singleton<PopupManager>.Instance.ShowFreeCarPopup();
		}
	}

	public void UpdateVisual()
	{
		GameSettings gs = Singleton<GameSettings>.Instance;
		playText.text = (gs.UnlimitedBatteries || gs.data.battery > 0) ? "PLAY" : "NO BATTERY";
		levelText.text = gs.LevelPreferences.CurrentLevel.name;
	}

	void Update()
	{
		// Batteries also change through the refill popup and the refill timer while the lobby is open.
		UpdateVisual();
	}

	public void ExecutePlay()
	{
		if(starting) return;
		GameSettings gs = Singleton<GameSettings>.Instance;
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		if(gs.UnlimitedBatteries || gs.data.battery > 0)
		{
			starting = true;
			if(!gs.UnlimitedBatteries)
			{
				gs.UseBattery();
				Singleton<UiManagerMenu>.Instance.uiMainBar.UpdateBattery();
			}
			gs.SaveAll();
			Singleton<UiLoader>.Instance.LoadLevel();
		}
		else
		{
			Singleton<PopupManager>.Instance.ShowEnergyRefillPopup();
		}
	}
}
