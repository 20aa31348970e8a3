/*
 * Controls the menu scene's screens as a singleton. Awake sends the app to the Loader scene unless
 * an object tagged GameSettings exists; otherwise it classifies the aspect ratio, hides every
 * screen and switches to the screen UiLoader requests. Each switch is a coroutine: it blocks UI
 * input, waits, refreshes the main bar and deactivates the current screen while pushing it onto a
 * back stack. It then polls until the old screen is no longer activated and activates the new
 * screen with the right bar setup. Update handles the Escape/back key for popups, the double-press
 * exit on the main menu and popping the back stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TheNextFlow.UnityPlugins;

public class UiManagerMenu : Singleton<UiManagerMenu>
{
	public enum Screens
	{
		None,
		MainMenu,
		Lobby,
		Options,
		StoreCars,
		StoreMaps,
		StoreBattery,
		StoreCoins,
		Achievements
	}

	public enum ScreenAspectRatio
	{
		/// <summary>
		/// Each name is matched from the canvas width/height ratio in DetectScreenAspectRatio.
		/// </summary>
		_3_2,
		_4_3,
		_16_9,
		Other
	}

	//Screens
	public UiMainBar uiMainBar;
	public UiStoreBar uiStoreBar;
	public UiScreenMainMenu uiScreenMainMenu;
	public UiScreenLobby uiScreenLobby;
	public UiScreenOptions uiScreenOptions;
	public UiScreenStoreCars uiScreenStoreCars;
	public UiScreenStoreMaps uiScreenStoreMaps;
	public UiScreenStoreBattery uiScreenStoreBattery;
	public UiScreenStoreCoins uiScreenStoreCoins;
	public UiScreenAchievements uiScreenAchievements;

	public GameObject loadingScreen;
	public GameObject noInternetScreen;

	/// <summary>
	/// Turned off during switches through AllowRaycasting, so the canvas ignores taps
	/// mid-transition.
	/// </summary>
	GraphicRaycaster graphicRaycaster;

	public Screens CurrentScreen{ get; private set; }
	public UiScreen CurrentUiScreen{ get; private set; }
	public ScreenAspectRatio screenAspectRatio{ get; private set; }

	/// <summary>
	/// Back history popped by Escape. StoreBattery, StoreCoins and Achievements never push
	/// themselves when left, so Back skips over them.
	/// </summary>
	List<Screens> screensStack = new List<Screens>();
	public Screens PreviousScreen  { get; private set; }
	/// <summary>
	/// Read by UiMainBar.SetVisual to choose the back or home button. It becomes true on leaving
	/// the lobby or entering a store screen, and false on entering MainMenu or Lobby.
	/// </summary>
	public bool IsPreviousScreenLobby{ get; private set; }

	/// <summary>
	/// Together these make a two-second window in which a second Back on the main menu quits.
	/// </summary>
	float exitTimer = 0f;
	bool requestExit = false;
	RectTransform rectTransform;

	void Awake()
	{
		//Validator (Prevents running the app without passing through the game loader)
		if(GameObject.FindWithTag("GameSettings") == null)
		{
			// Loads the Loader scene and skips all setup below.
			Application.LoadLevel("Loader");
		}
		else
		{
			//Check for camera resizing options
			DetectScreenAspectRatio();

			//We store the component to enable/disable it when needed
			graphicRaycaster = GetComponent<GraphicRaycaster>();

			//Deactivate all screens on boot
			uiScreenMainMenu.gameObject.SetActive(false);
			uiScreenLobby.gameObject.SetActive(false);
			uiScreenOptions.gameObject.SetActive(false);
			uiScreenStoreCars.gameObject.SetActive(false);
			uiScreenStoreMaps.gameObject.SetActive(false);
			uiScreenStoreBattery.gameObject.SetActive(false);
			uiScreenStoreCoins.gameObject.SetActive(false);
			uiScreenAchievements.gameObject.SetActive(false);

			//First load
			CurrentScreen = Screens.None;
			PreviousScreen = Screens.None;
			IsPreviousScreenLobby = false;
			// CurrentScreen is None here, so the first switch pushes MainMenu as the bottom of the
			// back stack.
			Singleton<UiLoader>.Instance.MenuLoaded();
			SwitchToScreen(Singleton<UiLoader>.Instance.loadUiScreen);
		}
	}
	
	void Update()
	{
		// While a popup is shown, Escape only closes it, and the notification prompt and
		// navigation below do not run.
		if(Singleton<PopupManager>.Instance.IsShowingPopUp)
		{	
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Singleton<PopupManager>.Instance.HideActualPopupByTappingElsewhere();
			}
		}
		else if(AllowRaycasting)
		{
			// This runs only while raycasting is on, so input is ignored during switches. It shows
			// the notifications prompt if it has not been shown and notifications are enabled in
			// data.
			if(!Singleton<GameSettings>.Instance.ShowedNotifPopups && Singleton<GameSettings>.Instance.data.notificationsEnabled)
			{
				Singleton<GameSettings>.Instance.ShowEnableNotificationsPopup();
			}
			if(CurrentScreen == Screens.MainMenu)
			{
				// When the window runs out, the next Back shows the toast again instead of
				// quitting.
				if(exitTimer > 0)
				{
					exitTimer -= Time.deltaTime;
					if(exitTimer <= 0) requestExit = false;
				}
				if(Input.GetKeyDown(KeyCode.Escape))
				{
					// The first Back arms the window and shows an Android toast; a second Back
					// within two seconds quits.
					if(!requestExit)
					{
						requestExit = true;
						exitTimer = 2f;
						AndroidNativePopups.OpenToast("Press BACK again to exit");
					}
					else if(exitTimer > 0)
					{
						Application.Quit();
					}
				}
			}
			else
			{
				//Mobile back button pressed
				if(Input.GetKeyDown(KeyCode.Escape) && screensStack.Count > 0)
				{
					// Goes back to the most recently pushed screen.
					Screens screen = screensStack[screensStack.Count - 1];
					screensStack.RemoveAt(screensStack.Count-1);
					SwitchToScreen(screen);
					// Returning to the main menu clears the exit window, so the first Back there
					// never quits.
					if(screen == Screens.MainMenu)
					{
						requestExit = false;
						exitTimer = 0;
					}
				}
			}
		}
		
	}

	//Getters/Setters
	public bool LoadingScreenVisibility
	{
		get
		{
			return loadingScreen.activeSelf;
		}
		set
		{
			loadingScreen.SetActive(value);
		}
	}
	
	public bool NoInternetScreenVisibility
	{
		get
		{
			return noInternetScreen.activeSelf;
		}
		set
		{
			noInternetScreen.SetActive(value);
		}
	}

	public bool AllowRaycasting
	{
		get
		{
			return graphicRaycaster.enabled;
		}
		set
		{
			graphicRaycaster.enabled = value;
		}
	}

	//Stack
	public void ClearStack()
	{
		// After clearing, Back does nothing on non-main screens until a later switch pushes again.
		screensStack.Clear();
	}
	
	//Switching screens
	public void SwitchToScreen(Screens screen, float delay = 0.3f)
	{
		//Don't switch if already in the screen
		if(screen == CurrentScreen) return;
		
		//If the screen is different, do it
		StartCoroutine(IE_SwitchToScreen(screen, delay));
	} 
	
	/// <summary>
	/// Does the real switch that SwitchToScreen starts; the default delay is 0.3 s.
	/// </summary>
	IEnumerator IE_SwitchToScreen(Screens screen, float delay)
	{
		AllowRaycasting = false;
		yield return new WaitForSeconds(delay);
		
		//Reset something
		Singleton<GameSettings>.instance.triedBuyCount = 0;
		
		//Update the bar
		uiMainBar.UpdateCoins(false);
		// Coins (above), blueprints and battery are redrawn instantly from stored values before
		// the new screen shows.
		uiMainBar.UpdateBlueprints(false);
		uiMainBar.UpdateBattery();
		// The main bar is hidden for MainMenu and Achievements. Options keeps whatever visibility
		// the bar already had.
		if(screen == Screens.MainMenu || screen == Screens.Achievements)
		{
			uiMainBar.Visibility = false;
		}

		//Deactivate the current screen and set the previous one
		switch(CurrentScreen)
		{
			
			case Screens.None:
				// The very first switch seeds the stack with MainMenu.
				screensStack.Add(Screens.MainMenu);
				break;
				
			case Screens.MainMenu:
				uiScreenMainMenu.Deactivate();
				screensStack.Add(CurrentScreen);
				break;
			
			case Screens.Lobby:
				uiScreenLobby.Deactivate();
				// Set before SetVisual reads it, so a screen reached from the lobby shows the back
				// button.
				IsPreviousScreenLobby = true;
				screensStack.Add(CurrentScreen);
				break;
				
			case Screens.Options:
				uiScreenOptions.Deactivate();
				screensStack.Add(CurrentScreen);
				break;
				
			case Screens.StoreCars:
				uiScreenStoreCars.Deactivate();
				if(!IsPreviousScreenLobby) screensStack.Add(CurrentScreen);
				break;
			
			case Screens.StoreMaps:
				uiScreenStoreMaps.Deactivate();
				if(!IsPreviousScreenLobby) screensStack.Add(CurrentScreen);
				break;
			
			case Screens.StoreBattery:
				uiScreenStoreBattery.Deactivate();
				break;
			
			case Screens.StoreCoins:
				uiScreenStoreCoins.Deactivate();
				break;
				
			case Screens.Achievements:
				uiScreenAchievements.Deactivate();
				break;
				
			}
			
		// The loop below polls each frame until the old UiScreen is no longer activated, or there
		// is none, as on the first switch. This way the new screen never activates while the old
		// one is still closing.
		PreviousScreen = CurrentScreen;
			
		//Wait until the current screen is performing the deactivations
		while(true)
		{
			//Activate the new screen
			if(CurrentUiScreen == null || (CurrentUiScreen != null && !CurrentUiScreen.IsActivated))
			{
				//Update the screen we have
				CurrentScreen = screen;
				// Entering the Lobby leaves raycasting off, so taps and Update's back and exit
				// handling stay off until AllowRaycasting is set true.
				if(CurrentScreen != Screens.Lobby) AllowRaycasting = true;
				if(screen != Screens.MainMenu && screen != Screens.Options && screen != Screens.Achievements)
				{
					uiMainBar.Visibility = true;
				}
				
				switch(screen)
				{
					
					// None leaves no UiScreen, so the next switch does not wait.
					case Screens.None:
						CurrentUiScreen = null;
						break;
						
					case Screens.MainMenu:
						uiScreenMainMenu.Activate();
						uiStoreBar.Visibility = false;
						CurrentUiScreen = uiScreenMainMenu;
						IsPreviousScreenLobby = false;
						break;
						
					case Screens.Lobby:
						uiScreenLobby.Activate();
						uiStoreBar.Visibility = false;
						CurrentUiScreen = uiScreenLobby;
						IsPreviousScreenLobby = false;
						break;
					
					case Screens.Options:
						uiScreenOptions.Activate();
						uiStoreBar.Visibility = false;
						CurrentUiScreen = uiScreenOptions;
						break;
						
					case Screens.StoreCars:
						// Store screens set the flag so the main bar shows the back button.
						IsPreviousScreenLobby = true;
						uiScreenStoreCars.Activate();
						uiStoreBar.Visibility = true;
						uiStoreBar.Init(screen);
						CurrentUiScreen = uiScreenStoreCars;
						break;
				
					case Screens.StoreMaps:
						IsPreviousScreenLobby = true;
						uiScreenStoreMaps.Activate();
						uiStoreBar.Visibility = true;
						uiStoreBar.Init(screen);
						CurrentUiScreen = uiScreenStoreMaps;
						break;
				
					case Screens.StoreBattery:
						IsPreviousScreenLobby = true;
						uiScreenStoreBattery.Activate();
						uiStoreBar.Visibility = true;
						uiStoreBar.Init(screen);
						CurrentUiScreen = uiScreenStoreBattery;
						break;
						
					case Screens.StoreCoins:
						IsPreviousScreenLobby = true;
						uiScreenStoreCoins.Activate();
						uiStoreBar.Visibility = true;
						uiStoreBar.Init(screen);
						CurrentUiScreen = uiScreenStoreCoins;
						break;
						
					case Screens.Achievements:
						uiScreenAchievements.Activate();
						uiStoreBar.Visibility = false;
						// Achievements initialises the store bar even though it is hidden.
						uiStoreBar.Init(screen);
						CurrentUiScreen = uiScreenAchievements;
						break;
					
				}
				
				//Set Main Bar Visual
				uiMainBar.SetVisual();
                // Runs after IsPreviousScreenLobby is final for this switch, so SetVisual picks
                // the right button. The daily bonus is checked on every completed switch.
                Singleton<DailyBonusPreferences>.Instance.CheckDailyBonus();
				break;
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	//Screen AspectRatio
	void DetectScreenAspectRatio()
	{
		rectTransform = GetComponent<RectTransform>();
		// For example, 1920x1080 gives 1.78, which is _16_9; 1024x768 gives 1.33, which is _4_3;
		// 960x640 gives 1.5, which is _3_2. Ratios in the gaps, such as 1.6, or portrait ratios
		// below 1 fall to Other.
		float ratio = rectTransform.rect.width / rectTransform.rect.height;
		if(ratio >= 1.45f && ratio <= 1.55f)
		{
			screenAspectRatio = ScreenAspectRatio._3_2;
		}
		else if(ratio >= 1.3f && ratio <= 1.4f)
		{
			screenAspectRatio = ScreenAspectRatio._4_3;
		}
		else if(ratio >= 1.7f && ratio <= 1.8f)
		{
			screenAspectRatio = ScreenAspectRatio._16_9;
		}
		else
		{
			screenAspectRatio = ScreenAspectRatio.Other;
		}
	}

    /// <summary>
    /// Valid only after Awake has run DetectScreenAspectRatio, which sets rectTransform.
    /// </summary>
    public Rect CanvasRect
    {
        get
		{
			return rectTransform.rect;
		}
    }
}
