using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Lobby car picker: steps through the bought cars and makes the shown one the selected car.
/// </summary>
public class UiCarSelector : MonoBehaviour
{
	public Image carImage;
	public Text carNameText;
	public Text carCountText;

	List<int> boughtCars = new List<int>();
	int current;

	/// <summary>
	/// The bought cars in the garage's order (CarPreferences.order), starting on carIndex.
	/// </summary>
	public void InitAsSelector(int carIndex)
	{
		CarPreferences carPreferences = Singleton<GameSettings>.Instance.CarPreferences;
		boughtCars.Clear();
		foreach(CarSettings car in carPreferences.GetBoughtCars())
			boughtCars.Add(carPreferences.carSettings.IndexOf(car));
		boughtCars.Sort((a, b) => carPreferences.GetCarOrderIndex(a).CompareTo(carPreferences.GetCarOrderIndex(b)));
		current = Mathf.Max(0, boughtCars.IndexOf(carIndex));
		Show();
	}

	public void ExecuteNext()
	{
		Step(1);
	}

	public void ExecutePrevious()
	{
		Step(-1);
	}

	void Step(int direction)
	{
		if(boughtCars.Count == 0) return;
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		current = (current + direction + boughtCars.Count) % boughtCars.Count;
		Show();
	}

	void Show()
	{
		if(boughtCars.Count == 0) return;
		CarPreferences carPreferences = Singleton<GameSettings>.Instance.CarPreferences;
		int carIndex = boughtCars[current];
		carPreferences.selectedCarIndex = carIndex;
		carImage.sprite = carPreferences.carSettings[carIndex].uiSprite;
		carNameText.text = carPreferences.carSettings[carIndex].name;
		carCountText.text = (current + 1) + " / " + carPreferences.GetBoughtCarsCount();
	}
}
