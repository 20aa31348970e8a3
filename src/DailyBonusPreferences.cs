/*
 * Runs a daily login prize streak and fills a five-slot strip of scene objects named Day1 to Day5
 * with the prize for each day. CheckDailyBonus turns the stored claim time into a whole-day number
 * and decides whether a prize is due, keeping or resetting the streak. It then fills the strip and
 * opens the popup. GiveReward applies the prize for currentDay, advances the streak and saves.
 * GetRewardData swaps in an alternative prize for days already passed once before. Save and Load
 * copy the streak to and from the shared save data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class DailyBonusPreferences : Singleton<DailyBonusPreferences>
{
	/// <summary>
	/// One prize entry; value is an amount, a percentage or, for FreeCar, an index into the saved
	/// cars array, depending on reward.
	/// </summary>
	[System.Serializable]
	public struct DailyBonusData
	{
		public Rewards reward;
		public float value;
		public Sprite image;
	}
	
	[HideInInspector]
	public int lastDayTaken, currentDay;
	
	[HideInInspector]
	public bool isAvailableToday;
	
	[HideInInspector]
	public List<DailyBonusData> dailyBonusPreferences = new List<DailyBonusData>();

	[HideInInspector]
	public List<DailyBonusData> dailyBonusAlternatives = new List<DailyBonusData>();

	public Transform[] daysTransforms;

	[HideInInspector]
	public bool justLooking = false;

	void Awake()
	{
		Singleton<GameSettings>.Instance.DailyBonusPreferences = this;

		Init();
	}

	/// <summary>
	/// Each slot is found by name at Awake, so the scene must hold objects named Day1 to DayN for N
	/// slots, or go.transform fails on the null result.
	/// </summary>
	void Init()
	{
		//Fill the daysTransforms list with the ones on the scene
		if (daysTransforms == null)
		{
			daysTransforms = new Transform[5];
		}
		for (int i = 0; i < daysTransforms.Length; ++i)
		{
			GameObject go = GameObject.Find("Day" + (1+i));
			daysTransforms[i] = go.transform;
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
	}
	
	public void CheckDailyBonus()
	{
		const int dailySeconds = 24 * 3600; // 24 h
		// Dividing seconds by 86400 gives a whole-day number, e.g. 172900 s becomes day 2.
		int lastDayTakenDay = this.lastDayTaken / dailySeconds;

		// Counted from the same reference as the stamp in GiveReward, so the two day numbers can
		// be compared.
		int currentTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
		int currentTimeDay = currentTime / dailySeconds;

		// A zero stamp or zero streak index counts as a fresh start.
		if (this.lastDayTaken == 0 || this.currentDay == 0 ) 
		{
			this.currentDay = 0;
			this.lastDayTaken = 0;
			this.isAvailableToday = true;

		} else {
			if( lastDayTakenDay == currentTimeDay) {
				//Already took it today
				this.isAvailableToday = false;

			} else {
				// Claimed yesterday: the streak goes on, e.g. last claim on day 2 and now day 3
				// keeps currentDay.
				if (lastDayTakenDay + 1 == currentTimeDay )
				{
					//They may still have a prize for today
					this.isAvailableToday = true;

				} else 
				{
					//They were absent, pick again
					this.isAvailableToday = true;
					// A gap of two or more days, e.g. day 2 then day 5, restarts the streak at the
					// first prize.
					this.currentDay = 0;
					this.lastDayTaken = 0;
				}
			}
		}

		// A streak past the end keeps offering the last prize; with an empty list this gives -1.
		if (currentDay >= dailyBonusPreferences.Count)
		{
			currentDay = dailyBonusPreferences.Count - 1;
		}

		if (this.isAvailableToday)
		{
			SetVisualData();
			Singleton<PopupManager>.Instance.ShowDailyBonusPopup();
		}
	}

	public void SetVisualData()
	{
		// Slot i shows prize i + dayShift, so the strip is a five-day window over the prize list.
		for(int i=0; i< daysTransforms.Length; ++i)
		{
			if(i>= dailyBonusPreferences.Count) break;

			Transform day = daysTransforms[i];
			Text dayReward = day.FindChild("RewardText").GetComponent<Text>();
			Image dayRewardImage = day.FindChild("RewardImage").GetComponent<Image>();
			GameObject free = day.FindChild("Free").gameObject;
			Image background = day.GetComponent<Image>();
			// Recomputed each slot because the line after rewardData may overwrite dayShift, and
			// that overwritten value is used only for the highlight test.
			int dayShift = GetDayShift() - (justLooking ? 1 : 0);

			DailyBonusData rewardData = GetRewardData(i + dayShift);
			// Caps the highlighted slot at 4, the last slot of the strip, e.g. after the last prize
			// was claimed.
			dayShift = currentDay - dayShift - (justLooking ? 1 : 0) > 4 ? currentDay - 4 - (justLooking ? 1 : 0) : dayShift;

			//Highlight / Display the day
			if ( (i) == currentDay - dayShift - (justLooking ? 1 : 0))
			{
                background.color = new Color(111f / 255, 194f / 255, 59f / 255);
            }
			else
				background.color = Color.white;


			// Prizes without a case here, such as EnergyRefill, UnlockCarPrice, UnlockMap and
			// none, leave the label empty.
			string text = string.Empty;
			bool freeCar = false;
			switch(rewardData.reward)
			{
				case(Rewards.Coins):
					text = rewardData.value + " \ncoins";
				break;

				case(Rewards.EnergyIncrease):
					text = "+" + rewardData.value + " \nBATTERY SLOT";
				break;

				case(Rewards.EnergyRefill):
				break;

				case(Rewards.FreeCar):
					text = "FREE CAR";
					freeCar = true;
				break;

				case(Rewards.FreeSave):
					text = "+" + rewardData.value + (rewardData.value > 1 ? " FREE SAVES" : " FREE SAVE");
				break;

				case(Rewards.PercentualCoinBonus):
					text = "+" + rewardData.value + "% \nCOINS \nBONUS";
				break; 

				case(Rewards.UnlockCarPrice):
				break; 

				case(Rewards.UnlockMap):
				break;
				case (Rewards.Blueprint):	
										if (rewardData.value>1)
					{
						text = "+" + rewardData.value + " \nBLUEPRINTS";
					}
					else
					{
						text = "+" + rewardData.value  + " \nBLUEPRINT";
					}
					
					break; 
			}
			dayReward.text = text;
			dayRewardImage.sprite = rewardData.image;
			// The image takes its sprite's own size and is then shrunk evenly to at most 217 px
			// wide, e.g. 434 px wide gives scale 0.5.
			dayRewardImage.SetNativeSize();
			int desiredWidth = 217;
			if( dayRewardImage.rectTransform.rect.width > desiredWidth)
			{
				float scale = desiredWidth / dayRewardImage.rectTransform.rect.width;
				dayRewardImage.rectTransform.localScale = new Vector3(scale, scale, 1);
			}

			// Only a free car keeps the Free badge and bounces its image, and its text is cleared
			// so the badge stands in for it.
			if(freeCar)
			{
				dayRewardImage.GetComponent<ScaleBounce>().StartUpdate();
				dayReward.text = String.Empty;
			}
			else
			{
				free.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Out-of-range days give a none entry, which SetVisualData shows as an empty slot.
	/// </summary>
	public DailyBonusData GetRewardData(int day)
	{
		if (day < 0 || day >= dailyBonusPreferences.Count)
			return new DailyBonusData(){ reward = Rewards.none };
		DailyBonusData reward = dailyBonusPreferences[day];

		if (dailyBonusAlternatives == null)
			return reward;
		
		if (day >= dailyBonusAlternatives.Count)
			return reward;

		// An alternative applies only where its entry is not none, and only to days below the
		// highest saved streak, e.g. maxDayReached 3 swaps days 0 to 2. It also applies to a
		// FreeCar day whose car is already bought.
		if (dailyBonusAlternatives[day].reward != Rewards.none)
		{
			SaveData data = Singleton<GameSettings>.Instance.data;
			
			// Get reward data to change to another reward data if the user have bought the car
			bool won_and_bought = reward.reward == Rewards.FreeCar && (int)reward.value < data.cars.Length && data.cars[(int)reward.value] == CarState.bought;

			if (day < Singleton<GameSettings>.instance.data.dailyBonus.maxDayReached - (justLooking ? 1 : 0) || won_and_bought)
			{
				reward = dailyBonusAlternatives[day];
			}

		}
		return reward;
	}

	public void GiveReward()
	{
		if (dailyBonusPreferences.Count > 0)
		{
			// The stamp is taken before the reward is applied, so CheckDailyBonus reads this claim
			// as today's even if a later step fails.
			lastDayTaken = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;

			// Read before currentDay is incremented, so the prize given is the one the strip
			// highlighted.
			DailyBonusData data = GetRewardData(currentDay);

			switch(data.reward)
			{
				case(Rewards.Coins):
					Singleton<GameSettings>.Instance.AddCoins((int)data.value);
					break;

				case(Rewards.EnergyIncrease):
					Singleton<GameSettings>.Instance.IncreaseBatteryCapacity((int)data.value);
					break;

				case(Rewards.EnergyRefill):
					Singleton<GameSettings>.Instance.AddBattery((int)data.value);
					break;

				case(Rewards.FreeCar):
					Singleton<GameSettings>.Instance.CarPreferences.FreeCar((int)data.value);
					break;
				
				case(Rewards.FreeSave):
					Singleton<GameSettings>.Instance.AddFreeSave((int)data.value);
				break;

				case(Rewards.PercentualCoinBonus):
					Singleton<GameSettings>.Instance.SetPercentualCoinBonus((int)data.value);
				break; 
				
				case(Rewards.UnlockCarPrice):
					Singleton<GameSettings>.Instance.CarPreferences.FreeCar();
				break;

				case(Rewards.UnlockMap):
				break;

				case(Rewards.Blueprint):
					Singleton<GameSettings>.Instance.AddBlueprint((int)data.value);
				break; 
			}

			currentDay = currentDay + 1;
			isAvailableToday = false;
			Singleton<GameSettings>.Instance.SaveAll();
		}
	}

	public void PlayRewardSound()
	{
		if (dailyBonusPreferences.Count > 0)
		{
			// This reads currentDay, so it plays the sound of the prize just claimed only when
			// called before GiveReward advances the index; Blueprint and none play nothing.
			DailyBonusData data = GetRewardData(currentDay);

			switch(data.reward)
			{
				case(Rewards.Coins):
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCoins, 0f, 0f);
				break;

				case(Rewards.EnergyIncrease):
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyBatts, 0f, 0f);
				break;

				case(Rewards.EnergyRefill):
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyBatts, 0f, 0f);
				break;

				case(Rewards.FreeCar):
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCar, 0f, 0f);
				break;
				
				case(Rewards.FreeSave):
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyBatts, 0f, 0f);
				break;

				case(Rewards.PercentualCoinBonus):
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCoins, 0f, 0f);
				break; 
				
				case(Rewards.UnlockCarPrice):
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCar, 0f, 0f);
				break;

				case(Rewards.UnlockMap):
				break;
			}
		}
	}
	

	
	public void FirstStart()
	{
		lastDayTaken = 0;
		currentDay = 0;
		isAvailableToday = true;
	}

	/// <summary>
	/// maxDayReached only rises, so days once passed keep their alternatives even after the streak
	/// resets.
	/// </summary>
	public void Save()
	{
		Singleton<GameSettings>.Instance.data.dailyBonus.lastDayTaken = lastDayTaken;
		Singleton<GameSettings>.Instance.data.dailyBonus.currentDay = currentDay;
		SaveMaxDayReached();
	}

	/// <summary>
	/// maxDayReached is not copied back, because GetRewardData reads it straight from the save
	/// data.
	/// </summary>
	public void Load()
	{
		lastDayTaken = Singleton<GameSettings>.Instance.data.dailyBonus.lastDayTaken ;
		currentDay = Singleton<GameSettings>.Instance.data.dailyBonus.currentDay ;
	}

	public void SaveMaxDayReached()
	{
		if (currentDay > Singleton<GameSettings>.instance.data.dailyBonus.maxDayReached)
		{
			Singleton<GameSettings>.instance.data.dailyBonus.maxDayReached = currentDay;
		}
	}
	
	/// <summary>
	/// The window starts at currentDay but never past the fifth-from-last prize, e.g. with 7 prizes
	/// the shift stops at 2. With fewer than five prizes it is negative.
	/// </summary>
	public int GetDayShift()
	{
		int dayShift = currentDay;
		if (dayShift > dailyBonusPreferences.Count - 5)
		{
			dayShift = dailyBonusPreferences.Count - 5;
		}
		return dayShift;
	}

}
