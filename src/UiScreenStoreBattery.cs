using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battery store: shows the batteries and opens the energy refill popup, where batteries are bought.
/// </summary>
public class UiScreenStoreBattery : UiScreen
{
	public Text batteryText;

	public override void Activate()
	{
		base.Activate();
		UpdateVisual();
	}

	void UpdateVisual()
	{
		GameSettings gs = Singleton<GameSettings>.Instance;
		if(gs.UnlimitedBatteries) batteryText.text = "UNLIMITED";
		else if(gs.data.battery >= gs.data.maxBattery) batteryText.text = "FULL";
		else batteryText.text = (int)gs.data.battery + " / " + (int)gs.data.maxBattery;
	}

	public void ExecuteRefill()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		if(!Singleton<GameSettings>.Instance.UnlimitedBatteries)
		{
			Singleton<PopupManager>.Instance.ShowEnergyRefillPopup();
		}
	}

	void Update()
	{
		// Batteries change through the popup and the refill timer while the screen is open.
		UpdateVisual();
	}
}
