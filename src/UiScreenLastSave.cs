/*
 * Runs the last-chance popup that appears when a run would end, offering to continue by watching a
 * video (or free for players who bought coins), by using a free save, or by paying coins. Show
 * pauses the game, zooms the camera, fills every label from GameSettings and either starts a
 * ten-second countdown or, on the very first showing, plays a free-repair hint instead. Each
 * continue button adds fuel and marks GameController.lastSaveUsed, then calls Hide. The countdown
 * running out, or the give-up button, calls ContinueWithoutLastSave, which ends the game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UiScreenLastSave : MonoBehaviour {

	private const float COUNTDOWN_TIME_START = 10;
    public Animator[] animators;
    public Text priceText;
    public Text totalCoinsText;
    public GameObject BuyLabel;
    public GameObject PriceLabel;
    public GameObject FreeLabel;
    public Text remainingFreeText;

	public Text countdownLabel;
	public Image countdownCircle;
	public Animation countdownLabelAnimation;

	public UiRewards uiRewards;
	public Text giveUpLabel;
	public Animation freeRepairAnimation;
	public Text textRefillFuel;
	public Text textWatchVideo;

	private float currentCountdownTime;
	/// <summary>
	/// Only set when the countdown starts; Hide stops it so a closed popup cannot still time out.
	/// </summary>
	private Coroutine countdownCoroutine;

	// Video Save
	private GameObject saveWithVideoGO;

    [HideInInspector] public bool isShowing;
    
    public void Start() {
        // Input stays blocked until Show, so the hidden popup does not catch clicks.
        this.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void Show() {
        isShowing = true;
        for (int i = 0; i < animators.Length; i++) {
            animators[i].SetTrigger("FadeIn");
        }

        Singleton<GameController>.Instance.carCamera.SetZoom(0);
        Singleton<GameController>.Instance.PauseGame();

		// Players who have bought coins see a free refill offer in place of the video prompt.
		if ((int)Singleton<GameSettings>.Instance.data.coinsBought > 0) {
			textRefillFuel.text = "FREE\nFUEL REFILL";
			textWatchVideo.text = "GET IT";
		}

        totalCoinsText.text = ((int)Singleton<GameSettings>.Instance.data.coins).ToString();
        // The price index is the count of saves already used, so after one paid save the price is
        // lastSavePrices[1].
        priceText.text = Singleton<GameSettings>.Instance.lastSavePrices[Singleton<GameSettings>.Instance.GetLastSavesUsedCount()].ToString();

		saveWithVideoGO = transform.FindChild("Bg2").gameObject;

		// The video/refill panel appears when a rewarded video is ready or the player has bought
		// coins, matching the two branches of LastSaveWithVideo.
		if (Singleton<AdsController>.Instance.rewardedVideosReady || (int)Singleton<GameSettings>.Instance.data.coinsBought > 0) {
			saveWithVideoGO.SetActive(true);
		} else {
			saveWithVideoGO.SetActive(false);
		}

        if (Singleton<GameSettings>.Instance.IsFreeSaveAvailable()) {
            BuyLabel.SetActive(false);
            PriceLabel.SetActive(false);
            FreeLabel.SetActive(true);

            int freeSavesCount = (int) Singleton<GameSettings>.Instance.data.freeSaves;
            // For example, 1 gives "1 FREE SAVE REMAINING" and 3 gives "3 FREE SAVES REMAINING".
            remainingFreeText.text = freeSavesCount + (freeSavesCount > 1 ? " FREE SAVES" : " FREE SAVE") + " REMAINING";
        } else {
            BuyLabel.SetActive(true);
            PriceLabel.SetActive(true);
            FreeLabel.SetActive(false);
        }

		if (Singleton<GameSettings>.Instance.LevelPreferences.CurrentLevel.IsGoalCompleted(2, 0)) {
			giveUpLabel.text = "FINISH";
		}

		uiRewards.InitAsLastSavePopUpReward(Singleton<GameSettings>.Instance.LevelPreferences.selectedLevelIndex);

		// The first showing ever sets the flag and plays the hint with no countdown; every later
		// showing counts down.
		if (Singleton<GameSettings>.Instance.data.showedLastScreen) {
			countdownCoroutine = StartCoroutine(IE_Countdown());
		} else {
			Singleton<GameSettings>.Instance.data.showedLastScreen = true;
			StartCoroutine(IE_StartFreeRepairAnimation());
			countdownLabel.text = string.Empty;
			countdownCircle.enabled = false;
		}
		

        this.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

	private IEnumerator IE_StartFreeRepairAnimation() {
		yield return new WaitForSeconds(1f);
		freeRepairAnimation.Play();
	}

	/// <summary>
	/// Counts from 10 to 0 using frame time, draining the circle from full to empty and stepping
	/// the label down one number at a time.
	/// </summary>
	private IEnumerator IE_Countdown() {
		currentCountdownTime = COUNTDOWN_TIME_START;

		int lastLabelNumber = (int) currentCountdownTime;
		countdownLabel.text = lastLabelNumber.ToString();

		while (true) {
			currentCountdownTime -= Time.deltaTime;
			countdownCircle.fillAmount = currentCountdownTime / COUNTDOWN_TIME_START;

			if (currentCountdownTime <= 0) {
				countdownLabel.text = "0";
				ContinueWithoutLastSave();
				countdownLabel.SetAllDirty();

				yield break;
			}

			// The label drops once the time falls below the next whole number: with the label at
			// 10, a time of 8.98 passes 9 > 8.98 and shows "9". Only one step happens per frame.
			if (lastLabelNumber - 1 > currentCountdownTime) {
				lastLabelNumber--;
				countdownLabelAnimation.Play();

				// Under five seconds, each tick also plays a warning sound.
				if (currentCountdownTime < 5) {
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.LowGas);
				}

				countdownLabel.text = lastLabelNumber.ToString();
			}

			countdownLabel.SetAllDirty();
			yield return new WaitForEndOfFrame();
		}
	}

    /// <summary>
    /// With hideOnly true, the game stays paused and zoomed out; LastSaveWithVideo passes true and
    /// resumes the game itself only in its bought-coins branch.
    /// </summary>
    public void Hide(bool hideOnly = false) {
		freeRepairAnimation.Stop();
        isShowing = false;
        this.GetComponent<CanvasGroup>().blocksRaycasts = false;
        for (int i = 0; i < animators.Length; i++) {
            animators[i].SetTrigger("FadeOut");
        }

        if (!hideOnly) {
            Singleton<GameController>.Instance.ResumeGame();
            Singleton<GameController>.Instance.carCamera.SetZoom(1);
        }

		if (countdownCoroutine != null) {
			StopCoroutine(countdownCoroutine);
		}
    }

	public void LastSaveWithVideo() {
		if ((int)Singleton<GameSettings>.Instance.data.coinsBought > 0) {
			// Fuel is 30 plus 0.3 times the achievement bonus; for example, a bonus of 50 gives
			// 45.
			Singleton<GameController>.Instance.CarScript.AddFuel(30 + 0.3f * Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.lastSaveFuelBonus));
			Singleton<GameController>.Instance.ResumeGame();
			Singleton<GameController>.Instance.carCamera.SetZoom(1);
		} else {
			// Without bought coins, this only starts a video, and the game is left paused here.
			Singleton<AdsController>.Instance.callVideo();
		}
		Singleton<GameController>.Instance.lastSaveUsed = true;
		Singleton<GameController>.Instance.lastSaveUsedType = "LastSaveWithVideo";
		Hide(true);
	}

    public void ContinueWithoutLastSave() {
        Hide(false);
        
        Singleton<GameController>.Instance.SetGameOver(false);
    }

    public void FreeLastSave() {
        // Spends one free save, then gives the same fuel as the other saves plus 1 health.
        Singleton<GameSettings>.Instance.UseFreeSave();
		Singleton<GameController>.Instance.CarScript.AddFuel(30 + 0.3f * Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.lastSaveFuelBonus));
		Singleton<GameController>.Instance.CarScript.AddHealth(1);
		Singleton<GameController>.Instance.lastSaveUsed = true;
        Singleton<GameController>.Instance.lastSaveUsedType = "FreeLastSave";
		Hide(false);
    }

    public void LastSaveWithCoins() {
        GameSettings g = Singleton<GameSettings>.Instance;

        int price = g.lastSavePrices[g.GetLastSavesUsedCount()];

        // With too few coins, nothing happens and the popup stays open.
        if ((int)g.data.coins >= price) {
			Singleton<GameController>.Instance.CarScript.AddFuel(30 + 0.3f * Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.lastSaveFuelBonus));
			Singleton<GameController>.Instance.CarScript.AddHealth(1);
			g.data.coins = (SecuredInt)((int)g.data.coins - price);
            // Counting the save raises the price index for the next last save; SaveAll stores both
            // changes.
            g.data.lastSavesUsed = (SecuredInt) ((int)g.data.lastSavesUsed + 1);
            g.SaveAll();
			Singleton<GameController>.Instance.lastSaveUsed = true;
            Singleton<GameController>.Instance.lastSaveUsedType = "LastSaveWithCoins";
			Hide(false);
        }
    }
}
