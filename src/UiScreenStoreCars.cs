/*
 * Fills one row per car with its name, a state word, a coin price and a blueprint price, and buys,
 * unlocks or selects cars from those rows. Activate scrolls content to a focused car before
 * redrawing. That car is the one UiLoader asked for, else the sale car, else the selected car.
 * GetPrice decides every price shown and every price charged, so the row text and the charge
 * agree. BuyCar and SelectCar both change CarPreferences and redraw, but only BuyCar saves.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Car store: one row per car (index = carSettings index) with its state and price. Unlocked and
/// early-access cars are bought for coins, early-access cars can be unlocked for blueprints, bought cars
/// are selected. During a car sale the sale car is offered at half price.
/// </summary>
public class UiScreenStoreCars : UiScreen
{
	public Text[] nameTexts;
	public Text[] stateTexts;
	public Text[] priceTexts;
	public Text[] blueprintTexts;

	public GameObject saleObject;
	public Text saleText;

	public RectTransform content;
	public float itemWidth = 300f;

	public override void Activate()
	{
		base.Activate();
		CarPreferences carPreferences = Singleton<GameSettings>.Instance.CarPreferences;
		UiLoader loader = Singleton<UiLoader>.Instance;
		int focus = carPreferences.selectedCarIndex;
		// loadScreenWithCar is a one-shot request. It is reset to -1 here, so the next activation
		// falls back to the sale car or the selected car.
		if(loader.loadScreenWithCar >= 0)
		{
			focus = loader.loadScreenWithCar;
			loader.loadScreenWithCar = -1;
		}
		else if(carPreferences.carSaleManager.IsActive)
		{
			focus = carPreferences.carSaleManager.CarIndex;
		}
		// Rows are itemWidth apart, so shifting by -focus * itemWidth brings that row to the
		// origin. For example, focus 3 with width 300 gives x = -900. The y position is kept.
		if(content != null) content.anchoredPosition = new Vector2(-focus * itemWidth, content.anchoredPosition.y);
		UpdateVisual();
	}

	public void UpdateVisual()
	{
		CarPreferences carPreferences = Singleton<GameSettings>.Instance.CarPreferences;
		for(int i = 0; i < carPreferences.carSettings.Count && i < nameTexts.Length; i++)
		{
			CarSettings car = carPreferences.carSettings[i];
			// These defaults cover locked cars and any other state not listed below: "LOCKED" with
			// empty price and blueprint texts.
			string state = "LOCKED", price = string.Empty, blueprints = string.Empty;
			switch(car.state)
			{
				case CarState.bought:
					state = i == carPreferences.selectedCarIndex ? "SELECTED" : "BOUGHT";
					break;
				case CarState.unlocked:
					state = IsSaleCar(i) ? "SALE" : "BUY";
					price = Functions.GetCurrencyFormat(GetPrice(i));
					break;
				case CarState.earlyAccess:
					state = "EARLY ACCESS";
					price = Functions.GetCurrencyFormat(GetPrice(i));
					blueprints = car.blueprintPrice.ToString();
					break;
			}
			nameTexts[i].text = car.name;
			stateTexts[i].text = state;
			priceTexts[i].text = price;
			blueprintTexts[i].text = blueprints;
		}

		CarSaleManager sale = carPreferences.carSaleManager;
		saleObject.SetActive(sale.IsActive);
		if(sale.IsActive)
		{
			saleText.text = "SALE! " + carPreferences.carSettings[sale.CarIndex].name + " FOR " + Functions.GetCurrencyFormat(sale.SalePrice);
		}
	}

	bool IsSaleCar(int carIndex)
	{
		CarSaleManager sale = Singleton<GameSettings>.Instance.CarPreferences.carSaleManager;
		return sale.IsActive && sale.CarIndex == carIndex;
	}

	int GetPrice(int carIndex)
	{
		CarPreferences carPreferences = Singleton<GameSettings>.Instance.CarPreferences;
		CarSettings car = carPreferences.carSettings[carIndex];
		// Early access takes precedence over the sale. An early-access car that is also the sale
		// car is priced at coinPriceEarlyAccess, not SalePrice.
		if(car.state == CarState.earlyAccess) return car.coinPriceEarlyAccess;
		if(IsSaleCar(carIndex)) return carPreferences.carSaleManager.SalePrice;
		return car.coinPrice;
	}

	/// <summary>
	/// As the afterscreen's buy button (GUIGame.ExecuteButtonBuyCar); buying the sale car accepts the offer.
	/// </summary>
	public void BuyCar(int carIndex)
	{
		GameSettings gs = Singleton<GameSettings>.Instance;
		CarPreferences carPreferences = gs.CarPreferences;
		if(carIndex < 0 || carIndex >= carPreferences.carSettings.Count) return;
		CarSettings car = carPreferences.carSettings[carIndex];
		// Only unlocked and early-access cars can be bought. Bought and locked cars are ignored
		// without any sound.
		if(car.state != CarState.unlocked && car.state != CarState.earlyAccess) return;

		// This is read before the state changes below, so AcceptOffer depends on the offer as it
		// stood when the price was charged.
		bool saleCar = IsSaleCar(carIndex);
		// BuyForPrice gets the same price the row shows. On false, nothing changes except the
		// no-coins sound and TriedBuy.
		if(gs.BuyForPrice(GetPrice(carIndex)))
		{
			Singleton<RateAppManager>.Instance.BoughtNewCar();
			car.state = CarState.bought;
			gs.ResetTryOldLevelsNotification();
			gs.data.boughtNewCar = true;
			// The other cars' states are rechecked after this one becomes bought, and before it is
			// selected.
			carPreferences.CheckAndSetStates();
			carPreferences.selectedCarIndex = carIndex;
			gs.data.carIconNotification.show = false;
			if(saleCar) carPreferences.carSaleManager.AcceptOffer();
			Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCar);
			gs.SaveAll();
			UpdateVisual();
		}
		else
		{
			Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.NoCoins);
			gs.TriedBuy();
		}
	}

	/// <summary>
	/// The unlock popup charges without checking, so it is only offered when the blueprints suffice.
	/// </summary>
	public void UnlockCar(int carIndex)
	{
		GameSettings gs = Singleton<GameSettings>.Instance;
		if(carIndex < 0 || carIndex >= gs.CarPreferences.carSettings.Count) return;
		CarSettings car = gs.CarPreferences.carSettings[carIndex];
		if(car.state != CarState.earlyAccess) return;
		if(gs.data.blueprints >= car.blueprintPrice)
		{
			Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
			Singleton<PopupManager>.Instance.ShowUnlockItemPopup(carIndex, car.blueprintPrice);
		}
		else
		{
			Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.NoCoins);
		}
	}

	public void SelectCar(int carIndex)
	{
		CarPreferences carPreferences = Singleton<GameSettings>.Instance.CarPreferences;
		if(carIndex < 0 || carIndex >= carPreferences.carSettings.Count || carPreferences.carSettings[carIndex].state != CarState.bought) return;
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		// The selection is only redrawn here, not saved.
		carPreferences.selectedCarIndex = carIndex;
		UpdateVisual();
	}
}
