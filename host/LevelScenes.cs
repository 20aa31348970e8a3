// The race levels, one scene a level of levels.json under its resourceName, and the prefabs the race loads from Resources:
// the player's cars (cars.json names, Car values from carstats.json), the police car CopTime copies (Car_09_Celerator),
// the tank's shell and the traffic cars. Every level has the same small layout, sized by its LevelSizeType: the start lane
// (x = 0, driving +z) holds coins, a blueprint, a fuel canister, an obstacle, a "Rigid" obstacle and a power-up box, in that
// order; traffic loops on the right (with a dead end and a run of short segments), the police wait top left, a roamer
// wanders bottom left.
using System.Reflection;
using System.Text.Json;
using UnityEngine;

public static class LevelScenes
{
	// Paintable square by LevelSizeType (Small, ExtraSmall, Medium, Large, ExtraLarge).
	static readonly float[] AreaBySize = { 60f, 50f, 70f, 80f, 90f };
	static WaypointCarFollow[] traffic;

	public static void Register()
	{
		Engine.Build(BuildPrefabs);
		int index = 0;
		foreach (JsonElement e in SceneKit.Section("levels.json", "LevelPreferences").GetProperty("levelSettings").EnumerateArray())
		{
			LevelSettings level = JsonUtility.FromJson<LevelSettings>(e.GetRawText());
			int i = index++;
			float area = AreaBySize[(int)level.size];
			Engine.RegisterScene(level.resourceName, () => Build(i, area));
		}
	}

	static void BuildPrefabs()
	{
		TankProjectile shell = Engine.NewAsset("TankProjectile").AddComponent<TankProjectile>();
		JsonElement list = SceneKit.Section("cars.json", "CarPreferences").GetProperty("carSettings");
		string[] cars = new string[list.GetArrayLength()];
		for (int i = 0; i < cars.Length; i++) cars[i] = list[i].GetProperty("resourceName").GetString();
		foreach (string name in cars) Engine.RegisterResource(name, CarPrefab(name, cars, shell).gameObject);
		Engine.RegisterResource("Car_09_Celerator", CarPrefab("Car_09_Celerator", cars, shell).gameObject);
		traffic = new[] { TrafficPrefab("Traffic_Truck", 7f), TrafficPrefab("Traffic_Sedan", 9f) };
	}

	// Root: Car, Rigidbody, the trigger body "Collider" (myCollider); the one solid hitbox is "FrontCollider" (so a hit costs
	// one health step), ObjectCollider and CollectableCollider are triggers.
	static Car CarPrefab(string name, string[] switchCars, TankProjectile shell)
	{
		GameObject root = Engine.NewAsset(name);
		root.tag = "Player";
		root.AddComponent<Rigidbody>();
		Transform t = root.transform;
		BoxCollider body = Box(root, true, new Vector3(0f, 0.6f, 0f), new Vector3(1.6f, 1.2f, 3.5f));
		Car car = root.AddComponent<Car>();
		Material unused;
		car.myGraphicsParent = Graphics("Graphics", t, name.Contains("Titan"), true, out car.myMaterial);
		car.myGraphicsParent.AddComponent<ScaleObject>();
		car.copGraphicsParent = Graphics("CopGraphics", t, false, false, out unused);
		car.carsGraphicsParent = new Car.SuperSwitchData[switchCars.Length];
		for (int i = 0; i < switchCars.Length; i++)
		{
			car.carsGraphicsParent[i].carGraphics = Graphics("Switch_" + switchCars[i], t, switchCars[i].Contains("Titan"), false, out unused);
			car.carsGraphicsParent[i].carResourceName = switchCars[i];
		}
		car.brushPS = Particles("BrushParticles", t, true);
		car.brushPS.enableEmission = false;
		car.brushPS.startSize = 5f;
		car.smokeParticles = Particles("Smoke", t, false);
		car.magnetParticles = Particles("MagnetParticles", t, false);
		car.brushUpParticles = Particles("BrushUpParticles", t, false);
		car.invisibilityParticles = Particles("InvisibilityParticles", t, false);
		car.turboParticles = new[] { Particles("TurboParticles", t, false) };
		Set(car, "myCollider", body);
		Set(car, "myFrontCollider", Box(Tagged("FrontCollider", t, "Player"), false, new Vector3(0f, 0.6f, 0.2f), new Vector3(1.6f, 1.2f, 3.6f)));
		Set(car, "myObjectCollider", Box(Tagged("ObjectCollider", t, "ObjectCollider"), true, new Vector3(0f, 0.6f, 0f), new Vector3(2f, 1.2f, 4f)));
		Set(car, "myCollectableCollider", Box(Tagged("CollectableCollider", t, "Player"), true, new Vector3(0f, 0.6f, 0f), new Vector3(3f, 1.2f, 4.5f)));
		Set(car, "projectilePrefab", shell);
		return SceneKit.Apply(car, "carstats.json", name);
	}

	// Root tag "Civil": kinematic Rigidbody, AudioSource, the catch-zone trigger (the first BoxCollider), a solid "Body".
	static WaypointCarFollow TrafficPrefab(string name, float speed)
	{
		GameObject root = Engine.NewAsset(name);
		root.tag = "Civil";
		Rigidbody rb = root.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		rb.drag = 2f;   // stands in for the ground's friction: a crashed car comes to rest
		root.AddComponent<AudioSource>();
		Box(root, true, new Vector3(0f, 0.6f, 0f), new Vector3(3.5f, 1.2f, 5.5f));
		Transform t = root.transform;
		Box(Tagged("Body", t, "Civil"), false, new Vector3(0f, 0.7f, 0f), new Vector3(1.8f, 1.4f, 4f));
		WaypointCarFollow car = root.AddComponent<WaypointCarFollow>();
		car.carSpeed = speed;
		car.actualCarSpeed = speed;
		car.slowCarSpeed = 2f;
		Material material;
		car.myGraphicsParent = Graphics("Graphics", t, false, true, out material);
		car.scaler = root.AddComponent<ScaleObject>();
		car.driveParticles = new[] { Particles("Exhaust", t, true) };
		car.friendlyParticles = Particles("PaintParticles", t, false);
		car.particleBurst = Particles("Burst", t, false);
		car.smokeParticles = Particles("Smoke", t, false);
		car.smokeParticles.enableEmission = false;
		return car;
	}

	// A car's look: Pivot (lean; Body mesh; a tank's TurretParent/TurretFirePivot), the front wheels on their pivots, rear wheels.
	static GameObject Graphics(string name, Transform parent, bool turret, bool active, out Material material)
	{
		GameObject g = SceneKit.Go(name, parent);
		Transform pivot = SceneKit.Go("Pivot", g.transform).transform;
		material = SceneKit.Go("Body", pivot).AddComponent<MeshRenderer>().material;
		material.SetFloat("_LightAtten", 1f);
		if (turret)
		{
			Transform turretParent = Place(SceneKit.Go("TurretParent", pivot), 0f, 1.3f, 0f);
			Place(SceneKit.Go("TurretFirePivot", turretParent), 0f, 0f, 2.5f);
		}
		SceneKit.Go("WheelFL", Place(SceneKit.Go("WheelFLPivot", g.transform), -0.8f, 0.3f, 1.2f));
		SceneKit.Go("WheelFR", Place(SceneKit.Go("WheelFRPivot", g.transform), 0.8f, 0.3f, 1.2f));
		Place(SceneKit.Go("WheelsRear", g.transform), 0f, 0.3f, -1.2f);
		g.SetActive(active);
		return g;
	}

	static void Build(int index, float area)
	{
		GameController game = SceneKit.Go("GameController").AddComponent<GameController>();
		game.spawnPoint = Place(SceneKit.Go("SpawnPoint"), 0f, 0f, -20f);

		GameObject cam = SceneKit.Go("Main Camera");
		cam.tag = "MainCamera";
		Place(cam, 0f, 40f, -40f).rotation = Quaternion.Euler(63.4f, 0f, 0f);
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographicSize = 20f;
		game.carCamera = cam.AddComponent<CarCamera>();

		game.maskCamera = SceneKit.Go("MaskCamera").AddComponent<MaskCamera>();
		game.maskCamera.areaSize = new Vector2(area, area);

		Traffic(2 + index % 2);
		for (int i = 0; i < 1 + index / 6; i++)
		{
			GameObject police = AgentCar("PoliceCar" + (i + 1), "Enemy", i == 0 ? -20f : 20f, 22f, 8f);
			SceneKit.Apply(police.AddComponent<PathfindingCarFollow>(), "levels.json", "PathfindingCarFollow").vehicleType = i + 1;
		}
		GameObject roamer = AgentCar("RoamingCar", "Civil", -15f, -15f, 5f);
		PathfindingRandomRoam roam = roamer.AddComponent<PathfindingRandomRoam>();
		Transform points = SceneKit.Go("RoamPoints").transform;
		roam.roamPoints = new[] { Place(SceneKit.Go("RoamPoint1", points), -20f, 0f, -20f), Place(SceneKit.Go("RoamPoint2", points), -5f, 0f, -20f),
			Place(SceneKit.Go("RoamPoint3", points), -5f, 0f, -5f), Place(SceneKit.Go("RoamPoint4", points), -20f, 0f, -5f) };

		Transform items = SceneKit.Go("Collectables").transform;
		Pickup("Coin1", items, Collectable.CollectableType.Coin, 0f, -14f);
		Pickup("Coin2", items, Collectable.CollectableType.Coin, 0f, -11f);
		Pickup("Blueprint1", items, Collectable.CollectableType.Blueprint, 0f, -8f);
		Pickup("Fuel1", items, Collectable.CollectableType.Fuel, 0f, -5f);
		Pickup("PowerUp1", items, Collectable.CollectableType.PowerUp, 0f, 12f);
		Pickup("Coin3", items, Collectable.CollectableType.Coin, -10f, 0f);
		Pickup("Coin4", items, Collectable.CollectableType.Coin, 6f, 8f);
		Pickup("Coin5", items, Collectable.CollectableType.Coin, -6f, 16f);
		Pickup("Blueprint2", items, Collectable.CollectableType.Blueprint, -12f, 12f);
		Pickup("Fuel2", items, Collectable.CollectableType.Fuel, -12f, -10f);
		Pickup("PowerUp2", items, Collectable.CollectableType.PowerUp, 6f, -14f);

		Transform obstacles = SceneKit.Go("Obstacles").transform;
		Box(Tagged("Barrier", obstacles, "Obstacle"), false, new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 1f)).transform.position = new Vector3(0f, 0f, 2f);
		Box(Tagged("Hydrant", obstacles, "Obstacle"), false, new Vector3(0f, 0.5f, 0f), Vector3.one).transform.position = new Vector3(-8f, 0f, 8f);
		GameObject crate = Tagged("Crate", obstacles, "ObstacleRigid");
		Box(crate, false, new Vector3(0f, 0.5f, 0f), Vector3.one).transform.position = new Vector3(0f, 0f, 6f);
		crate.AddComponent<Rigidbody>();
	}

	// The loop W1..W9 on the right (W3-W4-W5 a run of short segments), a branch at W6 to the dead end W10; starts W1, W6, W8.
	static void Traffic(int count)
	{
		RouteController routes = SceneKit.Go("RouteController").AddComponent<RouteController>();
		WaypointRoute route = SceneKit.Go("Route").AddComponent<WaypointRoute>();
		float[] xz = { 10, -20, 17, -20, 23.5f, -20, 25, -19, 25, -17.5f, 25, 0, 25, 20, 10, 20, 10, 0, 32, 0 };
		Waypoint[] w = new Waypoint[xz.Length / 2];
		for (int i = 0; i < w.Length; i++)
		{
			GameObject go = SceneKit.Go("Waypoint_" + (i + 1), route.transform);
			Place(go, xz[2 * i], 0f, xz[2 * i + 1]);
			w[i] = go.AddComponent<Waypoint>();
		}
		for (int i = 0; i < 9; i++) w[i].AddNextWaypoint(w[(i + 1) % 9]);
		w[5].AddNextWaypoint(w[9]);
		route.AddStartWaypoint(w[0]);
		route.AddStartWaypoint(w[5]);
		route.AddStartWaypoint(w[7]);
		routes.routes = new[] { route };
		routes.trafficPrefabs = traffic;
		routes.trafficCount = count;
	}

	// A NavMeshAgent car (police, roamer) with a solid box.
	static GameObject AgentCar(string name, string tag, float x, float z, float speed)
	{
		GameObject go = Tagged(name, null, tag);
		Place(go, x, 0f, z);
		Box(go, false, new Vector3(0f, 0.7f, 0f), new Vector3(1.8f, 1.4f, 4f));
		go.AddComponent<NavMeshAgent>().speed = speed;
		return go;
	}

	static void Pickup(string name, Transform parent, Collectable.CollectableType type, float x, float z)
	{
		GameObject go = SceneKit.Go(name, parent);
		Place(go, x, 0f, z);
		Box(go, true, new Vector3(0f, 0.5f, 0f), new Vector3(1.5f, 1f, 1.5f));
		Collectable c = go.AddComponent<Collectable>();
		c.type = type;
		if (type != Collectable.CollectableType.Coin && type != Collectable.CollectableType.Blueprint) return;
		Ui3DCoinLabel label = go.AddComponent<Ui3DCoinLabel>();
		label.collectable = c;
		label.textColor = type == Collectable.CollectableType.Coin ? new Color(1f, 0.85f, 0.2f) : new Color(0.3f, 0.6f, 1f);
	}

	static ParticleSystem Particles(string name, Transform parent, bool play)
	{
		ParticleSystem ps = SceneKit.Go(name, parent).AddComponent<ParticleSystem>();
		ps.enableEmission = play;
		return ps;
	}

	static GameObject Tagged(string name, Transform parent, string tag)
	{
		GameObject go = SceneKit.Go(name, parent);
		go.tag = tag;
		return go;
	}

	static BoxCollider Box(GameObject go, bool trigger, Vector3 center, Vector3 size)
	{
		BoxCollider b = go.AddComponent<BoxCollider>();
		b.isTrigger = trigger;
		b.center = center;
		b.size = size;
		return b;
	}

	static Transform Place(GameObject go, float x, float y, float z)
	{
		go.transform.localPosition = new Vector3(x, y, z);
		return go.transform;
	}

	// The Car's [SerializeField] references, as the prefab file sets them.
	static void Set(Car car, string field, object value)
	{
		typeof(Car).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(car, value);
	}
}
