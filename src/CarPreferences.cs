/*
 * Tracks each car's progress from locked through earlyAccess and unlocked to bought, saved by car
 * index in GameSettings data arrays, plus a half-price sale offer. Awake registers the component
 * with GameSettings, Load grows and reads the saved arrays, and Save writes them back, so Load
 * must come first. The promotion methods run CheckAndSetStates, which keeps at most one newly
 * marked earlyAccess car and sends coin notifications. Most of them then refresh the lobby car
 * selector when the menu lobby is showing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CarPreferences : MonoBehaviour
{
	public CarSaleManager		carSaleManager;
	/// <summary>
	/// The state loops use this rather than carSettings.Count, so it must not exceed the list
	/// length.
	/// </summary>
	public	int					carSettingsCount;
	public	List<CarSettings>	carSettings = new List<CarSettings>();
	/// <summary>
	/// GetCarOrderIndex returns a car's position here and falls back to 0, the same as the first
	/// position, when the car is absent.
	/// </summary>
	public	List<int>			order = new List<int>();
	public int selectedCarIndex 
	{
		get
		{
			return Singleton<GameSettings>.Instance.data.selectedCarIndex;
		}
		set
		{
			Singleton<GameSettings>.Instance.data.selectedCarIndex = value;
		}
	}

	void Awake ()
	{
		Singleton<GameSettings>.Instance.CarPreferences = this;
		carSaleManager = new CarSaleManager ();
	}
	
	public CarSettings[] GetBoughtCars ()
	{
		List<CarSettings> boughtCars = new List<CarSettings>();
		for (int i=0; i<carSettings.Count; i++) {
			if (carSettings[i].state == CarState.bought) {
				boughtCars.Add(carSettings[i]);
			}
		}
	
		return boughtCars.ToArray();
	}

	public int GetCarOrderIndex (int carIndex)
	{
		for (int i=0; i<order.Count; i++) {
			if (order[i] == carIndex) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Writes by index, so the saved arrays must be at least as long as the list, which Load's
	/// CheckArray ensures.
	/// </summary>
	public void Save ()
	{
		for (int i=0; i<carSettings.Count; i++) {
			Singleton<GameSettings>.Instance.data.cars[i] = carSettings[i].state;
			Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtCoins[i] = carSettings[i].carsNotifiedEnoughtCoins;
			Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtEarlyAccessCoins[i] = carSettings[i].carsNotifiedEnoughtEarlyAccessCoins;
		}
	}	
	
	public void Load ()
	{
		CheckArray ();
		for (int i=0; i<carSettings.Count; i++) {
			carSettings[i].state = Singleton<GameSettings>.Instance.data.cars[i];
			carSettings[i].carsNotifiedEnoughtCoins = Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtCoins[i];
			carSettings[i].carsNotifiedEnoughtEarlyAccessCoins = Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtEarlyAccessCoins[i];
		}
	}

	/// <summary>
	/// New car slots default to locked (0) and new flags to false. Both notification arrays grow by
	/// the delta measured on the first, so they must share a length.
	/// </summary>
	private void CheckArray ()
	{
		int delta = carSettings.Count - Singleton<GameSettings>.Instance.data.cars.Length;
		if (delta > 0) {
			Array.Resize(ref Singleton<GameSettings>.Instance.data.cars, Singleton<GameSettings>.Instance.data.cars.Length + delta);
		}
		delta = carSettings.Count - Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtCoins.Length;
		if (delta > 0) {
			Array.Resize(ref Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtCoins, Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtCoins.Length + delta);
			Array.Resize(ref Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtEarlyAccessCoins, Singleton<GameSettings>.Instance.data.carsNotifiedEnoughtEarlyAccessCoins.Length + delta);
		}
	}

	/// <summary>
	/// Needs at least two cars; with the rest locked, CheckAndSetStates then marks car 2
	/// earlyAccess.
	/// </summary>
	public void FirstStart ()
	{
		carSettings [0].state = CarState.bought;
		carSettings [1].state = CarState.unlocked;
		CheckAndSetStates();
	}

	/// <summary>
	/// Walks cars with the state of the car before, skipping bought and unlocked ones. A locked car
	/// after a bought one, or a locked or earlyAccess car after an unlocked one, becomes
	/// earlyAccess, but only the first per call. After two cars in a row that are neither bought
	/// nor unlocked, the bought rule is off. Trace: bought, locked, locked gives bought,
	/// earlyAccess, locked. Notifications are sent before each assignment so they see the old
	/// state.
	/// </summary>
	public void CheckAndSetStates ()
	{
		bool earlyAccessAllowed = true;
		bool isEarlyCarSetted = false;
		CarState previousState = CarState.bought;
		for (int i=0; i<carSettingsCount; i++) {
			if (carSettings[i].state != CarState.bought && carSettings [i].state != CarState.unlocked) {

				switch (previousState) {
				case CarState.bought:
					if (carSettings [i].state == CarState.locked && earlyAccessAllowed && !isEarlyCarSetted) {
						if (carSettings [i].state != CarState.earlyAccess) {
							Singleton<GameSettings>.Instance.SetCarIconNotification (i, carSettings [i].state, CarState.earlyAccess, false);
						}
						carSettings [i].state = CarState.earlyAccess;
						isEarlyCarSetted = true;
					}
					break;
				case CarState.earlyAccess:
					earlyAccessAllowed = false;
					break;
				case CarState.locked:
					earlyAccessAllowed = false;
					break;

				case CarState.unlocked:
					if (!isEarlyCarSetted) {
						if (carSettings [i].state != CarState.earlyAccess) {
							Singleton<GameSettings>.Instance.SetCarIconNotification (i, carSettings [i].state, CarState.earlyAccess, false);
						}
						carSettings [i].state = CarState.earlyAccess;
						isEarlyCarSetted = true;
					}					
					break;
				}
			}
			previousState = carSettings [i].state;
		}

		CheckEnoughtCoins ();
	}

	/// <summary>
	/// Each flag is saved, so a notification fires once per car. Unlocked cars compare coins with
	/// coinPrice, earlyAccess cars with coinPriceEarlyAccess. With 120 coins, an unlocked car
	/// priced 100 is flagged but an earlyAccess car priced 150 is not.
	/// </summary>
	private void CheckEnoughtCoins ()
	{
		GameSettings gameSettings = Singleton<GameSettings>.Instance;

		for (int i=0; i<carSettingsCount; i++) {
			if (carSettings[i].state == CarState.unlocked && !carSettings[i].carsNotifiedEnoughtCoins && gameSettings.data.coins >= carSettings[i].coinPrice) {
				carSettings[i].carsNotifiedEnoughtCoins = true;
				gameSettings.SetCarIconNotification(i, carSettings [i].state, carSettings [i].state, true);
			} else 
				if (carSettings[i].state == CarState.earlyAccess && !carSettings[i].carsNotifiedEnoughtEarlyAccessCoins && gameSettings.data.coins >= carSettings[i].coinPriceEarlyAccess) {
				carSettings[i].carsNotifiedEnoughtEarlyAccessCoins = true;
				gameSettings.SetCarIconNotification(i, carSettings [i].state, carSettings [i].state, true);
			}
		}
	}
	/// <summary>
	/// Frees and selects the first unlocked or earlyAccess car at or after the highest-index bought
	/// car, returning its index or -1. States are settled before and after, so the following car
	/// can become earlyAccess. Example: bought, unlocked, earlyAccess frees car 1.
	/// </summary>
	public	int FreeBetterCar ()
	{
		int carID = -1;
	
		CheckAndSetStates ();

		int boughtCarIndex = 0;
		for (int i=0; i<carSettingsCount; i++) {
			if (carSettings [i].state == CarState.bought) {
				boughtCarIndex = i;
			}
		}
		for (int i=boughtCarIndex; i<carSettingsCount; i++) {

			if (carSettings[i].state == CarState.unlocked || carSettings [i].state == CarState.earlyAccess) {
				carSettings[i].state = CarState.bought;
				Singleton<GameSettings>.Instance.CarPreferences.selectedCarIndex = i;
				Singleton<GameSettings>.Instance.ResetTryOldLevelsNotification ();
				Singleton<GameSettings>.Instance.data.boughtNewCar = true;
				Singleton<RateAppManager>.Instance.BoughtNewCar();
				carID = i;
				break;
			}
		}
		CheckAndSetStates ();

		if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu 
		 && Singleton<UiManagerMenu>.Instance.CurrentScreen == UiManagerMenu.Screens.Lobby) {
			Singleton<UiManagerMenu>.Instance.uiScreenLobby.uiCarSelector.InitAsSelector (Singleton<GameSettings>.Instance.CarPreferences.selectedCarIndex);
		}
		return carID;
	}

	/// <summary>
	/// Prefers the lowest unlocked car, then the lowest earlyAccess car, else -1. The selection is
	/// unchanged, so the lobby is redrawn around the previously selected car.
	/// </summary>
	public int FreeCar ()
	{
		int carID = -1;

		bool carIsMovedToBought = false;
		CheckAndSetStates ();
		for (int i=0; i<carSettingsCount; i++) {
			if (carSettings [i].state == CarState.unlocked) {
				carSettings[i].state = CarState.bought;
				Singleton<GameSettings>.Instance.ResetTryOldLevelsNotification ();
				Singleton<GameSettings>.Instance.data.boughtNewCar = true;
				Singleton<RateAppManager>.Instance.BoughtNewCar();
				carIsMovedToBought = true;
				carID = i;
				break;
			} 
		}
		if (!carIsMovedToBought) {
			for (int i=0; i<carSettingsCount; i++) {
				if (carSettings [i].state == CarState.earlyAccess) {
					carSettings[i].state = CarState.bought;
					Singleton<GameSettings>.Instance.ResetTryOldLevelsNotification ();
					Singleton<GameSettings>.Instance.data.boughtNewCar = true;
					Singleton<RateAppManager>.Instance.BoughtNewCar();
					carIsMovedToBought = true;
					carID = i;
					break;
				}
			}
		}
		CheckAndSetStates ();

		if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu 
		    && Singleton<UiManagerMenu>.Instance.CurrentScreen == UiManagerMenu.Screens.Lobby) {
			Singleton<UiManagerMenu>.Instance.uiScreenLobby.uiCarSelector.InitAsSelector (Singleton<GameSettings>.Instance.CarPreferences.selectedCarIndex);
		}
		return carID;
	}

	/// <summary>
	/// Buys and selects the given car whatever its state, without the RateAppManager call or lobby
	/// refresh the other versions make.
	/// </summary>
	public void FreeCar (int carID)
	{
		carSettings [carID].state = CarState.bought;
		Singleton<GameSettings>.Instance.ResetTryOldLevelsNotification ();
		Singleton<GameSettings>.Instance.data.boughtNewCar = true;
		Singleton<GameSettings>.Instance.data.selectedCarIndex = carID;
		CheckAndSetStates ();
	}

	/// <summary>
	/// When no earlyAccess car exists, the first locked car goes straight to bought rather than
	/// unlocked.
	/// </summary>
	public void UnlockCar ()
	{
		bool carIsMovedToUnlockOrBought = false;
		CheckAndSetStates ();
		for (int i=0; i<carSettingsCount; i++) {
			if (carSettings [i].state == CarState.earlyAccess) {
				Singleton<GameSettings>.Instance.SetCarIconNotification(i, carSettings[i].state, CarState.unlocked, false);
				carSettings [i].state = CarState.unlocked;
				carIsMovedToUnlockOrBought = true;
				break;
			} 
		}

		if (!carIsMovedToUnlockOrBought) {
			for (int i=0; i<carSettingsCount; i++) {
				if (carSettings [i].state == CarState.locked) {
					Singleton<GameSettings>.Instance.SetCarIconNotification(i, carSettings[i].state, CarState.bought, false);
					carSettings [i].state = CarState.bought;
					carIsMovedToUnlockOrBought = true;
					Singleton<GameSettings>.Instance.ResetTryOldLevelsNotification ();
					Singleton<GameSettings>.Instance.data.boughtNewCar = true;
					Singleton<RateAppManager>.Instance.BoughtNewCar();
					break;
				}
			}
		}

		CheckAndSetStates ();

		if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu 
		    && Singleton<UiManagerMenu>.Instance.CurrentScreen == UiManagerMenu.Screens.Lobby) {
			Singleton<UiManagerMenu>.Instance.uiScreenLobby.uiCarSelector.InitAsSelector (Singleton<GameSettings>.Instance.CarPreferences.selectedCarIndex);
		}
	}

	/// <summary>
	/// For one car, earlyAccess becomes unlocked and locked becomes bought; unlocked or bought cars
	/// only get the state recheck.
	/// </summary>
	public	void UnlockCar (int carID)
	{
		bool carIsMovedToUnlockOrBought = false;
		if (carSettings [carID].state == CarState.earlyAccess) {
			Singleton<GameSettings>.Instance.SetCarIconNotification(carID, carSettings[carID].state, CarState.unlocked, false);
			carSettings [carID].state = CarState.unlocked;
			carIsMovedToUnlockOrBought = true;
		}
		
		if (!carIsMovedToUnlockOrBought && carSettings [carID].state == CarState.locked) {
			carSettings [carID].state = CarState.bought;
			Singleton<RateAppManager>.Instance.BoughtNewCar();
			carIsMovedToUnlockOrBought = true;
			Singleton<GameSettings>.Instance.ResetTryOldLevelsNotification ();
			Singleton<GameSettings>.Instance.data.boughtNewCar = true;
		}

		CheckAndSetStates ();


		if (Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu 
		    && Singleton<UiManagerMenu>.Instance.CurrentScreen == UiManagerMenu.Screens.Lobby) {
			Singleton<UiManagerMenu>.Instance.uiScreenLobby.uiCarSelector.InitAsSelector (Singleton<GameSettings>.Instance.CarPreferences.selectedCarIndex);
		}
	}

	/// <summary>
	/// The first loop keeps the last match, so the highest affordable unlocked car wins. With 300
	/// coins and unlocked cars 3 (price 200) and 5 (price 250), it returns 5. With 100 coins it
	/// falls back to car 3, the first unlocked car.
	/// </summary>
	public int FindCarForSale ()
	{
        
		Singleton<GameSettings>.Instance.CarPreferences.CheckAndSetStates ();
		
		bool found = false;
		int	foundIndex = 0;

		for (int i = 0; i < carSettingsCount; i++) {
			if (carSettings [i].state == CarState.unlocked && carSettings [i].coinPrice <= Singleton<GameSettings>.Instance.data.coins) {
				found = true;
				foundIndex = i;
			}
		}

		if (!found) {
			for (int i = 0; i < carSettingsCount; i++) {
				if (carSettings [i].state == CarState.unlocked) {
					return i;
				}
			}
			for (int i = 0; i < carSettingsCount; i++) {
				if (carSettings [i].state == CarState.earlyAccess) {
					return i;
				}
			}
		} else {
			return foundIndex;
		}

		return	-1;
	}

	public int GetBoughtCarsCount ()
	{
		int count = 0;
		for (int i = 0; i < carSettingsCount; i++) {
			if (carSettings [i].state == CarState.bought) {
				count++;
			}
		}
		return count;
	}

}

[System.Serializable]
public class CarSettings
{
	public string name = "Car Name";
	public string resourceName = "Car";
	public Sprite uiSprite;
	public int coinPrice = 50;
	public int coinPriceEarlyAccess = 100;
	public bool buyOnStart = false;
	public CarState state = CarState.locked;
	public float fuelCapacity = 0.5f;
	public float stars = 0.3f;
	public string engine = "1.0";
	public bool showMenuLights = true;
	public int blueprintPrice;
	public bool rare;
	public bool crazy;
	/// <summary>
	/// Saved by car index, so the coinPrice notification for a car is not repeated after a restart.
	/// </summary>
	public bool carsNotifiedEnoughtCoins;
	public bool carsNotifiedEnoughtEarlyAccessCoins;
}

public class CarSaleManager
{
	public CarSaleManager ()
	{
	}
	
	/// <summary>
	/// An offer is live while a car is found and fewer than two offers have been bought or rejected
	/// in total.
	/// </summary>
	public bool IsActive 
	{
		get {
			return (Singleton<GameSettings>.Instance.data.carSale.rejectedCarsCount + Singleton<GameSettings>.Instance.data.carSale.boughtCarsCount) < 2 && Singleton<GameSettings>.Instance.data.carSale.foundCar;
		}
	}
	
	public int SalePrice 
	{
		get {
			// Half of coinPrice, rounded: 250 gives 125.
			return GetCarSalePrice(Singleton<GameSettings>.Instance.data.carSale.carIndex);
		}
	}
	
	public int CarIndex 
	{
		get {
			return Singleton<GameSettings>.Instance.data.carSale.carIndex;
		}
	}
	
	public	void AcceptOffer ()
	{	
		Singleton<GameSettings>.Instance.data.carSale.boughtCarsCount++;
		Singleton<GameSettings>.Instance.data.carSale.foundCar = false;
		Singleton<UiManagerMenu>.Instance.uiMainBar.SetVisual ();
		Singleton<UiManagerMenu>.Instance.uiStoreBar.SetVisualForCarSale (false);
	}
	
	public	void RejectOffer ()
	{
		Singleton<GameSettings>.Instance.data.carSale.rejectedCarsCount ++;
		Singleton<GameSettings>.Instance.data.carSale.foundCar = false;
	}

	/// <summary>
	/// A set rejected flag with no counted rejections counts as one rejection. Cars from index 4 up
	/// qualify when unlocked, not rare, not the car last offered, and with a half price above the
	/// player's coins. Once foundCar is set, later cars fail, so the lowest qualifying index wins.
	/// With 100 coins, a car priced 300 sells at 150 and qualifies.
	/// </summary>
	public	void Check ()
	{	
		if (Singleton<GameSettings>.Instance.data.carSale.rejected && Singleton<GameSettings>.Instance.data.carSale.rejectedCarsCount == 0) {
			Singleton<GameSettings>.Instance.data.carSale.rejectedCarsCount = 1;
		}
		if ((Singleton<GameSettings>.Instance.data.carSale.rejectedCarsCount + Singleton<GameSettings>.Instance.data.carSale.boughtCarsCount) < 2) {
			
			CarPreferences	carPreferences = Singleton<GameSettings>.Instance.CarPreferences;
			
			for (int i = 4; i < carPreferences.carSettingsCount; i++) {
				if (carPreferences.carSettings[i].state == CarState.unlocked 
            	    && GetCarSalePrice(i) > Singleton<GameSettings>.Instance.data.coins 
                    && !carPreferences.carSettings[i].rare && !Singleton<GameSettings>.Instance.data.carSale.foundCar
                    && Singleton<GameSettings>.Instance.data.carSale.carIndex != i) {
					
					Singleton<GameSettings>.Instance.data.carSale.foundCar = true;
					Singleton<GameSettings>.Instance.data.carSale.carIndex = i;
				}
			}
		}
	}
	
	private	int GetCarSalePrice (int carIndex)
	{
		return Mathf.RoundToInt(Singleton<GameSettings>.Instance.CarPreferences.carSettings[carIndex].coinPrice * 0.5f);
	}
}

/// <summary>
/// Saved as a number: locked (0) is what a newly added car gets.
/// </summary>
public enum CarState
{
	locked,
	unlocked,
	earlyAccess,
	bought,
}
