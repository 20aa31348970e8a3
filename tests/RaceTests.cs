/*
 * Checks the ride on a level: driving, steering lean, pause, painting into the HUD, fuel and the
 * empty tank, damage from hits, coins and blueprints, power-ups and the tank car's turret and
 * shells. Level boots a fresh save and then reloads with the chosen level, car and claimed
 * achievements, so their effects are in place when the level is built. The tests move objects in
 * front of the car with PutAhead and step frames with Engine.Step or Harness.Do to trigger pickups
 * and hits, then read car state, HUD text, playing sounds and, through reflection, the camera's
 * private hit fields.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The ride on a level: driving, painting, fuel, damage, collectables and power-ups, the tank.</summary>
public class RaceTests
{
	static GameController Game { get { return Singleton<GameController>.Instance; } }
	static Car CarScript { get { return Game.CarScript; } }
	static Vector3 Velocity { get { return CarScript.GetComponent<Rigidbody>().velocity; } }
	static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
	static Transform Part(string path) { return CarScript.transform.Find(path); }

	// The body's lean: its roll about the car's length, in degrees.
	static float Lean()
	{
		Vector3 up = Part("Graphics/Pivot").localRotation * Vector3.up;
		// For a body rolled by θ about the car's length, the local up vector is (-sin θ, cos θ),
		// so Atan2(sin θ, cos θ) gives θ back; a 10° roll returns 10.
		return (float)Math.Atan2(-up.x, up.y) * Mathf.Rad2Deg;
	}

	// A fresh save, then the level loads again with these claimed achievements (list indexes), level and car.
	static void Level(int level = 0, int car = 0, params int[] claims)
	{
		Harness.Boot();
		Harness.Do("run 1");
		Load(level, car, claims);
	}

	static void Load(int level, int car, int[] claims)
	{
		// Achievements are claimed and the selections set before LoadLevel, so the reloaded level
		// and car already carry their effects.
		foreach (int i in claims) Singleton<AchievementsPreferences>.Instance.ClaimCompletedAchievement(i);
		Singleton<GameSettings>.Instance.LevelPreferences.selectedLevelIndex = level;
		Singleton<GameSettings>.Instance.CarPreferences.selectedCarIndex = car;
		Singleton<UiLoader>.Instance.LoadLevel();
		Harness.Do("run 1");
	}

	static bool Sounds(Component on, string clip)
	{
		// Matches clips by name prefix and includes inactive children, so looping or numbered
		// variants of a sound also count.
		return on.GetComponentsInChildren<AudioSource>(true).Any(s => s.isPlaying && s.clip != null && s.clip.name.StartsWith(clip));
	}

	static Collectable[] Items(Collectable.CollectableType type)
	{
		return UnityEngine.Object.FindObjectsOfType<Collectable>().Where(c => c.type == type).ToArray();
	}

	// The camera's answer to a hit: a shake (cars) or a push (obstacles).
	static bool CameraHit()
	{
		// Reads the camera's private shake and hitOffset by reflection; a positive shake or a
		// non-zero offset means the camera reacted to the hit.
		Func<string, object> field = n => typeof(CarCamera).GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Game.carCamera);
		return (float)field("shake") > 0f || (Vector3)field("hitOffset") != Vector3.zero;
	}

	static void PutAhead(GameObject go, float metres)
	{
		// Placed along the car's forward axis so the car drives into the object within a frame or
		// two.
		go.transform.position = CarScript.transform.position + CarScript.transform.forward * metres;
	}

	[Fact]
	public void TapStartsRideUpToBlendedCapWithSteerLeanMetersAndPause()
	{
		Level();
		Assert.Equal("TAP TO RIDE", Text("Canvas/TapToRide/Text"));
		Harness.Do("touch", "run 1.5");
		Car car = CarScript;
		float force = car.power / 30f;   // one frame of the engine's push on top of the cap
		Assert.InRange(Velocity.magnitude, car.maxSpeed - 0.5f, car.maxSpeed + force);
		Assert.True(Sounds(car, "CarEngineIdle"));
		// Meters travelled are the floor of the straight-line distance from the spawn point, which
		// holds here because the car has only driven straight.
		Assert.Equal(Mathf.Floor(Vector3.Distance(car.transform.position, Game.spawnPoint.position)), Game.MetersTravelled, 0.5f);

		Harness.Do("steer left", "run 0.5");
		Assert.True(car.transform.forward.x < 0f, "turned left");
		Assert.InRange(Velocity.magnitude, car.speedWhenSteering - 0.5f, car.speedWhenSteering + force);
		Assert.Equal(-car.maxLeanAngle, Lean(), 1f);

		Harness.Do("steer none", "run 0.5");
		float moving = Velocity.magnitude;
		Harness.Do("tap PauseButton Press", "run 0.5");
		Vector3 at = car.transform.position;
		Harness.Do("run 0.5");
		// While paused the car does not move, and resuming gives back the speed it had before, to
		// one decimal.
		Assert.Equal(at, car.transform.position);
		Harness.Do("tap ResumeButton Press");
		Assert.Equal(moving, Velocity.magnitude, 1);
	}

	[Fact]
	public void BrushPaintsEveryThirdFrameIntoHudPercent()
	{
		Level();
		Harness.Do("touch", "run 1");
		// Starting lastChange at -3 lets the first change pass the three-frame gap check whatever
		// frame it comes on.
		int changes = 0, lastChange = -3;
		float last = Game.maskCamera.PercentCompleted;
		for (int frame = 0; frame < 30; frame++)
		{
			Engine.Step();
			if (Game.maskCamera.PercentCompleted == last) continue;
			Assert.True(frame - lastChange >= 3, "painted again after " + (frame - lastChange) + " frames");
			last = Game.maskCamera.PercentCompleted;
			lastChange = frame;
			changes++;
		}
		// Thirty frames at one paint every third frame give 10 changes, or 9 when the first falls
		// late in the cycle.
		Assert.InRange(changes, 9, 10);
		// The HUD shows the completed percentage cut to a whole number.
		Assert.Equal((int)last + "%", Text("Canvas/Hud/PaintBar/PaintText"));
	}

	[Fact]
	public void LastGoalShowsOnRewardsBarWithFinishNow()
	{
		Level(1);   // Level_02: goals 8, 20, 35 %
		MaskCamera mask = Game.maskCamera;
		// Cells are painted one by one until just under 34%, so the ride's own painting is what
		// crosses the 35% goal.
		for (float x = -24f; x < -5f; x++)
			for (float z = -24f; z < 24f && mask.PercentCompleted < 34f; z++) mask.UpdateGrid(new Vector3(x, 0f, z), new Vector2(1f, 1f));
		Harness.Do("run 0.5");
		Assert.Null(GameObject.Find("Canvas/Hud/FinishNow"));
		Harness.Do("touch", "run 1");
		Assert.True(mask.PercentCompleted >= 35f);
		Assert.Equal("35%", Text("Canvas/Hud/Rewards/Reward/Panel/TextPercent"));
		Assert.NotNull(GameObject.Find("Canvas/Hud/FinishNow/FinishNowButton"));
	}

	[Fact]
	public void CanisterFuelEasesInUpToCapacity()
	{
		Level();
		Collectable can = Items(Collectable.CollectableType.Fuel)[0];
		Assert.Equal(30f, can.value);   // Level_01's canister
		// The canister is first moved far away so it is not picked up while the tank is drained.
		can.transform.position = new Vector3(100f, 0f, 0f);
		Harness.Do("touch", "run 0.2");
		Car car = CarScript;
		car.fuelConsumption = 40f;
		Harness.Do("run 0.5");
		// With consumption at zero, any change in fuel after this comes only from the canister.
		car.fuelConsumption = 0f;
		float before = car.CurrentFuel;
		PutAhead(can.gameObject, 3f);
		for (int i = 0; i < 10 && can.gameObject.activeSelf; i++) Engine.Step();
		Assert.False(can.gameObject.activeSelf);
		Engine.Step();
		// On the frame after pickup at most a fifth of the gap to a full tank is added, so the
		// refill is not applied at once.
		Assert.InRange(car.CurrentFuel - before, 0.01f, (car.fuelCapacity - before) * 0.2f);   // eased in
		Harness.Do("run 2");
		Assert.Equal(car.fuelCapacity, car.CurrentFuel, 0.5f);   // 30 more would overflow: capped
	}

	[Fact]
	public void EmptyTankStopsAllUntilLastChanceRefuels()
	{
		Level();
		Harness.Do("touch", "run 0.1");
		// At 300 the tank empties in under a second, before the car reaches the canister on its
		// lane.
		CarScript.fuelConsumption = 300f;   // empty before the lane's canister
		Harness.Do("run 1");
		// Consumption is set back to a normal rate so the ride can go on once the last chance
		// refuels it.
		CarScript.fuelConsumption = 5f;
		NavMeshAgent police = GameObject.Find("PoliceCar1").GetComponent<NavMeshAgent>();
		PathfindingRandomRoam roamer = GameObject.Find("RoamingCar").GetComponent<PathfindingRandomRoam>();
		Transform[] movers = UnityEngine.Object.FindObjectOfType<RouteController>().GetSpawnedCars().Select(c => c.transform)
			.Concat(new[] { police.transform, roamer.transform }).ToArray();   // the traffic, the police and the roamer
		Vector3[] before = movers.Select(t => t.position).ToArray();
		Assert.Equal("OUT OF GAS!", Text("Canvas/Hud/OutOfGas/Text"));
		Assert.Equal(Vector3.zero, Velocity);
		Assert.Equal(0f, police.speed);
		Harness.Do("run 2.5");
		// The traffic, the police car and the roaming car all stay where they were while the tank
		// is empty.
		Assert.Equal(before, movers.Select(t => t.position));
		Assert.Equal("LAST CHANCE", Text("Canvas/LastSave/Title"));

		Harness.Do("tap LastSaveBuyButton Press", "run 0.5", "steer left", "run 0.3");
		Assert.Null(GameObject.Find("Canvas/Hud/OutOfGas"));
		Assert.True(Velocity.magnitude > 5f);
		// After the revive the police speed is back to 8 and the roamer's to 5, and every mover
		// has moved again.
		Assert.Equal(8f, police.speed);
		Assert.Equal(5f, roamer.nmAgent.speed);
		Assert.All(movers, t => Assert.NotEqual(before[Array.IndexOf(movers, t)], t.position));
		Assert.Contains(roamer.nmAgent.destination, roamer.roamPoints.Select(p => p.position));   // roams from point to point
		Assert.Equal(-CarScript.maxLeanAngle, Lean(), 1f);   // lean not lost (NaN)
	}

	[Theory]
	[InlineData("Obstacles/Barrier", 0, false, 0.98f, "HitObstacle")]
	[InlineData("Obstacles/Crate", 0, false, 1f, null)]   // "ObstacleRigid": only touched
	[InlineData("PoliceCar1", 0, false, 0.98f, null)]
	[InlineData("RoamingCar", 0, false, 0.98f, "HitCivil")]
	[InlineData("PoliceCar1", 5, false, 0.99f, null)]   // the Titan is a tank
	[InlineData("Obstacles/Barrier", 0, true, 1f, "HitObstacle")]   // turbo
	public void HitTakesOneHealthStepWithSoundAndShake(string what, int car, bool turbo, float health, string sound)
	{
		Level(0, car);
		Harness.Do("touch", "run 0.3");
		if (turbo) Singleton<PowerUpManager>.Instance.ActivatePowerUp(PowerUpType.Turbo, CarScript);
		PutAhead(GameObject.Find(what), 2.5f);
		Engine.Step();
		Harness.Do("run 0.1");
		// A barrier or car costs one step of 1/50, the tank loses only 1/100, a rigid crate costs
		// nothing, and turbo makes the car immune while the barrier sound still plays.
		Assert.Equal(health, CarScript.Health, 3);
		Assert.Equal(Mathf.RoundToInt(health * 100) + "%", Text("Canvas/Hud/HealthBar/HealthText"));
		if (sound != null) Assert.True(Sounds(Singleton<MusicManager>.Instance, sound), sound);
		// The camera reaction is only checked when the hit did damage.
		if (health < 1f) Assert.True(CameraHit());
	}

	[Fact]
	public void DamageSlowsSmokesBelowHalfBreaksEngineAtZero()
	{
		Level();
		Harness.Do("touch", "run 0.5");
		GameObject police = GameObject.Find("PoliceCar1");
		// The police car is frozen so it only moves where the loop puts it.
		police.GetComponent<PathfindingCarFollow>().Freeze(true);
		while (CarScript.Health > 0.5f)
		{
			Assert.False(CarScript.smokeParticles.enableEmission);
			// Each round places the police car ahead for one frame and then takes it far away, so
			// every approach counts as a new hit.
			PutAhead(police, 2.5f);
			Engine.Step();
			police.transform.position = new Vector3(-40f, 0f, 40f);
			Engine.Step();
		}
		Engine.Step();
		// Smoke starts once health drops to half or below and is checked to be off on every round
		// before.
		Assert.True(CarScript.smokeParticles.enableEmission);
		while (CarScript.Health > 0f) CarScript.AddDamage();
		Harness.Do("run 1");
		Assert.True(Sounds(CarScript, "CarEngineDamagedLoop"));
		// With the engine broken the car keeps going, but at about half its top speed.
		Assert.InRange(Velocity.magnitude, 0.5f * CarScript.maxSpeed - 0.5f, 0.5f * CarScript.maxSpeed + CarScript.power / 30f);
	}

	[Fact]
	public void LaneCoinsAndBlueprintCountWithCoinUpgrade()
	{
		Harness.Boot();
		Harness.Do("run 1");
		// Fixing every level's coin range at 10 makes the coin values exact, so the 10% upgrade
		// gives 11 a coin and 22 for the first two.
		foreach (LevelSettings l in Singleton<GameSettings>.Instance.LevelPreferences.levelSettings) l.coinsMin = l.coinsMax = 10;
		Load(0, 0, new[] { 1 });   // coinUpgrade +10 %
		Harness.Do("touch", "run 0.8");
		Assert.Equal(22, Game.CoinsCollected);   // Coin1 + Coin2, 11 each
		Assert.Equal(1, Game.BlueprintsCollected);
		Assert.Equal("22", Text("Canvas/HudTop/CoinText"));
		Assert.Equal("+11", Text("CoinsContainer/CoinLabel0/Text1"));
	}

	[Fact]
	public void OnlyAllowedUnlockedPowerUpsOfferedAndRunTimePlusBonus()
	{
		Level();
		// On a fresh save no power-up is unlocked, so the level places no power-up pickups.
		Assert.Empty(Items(Collectable.CollectableType.PowerUp));   // all locked

		// Claims 0, 4 and 5 unlock BrushUP and Turbo and add 2 s to BrushUP, but Level_02 forbids
		// Turbo, so both pickups are BrushUP.
		Level(1, 0, 0, 4, 5);   // unlockBrushUP, unlockTurbo, brushUpTime +2 s; Level_02 forbids Turbo
		Assert.Equal(new[] { PowerUpType.BrushUP, PowerUpType.BrushUP }, Items(Collectable.CollectableType.PowerUp).Select(b => b.powerUpType));
		Harness.Do("touch", "run 2");
		PowerUpManager manager = Singleton<PowerUpManager>.Instance;
		PowerUpManager.PuReturn running = manager.GetActivePowerUps();
		Assert.Equal(PowerUpType.BrushUP, running.type);
		Assert.InRange(running.duration, 10.5f, 12f);   // 10 s + 2 s bonus, picked a moment ago
		Assert.Equal(new Vector2(10f, 10f), CarScript.brushSize);
		UiPowerUp badge = UnityEngine.Object.FindObjectOfType<UiPowerUp>();
		Assert.Same(badge.BrushUP, badge.icon.sprite);
		Assert.InRange(int.Parse(Text("Canvas/Hud/PowerUp/Badge/Time")), (int)running.duration - 1, (int)running.duration);
		CarScript.fuelConsumption = 0f;
		// The number is formatted with the invariant culture so the run command always gets a
		// decimal point, whatever the machine's locale.
		Harness.Do("run " + (running.duration - 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.Equal(PowerUpType.BrushUP, manager.GetActivePowerUps().type);
		Harness.Do("run 1");
		// PowerUpType.Count is what the manager reports when no power-up is active.
		Assert.Equal(PowerUpType.Count, manager.GetActivePowerUps().type);
		Assert.Equal(new Vector2(5f, 5f), CarScript.brushSize);
		Assert.Null(GameObject.Find("Canvas/Hud/PowerUp/Badge"));
	}

	[Fact]
	public void EachPowerUpChangesCarUntilItEnds()
	{
		Level();
		Harness.Do("touch", "run 0.3");
		Car car = CarScript;
		car.fuelConsumption = 0f;
		PowerUpManager manager = Singleton<PowerUpManager>.Instance;
		PathfindingCarFollow police = UnityEngine.Object.FindObjectOfType<PathfindingCarFollow>();
		Vector3 pickUpZone = Part("CollectableCollider").GetComponent<BoxCollider>().size;
		Transform graphics = car.myGraphicsParent.transform;
		Transform near = GameObject.Find("Collectables/Coin3").transform, far = GameObject.Find("Collectables/Coin4").transform;
		// Both coins are moved far away so they are not collected before the magnet check places
		// them.
		near.position = far.position = new Vector3(200f, 0f, 0f);
		Func<bool>[] checks = {
			() => car.brushSize.Equals(new Vector2(10f, 10f)),   // BrushUP
			() => car.magnetParticles.enableEmission,   // CashOMagnet (its pull: below)
			() => police.IsFrozen && !police.nmAgent.enabled,   // CopFreezer
			() => car.maxSpeed == 26f && car.copGraphicsParent.activeSelf && !car.myGraphicsParent.activeSelf,   // CopTime
			() => car.isInvisible && graphics.localScale == Vector3.zero,   // Invisible
			() => Mathf.Abs(car.maxSpeed - 18f * 1.2f) < 1e-4f && graphics.localScale == Vector3.one * 0.5f,   // Micromachine
			() => !car.myGraphicsParent.activeSelf && car.carsGraphicsParent.Count(s => s.carGraphics.activeSelf) == 1,   // SuperSwitch
			() => Mathf.Abs(car.maxSpeed - 18f * 1.5f) < 1e-4f,   // Turbo
		};
		for (int i = 0; i < checks.Length; i++)
		{
			// Each check is tied to its power-up by index, so the array must follow the order of
			// the PowerUpType enum.
			PowerUpType type = (PowerUpType)i;
			manager.ActivatePowerUp(type, car);
			Harness.Do("run 0.5");
			Assert.True(checks[i](), type + " on");
			manager.DeactivatePowerUp();
			Harness.Do("run 0.5");
			// After each power-up ends the car must be fully back to its base state: top speed 18,
			// a 5 x 5 brush, normal graphics and scale, visible, pickup box unchanged, police
			// unfrozen and no magnet particles.
			Assert.True(car.maxSpeed == 18f && car.brushSize.Equals(new Vector2(5f, 5f)) && car.myGraphicsParent.activeSelf && graphics.localScale == Vector3.one
				&& !car.isInvisible && !police.IsFrozen && !car.magnetParticles.enableEmission && Part("CollectableCollider").GetComponent<BoxCollider>().size == pickUpZone, type + " off");
		}

		// The magnet pulls collectables within 15 m.
		manager.ActivatePowerUp(PowerUpType.CashOMagnet, car);
		// The near coin is 14 m to the side, inside the 15 m reach, and the far one about 16.1 m
		// away (the root of 16² + 2²), outside it.
		near.position = car.transform.position + car.transform.right * 14f;
		far.position = car.transform.position + car.transform.right * 16f + car.transform.forward * 2f;
		Vector3 farAt = far.position;
		for (int i = 0; i < 30 && near.gameObject.activeSelf; i++) Engine.Step();
		Assert.False(near.gameObject.activeSelf);
		Assert.Equal(farAt, far.position);
	}

	[Theory]
	[InlineData(0, 0)]   // a car switched into the Titan fires only while switched
	[InlineData(5, 2)]   // the Titan keeps its one fire loop: a shell every 2 s
	public void SuperSwitchIntoTitanFiresAndTakesTankSteps(int carIndex, int shellsAfter)
	{
		Level(0, carIndex);
		Harness.Do("touch");
		CarScript.fuelConsumption = 0f;
		while ((int)Time.realtimeSinceStartup < 7) Engine.Step();   // the switch reseeds Random by the second: 7 picks the Titan
		Singleton<PowerUpManager>.Instance.ActivatePowerUp(PowerUpType.SuperSwitch, CarScript);
		Assert.True(Part("Switch_Car_06_Titan").gameObject.activeSelf);
		// While switched into the Titan the car has its top speed of 16 and takes the Titan's
		// smaller damage step of 0.01.
		Assert.Equal(16f, CarScript.maxSpeed);
		float health = CarScript.Health;
		CarScript.AddDamage();
		Assert.Equal(health - 0.01f, CarScript.Health, 4);
		bool fired = false;
		for (int i = 0; i < 70 && !fired; i++, Engine.Step()) fired = UnityEngine.Object.FindObjectOfType<TankProjectile>() != null;
		Assert.Equal(carIndex == 0, fired);

		Harness.Do("run 5");   // the switch has ended
		var shells = new System.Collections.Generic.HashSet<TankProjectile>();
		// Shells are gathered into a set over 120 frames so each shell is counted once however
		// many frames it lives.
		for (int i = 0; i < 120; i++, Engine.Step()) shells.UnionWith(UnityEngine.Object.FindObjectsOfType<TankProjectile>());
		Assert.Equal(shellsAfter, shells.Count);
	}

	[Fact]
	public void TankAimsAtStrongestUnfrozenCopAndShellPaints()
	{
		Level(6, 5);   // Level_07 has two police cars (types 1, 2); the Titan
		Vector3 car = CarScript.transform.position;
		GameObject cop1 = GameObject.Find("PoliceCar1"), cop2 = GameObject.Find("PoliceCar2");
		// The two police cars are placed 10 m to either side so the turret's direction shows which
		// one it chose.
		cop1.transform.position = car + new Vector3(-10f, 0f, 0f);
		cop2.transform.position = car + new Vector3(10f, 0f, 0f);
		Transform turret = Part("Graphics/Pivot/TurretParent");
		Harness.Do("run 1.5");
		Assert.Equal(0f, Vector3.Angle(Vector3.right, turret.forward), 1f);   // type 2, on the right
		cop2.GetComponent<PathfindingCarFollow>().Freeze(true);
		Harness.Do("run 2.5");
		// Once the type-2 car is frozen the turret turns to the other one on the left.
		Assert.Equal(180f, Vector3.Angle(Vector3.right, turret.forward), 1f);

		Harness.Do("touch");
		TankProjectile shell = null;
		for (int i = 0; i < 70 && shell == null; i++, Engine.Step()) shell = UnityEngine.Object.FindObjectOfType<TankProjectile>();
		Assert.NotNull(shell);
		Vector3 lands = shell.DestinationPos;
		while (shell != null) Engine.Step();
		float painted = Game.maskCamera.PercentCompleted;
		// Painting the landing spot again adds nothing, which shows the shell already painted
		// there when it landed.
		Game.maskCamera.UpdateGrid(lands, new Vector2(6f, 6f));
		Assert.Equal(painted, Game.maskCamera.PercentCompleted);
	}
}
