using UnityEngine;

/// <summary>
/// Asks the player to rate the game after levelsToAsk finished levels or carsToAsk bought cars.
/// Each dismissal resets the counts, so it waits as long again; after rating it never asks again.
/// </summary>
public class RateAppManager : Singleton<RateAppManager>
{
	public int levelsToAsk = 5;
	public int carsToAsk = 2;

	// A request is waiting in the popup queue or showing; no second one is queued meanwhile.
	private bool asking;

	public void FinishedNewLevel()
	{
		if (Data.rated)
			return;
		Singleton<GameSettings>.Instance.data.rateApp.finishedLevels++;
		CheckAsk();
	}

	public void BoughtNewCar()
	{
		if (Data.rated)
			return;
		Singleton<GameSettings>.Instance.data.rateApp.boughtCars++;
		CheckAsk();
	}

	public void RatedUs()
	{
		Singleton<GameSettings>.Instance.data.rateApp.rated = true;
		asking = false;
	}

	public void CloseRatePopUp()
	{
		SaveData data = Singleton<GameSettings>.Instance.data;
		data.rateApp.finishedLevels = 0;
		data.rateApp.boughtCars = 0;
		asking = false;
	}

	SL_RateApp Data
	{
		get { return Singleton<GameSettings>.Instance.data.rateApp; }
	}

	void CheckAsk()
	{
		if (!asking && (Data.finishedLevels >= levelsToAsk || Data.boughtCars >= carsToAsk)) {
			asking = true;
			Singleton<PopupManager>.Instance.ShowRateAppPopup();
		}
	}
}
