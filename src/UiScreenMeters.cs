/*
 * Runs the screen shown after a run, which animates two progress bars from that run's distance:
 * one toward the daily task goal and one toward the current achievement. Activate calls Init first
 * to cache the bar rects and the preferences singletons and to pick the achievement to show, then
 * sets up each section. Each bar fills in a coroutine that advances a visual meter value every
 * frame and slides a marker along the bar. Claim buttons appear when an animation ends on a
 * finished goal, and the next button and raycaster stay off while the achievement bar animates.
 * Claiming an achievement reruns the lookup so several finished ones can be claimed in turn.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UiScreenMeters : MonoBehaviour {

    public GUIGame guiGame;
	public UiMainBar uiMainBar;
    public GameObject nextButton;
    //  Daily Task
    [Header("****** Daily Task ******")]
    public Animator dtAnimator;
    public Image dtProgressBar;
    public Text dtMaxMeters;
    public Text dtCurrentMeters;
    public RectTransform dtBar;
    public GameObject
        dtRewardBlueprint,
        dtRewardCoins;
    public Text dtRewardBlueprintText;
    public Text dtRewardCoinsText;
    public GameObject dtClaimButton;
    public Text dtTimer;

    /// <summary>
    /// Set once the daily task section is shown, which lets Update start drawing the cooldown
    /// timer.
    /// </summary>
    private bool dtActivated = false;
    /// <summary>
    /// Cached by Init; its width sets where the marker goes along the bar.
    /// </summary>
    private Rect dtProgressBarRect;
    private Transform dtBarTransform;
    private DailyTaskPreferences dtp;

    // Achievement        
    [Header("****** Achievement ******")]
    public Text aFromMeters;
    public Text aToMeters;
    public Text aCurrentMeters;
    public RectTransform aBar;
    public Image aProgressBar;
    public GameObject aClaimButton;
    public Text aReward;
    public GameObject aCompletedAll;
    public GameObject aMainContainer;
    public GameObject aRewardContainer;
    public Image aPowerUpImage;
    public Text aPowerUpText;
    public Text aCount;

    public Sprite aPuCopFreezer;
    public Sprite aPuCopTime;
    public Sprite aPuMicromachine;
    public Sprite aPuBrushUP;
    public Sprite aPuSuperSwitch;
    public Sprite aPuCashOMagnet;
    public Sprite aPuTurbo;
    public Sprite aPuInvisible;

    private bool aActivated = false;
    private Rect aProgressBarRect;
    private Transform aBarTransform;
    private AchievementsPreferences ap;
    /// <summary>
    /// At most one of these is set: a finished, unclaimed achievement wins over the one still in
    /// progress.
    /// </summary>
    private AchievementSettings
        currentAchievementFinished = null,
        currentAchievementInProgress = null;

    private void Update() {
        if (dtActivated && !dtp.IsAvailable) {
            // For example, 1 hour 5 minutes 3 seconds shows as "01:05:03"; days are not shown.
            dtTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", dtp.RemainingTime.Hours, dtp.RemainingTime.Minutes, dtp.RemainingTime.Seconds);
        }
    }

    /// <summary>
    /// Must run before the Activate methods, since they read dtp, ap and the cached rects set here.
    /// </summary>
    public void Init() {
        nextButton.SetActive(false);

        dtProgressBarRect = dtProgressBar.rectTransform.rect;
        dtBarTransform = dtBar.transform;
        dtp = Singleton<DailyTaskPreferences>.Instance;

        aProgressBarRect = aProgressBar.rectTransform.rect;
        aBarTransform = aBar.transform;
        ap = Singleton<AchievementsPreferences>.Instance;

        // The in-progress achievement is only looked up when none is waiting to be claimed.
        currentAchievementFinished = ap.CheckAchievements();
        if (currentAchievementFinished == null) {
            currentAchievementInProgress = ap.AchievementInProgress();
        }

		uiMainBar.SetVisual();
		uiMainBar.Visibility = true;
		uiMainBar.UpdateCoins();
		uiMainBar.UpdateBlueprints();
		uiMainBar.UpdateBattery();
    }

    public void Activate() {
        Init();

        gameObject.SetActive(true);

        ActivateDailyTask();
        ActivateAchievement();
    }
    
    public void ActivateDailyTask() {
        // When the task is available, the bar first shows the stored meters; it then either shows
        // Claim at once or animates this run's meters onto it. Otherwise only the cooldown timer
        // is shown.
        if (dtp.IsAvailable) {
            SetDTVisualProgressBar();
            SetDTVisualReward();

            if (Singleton<DailyTaskPreferences>.Instance.IsDailyTaskFinished(0)) {
                dtClaimButton.SetActive(true);
            } else {
                dtClaimButton.SetActive(false);
                StartCoroutine("IE_ActivateDailyTask");
            }
        } else {
            dtClaimButton.SetActive(false);
            dtAnimator.SetTrigger("ShowTimerInstant");
        }

        dtActivated = true;
    }

    public void ActivateAchievement() {
        // With no achievement to show, the next button is usable at once; otherwise input is held
        // until IE_ActivateAchievements finishes.
        if (currentAchievementFinished == null && currentAchievementInProgress == null) {
            guiGame.myRaycaster.enabled = true;
            nextButton.SetActive(true);
        } else {
            guiGame.myRaycaster.enabled = false;
            nextButton.SetActive(false);
            StartCoroutine("IE_ActivateAchievements");
        }

        SetAVisualProgressBar();
        SetAVisualReward();

        aActivated = true;

        // Once every achievement is done, the bar area is swapped for the completed panel.
        if (ap.IsAllAchievementCompleted()) {
            aCompletedAll.SetActive(true);
            aMainContainer.SetActive(false);
        }        
    }

	/// <summary>
	/// Called after a claim: it looks up the next achievement and replays the bar from this run's
	/// start.
	/// </summary>
	public void StartAnotherAchievementAnimation() {
		currentAchievementInProgress = null;
		currentAchievementFinished = null;

		currentAchievementFinished = ap.CheckAchievements();
		if (currentAchievementFinished == null) {
			currentAchievementInProgress = ap.AchievementInProgress();
		}

		// ActivateAchievement starts the bar's animation when there is an achievement to show.
		ActivateAchievement();
	}

    private IEnumerator IE_ActivateDailyTask() {
        int lastMeters = dtp.CurrentMeters;
        float currentVisualMeters = lastMeters;
        float travelledMeters = (int) Singleton<GameController>.Instance.MetersTravelled;

        // If IsDailyTaskFinished(travelledMeters) is true, the target is capped at
        // GeneratedMeters; otherwise it is stored plus run meters, e.g. 300 + 500 = 800.
        float endMeters = dtp.IsDailyTaskFinished((int)travelledMeters) ? dtp.GeneratedMeters : travelledMeters + dtp.CurrentMeters;
        // The new total is kept at once, so leaving before the bar finishes loses no progress.
        dtp.CurrentMeters = (int)endMeters;

        // The step is fixed from the first frame's delta time: distance × 2 × deltaTime, so at 60
        // fps each frame adds about 1/30 of the distance.
        float increment = (endMeters - lastMeters) * (Time.deltaTime * 2);

        bool animating = true;

        yield return new WaitForSeconds(1);

		Singleton<MusicManager>.Instance.PlaySound(MusicManager.SoundType.CoinsLoop);

		while (true) {
            currentVisualMeters += increment;

            // Clamping to endMeters keeps the last frame from overshooting the goal.
            if (currentVisualMeters >= endMeters) {
                currentVisualMeters = endMeters;
                animating = false;
            }

            // Fill is the fraction of the goal, e.g. 800 of 1000 meters fills 0.8.
            dtProgressBar.fillAmount = currentVisualMeters / dtp.GeneratedMeters;
            dtCurrentMeters.text = Functions.GetMetersFormat((int) currentVisualMeters);

            SetDTBarPosition(dtProgressBar.fillAmount);

            if (!animating) {
                // Claim only appears when the task is done; the looping coin sound stops either
                // way.
                if (dtp.IsDailyTaskFinished(0)) {
                    dtClaimButton.SetActive(true);
                }

				Singleton<MusicManager>.Instance.StopSound();
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Both rewards are hidden first, so a reward type with no case shows neither.
    /// </summary>
    private void SetDTVisualReward() {
        dtRewardCoins.SetActive(false);
        dtRewardBlueprint.SetActive(false);

        switch (dtp.GetReward().type) {
            case DailyTaskRewardType.Coins:
                dtRewardCoins.SetActive(true);
                dtRewardCoinsText.text = "+" + dtp.GetReward().rewardValue;
                break;
            case DailyTaskRewardType.Blueprints:
                dtRewardBlueprint.SetActive(true);
                dtRewardBlueprintText.text = "+" + dtp.GetReward().rewardValue;
                break;
        }
    }

    /// <summary>
    /// Power-up achievements move the reward text next to the matching power-up sprite and clear
    /// aReward; other types keep the text in aReward and hide the power-up container.
    /// </summary>
    private void SetAVisualReward() {
        bool hasPowerUpImage = false;
        AchievementType type = AchievementType.unlockBrushUP;

        if (currentAchievementFinished != null) {
            type = currentAchievementFinished.type;
            aReward.text = currentAchievementFinished.GetRewardString();
            aPowerUpText.text = currentAchievementFinished.GetRewardString();
        } else if (currentAchievementInProgress != null) {
            type = currentAchievementInProgress.type;
            aReward.text = currentAchievementInProgress.GetRewardString();
            aPowerUpText.text = currentAchievementInProgress.GetRewardString();
        }
        
        switch (type) {
            case AchievementType.unlockBrushUP:
            case AchievementType.brushUpTime:
            case AchievementType.brushUPSizeBonus:
            aPowerUpImage.sprite = aPuBrushUP;
            hasPowerUpImage = true;
            break;
            case AchievementType.unlockMagnet:
            case AchievementType.magnetTime:
            case AchievementType.magnetSizeBonus:
            aPowerUpImage.sprite = aPuCashOMagnet;
            hasPowerUpImage = true;
            break;
            case AchievementType.unlockCopFreezer:
            case AchievementType.copFreezerTime:
            aPowerUpImage.sprite = aPuCopFreezer;
            hasPowerUpImage = true;
            break;
            case AchievementType.unlockCopTime:
            case AchievementType.copTimeTime:
            aPowerUpImage.sprite = aPuCopTime;
            hasPowerUpImage = true;
            break;
            case AchievementType.unlockInvisibility:
            case AchievementType.invisibilityTime:
            aPowerUpImage.sprite = aPuInvisible;
            hasPowerUpImage = true;
            break;
            case AchievementType.unlockMicromachine:
            case AchievementType.micromachineTime:
            case AchievementType.micromachineSizeBonus:
            aPowerUpImage.sprite = aPuMicromachine;
            hasPowerUpImage = true;
            break;
            case AchievementType.unlockSuperSwitch:
            case AchievementType.superSwitchTime:
            aPowerUpImage.sprite = aPuSuperSwitch;
            hasPowerUpImage = true;
            break;
            case AchievementType.unlockTurbo:
            case AchievementType.turboTime:
            aPowerUpImage.sprite = aPuTurbo;
            hasPowerUpImage = true;
            break;
        }

        if (hasPowerUpImage) {
            aRewardContainer.SetActive(true);
            aReward.text = string.Empty;
        } else {
            aRewardContainer.SetActive(false);
        }
    }
    
    private void SetDTVisualProgressBar() {
        // The float cast avoids integer division: 300 of 1000 meters gives 0.3, not 0.
        dtProgressBar.fillAmount = (float) dtp.CurrentMeters / dtp.GeneratedMeters;

        dtCurrentMeters.text = Functions.GetMetersFormat(dtp.CurrentMeters);
        dtMaxMeters.text = Functions.GetMetersFormat(dtp.GeneratedMeters);

        SetDTBarPosition(dtProgressBar.fillAmount);
    }

    private IEnumerator IE_ActivateAchievements() {
        // totalMetersTraveled already includes this run, so subtracting the run gives the total
        // before it.
        int lastMeters = Singleton<GameSettings>.Instance.data.totalMetersTraveled - (int) Singleton<GameController>.Instance.MetersTravelled;

        int decMeters = 0;

        int toMeters = 0;
        float endMeters = 0f;
        float currentVisualMeters = lastMeters;
        int travelledMeters = (int) Singleton<GameController>.Instance.MetersTravelled;

        float increment = 0;

        bool animating = true;

        if (currentAchievementFinished != null) {
            // The bar spans from the previous achievement's unlock meters (or 0 for the first) to
            // this one's. For example, previous 1000, unlock 3000, total 2500, run 700: start
            // 1800, end 2500, and the fill goes from 0.4 to 0.75.
            if (ap.GetPrevious(currentAchievementFinished) != null)
                decMeters = ap.GetPrevious(currentAchievementFinished).unlockMeters;
            else
                decMeters = 0;

            toMeters = currentAchievementFinished.unlockMeters - decMeters;
            // The target stops at the unlock meters, so a finished achievement fills exactly to 1.
            endMeters = Singleton<GameSettings>.Instance.data.totalMetersTraveled <= currentAchievementFinished.unlockMeters ? 
                (int) Singleton<GameSettings>.Instance.data.totalMetersTraveled : 
                currentAchievementFinished.unlockMeters;

            // As with the daily bar, the step is this run's meters × 2 × the first frame's delta
            // time.
            increment = travelledMeters * (2 * Time.deltaTime);
        } else if (currentAchievementInProgress != null) {
            if (ap.GetPrevious(currentAchievementInProgress) != null)
                decMeters = ap.GetPrevious(currentAchievementInProgress).unlockMeters;
            else
                decMeters = 0;

            toMeters = currentAchievementInProgress.unlockMeters - decMeters;
            endMeters = Singleton<GameSettings>.Instance.data.totalMetersTraveled <= currentAchievementInProgress.unlockMeters ? 
                (int) Singleton<GameSettings>.Instance.data.totalMetersTraveled :
                currentAchievementInProgress.unlockMeters;

            increment = travelledMeters * (2 * Time.deltaTime);
        }

        yield return new WaitForSeconds(1);

		Singleton<MusicManager>.Instance.PlaySound(MusicManager.SoundType.CoinsLoop);

		while (true) {
            currentVisualMeters += increment;

            if (currentVisualMeters >= endMeters) {
                currentVisualMeters = endMeters;
                animating = false;
            }

            aProgressBar.fillAmount = (currentVisualMeters - decMeters) / toMeters;
            aCurrentMeters.text = Functions.GetMetersFormat((int) currentVisualMeters);

            SetABarPosition(aProgressBar.fillAmount);
            
            // Ending the animation shows Claim for a finished achievement and gives back input and
            // the next button taken away in ActivateAchievement.
            if (!animating) {
                if (currentAchievementFinished != null) {
                    aClaimButton.SetActive(true);
                }				

				Singleton<MusicManager>.Instance.StopSound();
				guiGame.myRaycaster.enabled = true;
				nextButton.SetActive(true);
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private void SetAVisualProgressBar() {
        // Claim stays hidden until the fill animation ends.
        aClaimButton.SetActive(false);
        int lastMeters = Singleton<GameSettings>.Instance.data.totalMetersTraveled - (int) Singleton<GameController>.Instance.MetersTravelled;

        int tempLastMeters = lastMeters;
        int fromMeters;
        int toMeters;

        if (currentAchievementFinished != null) {
            if (ap.GetPrevious(currentAchievementFinished) != null) {
                fromMeters = ap.GetPrevious(currentAchievementFinished).unlockMeters;

                // When the earlier total is below this bar's start, the label shows the start
                // value instead.
                if (lastMeters < fromMeters) {
                    tempLastMeters = fromMeters;
                }
            } else
                fromMeters = 0;

            int currentMeters = lastMeters - fromMeters;
            toMeters = currentAchievementFinished.unlockMeters - fromMeters;

            aProgressBar.fillAmount = (float) currentMeters / toMeters;

			aFromMeters.text = Functions.GetMetersFormat(fromMeters);
			aToMeters.text = Functions.GetMetersFormat(currentAchievementFinished.unlockMeters);

            // achiID is zero-based, so achiID 2 of 10 shows "3 / 10".
            aCount.text = (currentAchievementFinished.achiID + 1) + " / " + ap.achievementSettings.Count;
        } else if (currentAchievementInProgress != null) {
            if (ap.GetPrevious(currentAchievementInProgress) != null) {
                fromMeters = ap.GetPrevious(currentAchievementInProgress).unlockMeters;

                if (lastMeters < fromMeters) {
                    tempLastMeters = fromMeters;
                }
            } else
                fromMeters = 0;

            int currentMeters = lastMeters - fromMeters;
            toMeters = currentAchievementInProgress.unlockMeters - fromMeters;

            aProgressBar.fillAmount = (float) currentMeters / toMeters;

            aFromMeters.text = Functions.GetMetersFormat(fromMeters);
            aToMeters.text = Functions.GetMetersFormat(currentAchievementInProgress.unlockMeters);

            aCount.text = (currentAchievementInProgress.achiID + 1) + " / " + ap.achievementSettings.Count;
        }
        
		aCurrentMeters.text = Functions.GetMetersFormat(tempLastMeters);
		SetABarPosition(aProgressBar.fillAmount);
    }

    /// <summary>
    /// Moves the marker from the bar's left edge (relative to its centre) by the filled width, e.g.
    /// width 400 at 0.25 gives -200 + 100 = -100; y is kept.
    /// </summary>
    private void SetDTBarPosition(float percent) {
        float left = -dtProgressBarRect.width / 2f;
        float increment = dtProgressBarRect.width * percent;

        dtBarTransform.localPosition = new Vector2(left + increment, dtBarTransform.localPosition.y);
    }

    private void SetABarPosition(float percent) {
        float left = -aProgressBarRect.width / 2f;
        float increment = aProgressBarRect.width * percent;

        aBarTransform.localPosition = new Vector2(left + increment, aBarTransform.localPosition.y);
    }

    public void ExecuteButtonClaimDailyTask() {
        StartCoroutine(IE_ClaimDailyTask());
    }

    private IEnumerator IE_ClaimDailyTask() {
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.ClaimCoin);

		// After the click sound and short delay, the reward is only claimed if the task still
		// reports finished.
		yield return new WaitForSeconds(0.2f);

        if (dtp.IsDailyTaskFinished(0)) {
            dtp.ClaimReward();
            dtClaimButton.SetActive(false);
			uiMainBar.UpdateCoins(true);
			// Both counters refresh because the reward may be coins or blueprints.
			uiMainBar.UpdateBlueprints(true);
			dtAnimator.SetTrigger("ShowTimer");
        }

    }

    public void ExecuteButtonClaimAchievement() {
        StartCoroutine(IE_ClaimAchievement());
    }

    private IEnumerator IE_ClaimAchievement() {
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.ClaimCoin);

		yield return new WaitForSeconds(0.2f);

        if (currentAchievementFinished != null) {
            // The claim is by achiID; the rerun lookup then shows the next finished achievement's
            // Claim, or the next one in progress.
            ap.ClaimCompletedAchievement(currentAchievementFinished.achiID);

            aClaimButton.SetActive(false);


			uiMainBar.UpdateCoins(true);
			uiMainBar.UpdateBlueprints();

			StartAnotherAchievementAnimation();

            if (ap.IsAllAchievementCompleted()) {
                aCompletedAll.SetActive(true);
                aMainContainer.SetActive(false);
            }
        }
    }

    public void ExecuteButtonOK() {
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		// Leaves for the after-run screen, passing 0.35 for both timing arguments.
		guiGame.GoToScreen(GUIGame.GameScreens.screenAfter, 0.35f, 0.35f);
    }
}
