using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts traffic cars on the level's routes and keeps their number: cars leaving the road wait in a limbo pool and are
/// reused; a crashed car (destroyed by itself) is replaced.
/// </summary>
public class RouteController : MonoBehaviour
{
	public WaypointRoute[] routes = new WaypointRoute[0];
	public WaypointCarFollow[] trafficPrefabs = new WaypointCarFollow[0];
	public int trafficCount = 5;

	private List<WaypointCarFollow> spawnedCars = new List<WaypointCarFollow>();
	private List<WaypointCarFollow> trafficLimbo = new List<WaypointCarFollow>();
	private bool trafficStopped;
	private int nextTrafficID;

	void Start()
	{
		PoolNewTraffic(true);
	}

	void Update()
	{
		for (int i = spawnedCars.Count - 1; i >= 0; i--) {
			if (spawnedCars[i] == null) {
				spawnedCars.RemoveAt(i);
				PoolNewTraffic(false);
			}
		}
	}

	/// <summary>
	/// fillAll: fills the road up to trafficCount, the n-th car on route n % routes at start waypoint n / routes
	/// (clamped by the route). Otherwise one car at a random start waypoint.
	/// </summary>
	public void PoolNewTraffic(bool fillAll)
	{
		if (routes.Length == 0 || trafficPrefabs.Length == 0) {
			return;
		}
		int spawnedThisCall = 0;
		while (spawnedCars.Count < trafficCount && (fillAll || spawnedThisCall++ == 0)) {
			WaypointCarFollow car;
			if (trafficLimbo.Count > 0) {
				car = trafficLimbo[0];
				trafficLimbo.RemoveAt(0);
				car.gameObject.SetActive(true);
			} else {
				car = Instantiate(trafficPrefabs[Random.Range(0, trafficPrefabs.Length)]);
				car.routeController = this;
			}
			car.trafficID = nextTrafficID++;
			car.ResetWaypointData();
			car.SetStartWaypoint(routes[car.trafficID % routes.Length].GetStartingWaypoint(fillAll ? car.trafficID / routes.Length : -1));
			if (trafficStopped) car.StopUpdate(); else car.StartUpdate();
			spawnedCars.Add(car);
		}
	}

	public void PushToTrafficLimbo(WaypointCarFollow car)
	{
		spawnedCars.Remove(car);
		if (!trafficLimbo.Contains(car)) {
			trafficLimbo.Add(car);
		}
		car.gameObject.SetActive(false);
	}

	public List<WaypointCarFollow> GetSpawnedCars()
	{
		return spawnedCars;
	}

	public void StopAllTraffic()
	{
		trafficStopped = true;
		for (int i = 0; i < spawnedCars.Count; i++) {
			if (spawnedCars[i] != null) {
				spawnedCars[i].StopUpdate();
			}
		}
	}

	/// <summary>
	/// Undoes StopAllTraffic; a crashed car (under physics) stays off its route.
	/// </summary>
	public void RunAllTraffic()
	{
		trafficStopped = false;
		for (int i = 0; i < spawnedCars.Count; i++) {
			if (spawnedCars[i] != null && spawnedCars[i].GetComponent<Rigidbody>().isKinematic) {
				spawnedCars[i].StartUpdate();
			}
		}
	}
}
