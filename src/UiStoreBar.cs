using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab bar over the store screens. During a car sale only the car store can be opened from it.
/// </summary>
public class UiStoreBar : MonoBehaviour
{
	public Text titleText;
	public Button buttonCars, buttonMaps, buttonBattery, buttonCoins;

	UiManagerMenu.Screens currentScreen;
	bool carSale;

	public bool Visibility
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(value);
		}
	}

	public void Init(UiManagerMenu.Screens screen)
	{
		currentScreen = screen;
		switch(screen)
		{
			case UiManagerMenu.Screens.StoreCars: titleText.text = "CARS"; break;
			case UiManagerMenu.Screens.StoreMaps: titleText.text = "MAPS"; break;
			case UiManagerMenu.Screens.StoreBattery: titleText.text = "BATTERY"; break;
			case UiManagerMenu.Screens.StoreCoins: titleText.text = "COINS"; break;
			default: titleText.text = string.Empty; break;
		}
		SetVisualForCarSale(Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive);
	}

	public void SetVisualForCarSale(bool isCarSale)
	{
		carSale = isCarSale;
		buttonCars.interactable = currentScreen != UiManagerMenu.Screens.StoreCars;
		buttonMaps.interactable = !carSale && currentScreen != UiManagerMenu.Screens.StoreMaps;
		buttonBattery.interactable = !carSale && currentScreen != UiManagerMenu.Screens.StoreBattery;
		buttonCoins.interactable = !carSale && currentScreen != UiManagerMenu.Screens.StoreCoins;
	}

	public void ExecuteCars()
	{
		Open(UiManagerMenu.Screens.StoreCars);
	}

	public void ExecuteMaps()
	{
		Open(UiManagerMenu.Screens.StoreMaps);
	}

	public void ExecuteBattery()
	{
		Open(UiManagerMenu.Screens.StoreBattery);
	}

	public void ExecuteCoins()
	{
		Open(UiManagerMenu.Screens.StoreCoins);
	}

	void Open(UiManagerMenu.Screens screen)
	{
		if(screen == currentScreen || (carSale && screen != UiManagerMenu.Screens.StoreCars)) return;
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		Singleton<UiManagerMenu>.Instance.SwitchToScreen(screen);
	}
}
