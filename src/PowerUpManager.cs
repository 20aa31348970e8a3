using UnityEngine;

/// <summary>
/// Runs the power-up the player has picked up: one at a time, for its duration plus the claimed
/// achievement time bonus. The clock stands still while the game is paused.
/// </summary>
public class PowerUpManager : Singleton<PowerUpManager>
{
	public struct PuReturn
	{
		public PowerUpType type;
		public float duration;
	}

	// Seconds per power-up, indexed by (int)PowerUpType.
	public float[] durations = new float[] { 10, 10, 10, 10, 10, 10, 10, 10 };

	private PowerUpType activeType = PowerUpType.Count;
	private float timeLeft;
	private Car activeCar;
	private PathfindingCarFollow[] frozenCops;

	/// <summary>
	/// A new power-up ends the running one first.
	/// </summary>
	public void ActivatePowerUp(PowerUpType type, Car car)
	{
		DeactivatePowerUp();
		if (car == null || type == PowerUpType.Count)
			return;

		activeType = type;
		activeCar = car;
		timeLeft = ((int)type < durations.Length ? durations[(int)type] : 0f)
			+ Singleton<AchievementsPreferences>.Instance.GetAchievementValue(GetAchievement(type, false));
		Switch(type, car, true);
	}

	/// <summary>
	/// Ends the running power-up at once (e.g. when the ride ends).
	/// </summary>
	public void DeactivatePowerUp()
	{
		if (activeType == PowerUpType.Count)
			return;

		PowerUpType type = activeType;
		Car car = activeCar;
		activeType = PowerUpType.Count;
		activeCar = null;
		timeLeft = 0f;
		if (car != null)
			Switch(type, car, false);
	}

	public PuReturn GetActivePowerUps()
	{
		// A car gone with its scene ends the power-up even before Update clears it.
		PuReturn result = new PuReturn();
		result.type = activeCar != null ? activeType : PowerUpType.Count;
		result.duration = result.type == PowerUpType.Count ? 0f : timeLeft;
		return result;
	}

	/// <summary>
	/// A power-up is unlocked once its unlock achievement is claimed; one that no achievement
	/// unlocks is open from the start.
	/// </summary>
	public bool IsPowerUpUnlocked(PowerUpType type)
	{
		AchievementsPreferences achievements = Singleton<AchievementsPreferences>.Instance;
		AchievementType unlock = GetAchievement(type, true);
		for (int i = 0; i < achievements.achievementSettings.Count; i++) {
			if (achievements.achievementSettings[i].type == unlock)
				return achievements.IsAchievementUnlocked(unlock);
		}
		return true;
	}

	void Update()
	{
		if (activeType == PowerUpType.Count)
			return;

		// The car is gone with its scene: the ride is over and nothing is left to switch off.
		if (activeCar == null) {
			activeType = PowerUpType.Count;
			timeLeft = 0f;
			frozenCops = null;
			return;
		}

		if (GameController.isPaused)
			return;

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
			DeactivatePowerUp();
	}

	void Switch(PowerUpType type, Car car, bool on)
	{
		switch (type) {
			case PowerUpType.CopFreezer:
				FreezeCops(on);
				break;
			case PowerUpType.CopTime:
				if (on) car.ActivateCopTime(); else car.DeactivateCopTime();
				break;
			case PowerUpType.Micromachine:
				if (on) car.ActivateMicromachine(); else car.DeactivateMicromachine();
				break;
			case PowerUpType.BrushUP:
				if (on) car.ActivateBrushUp(); else car.DeactivateBrushUp();
				break;
			case PowerUpType.SuperSwitch:
				if (on) car.ActivateSuperSwitch(); else car.DeactivateSuperSwitch();
				break;
			case PowerUpType.CashOMagnet:
				if (on) car.EnableCashOMagnet(); else car.DisableCashOMagnet();
				break;
			case PowerUpType.Turbo:
				if (on) car.ActivateTurbo(); else car.DeactivateTurbo();
				break;
			case PowerUpType.Invisible:
				if (on) car.ActivateInvisibility(); else car.DeactivateInvisibility();
				break;
		}
	}

	// The police cars on the road when it starts stay frozen until it ends.
	void FreezeCops(bool on)
	{
		if (on)
			frozenCops = FindObjectsOfType<PathfindingCarFollow>();

		for (int i = 0; frozenCops != null && i < frozenCops.Length; i++) {
			if (frozenCops[i] != null)
				frozenCops[i].Freeze(on);
		}

		if (!on) {
			frozenCops = null;
			Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
		}
	}

	static AchievementType GetAchievement(PowerUpType type, bool unlock)
	{
		switch (type) {
			case PowerUpType.CopFreezer: return unlock ? AchievementType.unlockCopFreezer : AchievementType.copFreezerTime;
			case PowerUpType.CopTime: return unlock ? AchievementType.unlockCopTime : AchievementType.copTimeTime;
			case PowerUpType.Micromachine: return unlock ? AchievementType.unlockMicromachine : AchievementType.micromachineTime;
			case PowerUpType.BrushUP: return unlock ? AchievementType.unlockBrushUP : AchievementType.brushUpTime;
			case PowerUpType.SuperSwitch: return unlock ? AchievementType.unlockSuperSwitch : AchievementType.superSwitchTime;
			case PowerUpType.CashOMagnet: return unlock ? AchievementType.unlockMagnet : AchievementType.magnetTime;
			case PowerUpType.Turbo: return unlock ? AchievementType.unlockTurbo : AchievementType.turboTime;
			case PowerUpType.Invisible: return unlock ? AchievementType.unlockInvisibility : AchievementType.invisibilityTime;
		}
		return AchievementType.count;
	}
}
