/*
 * Runs the top bar of the menu and game scenes. It shows the battery count and refill countdown,
 * the coin and blueprint totals, and the home/back and battery buttons, all read from the
 * GameSettings singleton. UiManagerMenu's screen switch calls UpdateCoins, UpdateBlueprints,
 * UpdateBattery and SetVisual, and sometimes Visibility. SetVisual picks which buttons show and
 * can restart the unlimited-battery pop-up fade. Animated coin and blueprint changes count the
 * shown value toward the stored total over about fifteen frames. Two shared flags make sure the
 * looping sound stops only when neither count is still running.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UiMainBar : MonoBehaviour 
{
	public Animator animator;
	public CanvasGroup canvasGroup;

	public Text batteryValue;
	public Text batteryTime;

	public Text coinsText;
	public Color colorCoins;

	public Text blueprintsText;
	public Color colorBlueprints;

	public GameObject buttonHome, buttonBack;

	public UnityEngine.UI.Button buttonBattery;

	public UnityEngine.UI.Button buttonUnlimitedBatt;
	public Animation unlimitedBattAnimation;
	public CanvasGroup unlimitedBattPopUp;
	/// <summary>
	/// Set from outside to request the unlimited-battery animation; SetVisual consumes it once.
	/// </summary>
	public bool showUnlimitedBattAnimation = false;
	/// <summary>
	/// True while IE_ShowUnlimitedBatPopUp is running. It blocks a second start from
	/// ExecuteUnlimitedBatteries and makes SetVisual restart the fade.
	/// </summary>
	bool showUnlimitedPopUp = false;

	/// <summary>
	/// Last values written to the text by SetCoins and SetBlueprints; the animations start counting
	/// from these.
	/// </summary>
	int coins;
	int blueprints;

	bool visibility;

	/// <summary>
	/// Each is true while its count animation plays the shared loop sound, so the other animation
	/// does not stop that sound when it finishes.
	/// </summary>
	bool isPlayingSoundCoins;
	bool isPlayingSoundBlueprints;

    public void SetVisual()
    {
		if(Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Menu)
		{
			if(buttonHome != null && buttonBack != null)
			{
				// The back button shows when the menu came from the lobby or a store screen;
				// otherwise the home button shows.
				if(Singleton<UiManagerMenu>.Instance.IsPreviousScreenLobby)
				{
					buttonHome.SetActive(false);
					buttonBack.SetActive(true);
					// Re-enabling the button leaves its Animator and Image as they were, so the
					// Normal trigger and the white colour reset them.
					buttonBack.GetComponent<Animator>().SetTrigger("Normal");
					buttonBack.GetComponent<Image>().color = Color.white;
				}
				else
				{
					buttonHome.SetActive(true);
					buttonBack.SetActive(false);
					buttonHome.GetComponent<Animator>().SetTrigger("Normal");
					buttonHome.GetComponent<Image>().color = Color.white;

				}
			}
		}

		//Buttons unlimited/normal battery
		if(buttonBattery != null)
		{
			//Buttons
			if(Singleton<GameSettings>.Instance.UnlimitedBatteries)
			{
				// Only buttonBattery is null-checked, so the unlimited button and pop-up must be
				// assigned whenever it is. The pop-up starts hidden at alpha 0.
				buttonBattery.gameObject.SetActive(false);
				buttonUnlimitedBatt.gameObject.SetActive(true);
				unlimitedBattPopUp.alpha = 0f;
			}
			else
			{
				buttonBattery.gameObject.SetActive(true);
				buttonUnlimitedBatt.gameObject.SetActive(false);
			}
			//Active Cars Sale
			if(Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive)
			{
				// The battery button is disabled while a car sale is active.
				buttonBattery.interactable = false;
			}
			else
			{
				buttonBattery.interactable = true;
			}
		}

		//Animation
		if(unlimitedBattAnimation != null && showUnlimitedBattAnimation == true)
		{
			// The flag is cleared before playing, so later SetVisual calls do not replay the
			// animation.
			showUnlimitedBattAnimation = false;
			PlayUnlimitedBattAnimation();
		}
		
		// Resumes the fade if it was interrupted, for example when this object was disabled
		// mid-coroutine and its coroutines stopped; one still running is stopped first.
		if(showUnlimitedPopUp == true) { StopCoroutine("IE_ShowUnlimitedBatPopUp"); StartCoroutine("IE_ShowUnlimitedBatPopUp"); }
    }
	
	void Update()
	{
		//Battery time
		if(!Singleton<GameSettings>.Instance.UnlimitedBatteries)
		{
			// The countdown shows only while the battery is below max and not unlimited. At full
			// battery the text is emptied.
			if(Singleton<GameSettings>.Instance.data.battery < Singleton<GameSettings>.Instance.data.maxBattery)
			{
				TimeSpan time = Singleton<GameSettings>.Instance.data.batteryRefillTime - DateTime.UtcNow;
				// Once the refill time has passed, the text keeps its last value. Minutes is only
				// the minutes component, so 3 min 7 s left gives "03:07".
				if(time.TotalSeconds > 0)
				{
					batteryTime.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
				}
			}
			else
				batteryTime.text = string.Empty;
		}
	}

	public bool Visibility
	{
		get 
		{
			return visibility;
		}
		set 
		{
			// Hiding also deactivates both navigation buttons. Showing does not bring them back;
			// SetVisual does that.
			if(!value)
			{
				buttonHome.SetActive(false);
				buttonBack.SetActive(false);
			}
			canvasGroup.interactable = value;
			visibility = value;
			animator.SetBool("Visible", value);
		}
	}

	//Unlimited battery Animation
	public void PlayUnlimitedBattAnimation()
	{
		StartCoroutine(IE_PlayUnlimitedBattAnimation());
	}

	/// <summary>
	/// Plays the animation, waits two seconds, then starts the pop-up fade.
	/// </summary>
	IEnumerator IE_PlayUnlimitedBattAnimation()
	{
		unlimitedBattAnimation.Play();
		yield return new WaitForSeconds(2f);
		ExecuteUnlimitedBatteries();
	}

	public void ExecuteButtonBack()
	{
		// During a car sale, leaving asks for confirmation through a popup instead of going to the
		// lobby.
		if(Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive)
		{
			Singleton<PopupManager>.Instance.ShowLeavingCarSalePopup();
		}
		else
		{
			Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
			Singleton<UiManagerMenu>.Instance.SwitchToScreen(UiManagerMenu.Screens.Lobby);
		}
	}

	//Buttons recived from ui manager
	public void ExecuteButtonHome()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		Singleton<UiManagerMenu>.Instance.SwitchToScreen(UiManagerMenu.Screens.MainMenu);
	}

	public void ExecuteButtonBattery()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		// From the Game scene, the music is returned to its default volume over 1.5 s and the menu
		// scene is loaded on a store screen: cars during a sale, battery otherwise. In the menu
		// the screen just switches.
		if(Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game)
		{
			Singleton<MusicManager>.Instance.AdjustVolume(Singleton<MusicManager>.Instance.defaultMusicVolume, 1.5f);
			if(Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive)
				Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.StoreCars);
			else
				Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.StoreBattery);
		}
		else Singleton<UiManagerMenu>.Instance.SwitchToScreen(UiManagerMenu.Screens.StoreBattery);
	}

	public void ExecuteButtonCoins()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		// Same scene split as the battery button, always landing on the coin store.
		if(Singleton<UiLoader>.Instance.sceneLoaded == SceneType.Game)
		{
			Singleton<MusicManager>.Instance.AdjustVolume(Singleton<MusicManager>.Instance.defaultMusicVolume, 1.5f);
			Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.StoreCoins);
		}
		else Singleton<UiManagerMenu>.Instance.SwitchToScreen(UiManagerMenu.Screens.StoreCoins);
	}

	public void ExecuteButtonStore()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		Singleton<UiManagerMenu>.Instance.SwitchToScreen(UiManagerMenu.Screens.StoreCars);
	}

	public void UpdateBattery()
	{
		// The stored values are cast to int, which truncates any fraction.
		SetBattery((int)Singleton<GameSettings>.Instance.data.battery, (int)Singleton<GameSettings>.Instance.data.maxBattery);
	}
	void SetBattery(int current, int max)
	{
		batteryValue.text = current + " / " + max;
	}

	public void SetBatteryTextColor(float duration, Color color)
	{
		batteryValue.color = color;
		// Each call starts its own timer, so an earlier call can turn the text white before a
		// later call's duration ends.
		StartCoroutine(IE_ChangeBackBatteryTextColor(duration));
	}

	IEnumerator IE_ChangeBackBatteryTextColor(float duration)
	{
		yield return new WaitForSeconds(duration);
		batteryValue.color = Color.white;
	}





	void SetCoins(int value)
	{
		coins = value;
		coinsText.text = Functions.GetCurrencyFormat(coins);
	}
	void SetBlueprints(int value)
	{
		blueprints = value;
		blueprintsText.text = Functions.GetCurrencyFormat(blueprints);
	}

	/// <summary>
	/// Without animation the stored total is shown at once. With animation a coroutine counts from
	/// the last shown value.
	/// </summary>
	public void UpdateCoins(bool animation = false, bool withSound = true)
	{
		if(animation)
		{
			StartCoroutine(IE_UpdateCoins(withSound));
		}
		else
		{
			SetCoins((int)Singleton<GameSettings>.Instance.data.coins);
		}
	}

	public void UpdateBlueprints(bool animation = false, bool withSound = true)
	{
		if(animation)
		{
			StartCoroutine(IE_UpdateBlueprints(withSound));
		}
		else
		{
			SetBlueprints((int)Singleton<GameSettings>.Instance.data.blueprints);
		}
	}

	IEnumerator IE_UpdateCoins(bool withSound)
	{
		// The step is a fifteenth of the gap, so any change takes about fifteen frames. For
		// example, 100 to 250 gives a delta of 10 and shows 110, 120 and so on until 250.
		int absCoins = Mathf.Abs(coins - (int)Singleton<GameSettings>.Instance.data.coins);
		float animatedCoins = coins;
		float delta = 1f/15f * absCoins;
		bool isAnimationFinished = false;
		if(absCoins > 0 && withSound)
		{
			Singleton<MusicManager>.Instance.PlaySound(MusicManager.SoundType.CoinsLoop, true);
			isPlayingSoundCoins = true;
		}
		while(true)
		{
			// One step per frame.
			yield return new WaitForEndOfFrame();
			if(!isAnimationFinished)
			{
				// The direction is checked every frame against the live stored total, so the count
				// follows a total that changes mid-animation. A drop shows red and a rise shows
				// colorCoins.
				if(coins > Singleton<GameSettings>.Instance.data.coins)
				{
					animatedCoins -= delta;
					if(animatedCoins <= Singleton<GameSettings>.Instance.data.coins)
					{
						SetCoins((int)Singleton<GameSettings>.Instance.data.coins);
						isAnimationFinished = true;
					}
					else
					{
						coinsText.color = Color.red;
						coinsText.text = Functions.GetCurrencyFormat((int)animatedCoins);
					}
				}
				else if(coins < Singleton<GameSettings>.Instance.data.coins)
				{
					animatedCoins += delta;
					if(animatedCoins >= Singleton<GameSettings>.Instance.data.coins)
					{
						SetCoins((int)Singleton<GameSettings>.Instance.data.coins);
						isAnimationFinished = true;
					}
					else
					{
						coinsText.color = colorCoins;
						coinsText.text = Functions.GetCurrencyFormat((int)animatedCoins);
					}
				}
				else
				{
					// No difference at all finishes on the first frame.
					SetCoins((int)Singleton<GameSettings>.Instance.data.coins);
					isAnimationFinished = true;
				}
			}
			if(isAnimationFinished)
			{
				coinsText.color = Color.white;
				SetCoins((int)Singleton<GameSettings>.Instance.data.coins);
				// StopSound runs even when this animation never started the loop, unless
				// blueprints are still playing it.
				if(!isPlayingSoundBlueprints) Singleton<MusicManager>.Instance.StopSound();
				isPlayingSoundCoins = false;
				break;
			}
		}
	}

	IEnumerator IE_UpdateBlueprints(bool withSound)
	{
		int absBlueprints = Mathf.Abs(blueprints - (int)Singleton<GameSettings>.Instance.data.blueprints);
		float animatedBlueprints = blueprints;
		float delta = 1f/15f * absBlueprints;
		bool isAnimationFinished = false;
		int lastCount = 0;
		// The loop sound plays only for changes larger than 3; smaller changes get one-shots
		// below.
		if(absBlueprints > 0 && withSound && absBlueprints > 3)
		{
			Singleton<MusicManager>.Instance.PlaySound(MusicManager.SoundType.CoinsLoop, true);
			isPlayingSoundBlueprints = true;
		}
		while(true)
		{
			yield return new WaitForEndOfFrame();
			if(!isAnimationFinished)
			{
				if(blueprints > Singleton<GameSettings>.Instance.data.blueprints)
				{
					animatedBlueprints -= delta;
					if(animatedBlueprints <= Singleton<GameSettings>.Instance.data.blueprints)
					{
						SetBlueprints((int)Singleton<GameSettings>.Instance.data.blueprints);
						isAnimationFinished = true;
					}
					else
					{
						blueprintsText.color = Color.red;
						blueprintsText.text = Functions.GetCurrencyFormat((int)animatedBlueprints);
					}
					// A one-shot plays each time the whole part of the shown value rises above
					// lastCount, e.g. about three times for 0 to 3 at 0.2 per frame. Because
					// lastCount starts at 0 and only rises, a decrease plays at most once.
					if((int)animatedBlueprints > lastCount && absBlueprints <= 3)
					{
						lastCount = (int)animatedBlueprints;
						Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.CoinsLoop);
					}
				}
				else if(blueprints < Singleton<GameSettings>.Instance.data.blueprints)
				{
					animatedBlueprints += delta;
					if(animatedBlueprints >= Singleton<GameSettings>.Instance.data.blueprints)
					{
						SetBlueprints((int)Singleton<GameSettings>.Instance.data.blueprints);
						isAnimationFinished = true;
					}
					else
					{
						blueprintsText.color = colorBlueprints;
						blueprintsText.text = Functions.GetCurrencyFormat((int)animatedBlueprints);
					}
					if((int)animatedBlueprints > lastCount && absBlueprints <= 3)
					{
						lastCount = (int)animatedBlueprints;
						Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.CoinsLoop);
					}
				}
				else
				{
					SetBlueprints((int)Singleton<GameSettings>.Instance.data.blueprints);
					isAnimationFinished = true;
				}
			}
			if(isAnimationFinished)
			{
				blueprintsText.color = Color.white;
				SetBlueprints((int)Singleton<GameSettings>.Instance.data.blueprints);
				// Mirrors the coin animation: the shared sound stays on while coins are still
				// counting.
				if(!isPlayingSoundCoins) Singleton<MusicManager>.Instance.StopSound();
				isPlayingSoundBlueprints = false;
				break;
			}
		}
	}

	//Unlimited Bat Pop-up
	public void ExecuteUnlimitedBatteries()
	{
		// Started by name so that SetVisual's StopCoroutine by name can stop it; that only works
		// with the string overload.
		if(showUnlimitedPopUp == false) StartCoroutine("IE_ShowUnlimitedBatPopUp");
	}

	IEnumerator IE_ShowUnlimitedBatPopUp()
	{
		showUnlimitedPopUp = true;
		var waitForEndOfFrame = new WaitForEndOfFrame();
		// fadeDirection 1 fades in, -1 fades out; at 3 alpha per second each fade takes about a third of a
		// second, with a 1 second hold at full.
		int fadeDirection = 1;
		while(true)
		{
			if(fadeDirection == 1)
			{
				unlimitedBattPopUp.alpha += Time.deltaTime * 3f;
				if(unlimitedBattPopUp.alpha >= 1)
				{
					fadeDirection = -1;
					// Holds one second at full alpha before fading out.
					yield return new WaitForSeconds(1f);
				}
			}
			else if(fadeDirection == -1)
			{
				unlimitedBattPopUp.alpha -= Time.deltaTime * 3f;
				if(unlimitedBattPopUp.alpha <= 0)
				{
					// Clearing the flag lets ExecuteUnlimitedBatteries start the pop-up again.
					showUnlimitedPopUp = false;
					break;
				}
			}
			yield return waitForEndOfFrame;
		}
	}
}
