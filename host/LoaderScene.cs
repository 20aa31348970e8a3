// The Loader scene: the managers that live across scenes (UiLoader keeps them), the popups and the purchase objects.
// Awake runs in creation order: UiLoader first (it keeps every root), the preferences before GameSettings (they
// register with it before its Awake loads the save), DailyTaskPreferences after it (its Awake checks the loaded save).
using UnityEngine;
using UnityEngine.UI;
using Brarozo.InAppPurchase;

/// <summary>
/// Unlike the menu and game GUI, these objects are all created at the root with no parent.
/// </summary>
public static class LoaderScene
{
	public static void Build()
	{
		SceneKit.Go("UiLoader").AddComponent<UiLoader>();
		// The music manager is built before GameSettings; BuildMusic fills its clips from
		// sounds.json.
		BuildMusic(SceneKit.Go("MusicManager").AddComponent<MusicManager>());

		GameObject go = SceneKit.Go("GameSettings");
		// Tagged so other code can find it by tag, and every preference component below shares
		// this one object.
		go.tag = "GameSettings";
		// Apply fills the component from the section of the JSON file, and each level's sprite is
		// then set to a blank sprite whatever the file holds.
		LevelPreferences levels = SceneKit.Apply(go.AddComponent<LevelPreferences>(), "levels.json", "LevelPreferences");
		foreach (LevelSettings level in levels.levelSettings) level.sprite = SceneKit.BlankSprite();
		CarPreferences cars = SceneKit.Apply(go.AddComponent<CarPreferences>(), "cars.json", "CarPreferences");
		foreach (CarSettings car in cars.carSettings) car.uiSprite = SceneKit.BlankSprite();
		DailyBonusPreferences daily = SceneKit.Apply(go.AddComponent<DailyBonusPreferences>(), "dailybonus.json", "DailyBonusPreferences");
		daily.daysTransforms = new Transform[5];   // the strip's five slots; Awake fills them by name (Day1..Day5)
		// Both lists get blank images; SetImages writes each entry back in place.
		SetImages(daily.dailyBonusPreferences);
		SetImages(daily.dailyBonusAlternatives);
		SceneKit.Apply(go.AddComponent<AchievementsPreferences>(), "achievements.json", "AchievementsPreferences");
		go.AddComponent<Tutorial>();
		SceneKit.Apply(go.AddComponent<GameSettings>(), "settings.json", "GameSettings");
		// This is added last on the object, after GameSettings.
		SceneKit.Apply(go.AddComponent<DailyTaskPreferences>(), "dailytask.json", "DailyTaskPreferences");

		GameObject managers = SceneKit.Go("Managers");
		managers.AddComponent<RateAppManager>();
		managers.AddComponent<AdsController>();
		managers.AddComponent<InAppSales>();
		managers.AddComponent<iCloudSave>();
		// Only PowerUpManager among these managers is configured from a file.
		SceneKit.Apply(managers.AddComponent<PowerUpManager>(), "powerups.json", "PowerUpManager");

		SceneKit.Go("BrarozoInAppPurchaseController").AddComponent<PurchaseController>();
		// The executor reads its own section of settings.json, the same file GameSettings used.
		SceneKit.Apply(SceneKit.Go("BrarozoInAppPurchaseExecutor").AddComponent<PurchaseExecutor>(), "settings.json", "PurchaseExecutor");

		BuildPopups();
	}

	/// <summary>
	/// Each entry is read out, changed and written back with list[i] = d. If DailyBonusData is a
	/// value type, the element read returns a copy, and without the write-back the new image would
	/// be lost.
	/// </summary>
	static void SetImages(System.Collections.Generic.List<DailyBonusPreferences.DailyBonusData> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			DailyBonusPreferences.DailyBonusData d = list[i];
			d.image = SceneKit.BlankSprite();
			list[i] = d;
		}
	}

	// sounds.json: the MusicManager section, then each SoundType name with a blank clip of the given length.
	static void BuildMusic(MusicManager music)
	{
		// menuMusic and the sounds array come from separate sections of the same file.
		SceneKit.Apply(music, "sounds.json", "MusicManager");
		var menu = SceneKit.Section("sounds.json", "menuMusic");
		// The clip takes both its name and its length from the menuMusic section.
		music.menuMusic = SceneKit.BlankClip(menu.GetProperty("name").GetString(), menu.GetProperty("length").GetSingle());
		var list = new System.Collections.Generic.List<MusicManager.Sound>();
		foreach (var e in SceneKit.Section("sounds.json", "sounds").EnumerateArray())
		{
			string name = e.GetProperty("name").GetString();
			MusicManager.Sound s = new MusicManager.Sound();
			// The name must spell a SoundType member exactly, since Enum.Parse is case-sensitive
			// here and throws on an unknown name, which ends the build.
			s.type = (MusicManager.SoundType)System.Enum.Parse(typeof(MusicManager.SoundType), name);
			s.audioClip = SceneKit.BlankClip(name, e.GetProperty("length").GetSingle());
			s.volume = e.GetProperty("volume").GetSingle();
			list.Add(s);
		}
		// The array keeps the JSON order, one Sound per entry.
		music.sounds = list.ToArray();
	}

	static void BuildPopups()
	{
		// The popups get their own 1920 by 1080 canvas, separate from the menu and game canvases.
		GameObject canvas = SceneKit.Ui("PopupCanvas", null, 1920, 1080);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		PopupManager pm = canvas.AddComponent<PopupManager>();
		Transform root = canvas.transform;

		// A tap on the dim background (outside the popup) asks the manager to close the popup.
		pm.popupBackground = SceneKit.Button("PopupBackground", root, null, pm, "HideActualPopupByTappingElsewhere").GetComponent<Image>();
		// A fully transparent image still takes raycasts, so the dim layer catches taps while
		// showing nothing.
		pm.popupBackground.color = new Color(0f, 0f, 0f, 0f);
		// The background starts inactive.
		pm.popupBackground.gameObject.SetActive(false);

		SimplePopup simple = Popup<SimplePopup>("SimplePopup", root);
		simple.title = SceneKit.Text("Title", simple.transform);
		simple.text = SceneKit.Text("Text", simple.transform);
		SceneKit.Button("ContinueButton", simple.transform, "CONTINUE", simple, "ExecuteContinue");
		pm.simplePopup = simple;

		pm.dailyBonusPopup = DailyBonus(root);

		// Its children are built before Apply fills the component's settings from settings.json.
		EnergyRefillPopup energy = Popup<EnergyRefillPopup>("EnergyRefillPopup", root);
		Transform t = energy.transform;
		SceneKit.Text("Title", t, "RECHARGE BATTERY");
		energy.batteryAmountText = SceneKit.Text("BatteryAmountText", t);
		energy.priceText = SceneKit.Text("PriceText", t);
		energy.totalCoinsText = SceneKit.Text("TotalCoinsText", t);
		energy.buyButton = SceneKit.Button("BuyButton", t, "BUY", energy, "ExecuteBuyForCoins");
		energy.batteryAmountTextFree = SceneKit.Text("BatteryAmountTextFree", t);
		energy.watchVideoButton = SceneKit.Button("WatchVideoButton", t, "WATCH VIDEO", energy, "ExecuteBuyForVideo");
		// The in-app price text starts as "-".
		energy.priceInAppText = SceneKit.Text("PriceInAppText", t, "-");
		SceneKit.Button("InAppButton", t, "FILL UP", energy, "ExecuteButtonForInApp");
		energy.noInternetObject = SceneKit.Hidden("NoInternet", t);
		SceneKit.Text("Text", energy.noInternetObject.transform, "NO CONNECTION");
		SceneKit.Button("CloseButton", t, "CLOSE", energy, "Hide");
		SceneKit.Apply(energy, "settings.json", "EnergyRefillPopup");
		pm.energyRefillPopup = energy;

		InAppConfirmPopup confirm = Popup<InAppConfirmPopup>("InAppConfirmPopup", root);
		SceneKit.Text("Text", confirm.transform, "THANK YOU FOR YOUR PURCHASE!");
		SceneKit.Button("ContinueButton", confirm.transform, "CONTINUE", confirm, "Hide");
		pm.inAppConfirmPopup = confirm;

		RateAppPopup rate = Popup<RateAppPopup>("RateAppPopup", root);
		SceneKit.Text("Text", rate.transform, "ENJOYING THE GAME? RATE US!");
		SceneKit.Button("RateButton", rate.transform, "RATE", rate, "ExecuteRateUs");
		SceneKit.Button("LaterButton", rate.transform, "LATER", rate, "Hide");
		pm.rateAppPopup = rate;

		UnlockItemPopup unlock = Popup<UnlockItemPopup>("UnlockItemPopup", root);
		SceneKit.Text("Title", unlock.transform, "UNLOCK FOR BLUEPRINTS?");
		unlock.price = SceneKit.Text("Price", unlock.transform);
		SceneKit.Button("YesButton", unlock.transform, "YES", unlock, "ExecuteYes");
		SceneKit.Button("NoButton", unlock.transform, "NO", unlock, "ExecuteNo");
		pm.unlockItemPopup = unlock;

		InApp1SalePopUp sale = Popup<InApp1SalePopUp>("InApp1SalePopUp", root);
		t = sale.transform;
		SceneKit.Text("Title", t, "SPECIAL OFFER");
		sale.coinReward = SceneKit.Text("CoinReward", t);
		sale.time = SceneKit.Text("Time", t);
		sale.oldPrice = SceneKit.Text("OldPrice", t);
		sale.newPrice = SceneKit.Text("NewPrice", t);
		sale.buyButtonObject = SceneKit.Button("BuyButton", t, "BUY", sale, "ExecuteButtonInApp").gameObject;
		sale.noInternetObject = SceneKit.Hidden("NoInternet", t);
		SceneKit.Text("Text", sale.noInternetObject.transform, "NO CONNECTION");
		SceneKit.Button("CloseButton", t, "CLOSE", sale, "Hide");
		SceneKit.Apply(sale, "settings.json", "InApp1SalePopUp");
		pm.inApp1SalePopUp = sale;

		LeavingCarSalePopup leaving = Popup<LeavingCarSalePopup>("LeavingCarSalePopup", root);
		SceneKit.Text("Text", leaving.transform, "LEAVE AND LOSE THE CAR SALE?");
		SceneKit.Button("YesButton", leaving.transform, "YES", leaving, "ExecuteYes");
		SceneKit.Button("NoButton", leaving.transform, "NO", leaving, "ExecuteNo");
		pm.leavingCarSalePopup = leaving;

		iCloudPopup cloud = Popup<iCloudPopup>("iCloudPopup", root);
		t = cloud.transform;
		cloud.iCloudDataText = SceneKit.Text("DataText", t);
		cloud.iCloudStatusText = SceneKit.Text("StatusText", t);
		cloud.saveButton = SceneKit.Button("SaveButton", t, "SAVE", cloud, "ExecuteSave");
		cloud.loadButton = SceneKit.Button("LoadButton", t, "LOAD", cloud, "ExecuteLoad");
		// Unlike the other popups, close calls ExecuteHide, and only the button's GameObject is
		// kept.
		cloud.closeButton = SceneKit.Button("CloseButton", t, "CLOSE", cloud, "ExecuteHide").gameObject;
		pm.iCloudPopup = cloud;

		FreeCarPopup free = Popup<FreeCarPopup>("FreeCarPopup", root);
		SceneKit.Text("Title", free.transform, "FREE CAR FOR YOU!");
		free.carImage = SceneKit.Image("CarImage", free.transform);
		free.carScaleAnimation = SceneKit.Animation(free.carImage.gameObject, "CarScale", 0.3f);
		free.carLightLeft = SceneKit.Hidden("CarLightLeft", free.carImage.transform);
		free.carLightRight = SceneKit.Hidden("CarLightRight", free.carImage.transform);
		SceneKit.Button("ContinueButton", free.transform, "CONTINUE", free, "Hide");
		pm.freeCarPopup = free;
	}

	// A popup starts active (PopupTemplate.Start shrinks and hides it) with its FadeIn/FadeOut animator.
	static T Popup<T>(string name, Transform parent) where T : PopupTemplate
	{
		// Every popup is 1200 by 800 under the popup canvas.
		GameObject go = SceneKit.Ui(name, parent, 1200, 800);
		SceneKit.PopupAnimator(go);
		return go.AddComponent<T>();
	}

	// The five-day strip: Day1..Day5, each with its label, RewardText, RewardImage (ScaleBounce) and Free badge,
	// as DailyBonusPreferences finds them by name.
	static DailyBonusPopup DailyBonus(Transform root)
	{
		DailyBonusPopup popup = Popup<DailyBonusPopup>("DailyBonusPopup", root);
		Transform t = popup.transform;
		// God rays, second background and title each carry a SimpleAnimation; only background2 is
		// stored as a GameObject.
		popup.bgGodRays = SceneKit.Image("GodRays", t).gameObject.AddComponent<SimpleAnimation>();
		popup.background2 = SceneKit.Image("Background2", t).gameObject;
		popup.background2.AddComponent<SimpleAnimation>();
		popup.titleText = SceneKit.Text("Title", t, "DAILY BONUS").gameObject.AddComponent<SimpleAnimation>();
		Transform days = SceneKit.Ui("Days", t).transform;
		popup.dayGOs = new SimpleAnimation[5];
		popup.dayTexts = new Text[5];
		for (int i = 0; i < 5; i++)
		{
			// The names run from one, e.g. i = 0 gives "Day1" and i = 4 gives "Day5".
			Transform day = SceneKit.Image("Day" + (i + 1), days).transform;
			SimpleAnimation anim = day.gameObject.AddComponent<SimpleAnimation>();
			anim.pingPong = true;
			// Each day scales toward 1.1 on x and y and back, ping-ponging.
			anim.scaleTo = new Vector3(1.1f, 1.1f, 1f);
			popup.dayGOs[i] = anim;
			popup.dayTexts[i] = SceneKit.Text("DayText", day);
			// RewardText, RewardImage and Free are not stored on the popup, so only their names
			// link them to the code that uses them.
			SceneKit.Text("RewardText", day);
			SceneKit.Image("RewardImage", day).gameObject.AddComponent<ScaleBounce>();
			SceneKit.Text("Text", SceneKit.Ui("Free", day).transform, "FREE");
		}
		// The claim button plays the reward's farewell (HideBigPicture: sound, intro reversed) and then claims.
		Button claim = SceneKit.Button("ClaimButton", t, "CLAIM", popup, "HideBigPicture", "AcceptReward");
		popup.claimButtonText = claim.GetComponentInChildren<Text>();
		return popup;
	}
}
