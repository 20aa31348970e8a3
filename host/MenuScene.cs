// The Menu scene: the canvas with UiManagerMenu (and its GraphicRaycaster), the eight screens, the main bar, the store
// bar and the loading and no-internet screens. List lengths (cars, levels, achievements, products) follow the data.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build creates the menu canvas; MainBar is public because GameGuiScene builds the same bar inside
/// the race GUI.
/// </summary>
public static class MenuScene
{
	public static void Build()
	{
		GameObject canvas = SceneKit.Ui("MenuCanvas", null, 1920, 1080);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		UiManagerMenu menu = canvas.AddComponent<UiManagerMenu>();
		Transform root = canvas.transform;

		// Every screen goes through Screen, which adds a CanvasGroup before the screen component.
		UiScreenMainMenu main = Screen<UiScreenMainMenu>("MainMenu", root);
		SceneKit.Text("Title", main.transform, "MAIN MENU");
		// The play button pulses up to 1.1 times its size on x and y.
		SceneKit.Button("PlayButton", main.transform, "PLAY", main, "ExecutePlay").gameObject.AddComponent<ScalePulseUIObject>().scaleMax = new Vector3(1.1f, 1.1f, 1f);
		SceneKit.Button("DailyBonusButton", main.transform, "DAILY BONUS", main, "ExecuteDailyBonus");
		SceneKit.Button("OptionsButton", main.transform, "OPTIONS", main, "ExecuteOptions");
		SceneKit.Button("AchievementsButton", main.transform, "ACHIEVEMENTS", main, "ExecuteAchievements");
		menu.uiScreenMainMenu = main;

		UiScreenLobby lobby = Screen<UiScreenLobby>("Lobby", root);
		Transform t = lobby.transform;
		lobby.levelText = SceneKit.Text("LevelText", t);
		UiCarSelector selector = SceneKit.Ui<UiCarSelector>("CarSelector", t);
		selector.carImage = SceneKit.Image("CarImage", selector.transform);
		selector.carNameText = SceneKit.Text("CarName", selector.transform);
		selector.carCountText = SceneKit.Text("CarCount", selector.transform);
		SceneKit.Button("PreviousButton", selector.transform, "<", selector, "ExecutePrevious");
		SceneKit.Button("NextButton", selector.transform, ">", selector, "ExecuteNext");
		lobby.uiCarSelector = selector;
		lobby.playText = SceneKit.Button("PlayButton", t, "PLAY", lobby, "ExecutePlay").GetComponentInChildren<Text>();
		menu.uiScreenLobby = lobby;

		UiScreenOptions options = Screen<UiScreenOptions>("Options", root);
		t = options.transform;
		// These three captions start empty, and only their Text components are kept on
		// UiScreenOptions.
		options.soundText = SceneKit.Button("SoundButton", t, "", options, "ExecuteSound").GetComponentInChildren<Text>();
		options.musicText = SceneKit.Button("MusicButton", t, "", options, "ExecuteMusic").GetComponentInChildren<Text>();
		options.notificationsText = SceneKit.Button("NotificationsButton", t, "", options, "ExecuteNotifications").GetComponentInChildren<Text>();
		SceneKit.Button("ICloudButton", t, "iCLOUD", options, "ExecuteICloud");
		menu.uiScreenOptions = options;

		menu.uiScreenStoreCars = StoreCars(root);
		menu.uiScreenStoreMaps = StoreMaps(root);

		UiScreenStoreBattery battery = Screen<UiScreenStoreBattery>("StoreBattery", root);
		battery.batteryText = SceneKit.Text("BatteryText", battery.transform);
		SceneKit.Button("RefillButton", battery.transform, "RECHARGE", battery, "ExecuteRefill");
		menu.uiScreenStoreBattery = battery;

		UiScreenStoreCoins coins = Screen<UiScreenStoreCoins>("StoreCoins", root);
		// The product list comes from settings.json, and one row is built per product id. For
		// example, three ids give Product0 to Product2, with BuyButton passing 0, 1 or 2 to
		// ExecuteBuy. Zero ids give an empty priceTexts and no rows.
		SceneKit.Apply(coins, "settings.json", "UiScreenStoreCoins");
		coins.priceTexts = new Text[coins.productIds.Length];
		for (int i = 0; i < coins.productIds.Length; i++)
		{
			Transform product = SceneKit.Ui("Product" + i, coins.transform).transform;
			SceneKit.Text("Name", product, coins.productIds[i]);
			coins.priceTexts[i] = SceneKit.Button("BuyButton", product, "-", coins, "ExecuteBuy", i).GetComponentInChildren<Text>();
		}
		menu.uiScreenStoreCoins = coins;

		UiScreenAchievements achievements = Screen<UiScreenAchievements>("Achievements", root);
		// The count is read from the same file and section the Loader applies to
		// AchievementsPreferences, so the rows line up with its list by index.
		int count = Count("achievements.json", "AchievementsPreferences", "achievementSettings");
		achievements.rewardTexts = new Text[count];
		achievements.stateTexts = new Text[count];
		for (int i = 0; i < count; i++)
		{
			Transform item = SceneKit.Ui("Achievement" + i, achievements.transform).transform;
			achievements.rewardTexts[i] = SceneKit.Text("RewardText", item);
			// Each claim button passes its row index i to ClaimAchievement.
			achievements.stateTexts[i] = SceneKit.Button("ClaimButton", item, "", achievements, "ClaimAchievement", i).GetComponentInChildren<Text>();
		}
		menu.uiScreenAchievements = achievements;

		UiStoreBar storeBar = SceneKit.Ui<UiStoreBar>("StoreBar", root);
		t = storeBar.transform;
		storeBar.titleText = SceneKit.Text("Title", t);
		storeBar.buttonCars = SceneKit.Button("CarsButton", t, "CARS", storeBar, "ExecuteCars");
		storeBar.buttonMaps = SceneKit.Button("MapsButton", t, "MAPS", storeBar, "ExecuteMaps");
		storeBar.buttonBattery = SceneKit.Button("BatteryButton", t, "BATTERY", storeBar, "ExecuteBattery");
		storeBar.buttonCoins = SceneKit.Button("CoinsButton", t, "COINS", storeBar, "ExecuteCoins");
		storeBar.gameObject.SetActive(false);   // UiManagerMenu shows it on the stores
		menu.uiStoreBar = storeBar;

		// The menu's bar keeps its home, back and STORE buttons; only the race GUI hides them.
		menu.uiMainBar = MainBar(root);

		menu.loadingScreen = SceneKit.Hidden("LoadingScreen", root);
		SceneKit.Text("Text", menu.loadingScreen.transform, "LOADING...");
		// The spinner image is a child of the loading screen, and SpinnerRotator is given its
		// transform.
		menu.loadingScreen.AddComponent<SpinnerRotator>().spinner = SceneKit.Image("Spinner", menu.loadingScreen.transform).transform;
		menu.noInternetScreen = SceneKit.Hidden("NoInternetScreen", root);
		SceneKit.Text("Text", menu.noInternetScreen.transform, "NO INTERNET CONNECTION");
	}

	/// <summary>
	/// The main bar (also used by GameGUI): battery with its countdown, coins, blueprints, home/back and store buttons,
	/// the unlimited-battery button with its animation and fading popup.
	/// </summary>
	public static UiMainBar MainBar(Transform parent)
	{
		// The bar also gets an Animator and a CanvasGroup on its own object.
		UiMainBar bar = SceneKit.Ui<UiMainBar>("MainBar", parent);
		Transform t = bar.transform;
		bar.animator = bar.gameObject.AddComponent<Animator>();
		bar.canvasGroup = bar.gameObject.AddComponent<CanvasGroup>();
		// The battery button has no caption; its value and countdown texts are its children.
		bar.buttonBattery = SceneKit.Button("ButtonBattery", t, null, bar, "ExecuteButtonBattery");
		bar.batteryValue = SceneKit.Text("BatteryValue", bar.buttonBattery.transform);
		bar.batteryTime = SceneKit.Text("BatteryTime", bar.buttonBattery.transform);
		bar.buttonUnlimitedBatt = SceneKit.Button("ButtonUnlimitedBatt", t, "UNLIMITED", bar, "ExecuteUnlimitedBatteries");
		bar.unlimitedBattAnimation = SceneKit.Animation(bar.buttonUnlimitedBatt.gameObject, "UnlimitedBatt", 1f);
		bar.unlimitedBattPopUp = SceneKit.Ui("UnlimitedBattPopUp", t).AddComponent<CanvasGroup>();
		// The unlimited-battery popup starts transparent.
		bar.unlimitedBattPopUp.alpha = 0f;
		SceneKit.Text("Text", bar.unlimitedBattPopUp.transform, "UNLIMITED BATTERIES!");
		bar.coinsText = SceneKit.Button("ButtonCoins", t, "", bar, "ExecuteButtonCoins").GetComponentInChildren<Text>();
		bar.colorCoins = new Color(1f, 0.85f, 0.2f);
		bar.blueprintsText = SceneKit.Text("BlueprintsText", t);
		bar.colorBlueprints = new Color(0.3f, 0.6f, 1f);
		bar.buttonHome = SceneKit.Button("ButtonHome", t, "HOME", bar, "ExecuteButtonHome").gameObject;
		bar.buttonHome.AddComponent<Animator>();
		bar.buttonBack = SceneKit.Button("ButtonBack", t, "BACK", bar, "ExecuteButtonBack").gameObject;
		bar.buttonBack.AddComponent<Animator>();
		// No field keeps this button, so GameGuiScene finds it by the name "ButtonStore".
		SceneKit.Button("ButtonStore", t, "STORE", bar, "ExecuteButtonStore");
		return bar;
	}

	static T Screen<T>(string name, Transform parent) where T : UiScreen
	{
		GameObject go = SceneKit.Ui(name, parent);
		// The CanvasGroup is added before the screen component, so it already exists when the
		// screen component is attached.
		go.AddComponent<CanvasGroup>();
		return go.AddComponent<T>();
	}

	static int Count(string file, string section, string list)
	{
		// This gives the length of the named array inside the file's section, e.g. carSettings in
		// CarPreferences.
		return SceneKit.Section(file, section).GetProperty(list).GetArrayLength();
	}

	static UiScreenStoreCars StoreCars(Transform root)
	{
		UiScreenStoreCars store = Screen<UiScreenStoreCars>("StoreCars", root);
		// The car rows are children of Content, not of the screen itself.
		store.content = (RectTransform)SceneKit.Ui("Content", store.transform).transform;
		int count = Count("cars.json", "CarPreferences", "carSettings");
		store.nameTexts = new Text[count];
		store.stateTexts = new Text[count];
		store.priceTexts = new Text[count];
		store.blueprintTexts = new Text[count];
		// Row i matches carSettings[i], and each of its three buttons passes i to its handler.
		for (int i = 0; i < count; i++)
		{
			Transform car = SceneKit.Ui("Car" + i, store.content).transform;
			SceneKit.Image("CarImage", car);
			store.nameTexts[i] = SceneKit.Text("Name", car);
			store.stateTexts[i] = SceneKit.Button("SelectButton", car, "", store, "SelectCar", i).GetComponentInChildren<Text>();
			store.priceTexts[i] = SceneKit.Button("BuyButton", car, "", store, "BuyCar", i).GetComponentInChildren<Text>();
			store.blueprintTexts[i] = SceneKit.Button("UnlockButton", car, "", store, "UnlockCar", i).GetComponentInChildren<Text>();
		}
		// The sale notice starts hidden, with its text as a child.
		store.saleObject = SceneKit.Hidden("Sale", store.transform);
		store.saleText = SceneKit.Text("SaleText", store.saleObject.transform);
		return store;
	}

	static UiScreenStoreMaps StoreMaps(Transform root)
	{
		UiScreenStoreMaps store = Screen<UiScreenStoreMaps>("StoreMaps", root);
		// One level button is built per entry of levelSettings, and each passes its index to
		// SelectLevel.
		int count = Count("levels.json", "LevelPreferences", "levelSettings");
		store.levelTexts = new Text[count];
		Transform levels = SceneKit.Ui("Levels", store.transform).transform;
		for (int i = 0; i < count; i++)
			store.levelTexts[i] = SceneKit.Button("Level" + i, levels, "", store, "SelectLevel", i).GetComponentInChildren<Text>();
		store.levelNameText = SceneKit.Text("LevelName", store.transform);
		UiRewards rewards = SceneKit.Ui<UiRewards>("Rewards", store.transform);
		// Like the after screen's, this UiRewards holds three items built with the flag false, but
		// it has no bar.
		for (int i = 0; i < 3; i++) rewards.rewards.Add(SceneKit.RewardItem("Reward" + i, rewards.transform, false));
		store.uiRewards = rewards;
		return store;
	}
}
