/*
 * Plays the first level to check its traffic cars, the police car and the waypoint graph that both
 * follow. Each test boots a fresh game, steps it in frames of about 1/30 s, and reads positions,
 * velocities, rigidbodies and shader values from the spawned objects. The helpers look up the
 * current cars, the player's car, the police car and the waypoints by name on each call, because
 * cars are destroyed and replaced while a test runs. The last test builds its own waypoints to
 * check how they link, how the next one is picked, and the curve between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Traffic on the level's waypoint loop, the police, and the waypoint routes themselves (the stop on an empty tank: RaceTests).</summary>
public class TrafficTests
{
	/// <summary>
	/// The list is fetched again on each use, so it includes cars spawned since the last read.
	/// </summary>
	static List<WaypointCarFollow> Cars { get { return UnityEngine.Object.FindObjectOfType<RouteController>().GetSpawnedCars(); } }
	static Car CarScript { get { return Singleton<GameController>.Instance.CarScript; } }
	static PathfindingCarFollow Police { get { return GameObject.Find("PoliceCar1").GetComponent<PathfindingCarFollow>(); } }
	static Vector3 Wp(int n) { return GameObject.Find("Waypoint_" + n).transform.position; }

	static void RunUntil(Func<bool> done, float seconds)
	{
		// The condition is checked before each step, so the loop stops as soon as it holds or the
		// time runs out.
		for (float t = 0; t < seconds && !done(); t += 1 / 30f)
			Harness.Do("run 0.0333");
	}

	// The ride started with the wheel turned right for a while: the player's car meets the first traffic car (a sedan) on W2-W3.
	static WaypointCarFollow RideIntoSedan(string steerTime)
	{
		Harness.Boot();
		// The steer time decides how the meeting goes: 0.8 s leads to the colourise test and 1 s
		// to the hit test.
		Harness.Do("run 2", "touch", "steer right", "run " + steerTime, "steer none");
		return Cars[0];
	}

	[Fact]
	public void TrafficStartsOnItsWaypointsDrivesTheLoopSlowsInShortRunsAndIsReplacedAtTheDeadEnd()
	{
		Harness.Boot();
		Harness.Do("run 2");
		List<WaypointCarFollow> cars = Cars;
		WaypointCarFollow sedan = cars[0], truck = cars[1];
		// The two cars start on W1 and W6.
		Assert.Equal(new[] { Wp(1), Wp(6) }, cars.Select(c => c.MyTransform.position));
		Harness.Do("run 1");
		Assert.Equal(Wp(1), sedan.MyTransform.position);   // the traffic waits for the tap

		Harness.Do("touch");
		float slowest = 99f, straight = 0f;
		bool deadEnd = false;
		// 120 frames cover about four seconds. The loop records the sedan's slowest speed near W4,
		// its speed on the straight at x = 25, and whether the truck ever reached W10.
		for (int f = 0; f < 120; f++)
		{
			Harness.Do("run 0.0333");
			Vector3 p = sedan.MyTransform.position;
			if (Vector3.Distance(p, Wp(4)) < 1f) slowest = Mathf.Min(slowest, sedan.GetVelocity().magnitude);
			if (p.x == 25f && p.z > -12f && p.z < -3f) straight = sedan.GetVelocity().magnitude;
			deadEnd |= Vector3.Distance(truck.MyTransform.position, Wp(10)) < 0.5f;
		}
		Assert.InRange(straight, 8.9f, 9.1f);   // the sedan's carSpeed
		Assert.True(slowest < 3f, "slowest near W4: " + slowest);   // slowCarSpeed 2
		Assert.True(deadEnd);
		// The truck left the road at W10 and came back from the pool as the third car of the ride.
		Assert.Equal(2, Cars.Count);
		// The same truck object is reused, active again and numbered 2 as the third car spawned.
		Assert.Equal(2, truck.trafficID);
		Assert.True(truck.gameObject.activeSelf);
	}

	[Fact]
	public void CaughtTrafficIsColourisedOnceAndThenPaintsWhereItDrives()
	{
		WaypointCarFollow sedan = RideIntoSedan("0.8");
		Material body = sedan.myGraphicsParent.GetComponentInChildren<MeshRenderer>().material;
		RunUntil(() => sedan.ParticlesFriendly, 2f);
		Assert.True(sedan.ParticlesFriendly);
		Assert.Contains(Singleton<MusicManager>.Instance.GetComponentsInChildren<AudioSource>(true), s => s.clip != null && s.clip.name == "CivilColorize" && s.isPlaying);
		bool blink = false;
		// The blink is looked for over 1.5 s, because _LightAtten reaches 0.8 only on some steps.
		for (int i = 0; i < 15; i++) { Harness.Do("run 0.1"); blink |= body.GetFloat("_LightAtten") == 0.8f; }
		Assert.True(blink);
		Assert.Equal(0f, body.GetFloat("_Lerp"));

		// The player has left the paintable area: what grows now is the sedan's paint.
		Harness.Do("run 1");
		float painted = Singleton<GameController>.Instance.maskCamera.PercentCompleted;
		// Beyond |x| > 35 the player's car no longer paints, so any further rise in
		// PercentCompleted comes from the sedan.
		Assert.True(Mathf.Abs(CarScript.MyTransform.position.x) > 35f);
		Harness.Do("run 1");
		Assert.True(Singleton<GameController>.Instance.maskCamera.PercentCompleted > painted);
		Assert.Equal(1f, body.GetFloat("_LightAtten"));
	}

	[Fact]
	public void HitTrafficTumblesUntilItRestsThenIsReplaced()
	{
		WaypointCarFollow sedan = RideIntoSedan("1");
		Rigidbody body = sedan.GetComponent<Rigidbody>();
		// A hit turns the sedan's rigidbody from kinematic into a simulated body.
		RunUntil(() => !body.isKinematic, 1f);
		Assert.False(body.isKinematic);
		Assert.True(body.velocity.magnitude > 1f);
		Harness.Do("run 1");
		Assert.True(sedan != null);   // still rolling
		Harness.Do("run 3");
		// After Destroy, Unity's overloaded == reports the object as null.
		Assert.True(sedan == null);
		Assert.Equal(2, Cars.Count);
		Assert.All(Cars, c => Assert.True(c != null && c.GetComponent<Rigidbody>().isKinematic));
	}

	[Fact]
	public void PoliceChaseTheCarFreezeUnderCopFreezerAndShakeTheCameraByTheSpeedDifference()
	{
		Harness.Boot();
		Harness.Do("run 2");
		PathfindingCarFollow police = Police;
		Assert.False(police.nmAgent.enabled);
		Harness.Do("touch", "steer left", "run 0.2", "steer none");
		// Steering left keeps the car out of range at first, so the police car stays still.
		Assert.Equal(Vector3.zero, police.GetVelocity());   // the car is beyond its radar range of 30
		RunUntil(() => Vector3.Distance(CarScript.MyTransform.position, police.MyTransform.position) < 29f, 2f);
		Harness.Do("run 0.0333");
		Vector3 toCar = (CarScript.MyTransform.position - police.MyTransform.position).normalized;
		// The velocity divided by the police speed of 8 is a unit vector. A dot product of at
		// least 0.95 with the direction to the car means it drives straight at the car.
		Assert.InRange(Vector3.Dot(police.GetVelocity() / 8f, toCar), 0.95f, 1.01f);

		RunUntil(() => CarScript.Health < 1f, 1.5f);
		Assert.Equal(0.98f, CarScript.Health, 3);   // one hit of 50
		// shakeStrength is private, so it is read through reflection.
		float shake = (float)typeof(CarCamera).GetField("shakeStrength", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.GetValue(Singleton<GameController>.Instance.carCamera);
		Assert.InRange(shake, 0.3f, 0.42f);   // |8 - 21| / maxSpeed 18 * 0.5

		Singleton<PowerUpManager>.Instance.ActivatePowerUp(PowerUpType.CopFreezer, CarScript);
		Harness.Do("run 0.1");
		// The position is taken once the freeze has started, and must not change for a whole
		// second.
		Vector3 held = police.MyTransform.position;
		Harness.Do("run 1");
		Assert.True(police.IsFrozen);
		Assert.Equal(held, police.MyTransform.position);
		Singleton<PowerUpManager>.Instance.DeactivatePowerUp();
		Harness.Do("run 0.5");
		Assert.NotEqual(held, police.MyTransform.position);

		police.MyTransform.position = CarScript.MyTransform.position + new Vector3(10f, 0f, 0f);   // well within its range
		Singleton<PowerUpManager>.Instance.ActivatePowerUp(PowerUpType.CopTime, CarScript);   // the cop form is let be
		Harness.Do("run 0.0333");
		// Under CopTime the agent's destination stays at the last point it saw the car, even at 10
		// m away.
		Vector3 lastSeen = police.nmAgent.destination;
		Harness.Do("run 0.2");
		Assert.Equal(lastSeen, police.nmAgent.destination);
		Singleton<PowerUpManager>.Instance.DeactivatePowerUp();
		Harness.Do("run 0.0333");
		Assert.InRange(Vector3.Distance(CarScript.MyTransform.position, police.nmAgent.destination), 0f, 1f);   // after it again
	}

	[Fact]
	public void ClaimedAchievementsSlowThePoliceAndGrowTheCatchZone()
	{
		Harness.Boot();
		Harness.Do("run 2");
		AchievementsPreferences ach = Singleton<AchievementsPreferences>.Instance;
		foreach (AchievementSettings a in ach.achievementSettings)
			if (a.type == AchievementType.slowCops || a.type == AchievementType.cisternColliderUpgrade || a.type == AchievementType.policeTrigger)
				a.state = AchievementState.claimed;
		// Saving and loading, then reloading the level, lets the new police and traffic cars pick
		// up the claimed values.
		ach.Save();
		ach.Load();
		Singleton<UiLoader>.Instance.LoadLevel();
		Harness.Do("run 2");
		// 7.2 is 8 slowed by 10%, and the collider is the base size scaled by 1.2.
		Assert.Equal(7.2f, Police.nmAgent.speed, 3);
		Assert.Equal(24f, Police.radarRange, 3);   // SHORTER POLICE RADAR: 20% off 30
		Assert.True(Vector3.Distance(new Vector3(3.5f, 1.2f, 5.5f) * 1.2f, Cars[0].GetComponent<BoxCollider>().size) < 1e-4f);
	}

	[Fact]
	public void WaypointsLinkWithHandlesAndPickTheNextOneAvoidingExclusions()
	{
		Harness.Boot();
		Waypoint a = null, b = null, c = null;
		WaypointRoute route = null;
		// The waypoints are made inside Engine.Build, so they exist before the asserts.
		Engine.Build(() =>
		{
			route = new GameObject("Route").AddComponent<WaypointRoute>();
			Func<string, Vector3, Waypoint> make = (n, p) => { GameObject go = new GameObject(n); go.transform.position = p; return go.AddComponent<Waypoint>(); };
			a = make("Waypoint_3", new Vector3(0f, 0f, 0f));
			b = make("Waypoint_7", new Vector3(10f, 0f, 4f));
			c = make("Waypoint_9", new Vector3(3f, 7f, 2f));
			a.AddNextWaypoint(b);
			a.handles[0].position = new Vector3(8f, 0f, 0f);
			a.AddNextWaypoint(c);
			c.AddNextWaypoint(a);
			b.AddNextWaypoint(a);
		});
		// The halfway handle from a (0,0,0) to c (3,7,2) lies at (1.5,3.5,1).
		Assert.Equal(new Vector3(8f, 0f, 0f), a.handles[0].position);   // an existing handle is kept
		Assert.Equal(new Vector3(1.5f, 3.5f, 1f), a.handles[1].position);  // a new one halfway
		// previousWaypoints is kept in the order the links were made: c first, then b.
		Assert.Equal(new[] { c, b }, a.previousWaypoints);
		// GetPosition drops the height: c at (3,7,2) gives (3,0,2).
		Assert.Equal(new Vector3(3f, 0f, 2f), c.GetPosition());

		int index;
		// With b excluded only c is left. The index it returns is c's place in a's handles, 1.
		Assert.Same(c, a.GetNextWaypoint(out index, new List<Waypoint> { b }));
		Assert.Equal(1, index);   // the index of handles, not of the filtered list
		// With every next waypoint excluded, null is returned.
		Assert.Null(a.GetNextWaypoint(out index, new List<Waypoint> { b, c }));
		Assert.Same(a, b.GetNextWaypoint(out index));
		Vector3 dir;
		// The result lies on a quadratic Bézier from a (0,0,0) through the handle (8,0,0) to b
		// (10,0,4). At t = 0.5, x = 0.5·8 + 0.25·10 = 6.5 and z = 0.25·4 = 1.
		Assert.Equal(new Vector3(6.5f, 0f, 1f), a.GetNextPosition(0.5f, a.handles[0].position, b.GetPosition(), out dir));

		route.AddStartWaypoint(a);
		route.AddStartWaypoint(b);
		// Adding a a second time does not add it again, so the route lists only "3, 7", taken from
		// the names.
		route.AddStartWaypoint(a);
		Assert.Equal("3, 7", route.WaypointsToString());
		Assert.True(route.Contains(b) && route.IsStartingWaypoint(a) && !route.Contains(c));
		// An index of 5, past the two entries, still returns a start waypoint, here b.
		Assert.Same(b, route.GetStartingWaypoint(5));
		Assert.Contains(route.GetStartingWaypoint(), new[] { a, b });
	}
}
