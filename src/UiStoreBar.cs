/*
 * Titles the store bar for the open store screen and enables the tabs that lead to the other store
 * screens. Init must run with the current screen before the buttons are used, because both the
 * interactable flags and Open compare against currentScreen. A car sale disables every tab except
 * cars, and Open repeats that check, so a tab left interactable still cannot leave for another
 * store.
 */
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
			// Non-store screens get an empty title, and outside a sale all their tabs stay
			// enabled.
			default: titleText.text = string.Empty; break;
		}
		SetVisualForCarSale(Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive);
	}

	public void SetVisualForCarSale(bool isCarSale)
	{
		// The tab of the open screen is always disabled. The cars tab stays usable even during a
		// sale.
		buttonCars.interactable = currentScreen != UiManagerMenu.Screens.StoreCars;
		buttonMaps.interactable = !isCarSale && currentScreen != UiManagerMenu.Screens.StoreMaps;
		buttonBattery.interactable = !isCarSale && currentScreen != UiManagerMenu.Screens.StoreBattery;
		buttonCoins.interactable = !isCarSale && currentScreen != UiManagerMenu.Screens.StoreCoins;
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
		if(screen == currentScreen) return;
		if(screen != UiManagerMenu.Screens.StoreCars && Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive) return;
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		Singleton<UiManagerMenu>.Instance.SwitchToScreen(screen);
	}
}
