using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The race: spawns the selected car, gives the collectables their values, starts the ride on the first tap, steers the
/// car from the screen input and ends the ride (out of fuel, finish, quit).
/// </summary>
public class GameController : Singleton<GameController>
{
	public static bool isPaused;

	public MaskCamera maskCamera;
	public CarCamera carCamera;
	public Transform spawnPoint;
	[Tooltip("Seconds the out-of-gas sign shows before the last-chance screen")]
	public float outOfGasTime = 2f;

	[HideInInspector]
	public bool lastSaveUsed;
	[HideInInspector]
	public string lastSaveUsedType;

	private Car carScript;
	private RouteController routeController;
	private int coinsCollected;
	private int blueprintsCollected;
	private bool isGameOver;
	private bool isOutOfFuel;
	private float shownPaint = -1f;
	private Coroutine outOfFuelRoutine;

	public static bool IsGameStarted { get; private set; }
	public GUIGame GuiGame { get; set; }
	public float MetersTravelled { get; set; }
	public Car CarScript { get { return carScript; } }
	public int CoinsCollected { get { return coinsCollected; } }
	public int BlueprintsCollected { get { return blueprintsCollected; } }
	public bool CanSteer { get { return IsGameStarted && !isGameOver && !isOutOfFuel; } }

	void Awake()
	{
		isPaused = false;
		IsGameStarted = false;
	}

	void Start()
	{
		GameSettings settings = Singleton<GameSettings>.Instance;
		CarSettings carSettings = settings.CarPreferences.carSettings[settings.CarPreferences.selectedCarIndex];
		Transform at = spawnPoint != null ? spawnPoint : transform;
		carScript = (Car)Instantiate(Resources.Load(carSettings.resourceName, typeof(Car)), at.position, at.rotation);
		carScript.CarCamera = carCamera;
		// Car.Update reads the engine's AudioSource, which SetEngineState creates.
		carScript.SetEngineState(Car.EngineStateType.None);
		carCamera.target = carScript.transform;
		carCamera.SetOptionsZoom(settings.data.options.zoomSize);

		routeController = FindObjectOfType<RouteController>();
		SetCollectables(settings.LevelPreferences.CurrentLevel);
		carScript.CacheAllCollectables();
	}

	/// <summary>
	/// Coins get a random value within the level's range and blueprints their own, both raised by the coin bonus and
	/// the coinUpgrade achievement; canisters the level's value raised by fuelUpgrade. A positive coinsCount or
	/// fuelCanistersCount keeps that many of the placed ones (picked at random); power-up boxes get one of the
	/// level's allowed power-ups, and vanish when none is allowed.
	/// </summary>
	void SetCollectables(LevelSettings level)
	{
		AchievementsPreferences achievements = Singleton<AchievementsPreferences>.Instance;
		float coinFactor = 1f + Singleton<GameSettings>.Instance.GetCoinBonusPercentage() + achievements.GetAchievementValue(AchievementType.coinUpgrade);
		float fuelFactor = 1f + achievements.GetAchievementValue(AchievementType.fuelUpgrade);
		List<PowerUpType> allowed = level.GetAllowedPowerUps();
		Collectable[] all = FindObjectsOfType<Collectable>();
		int coins = 0, canisters = 0;

		for (int i = 0; i < all.Length; i++) {
			int j = Random.Range(i, all.Length);
			Collectable c = all[j];
			all[j] = all[i];
			bool keep = true;
			switch (c.type) {
				case Collectable.CollectableType.Coin:
					c.value = Mathf.Round(Random.Range(level.coinsMin, level.coinsMax + 1) * coinFactor);
					keep = level.coinsCount <= 0 || coins++ < level.coinsCount;
					break;
				case Collectable.CollectableType.Blueprint:
					c.value = Mathf.Round(c.value * coinFactor);
					break;
				case Collectable.CollectableType.Fuel:
					c.value = level.fuelCanisterValue * fuelFactor;
					keep = level.fuelCanistersCount <= 0 || canisters++ < level.fuelCanistersCount;
					break;
				case Collectable.CollectableType.PowerUp:
					keep = allowed.Count > 0;
					if (keep) {
						c.powerUpType = allowed[Random.Range(0, allowed.Count)];
					}
					break;
			}
			if (!keep) {
				c.gameObject.SetActive(false);
			}
		}
	}

	void Update()
	{
		if (GuiGame == null || carScript == null) {
			return;
		}
		// Car.AddFuel hides the sign: the tank is no longer empty.
		if (isOutOfFuel && !GuiGame.outOfGasObject.activeSelf) {
			isOutOfFuel = false;
		}
		if (isPaused || isGameOver) {
			return;
		}

		if (!IsGameStarted) {
			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0) {
				StartRide();
			}
			return;
		}

		if (CanSteer) {
			if (Input.GetMouseButton(0)) {
				carScript.Steer(Input.mousePosition.x < Screen.width * 0.5f ? -1f : 1f);
			} else {
				carScript.Steer(0f);
			}
		}

		float paint = maskCamera.PercentCompleted;
		if (paint != shownPaint) {
			shownPaint = paint;
			GuiGame.SetPaint(paint);
		}
	}

	void StartRide()
	{
		IsGameStarted = true;
		GuiGame.HideTapToRide();
		GuiGame.StartGame();
		GuiGame.coinText.text = "0";
		carScript.SetEngineState(Car.EngineStateType.Starts);
		carScript.Activate();
		carScript.Accelerate(1f);
	}

	/// <summary>
	/// The player's trigger met a collectable (Collectable.OnTriggerEnter).
	/// </summary>
	public void Collect(Collectable c)
	{
		switch (c.type) {
			case Collectable.CollectableType.Coin:
				coinsCollected += (int)c.value;
				if (GuiGame) {
					GuiGame.coinText.text = coinsCollected.ToString();
				}
				break;
			case Collectable.CollectableType.Blueprint:
				blueprintsCollected += (int)c.value;
				break;
			case Collectable.CollectableType.Fuel:
				carScript.AddFuel(c.value);
				break;
			case Collectable.CollectableType.PowerUp:
				Singleton<PowerUpManager>.Instance.ActivatePowerUp(c.powerUpType, carScript);
				break;
		}
	}

	public void PauseGame()
	{
		if (isPaused) {
			return;
		}
		isPaused = true;
		if (carScript) {
			carScript.Deactivate();
		}
	}

	/// <summary>
	/// A car still out of gas stays still: Car.AddFuel puts it back on the road.
	/// </summary>
	public void ResumeGame()
	{
		if (!isPaused) {
			return;
		}
		isPaused = false;
		if (carScript && !(GuiGame && GuiGame.outOfGasObject.activeSelf)) {
			carScript.Activate();
		}
	}

	/// <summary>
	/// Called every frame while the tank is empty; acts once per empty tank. Car.AddFuel undoes the stop.
	/// </summary>
	public void OutOfFuel()
	{
		if (isOutOfFuel || isGameOver) {
			return;
		}
		isOutOfFuel = true;
		GuiGame.outOfGasObject.SetActive(true);
		carScript.Steer(0f);
		carScript.Accelerate(0f);
		carScript.maxSpeed = 0f;
		carScript.speedWhenSteering = 0f;
		carScript.Deactivate();
		StopTraffic();
		if (outOfFuelRoutine != null) {
			StopCoroutine(outOfFuelRoutine);
		}
		outOfFuelRoutine = StartCoroutine(IE_OutOfFuel());
	}

	IEnumerator IE_OutOfFuel()
	{
		yield return new WaitForSeconds(outOfGasTime);
		while (isPaused) {
			yield return null;
		}
		if (isGameOver || !isOutOfFuel) {
			yield break;
		}
		if (lastSaveUsed) {
			SetGameOver(false);
		} else {
			GuiGame.uiScreenLastSave.Show();
		}
	}

	void StopTraffic()
	{
		if (routeController) {
			routeController.StopAllTraffic();
		}
		PathfindingCarFollow[] police = FindObjectsOfType<PathfindingCarFollow>();
		for (int i = 0; i < police.Length; i++) {
			police[i].nmAgent.speed = 0f;
		}
		PathfindingRandomRoam[] roaming = FindObjectsOfType<PathfindingRandomRoam>();
		for (int i = 0; i < roaming.Length; i++) {
			roaming[i].nmAgent.speed = 0f;
		}
	}

	/// <summary>
	/// Ends the ride once: the world stays paused (the after screen's tap-to-skip needs it), the meters go to the
	/// total and the meters screen follows.
	/// </summary>
	public void SetGameOver(bool quit)
	{
		if (isGameOver) {
			return;
		}
		isGameOver = true;
		PauseGame();
		Singleton<GameSettings>.Instance.data.totalMetersTraveled += (int)MetersTravelled;
		GuiGame.StopFuelWarningCheck();
		GuiGame.ActivateAfterscreen(quit);
	}

	public void EndCleanup()
	{
		if (carScript) {
			carScript.Deactivate();
			carScript.SetEngineState(Car.EngineStateType.None);
		}
		StopTraffic();
		Singleton<MusicManager>.Instance.StopSound();
	}
}
