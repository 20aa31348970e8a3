/*
 * Drives the in-game UI: the HUD (paint, health and fuel bars), the pause screen, the meters
 * screen and the after-game reward screen with its car offer and snapshot sharing. Every screen
 * change goes through GoToScreen, which sets currentScreen and starts GoToScreenCoroutine. That
 * coroutine fades the previous CanvasGroup out, then runs the setup branch for the new screen.
 * Awake registers this object with GameController, and other game code then pushes values in
 * through SetPaint, SetHealth and SetFuel. Update eases the fuel slider toward its target each
 * frame. While the game is paused, Update instead lets a tap skip the after-screen reward
 * count-up. The meters screen copies the snapshot camera's render texture into snapTexture, which
 * the after screen and the share button use later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// Fields with a Header are grouped per screen in the inspector. Each screen owns one CanvasGroup,
/// which GoToScreenCoroutine fades in and out.
/// </summary>
public class GUIGame : MonoBehaviour
{
    public GraphicRaycaster myRaycaster;
    public Camera snapCamera;
    public RenderTexture snapRenderTexture;

    public GameObject background;

    /// <summary>
    /// Pairs an image with its RectTransform so EnableFunnySprite can show one sprite and move it
    /// without another component lookup.
    /// </summary>
    [System.Serializable]
    public struct FunnySpritesData
    {
        public Image image;
        public RectTransform rectTransform;
    }

    [Header("****** LAST SAVE Screen ******")]
    public UiScreenLastSave uiScreenLastSave;

    [Header("****** HUD Screen ******")]
    public CanvasGroup hudScreen;
    /// <summary>
    /// Extra HUD groups that fade together with hudScreen. GoToScreenCoroutine puts them after
    /// hudScreen in one array so the whole HUD fades as one.
    /// </summary>
    public CanvasGroup[] hudScreenMove;
    public Text paintText;
    public Text coinText;
    public Text healthText;
    public RectTransform healthRectTransform;
    public RectTransform paintRectTransform;
    public RectTransform healthIconRectTransform;
    public RectTransform paintIconRectTransform;
    /// <summary>
    /// One line marker per reward of the current level, indexed the same way as
    /// LevelSettings.rewards. SetPaintLines needs at least as many entries as there are rewards.
    /// </summary>
    public RectTransform[] paintLinesRectTransform;
    public Image healthProgressBar;
    public Image paintProgressBar;
    public RectTransform fuelSlider;
    public RectTransform fuelSliderContainer;
    public Image fuelIcon;
    public UiRewards uiRewardsGame;
    public Transform ui3DCameraTransform;
    public Animator healthIconAnimator;
    public Animator healthTextAnimator;
    [HideInInspector]
    public bool isFinishNowActive;
    public Button pauseButton;
    public Animator finishNowAnimation;
    public GameObject finishNowButtonObject;
    public PlayAnimation[] playHudAnimation;

    [Header("****** Options ******")]
    public Toggle toggleSound;
    public Toggle toggleMusic;
    public Toggle toggleZoomSize;

    [Header("****** Afterscreen ******")]
    public CanvasGroup afterScreen;
    public Button menuButton;
    public CanvasGroup buttonsCanvasGroup;
    public Animation buttonsAnimation;
    public RawImage snapshotImage;
    public Image snapshotFlash;

    public Text[] infoPaintProgressTexts;
    public Text infoCoinsText;
    public Text infoBlueprintsText;

    public UiRewards uiRewardsMenu;
    public UiMainBar uiMainBar;

    public GameObject tapToRideObject;
    public GameObject outOfGasObject;

    /// <summary>
    /// Opened by the after-screen branch once the reward count-up is ready to be skipped, and
    /// closed again when it ends or after a skip has been taken.
    /// </summary>
    private bool canSkipRewardingAnimation = false;
    /// <summary>
    /// Set by a tap in Update. Both count-up coroutines and the after-screen branch check it to
    /// jump straight to final values and drop their waits.
    /// </summary>
    private bool skipRewardingAnimation = false;
    /// <summary>
    /// Each count-up coroutine sets its own flag when done and waits on the other's flag, so the
    /// two end animations trigger only after both counts are finished.
    /// </summary>
    private bool coinRewardingAnimationFinished = false;
    private bool blueprintRewardingAnimationFinished = false;

    public Animator animatorInGameCoins;
    public Animator animatorInGameBlueprints;
    public GameObject inGameCoins;
    public GameObject inGameBlueprints;

    public GameObject canvasGroupObject;
    public CanvasGroup canvasGroup;
    public Text rideText;

    public Animation shareAnimation;

    [Header("Car")]
    public GameObject carObject;
    public Image carImage;
    public Text carEngine;
    public Text carName;
    public Text carPrice;
    public GameObject carRareObject;
    public GameObject carContentUnlocked;

    /// <summary>
    /// Index into CarPreferences.carSettings of the car shown in the offer panel. SetCar(int)
    /// writes it, and the buy and store buttons read it.
    /// </summary>
    int currentCarIndex;

    [Header("****** Pause Screen ******")]
    public CanvasGroup pauseScreen;

    [Header("****** Meters Screen ******")]
    public CanvasGroup metersScreen;

    #region INCRIBLE MOD LIGTHS

    public GameObject carLightLeft;
    public GameObject carLightRight;
    public Animation carScaleAnimation;
    #endregion

    #region Variables
    /// <summary>
    /// Appended to the paint and health numbers, e.g. 42 becomes "42%".
    /// </summary>
    private string percentString = "%";

    #region Screens variables

    //Screens
    public enum GameScreens { screenHud, screenAfter, screenPause, screenMeters }
    /// <summary>
    /// Written by GoToScreen before its coroutine starts. GoToScreenCoroutine reads it only after
    /// the fade-out wait to choose which branch to run.
    /// </summary>
    GameScreens currentScreen;

    /// <summary>
    /// The CanvasGroup shown now, or null before the first transition. In that case
    /// GoToScreenCoroutine has nothing to fade out.
    /// </summary>
    CanvasGroup currentScreenCanvas;

    /// <summary>
    /// Blocks new GoToScreen calls until the running coroutine reaches its end. A request made
    /// during a transition is dropped, not queued.
    /// </summary>
    bool isScreenInTransition;

    #endregion

    // Snapshot funny sprites
    [Header("****** Snapshot funny sprites ******")]
    public FunnySpritesData[] funnySprites;

    // Fuel bar
    float fuelTarget = 1.0f;
    /// <summary>
    /// fuelTarget is the fraction of fuel (0 to 1) that the slider eases toward. lowFuel flips on
    /// below 0.27 and off above it, and FuelCheckCoroutine reads it to blink the icon.
    /// </summary>
    bool controllsEnabled = true;
    bool lowFuel = false;
    bool fuelWarningActive = false;

    // Snapshot

    Texture2D snapTexture;
    /// <summary>
    /// Scene object tagged "SnapshotFrame". RenderSnapshot shows it only for the single snapshot
    /// render, and it stays hidden the rest of the time.
    /// </summary>
    GameObject snapshotFrameGo;

    /// <summary>
    /// snapped records that a snapshot was rendered. snappedPriority is the priority of that
    /// render, so a lower-priority call cannot overwrite it.
    /// </summary>
    bool snapped;
    int snappedPriority;

    #endregion

    #region Unity functions

    /// <summary>
    /// Registers this GUI with GameController before any Start runs. The pause button stays
    /// disabled until StartGame enables it.
    /// </summary>
    private void Awake()
    {
        Singleton<GameController>.Instance.GuiGame = this;
        Singleton<UiLoader>.Instance.GameLoaded();

        myRaycaster.enabled = true;
        canSkipRewardingAnimation = false;

        pauseButton.enabled = false;
    }

    private void Start()
    {
        // Temporary image for snapshot storage

        snapTexture = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        // Set the screen (and canvas) to activate
        // Starting always with hud screen
        GoToScreen(GameScreens.screenHud, 0.35f, 0.35f);

        // Start coroutines
        StartFuelWarningCheck();

        // Initial visuals
        SetPaint(0);
        // Health is a fraction (1 is full) while paint is a 0 to 100 value, so these initial calls
        // mean 0% paint and 100% health.
        SetHealth(1);
        SetPaintLines();

        background.SetActive(false);
        buttonsCanvasGroup.alpha = 0;

        canvasGroup.alpha = 0f;
        outOfGasObject.SetActive(false);

        // FindGameObjectWithTag returns null when no object carries the tag, and every later use
        // of snapshotFrameGo checks for that.
        snapshotFrameGo = GameObject.FindGameObjectWithTag("SnapshotFrame");
        if (snapshotFrameGo != null)
        {
            snapshotFrameGo.SetActive(false);
        }
    }

    private void Update()
    {
        // While the game runs, this updates fuel and HUD rewards. While paused, it only handles
        // the tap that skips the after-screen reward animation.
        if (GameController.isPaused == false)
        {
            // Fuel
            UpdateFuel();


            if (currentScreen == GameScreens.screenHud)
            {
                // This is checked on every unpaused HUD frame, and each frame it returns true
                // starts another IE_ShowFinishNow coroutine.
                if (uiRewardsGame.ShouldShowFinishNow() == true)
                {
                    StartCoroutine(IE_ShowFinishNow());
                }

                uiRewardsGame.CheckAndNotifyInGame();
            }
        }
        else
        {
            // A mouse click or any active touch counts as a tap. canSkipRewardingAnimation makes
            // the skip happen at most once per opening.
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {
                if (canSkipRewardingAnimation == true)
                {
                    canSkipRewardingAnimation = false;
                    skipRewardingAnimation = true;

                    // The skip puts the after screen in its end state at once: counters at their
                    // totals, buttons visible, car offer filled, and the main bar refreshed
                    // without animation.
                    uiRewardsMenu.StopAfterscreenAnimation();
                    canvasGroup.alpha = 1f;
                    buttonsCanvasGroup.alpha = 1;

                    SetCar();

                    uiRewardsMenu.PlayAfterscreenAnimation(false);

                    myRaycaster.enabled = true;

                    inGameCoins.SetActive(false);
                    inGameBlueprints.SetActive(false);
                    // The final totals are written here directly because the count-up coroutines
                    // may not have reached them yet.
                    infoCoinsText.text = "+" + Singleton<GameController>.Instance.CoinsCollected;
                    infoBlueprintsText.text = "+" + Singleton<GameController>.Instance.BlueprintsCollected;

                    Singleton<MusicManager>.Instance.StopSound();
                    uiMainBar.UpdateCoins(false, true);
                    uiMainBar.UpdateBlueprints(false, true);

                    uiMainBar.UpdateBattery();

                }
            }
            
        }
    }

    /// <summary>
    /// Shows the finish-now object right away but fires its "Show" trigger only after 2 seconds.
    /// isFinishNowActive is set before the wait, so GoToScreenCoroutine sees it even during the
    /// delay.
    /// </summary>
    IEnumerator IE_ShowFinishNow()
    {
        finishNowAnimation.gameObject.SetActive(true);

        isFinishNowActive = true;

        yield return new WaitForSeconds(2f);

        finishNowAnimation.SetTrigger("Show");
    }

    #endregion

    #region Fuel

    /// <summary>
    /// The slider's anchored x is measured from the container's center. The target is
    /// width*fuelTarget - width/2: for a 200-wide container, 1 gives 100, 0.5 gives 0 and 0 gives
    /// -100. Lerp with 0.15 covers 15% of the remaining gap each frame, so the motion slows as it
    /// nears the target.
    /// </summary>
    void UpdateFuel()
    {
        // FUEL SLIDER
        float fuel = Mathf.Lerp(fuelSlider.anchoredPosition.x, (fuelSliderContainer.rect.width * fuelTarget) - (fuelSliderContainer.rect.width / 2), 0.15f);
        fuelSlider.anchoredPosition = new Vector2(fuel, fuelSlider.anchoredPosition.y);
        // This is hysteresis around 0.27. A value exactly equal to 0.27 leaves lowFuel as it was.
        if (lowFuel == false && fuelTarget < 0.27f)
            lowFuel = true;
        else if (lowFuel == true && fuelTarget > 0.27f)
            lowFuel = false;
    }

    /// <summary>
    /// Ticks once a second. While fuel is low, the icon switches between red and white, and the
    /// warning sound plays only on the switch to red, so about every 2 seconds. While paused, the
    /// icon keeps its current color.
    /// </summary>
    IEnumerator FuelCheckCoroutine()
    {
        while (fuelWarningActive)
        {
            if (GameController.isPaused == false)
            {
                if (lowFuel)
                {
                    if (fuelIcon.color == Color.red)
                    {
                        fuelIcon.color = Color.white;
                    }
                    else
                    {
                        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.LowGas);
                        fuelIcon.color = Color.red;
                    }
                }
                else
                    fuelIcon.color = Color.white;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Each call starts its own coroutine. All of them end once fuelWarningActive is cleared.
    /// </summary>
    public void StartFuelWarningCheck()
    {
        fuelWarningActive = true;
        StartCoroutine(FuelCheckCoroutine());
    }

    /// <summary>
    /// The running loop sees the cleared flag only after its current 1-second wait, so the icon can
    /// change once more after this call.
    /// </summary>
    public void StopFuelWarningCheck()
    {
        fuelWarningActive = false;
    }

    #endregion

    #region Snapshot

    public void CreateSnapshot()
    {
        StartCoroutine(CreateSnapshotCoroutine());
    }

    /// <summary>
    /// Renders the main camera's view into snapRenderTexture through snapCamera. A call is ignored
    /// only when a snapshot exists with a strictly higher priority. For example, after priority 2,
    /// a call with priority 1 returns, but another with priority 2 renders again.
    /// </summary>
    public void RenderSnapshot(int priority = 0)
    {
        if (snapped && snappedPriority > priority)
        {
            return;
        }

        snappedPriority = priority;
        snapped = true;

        // The car camera is pinned to an absolute position for this render and reset after it. The
        // render happens within this call, so the change lasts only for this call.
        Singleton<GameController>.Instance.CarScript.CarCamera.SetAbsolutePos();

        if (snapshotFrameGo != null)
        {
            snapshotFrameGo.SetActive(true);
        }

        // snapCamera is parented to the main camera with zero local offset, so it shares that
        // view. Its orthographic size is 10 smaller, which frames a tighter area.
        snapCamera.transform.parent = Camera.main.transform;
        snapCamera.transform.localPosition = Vector3.zero;
        snapCamera.transform.localRotation = Quaternion.identity;
        snapCamera.orthographicSize = Camera.main.orthographicSize - 10;
        snapCamera.targetTexture = snapRenderTexture;

        snapCamera.Render();

        if (snapshotFrameGo != null)
        {
            snapshotFrameGo.SetActive(false);
        }
        Singleton<GameController>.Instance.CarScript.CarCamera.ResetAbsolutePos();
    }

    /// <summary>
    /// Shows one randomly chosen sprite at the given position. Random.Range with integers excludes
    /// the maximum, so any index from 0 to Length-1 can be picked, and the array needs at least one
    /// entry.
    /// </summary>
    private void EnableFunnySprite(Vector3 pos)
    {
        int funnyIndex = Random.Range(0, funnySprites.Length);

        FunnySpritesData data = funnySprites[funnyIndex];
        data.image.enabled = true;
        data.rectTransform.anchoredPosition = new Vector2(pos.x, pos.y);
    }

    private void DisableFunnySprite()
    {
        for (int i = 0; i < funnySprites.Length; i++)
        {
            funnySprites[i].image.enabled = false;
        }
    }

    /// <summary>
    /// Flashes the snapshot overlay from black to white, plays the shutter sound and shows
    /// snapTexture, then fades the overlay to transparent. Each phase adds deltaTime*6 per frame,
    /// so it lasts about 1/6 s, about 10 frames at 60 fps.
    /// </summary>
    IEnumerator CreateSnapshotCoroutine()
    {
        snapshotFlash.color = Color.black;
        float t = 0;

        while (t < 1)
        {
            t += Time.deltaTime * 6;
            snapshotFlash.color = Color.Lerp(Color.black, Color.white, t);

            yield return 0;
        }

        MusicManager.Instance.PlayOneShotSound(MusicManager.SoundType.SnapShot);
        snapshotImage.texture = snapTexture;
        Color alphaColor = new Color(1, 1, 1, 0);

        t = 0;

        while (t < 1)
        {
            t += Time.deltaTime * 6;
            snapshotFlash.color = Color.Lerp(Color.white, alphaColor, t);

            yield return 0;
        }
    }
    #endregion

    #region Set UI methods
    /// <summary>
    /// Leads to the meters screen. Coming from pause, the fade-out is skipped because the pause
    /// canvas should vanish at once.
    /// </summary>
    public void ActivateAfterscreen(bool fromPause)
    {
        GoToScreen(GameScreens.screenMeters, fromPause == true ? 0f : 0.35f, 0.35f);
    }

    /// <summary>
    /// The input is a 0 to 100 percentage. The text truncates it, so 42.7 shows "42%". The bar uses
    /// the 0 to 1 fraction. The icon's x is clamped to 10 to 90% of the bar's width so it stays on
    /// the bar: 5 becomes 0.1, which is 30 on a 300-wide bar.
    /// </summary>
    public void SetPaint(float percent)
    {
        paintText.text = ((int)percent).ToString() + this.percentString;
        percent /= 100f;
        paintProgressBar.fillAmount = percent;

        float notExceedingPercent = percent;
        if (notExceedingPercent <= 0.1f)
        {
            notExceedingPercent = 0.1f;
        }
        else if (notExceedingPercent >= 0.9f)
        {
            notExceedingPercent = 0.9f;
        }

        paintIconRectTransform.anchoredPosition = new Vector2(paintRectTransform.rect.width * notExceedingPercent, paintIconRectTransform.anchoredPosition.y);
    }

    /// <summary>
    /// Places a marker on the paint bar at each unclaimed reward's unlock percentage and hides
    /// markers for rewards already given. For example, unlockPercent 50 on a 400-wide bar gives x =
    /// 200.
    /// </summary>
    void SetPaintLines()
    {
        LevelSettings level = Singleton<GameSettings>.Instance.LevelPreferences.CurrentLevel;
        for (int i = 0; i < level.rewards.Length; i++)
        {
            RewardStruct reward = level.rewards[i];
            if (reward.isRewarded == true)
            {
                paintLinesRectTransform[i].gameObject.SetActive(false);
            }
            else
            {
                float normalizedPercent = reward.unlockPercent / 100f;
                paintLinesRectTransform[i].anchoredPosition = new Vector2(paintProgressBar.rectTransform.rect.width * normalizedPercent, paintLinesRectTransform[i].anchoredPosition.y);
            }
        }
    }

    /// <summary>
    /// The input is the health fraction (1 = full), so an input of 0.75 shows 75%.
    /// </summary>
    public void SetHealth(float percent)
    {
        healthProgressBar.fillAmount = percent;
        // F0 rounds rather than truncates, so 0.756 shows "76%". SetPaint truncates instead.
        healthText.text = (percent * 100f).ToString("F0") + this.percentString;

        float notExceedingPercent = (percent);
        if (notExceedingPercent <= 0.1f)
        {
            notExceedingPercent = 0.1f;
        }
        else
        {
            if (notExceedingPercent >= 0.9f)
            {
                notExceedingPercent = 0.9f;
            }
        }

        // The icon uses the same 0.1 to 0.9 clamp as the paint icon, but it sets localPosition,
        // not anchoredPosition.
        healthIconRectTransform.localPosition = new Vector2(healthRectTransform.rect.width * notExceedingPercent, healthIconRectTransform.localPosition.y);

        // percent is within 0 to 1, so the check against 100 always passes.
        // The animation plays for any health strictly above 0.
        if (percent < 100 && percent > 0)
        {
            PlayHealthAnimation();
        }
    }

    /// <summary>
    /// Only stores the target. UpdateFuel moves the slider toward it over later frames.
    /// </summary>
    public void SetFuel(float percent)
    {
        fuelTarget = percent;
    }

    #endregion Set UI methods

    #region Button events

    public void ExecuteFinishNow()
    {
        Singleton<GameController>.Instance.SetGameOver(false);
    }

    /// <summary>
    /// Saves and stops music, then opens the car store when a car sale is active or when the car
    /// notification is on and the player has enough coins. Otherwise it returns to the lobby.
    /// </summary>
    public void ExecuteMenuButton()
    {
        CloseAfterscreen();
        Singleton<GameSettings>.Instance.CarPreferences.CheckAndSetStates();
        Singleton<GameSettings>.Instance.CarPreferences.CheckAndSetStates();
        if (Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive == true)
        {
            Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.StoreCars);
        }
        else if (Singleton<GameSettings>.Instance.data.carIconNotification.show == true && Singleton<GameSettings>.Instance.data.carIconNotification.hasEnoughtCoins == true)
        {
            Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.StoreCars);
        }
        else
        {
            Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.Lobby);
        }
    }

    /// <summary>
    /// Always opens the car store. The shown car is preselected only when neither store condition
    /// from ExecuteMenuButton holds, so the sale or notification case keeps its own routing.
    /// </summary>
    public void ExecuteCarStoreButton()
    {
        CloseAfterscreen();
        Singleton<GameSettings>.Instance.CarPreferences.CheckAndSetStates();
        Singleton<GameSettings>.Instance.CarPreferences.CheckAndSetStates();
        if (Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.IsActive == false &&
            (Singleton<GameSettings>.Instance.data.carIconNotification.show == false || Singleton<GameSettings>.Instance.data.carIconNotification.hasEnoughtCoins == false))
        {
            Singleton<UiLoader>.Instance.loadScreenWithCar = currentCarIndex;
        }

        Singleton<UiLoader>.Instance.LoadMenu(UiManagerMenu.Screens.StoreCars);
    }

    /// <summary>
    /// Runs before every menu load from the after screen. It saves all settings first, then plays
    /// the click sound, brings music back to its default volume over 1.5 s and stops the current
    /// sound.
    /// </summary>
    void CloseAfterscreen()
    {

        Singleton<GameSettings>.Instance.SaveAll();
        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
        Singleton<MusicManager>.Instance.AdjustVolume(Singleton<MusicManager>.Instance.defaultMusicVolume, 1.5f);
        Singleton<MusicManager>.Instance.StopSound();
    }

    IEnumerator PlayAgainCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        Singleton<UiLoader>.Instance.LoadLevel();
    }

    public void ExecuteShareButton()
    {
        var diffusionObject = GameObject.Find("Diffusion");
        if (diffusionObject)
        {
            var diffusion = diffusionObject.GetComponent<Diffusion>();
            if (diffusion)
            {
                //Convert texture into png  
                byte[] pngBytes = snapTexture.EncodeToPNG();

                //Save to path  
                string filePath = Application.persistentDataPath + "/snapshot.png";

                File.WriteAllBytes(filePath, pngBytes);



                //Call Android share menu 
                AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
                AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
                intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

                AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
                AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "I painted the world a better place with Splash Cars #splashcars! Join me at https://apps.example/splashcars");

                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "I painted the world a better place with Splash Cars #splashcars! Join me at https://apps.example/splashcars");

                // The stream URI points at the PNG written above, so the file must be written
                // before the intent is sent.
                AndroidJavaObject fileObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + filePath);
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), fileObject);

                intentObject.Call<AndroidJavaObject>("setType", "image/*");

                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("startActivity", intentObject);
            }
        }
    }
    #endregion

    #region CanvasGroup Layers Alpha

    /// <summary>
    /// Wraps a single group in an array so both overloads share one coroutine.
    /// </summary>
    void CrossFadeAlphaCanvasGroup(CanvasGroup cg, float from, float to, float duration, bool active = true, bool immediate = true, bool deactivateAtEnd = false)
    {
        CanvasGroup[] cgs = new CanvasGroup[1];
        cgs[0] = cg;

        CrossFadeAlphaCanvasGroup(cgs, from, to, duration, active, immediate, deactivateAtEnd);
    }

    void CrossFadeAlphaCanvasGroup(CanvasGroup[] cgs, float from, float to, float duration, bool active = true, bool immediate = true, bool deactivateAtEnd = false)
    {
        StartCoroutine(CrossFadeAlphaCanvasGroupCoroutine(cgs, from, to, duration, active, immediate, deactivateAtEnd));
    }

    /// <summary>
    /// Sets every group to from, then steps to to. With immediate, the active state is applied
    /// before the fade; without it, after. deactivateAtEnd turns the groups off after the fade in
    /// any case. The fade-outs here pass (false, false, true), so a group stays visible while it
    /// fades and is turned off at the end.
    /// </summary>
    IEnumerator CrossFadeAlphaCanvasGroupCoroutine(CanvasGroup[] cgs, float from, float to, float duration, bool active = true, bool immediate = true, bool deactivateAtEnd = false)
    {
        // Set initial value
        for (int i = 0; i < cgs.Length; i++)
        {
            cgs[i].alpha = from;
        }

        // Activate in immediate mode
        if (active && immediate)
        {
            for (int i = 0; i < cgs.Length; i++)
            {
                cgs[i].gameObject.SetActive(true);
            }
        }
        else if (immediate)
        {
            for (int i = 0; i < cgs.Length; i++)
            {
                cgs[i].gameObject.SetActive(false);
            }
        }

        // With zero duration there is no yield, so the whole change happens inside the
        // StartCoroutine call in the same frame.
        if (duration == 0f)
        {
            for (int i = 0; i < cgs.Length; i++)
            {
                cgs[i].alpha = to;
            }
        }
        else
        {
            // Interpolation
            float iter = 0f;
            while (iter < 1f)
            {
                yield return 0;
                // Progress is time over duration, so 0.35 s at 60 fps takes about 21 frames.
                // Mathf.Lerp clamps the last step, which can pass 1, to exactly to.
                iter += Time.deltaTime / duration;
                for (int i = 0; i < cgs.Length; i++)
                {
                    cgs[i].alpha = Mathf.Lerp(from, to, iter);
                }
            }
        }

        // Activate in NOT immediate, so after the transition
        if (immediate == false)
        {
            if (active)
            {
                for (int i = 0; i < cgs.Length; i++)
                {
                    cgs[i].gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < cgs.Length; i++)
                {
                    cgs[i].gameObject.SetActive(false);
                }
            }
        }

        // Disable interaction
        if (deactivateAtEnd)
        {
            for (int i = 0; i < cgs.Length; i++)
            {
                cgs[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion CanvasGroup Layers Alpha

    /// <summary>
    /// Ignored while already paused, so a repeated tap doesn't pause twice or restart the screen
    /// switch. Zero fade times make the pause screen appear at once.
    /// </summary>
    public void ExecutePauseButton()
    {
        if (GameController.isPaused == true)
        {
            return;
        }

        MusicManager.Instance.PlayOneShotSound(MusicManager.SoundType.Click);

        Singleton<GameController>.Instance.PauseGame();

        GoToScreen(GameScreens.screenPause, 0f, 0f);
    }

    public void ExecuteResumeButton()
    {
        MusicManager.Instance.PlayOneShotSound(MusicManager.SoundType.Click);

        Singleton<GameController>.Instance.ResumeGame();

        GoToScreen(GameScreens.screenHud, 0f, 0f);
    }

    /// <summary>
    /// Resumes before the game over, so the game is no longer paused when SetGameOver(true) runs.
    /// ExecuteFinishNow calls the same method with false.
    /// </summary>
    public void ExecuteQuitButton()
    {
        MusicManager.Instance.PlayOneShotSound(MusicManager.SoundType.Click);

        Singleton<GameController>.Instance.ResumeGame();
        Singleton<GameController>.Instance.SetGameOver(true);
    }

    /// <summary>
    /// Drops the call if a transition is running. Otherwise it stores the target and starts the
    /// coroutine. Going to the HUD also sets up the in-game rewards for the selected level.
    /// </summary>
    public void GoToScreen(GameScreens targetScreen, float fadeOutTime = 0.35f, float fadeInTime = 0.35f)
    {
        if (isScreenInTransition == true)
        {
            return;
        }

        isScreenInTransition = true;

        currentScreen = targetScreen;

        StartCoroutine(GoToScreenCoroutine(fadeOutTime, fadeInTime));
        //Hud Rewards

        if (targetScreen == GameScreens.screenHud)
        {
            uiRewardsGame.InitAsGameReward(Singleton<GameSettings>.Instance.LevelPreferences.selectedLevelIndex);
        }
    }

    /// <summary>
    /// Truncates the painted percentage and picks the text for the highest threshold reached. For
    /// example, 62.9 becomes 62, which reaches 60 and shows "ASTONISHING PERFORMANCE!". Anything
    /// below 15 gets the last message.
    /// </summary>
    void SetRideText()
    {
        int percCompleted = (int)Singleton<GameController>.Instance.maskCamera.PercentCompleted;
        if (percCompleted >= 90)
        {
            rideText.text = "LIKE MODERN PICASSO!";
        }
        else if (percCompleted >= 75)
        {
            rideText.text = "TRUE WORK OF ART!";
        }
        else if (percCompleted >= 60)
        {
            rideText.text = "ASTONISHING PERFORMANCE!";
        }
        else if (percCompleted >= 45)
        {
            rideText.text = "FANTASTIC RUN!";
        }
        else if (percCompleted >= 30)
        {
            rideText.text = "DECENT PAINT JOB!";
        }
        else if (percCompleted >= 15)
        {
            rideText.text = "SPREAD YOUR WINGS WIDER!";
        }
        else
        {
            rideText.text = "ARTISTIC BABY STEPS!";
        }
    }

    /// <summary>
    /// Raycasting is off for the whole transition, so no button can be pressed mid-fade. Each
    /// branch turns it back on when it finishes, and the meters branch leaves that to later code.
    /// </summary>
    IEnumerator GoToScreenCoroutine(float fadeOutTime, float fadeInTime)
    {
        myRaycaster.enabled = false;
        uiRewardsGame.HideGameReward();

        // Fade out && deactivate current canvas
        if (currentScreenCanvas != null)
        {
            if (currentScreenCanvas == hudScreen)
            {
                // The HUD is faded out as hudScreen plus every hudScreenMove group in one array,
                // matching how it is faded in below.
                CanvasGroup[] cgs = new CanvasGroup[1 + hudScreenMove.Length];
                cgs[0] = currentScreenCanvas;
                for (int i = 0; i < hudScreenMove.Length; i++)
                {
                    cgs[i + 1] = hudScreenMove[i];
                }
                CrossFadeAlphaCanvasGroup(cgs, 1f, 0f, fadeOutTime, false, false, true);
            }
            else
            {
                CrossFadeAlphaCanvasGroup(currentScreenCanvas, 1f, 0f, fadeOutTime, false, false, true);
            }
        }

        if (fadeOutTime > 0)
        {
            yield return new WaitForSeconds(fadeOutTime);
        }

        switch (currentScreen)
        {
            case GameScreens.screenHud:
                //Canvas switch
                currentScreenCanvas = hudScreen;
                CanvasGroup[] cgs = new CanvasGroup[1 + hudScreenMove.Length];
                cgs[0] = currentScreenCanvas;
                for (int i = 0; i < hudScreenMove.Length; i++)
                {
                    cgs[i + 1] = hudScreenMove[i];
                }
                CrossFadeAlphaCanvasGroup(cgs, 0f, 1f, fadeInTime, true, true, false);

                if (fadeOutTime > 0)
                {
                    yield return new WaitForSeconds(fadeOutTime);
                }

                if(isFinishNowActive == true)
                {
                    finishNowAnimation.SetTrigger("Finish");
                }

                myRaycaster.enabled = true;
                break;

            // The after-screen branch adds this run's coins and blueprints to the saved totals and
            // keeps the level's best painted percentage. It counts the rewards up, makes the
            // snapshot, then shows the share button, reward animation, car offer and buttons.
            // Every wait is skipped once skipRewardingAnimation is set.
            case GameScreens.screenAfter:
                background.SetActive(true);
                carLightLeft.SetActive(false);
                carLightRight.SetActive(false);

                uiMainBar.SetVisual();

                // First time ending game
                if (Singleton<Tutorial>.Instance.State == TutorialState.FirstTime)
                {
                    Singleton<AdsController>.Instance.initSponsorPay();

                    Singleton<AdsController>.Instance.RequestRewardedSponsorPayWithDelay(3f);

                    Singleton<Tutorial>.Instance.State = TutorialState.GoToMainMenu;
                }

                SetRideText();

                uiMainBar.UpdateCoins(false, true);
                uiMainBar.UpdateBlueprints(false, true);

                

                Singleton<GameSettings>.Instance.data.coins += Singleton<GameController>.Instance.CoinsCollected;
                Singleton<GameSettings>.Instance.data.blueprints += Singleton<GameController>.Instance.BlueprintsCollected;

                inGameCoins.SetActive(false);
                inGameBlueprints.SetActive(false);

                // The counters start at "+0" because the count-up coroutines raise them from zero.
                infoCoinsText.text = ("+" + 0);
                infoBlueprintsText.text = ("+" + 0);

                currentScreenCanvas = afterScreen;


                uiMainBar.UpdateBattery();

                yield return new WaitForSeconds(0.25f);

                CrossFadeAlphaCanvasGroup(currentScreenCanvas, 0f, 1f, fadeInTime, true, true, false);

                // Keeps only the best result: the stored percentCompleted rises but never falls.
                if (Singleton<GameController>.Instance.maskCamera.PercentCompleted > Singleton<GameSettings>.Instance.LevelPreferences.CurrentLevel.percentCompleted)
                {
                    Singleton<GameSettings>.Instance.LevelPreferences.CurrentLevel.percentCompleted = Singleton<GameController>.Instance.maskCamera.PercentCompleted;
                }

                uiRewardsMenu.InitAsAfterscreenReward(Singleton<GameSettings>.Instance.LevelPreferences.selectedLevelIndex);

                // From here a tap during the pause-time Update can skip the rest of the reward
                // sequence.
                canSkipRewardingAnimation = true;

                if (fadeOutTime > 0f)
                {
                    yield return new WaitForSeconds(fadeOutTime);
                }

                uiMainBar.Visibility = true;

                if (skipRewardingAnimation == false)
                {
                    // The count-up runs only when something was collected. Blueprints run
                    // alongside, and the branch waits only for the coins coroutine, which itself
                    // waits until blueprints are done.
                    if (Singleton<GameController>.Instance.CoinsCollected > 0 || Singleton<GameController>.Instance.BlueprintsCollected > 0)
                    {
                        inGameCoins.SetActive(true);
                        inGameBlueprints.SetActive(true);


                        StartCoroutine(IE_UpdateBlueprints());

                        yield return StartCoroutine(IE_UpdateCoins());

                        if (skipRewardingAnimation == false)
                            yield return new WaitForSeconds(0.5f);

                        uiMainBar.UpdateCoins(false, true);
                        uiMainBar.UpdateBlueprints(false, true);

                        if (skipRewardingAnimation == false)
                            yield return new WaitForSeconds(0.5f);
                    }
                }

                //SHOW BUTTONS
                
                canvasGroup.alpha = 1;

                // Snapshot generation
                CreateSnapshot();
                Singleton<GameSettings>.Instance.CheckSettingsAfterGame();

                // A run counts for the rating prompt only if any paint was laid down.
                if (Singleton<GameController>.Instance.maskCamera.PercentCompleted > 0)
                    Singleton<RateAppManager>.Instance.FinishedNewLevel();

                if (skipRewardingAnimation == false)
                    yield return new WaitForSeconds(0.5f);

                yield return new WaitForSeconds(0.1f);


                shareAnimation.Play();

                // PLAY AFTERSCREEN ANIMATION
                if (skipRewardingAnimation == false)
                    yield return uiRewardsMenu.PlayAfterscreenAnimation(true);

                // Skipped runs refresh the main bar without animation. Full runs pass true as the
                // first argument to both updates.
                if (skipRewardingAnimation == true)
                {
                    uiMainBar.UpdateCoins(false, true);
                    uiMainBar.UpdateBlueprints(false, true);
                }
                else
                {
                    uiMainBar.UpdateCoins(true, true);
                    uiMainBar.UpdateBlueprints(true, true);
                }

                SetCar();

                if (skipRewardingAnimation == false)
                    buttonsAnimation.Play();

                canSkipRewardingAnimation = false;
                myRaycaster.enabled = true;
                buttonsCanvasGroup.blocksRaycasts = true;

                // The car light flash plays only when the car notification is on, the player has
                // enough coins, and the offered car has showMenuLights set.
                if (Singleton<GameSettings>.Instance.data.carIconNotification.show == true &&
                    Singleton<GameSettings>.Instance.data.carIconNotification.hasEnoughtCoins == true &&
                    Singleton<GameSettings>.Instance.CarPreferences.carSettings[currentCarIndex].showMenuLights == true)
                {
                    PlayCarLightAnimation();
                }

                break;
            case GameScreens.screenPause:
                //Canvas switch
                currentScreenCanvas = pauseScreen;
                CrossFadeAlphaCanvasGroup(currentScreenCanvas, 0f, 1f, fadeInTime, true, true, false);

                //Options
                toggleSound.isOn = Singleton<GameSettings>.Instance.data.options.sound;
                toggleMusic.isOn = Singleton<GameSettings>.Instance.data.options.music;
                toggleZoomSize.isOn = Singleton<GameSettings>.Instance.data.options.zoomSize;

                if (fadeOutTime > 0)
                {
                    yield return new WaitForSeconds(fadeOutTime);
                }

                myRaycaster.enabled = true;
                break;
            // Renders a snapshot at priority 0 only if none was taken. It then makes
            // snapRenderTexture active, copies its 1024 by 1024 pixels into snapTexture and
            // applies them. The previous active texture is restored so other rendering is not
            // affected.
            case GameScreens.screenMeters:
                background.SetActive(true);
                if (snapped == false)
                {
                    RenderSnapshot(0);
                }

                RenderTexture currentRT = RenderTexture.active;
                RenderTexture.active = snapRenderTexture;
                snapTexture.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
                snapTexture.Apply();
                RenderTexture.active = currentRT;

                // EndCleanup waits for the end of the frame, after the pixels were read.
                yield return new WaitForEndOfFrame();

                Singleton<GameController>.Instance.EndCleanup();

                //Canvas switch
                currentScreenCanvas = metersScreen;
                CrossFadeAlphaCanvasGroup(currentScreenCanvas, 0f, 1f, fadeInTime, true, true, false);

                // MonoBehaviour Activate()
                metersScreen.GetComponent<UiScreenMeters>().Activate();

                if (fadeOutTime > 0)
                {
                    yield return new WaitForSeconds(fadeOutTime);
                }
                break;
        }

        isScreenInTransition = false;
    }

    /// <summary>
    /// FindCarForSale returns -1 when no car is for sale, and the offer panel is hidden in that
    /// case.
    /// </summary>
    void SetCar()
    {
        int carForSaleIndex = Singleton<GameSettings>.Instance.CarPreferences.FindCarForSale();

        if (carForSaleIndex > -1)
        {
            SetCar(carForSaleIndex);
        }
        else
        {
            carObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the offer panel for the given car. Early-access cars show coinPriceEarlyAccess and all
    /// others coinPrice, the same choice ExecuteButtonBuyCar makes when charging. The sprite is
    /// replaced only when the car has one.
    /// </summary>
    void SetCar(int carIndex)
    {
        currentCarIndex = carIndex;
        carObject.SetActive(true);

        CarPreferences prefs = Singleton<GameSettings>.Instance.CarPreferences;
        CarSettings carSettings = prefs.carSettings[carIndex];

        if(carSettings.uiSprite != null)
        {
            carImage.sprite = carSettings.uiSprite;
        }

        carName.text = carSettings.name;
        carEngine.text = carSettings.engine;
        
        if(carSettings.state == CarState.earlyAccess)
        {
            carPrice.text = Functions.GetCurrencyFormat(carSettings.coinPriceEarlyAccess);
        }
        else
        {
            carPrice.text = Functions.GetCurrencyFormat(carSettings.coinPrice);
        }
         

        carRareObject.SetActive(carSettings.rare);
        carContentUnlocked.SetActive(true);
    }

    /// <summary>
    /// Charges the price the panel shows. On success it marks the car bought, selects it, clears
    /// the car notification, hides the offer and saves at once. On failure it plays the no-coins
    /// sound and records the attempt.
    /// </summary>
    public void ExecuteButtonBuyCar()
    {
        int price = Singleton<GameSettings>.Instance.CarPreferences.carSettings[currentCarIndex].coinPrice;

        if (Singleton<GameSettings>.Instance.CarPreferences.carSettings[currentCarIndex].state == CarState.earlyAccess)
        {
            price = Singleton<GameSettings>.Instance.CarPreferences.carSettings[currentCarIndex].coinPriceEarlyAccess;
        }

        if (Singleton<GameSettings>.Instance.BuyForPrice(price))
        {
            Singleton<RateAppManager>.Instance.BoughtNewCar();
            Singleton<GameSettings>.Instance.CarPreferences.carSettings[currentCarIndex].state = CarState.bought;

            Singleton<GameSettings>.Instance.ResetTryOldLevelsNotification();
            Singleton<GameSettings>.Instance.data.boughtNewCar = true;
            Singleton<GameSettings>.Instance.CarPreferences.CheckAndSetStates();

            // Disable content of offer
            carContentUnlocked.SetActive(false);
            Singleton<GameSettings>.Instance.CarPreferences.selectedCarIndex = currentCarIndex;
            Singleton<GameSettings>.Instance.data.carIconNotification.show = false;

            MusicManager.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCar);

            Singleton<GameSettings>.Instance.SaveAll();
        }
        else
        {
            MusicManager.Instance.PlayOneShotSound(MusicManager.SoundType.NoCoins);
            Singleton<GameSettings>.Instance.TriedBuy();
        }
    }

    /// <summary>
    /// Called when the ride begins. Until then the pause button set up in Awake stays disabled.
    /// </summary>
    public void StartGame()
    {
        pauseButton.enabled = true;

        for (int i = 0; i < playHudAnimation.Length; i++)
        {
            playHudAnimation[i].enabled = true;
        }
    }

    public void HideTapToRide()
    {
        tapToRideObject.SetActive(false);
    }

    void PlayHealthAnimation()
    {
        // Random.Range with integers excludes the maximum, so this fires "Animation1" or
        // "Animation2".
        healthIconAnimator.SetTrigger("Animation" + Random.Range(1, 3));
        healthTextAnimator.SetTrigger("Start");
    }

    #region Coins And Blueprints Updates
    /// <summary>
    /// Counts the coin text up from zero by one fifteenth of the total per frame. For 30 coins that
    /// is 2 a frame, reaching 30 on the fifteenth frame. With zero coins it finishes on the first
    /// frame. It then waits for blueprints, stops the loop sound, and after 0.6 s fires both end
    /// animations.
    /// </summary>
    IEnumerator IE_UpdateCoins()
    {
        if (skipRewardingAnimation == false)
        {
            if (Singleton<GameController>.Instance.CoinsCollected > 0)
            {
                MusicManager.Instance.PlaySound(MusicManager.SoundType.CoinsLoop, true);
                yield return new WaitForSeconds(0.1f);
            }
        }

        float value = 0;
        float highestValue = Singleton<GameController>.Instance.CoinsCollected;
        float absValue = Mathf.Abs(value - highestValue);

        float animatedValue = value;
        float delta = (1f / 15f) * absValue;
        bool isAnimationFinished = false;

        int count = 0;

        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (isAnimationFinished == false)
            {
                if (value < highestValue)
                {
                    animatedValue += delta;
                    count++;
                    if (animatedValue >= highestValue)
                    {
                        isAnimationFinished = true;
                        coinRewardingAnimationFinished = true;
                    }
                    else
                    {
                        infoCoinsText.text = "+" + ((int)animatedValue);
                    }
                }
                else
                {
                    isAnimationFinished = true;
                    coinRewardingAnimationFinished = true;
                }
            }

            // The final total is written once the count ends or a skip is seen, so a skip jumps
            // straight to it.
            if (isAnimationFinished || skipRewardingAnimation == true)
                infoCoinsText.text = "+" + ((int)highestValue);

            // && binds tighter than ||, so this reads (finished && blueprints finished) || skip.
            if (isAnimationFinished && blueprintRewardingAnimationFinished || skipRewardingAnimation == true)
            {
                MusicManager.Instance.StopSound();
                yield return new WaitForSeconds(0.6f);

                animatorInGameBlueprints.SetTrigger("Start");
                animatorInGameCoins.SetTrigger("Start");

                yield break;
            }
        }
    }

    /// <summary>
    /// Counts the blueprint text up by one third of the total per frame, so 6 blueprints show 2 and
    /// 4, then end on the third frame. Each time the whole-number count rises after coins are done,
    /// it plays a coin sound. Like the coins coroutine, it also fires both end animations.
    /// </summary>
    IEnumerator IE_UpdateBlueprints()
    {
        if (skipRewardingAnimation == false)
        {
            if (Singleton<GameController>.Instance.BlueprintsCollected > 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        float value = 0;
        float highestValue = Singleton<GameController>.Instance.BlueprintsCollected;
        float absValue = Mathf.Abs(value - highestValue);

        float animatedValue = value;
        float delta = (1f / 3f) * absValue;
        bool isAnimationFinished = false;

        int lastCount = 0;

        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (isAnimationFinished == false)
            {
                if (value < highestValue)
                {
                    animatedValue += delta;
                    if (animatedValue >= highestValue)
                    {
                        isAnimationFinished = true;
                        blueprintRewardingAnimationFinished = true;
                    }
                    else
                    {
                        infoBlueprintsText.text = "+" + ((int)animatedValue);
                    }

                    if ((int)animatedValue > lastCount)
                    {
                        lastCount = (int)animatedValue;
                        if (coinRewardingAnimationFinished)
                        {
                            MusicManager.Instance.PlayOneShotSound(MusicManager.SoundType.CoinsLoop);
                        }
                    }
                }
                else
                {
                    isAnimationFinished = true;
                    blueprintRewardingAnimationFinished = true;
                }
            }

            if (isAnimationFinished || skipRewardingAnimation == true)
            {
                infoBlueprintsText.text = "+" + ((int)highestValue);
            }

            // This matches the coins coroutine's end check, so each of the two coroutines fires
            // both triggers when it ends.
            if (isAnimationFinished && coinRewardingAnimationFinished || skipRewardingAnimation == true)
            {
                yield return new WaitForSeconds(0.6f);

                animatorInGameBlueprints.SetTrigger("Start");
                animatorInGameCoins.SetTrigger("Start");

                yield break;
            }
        }
    }
    #endregion

    #region OPTIONS STUFF
    /// <summary>
    /// The options toggles write straight into the settings data. Saving is left to whatever later
    /// calls SaveAll.
    /// </summary>
    public void OptionsOnToggleValueChangedSound()
    {
        Singleton<GameSettings>.Instance.data.options.sound = toggleSound.isOn;
    }

    public void OptionsOnToggleValueChangedMusic()
    {
        Singleton<GameSettings>.Instance.data.options.music = toggleMusic.isOn;
    }

    public void OptionsOnToggleValueChangedZoomSize()
    {
        Singleton<GameSettings>.Instance.data.options.zoomSize = toggleZoomSize.isOn;

        // Zoom is applied to the car camera right away, while sound and music only update the
        // stored settings here.
        Singleton<GameController>.Instance.carCamera.SetOptionsZoom(Singleton<GameSettings>.Instance.data.options.zoomSize);
    }

    #endregion OPTIONS STUFF

    /// <summary>
    /// ContextMenu lets the light flash be started from the inspector as well as from the after
    /// screen.
    /// </summary>
    [ContextMenu("PlayCarLightAnimation")]
    public void PlayCarLightAnimation()
    {
        StartCoroutine(CarLightAnimation());
    }

    /// <summary>
    /// Waits 0.2 s, plays the car scale animation and sound, then flashes both lights three times,
    /// each 0.2 s on with 0.1 s off between flashes. It takes about 1.2 s in all and leaves the
    /// lights off.
    /// </summary>
    public IEnumerator CarLightAnimation()
    {

        yield return new WaitForSeconds(0.2f);

        carScaleAnimation.Play();
        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCar);

        yield return new WaitForSeconds(0.2f);

        carLightLeft.SetActive(true);
        carLightRight.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        carLightLeft.SetActive(false);
        carLightRight.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        carLightLeft.SetActive(true);
        carLightRight.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        carLightLeft.SetActive(false);
        carLightRight.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        carLightLeft.SetActive(true);
        carLightRight.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        carLightLeft.SetActive(false);
        carLightRight.SetActive(false);
    }
}
