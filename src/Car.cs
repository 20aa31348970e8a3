/*
 * Drives one car each frame: Steer and Accelerate only set targets, and Update turns them into
 * rigidbody velocity, an added force, yaw, drift and a visual lean, burns fuel, and paints the
 * mask grid through MaskCamera while the brush particles emit. Collisions cause damage, camera
 * shake and snapshot requests, and the touching counters raise prioritized snapshots while a short
 * contact window stays open. Each power-up has an Activate/Deactivate pair that changes tuning
 * fields, colliders and graphics for a while, then puts them back from values saved in Awake
 * (colliders, brush, speeds) and Start (CarOriginalSettings). SaveOriginalSettings in Start has to
 * run before any CopyCarPreferences call, so that RestoreOriginalCarPreferences returns the car to
 * its own values. A tank car, or a Titan chosen by super switch, turns a turret toward nearby
 * police or traffic and fires every two seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class Car : MonoBehaviour {
	/// <summary>
	/// Engine sound states set through SetEngineState; UpdateEngineSound moves Starts to Idle once
	/// the start clip stops playing, and Idle to Damaged once health reaches zero.
	/// </summary>
	public enum EngineStateType {
		None,
		Starts,
		Idle,
		Damaged
	}
	
	#region SuperSwitch
	/// <summary>
	/// Copy of the tuning fields, taken once by SaveOriginalSettings in Start;
	/// RestoreOriginalCarPreferences writes it back after cop time or super switch has replaced
	/// them with another prefab's values.
	/// </summary>
	private struct CarOriginalSettings {
		public float fuelConsumption;
		public float fuelCapacity;
		public float power;
		public float maxSpeed;
		public float speedWhenSteering;
		public float accelerateLerp;
		public float steerStrength;
		public float steerLerp;
		public float maxSlide;
		public float slidePower;
		public float maxLeanAngle;
		public float leanPower;
		public float extraSteer;
		public float obstacleHitRecovery;
		public float damageHitRecovery;
	}
	
	/// <summary>
	/// One super switch candidate: the graphics object shown while switched, and the Resources name
	/// of the Car prefab whose tuning and collider shapes are copied. The name is also matched
	/// against this object's name and against "Titan".
	/// </summary>
	[Serializable]
	public struct SuperSwitchData {
		public GameObject carGraphics;
		public string carResourceName;
	}
	#endregion


	#region Variables

	/// <summary>
	/// UpdateFuel burns fuelConsumption units per second; fuelCapacity is the clamp ceiling and the
	/// divisor for the fuel fraction sent to the GUI.
	/// </summary>
	[Header("Benzin spotreba, kapacita")]
	public float fuelConsumption = 1f;
	public float fuelCapacity = 100f;
	
	
	/// <summary>
	/// power is the force added each driving frame, scaled by the health term; maxSpeed and
	/// speedWhenSteering are blended by the absolute steer into that frame's speed cap.
	/// </summary>
	[Header("Sila, rychlost a zrychleni")]
	public float power = 100f;
	public float maxSpeed = 30f;
	public float speedWhenSteering = 30f;
	/// <summary>
	/// Per-frame Lerp factor from currentAccelerate toward targetAccelerate, so 0.15 closes 15% of
	/// the remaining gap each frame.
	/// </summary>
	[Tooltip("Hodnota 0-1")]
	public float accelerateLerp = 0.15f;

	/// <summary>
	/// Degrees of yaw applied to the car per frame at full steer (not scaled by deltaTime); it also
	/// rotates the drive direction and, multiplied by extraSteer, the front wheel pivots.
	/// </summary>
	[Header("Zataceni")]
	public float steerStrength = 30f;
	[Tooltip("Hodnota 0-1")]
	public float steerLerp = 0.15f;

	/// <summary>
	/// maxSlide bounds currentSlide, which is used as a yaw angle in degrees; slidePower is how
	/// fast currentSlide changes per second.
	/// </summary>
	[Header("Drift")]
	public float maxSlide = 0.15f;
	public float slidePower = 0.15f;

	[HideInInspector]
	public float desiredHeight = 0.5f;
	[HideInInspector]
	public float spring = 50f;

	/// <summary>
	/// maxLeanAngle bounds the roll of myLeanPivot; leanPower scales that roll by the speed
	/// fraction; extraSteer only enlarges the visual angle of the front wheels.
	/// </summary>
	[Header("Visual naklaneni")]
	public float maxLeanAngle = 15f;
	public float leanPower = 1f;
	public float extraSteer = 4.5f;

	/// <summary>
	/// Seconds before hitObstacle or hitDamage is cleared; while hitDamage is set, further obstacle
	/// hits cause no damage.
	/// </summary>
	[Header("Zotaveni po hitu")]
	public float obstacleHitRecovery = 0.1f;
	public float damageHitRecovery = 0.5f;

	/// <summary>
	/// Emission of brushPS is switched by speed in Update; its start size is saved in Awake so
	/// DeactivateBrushUp can put it back.
	/// </summary>
	public UnityEngine.ParticleSystem brushPS;
	protected float brushPSOriginalSize;
	[Header("Stetec")]
	public Vector2 brushSize = new Vector2(5f, 5f);
	protected Vector3 originalBrushSize;
	/// <summary>
	/// Local offset of the paint point: z along forward, x along right, y along up, combined in
	/// GetBrushPosition.
	/// </summary>
	public Vector3 brushOffset = Vector3.zero;

	[Space(10)]
	public GameObject myGraphicsParent;
	protected Transform wheelFL;
	protected Transform wheelFR;
	protected Transform wheelFLPivot;
	protected Transform wheelFRPivot;
	protected Transform wheelsRear;
	public Material myMaterial;

	/// <summary>
	/// Shown once health falls to 0.5 or below; UpdateSmoke uses startMinMaxSize.x as the base
	/// start size.
	/// </summary>
	public ParticleSystem smokeParticles;
	private float startAlpha = 1f;
	private Vector2 startMinMaxSize = new Vector2(3f, 4f);

	protected Transform myLeanPivot;

	protected Transform myTransform;
	protected Rigidbody myRigidbody;

	/// <summary>
	/// While false, Update skips fuel, driving, painting and wheels. Deactivate and Activate set
	/// it, and AddFuel sets it to true.
	/// </summary>
	[HideInInspector]
	public bool isActive;
	/// <summary>
	/// currentAccelerate eases toward targetAccelerate, while currentSteer is copied straight from
	/// targetSteer on each driving frame.
	/// </summary>
	protected float currentAccelerate = 0f;
	protected float targetAccelerate = 0f;
	protected float currentSteer = 0f;
	protected float targetSteer = 0f;
	protected float currentSlide = 0f;
	protected float currentLean = 0f;

	protected Vector3 lastVelocity;
	/// <summary>
	/// While hitObstacle is true, velocity, force and lean aren't applied; hitDamage blocks
	/// repeated obstacle damage until DamageHitTimeout clears it.
	/// </summary>
	protected bool hitObstacle;
	protected bool hitDamage;

	/// <summary>
	/// Worked out again on each driving frame from the tuning fields, health and rigidbody mass.
	/// </summary>
	protected float m_maxSpeed;
	protected float m_steerStrength;
	protected float m_spring;

	/// <summary>
	/// Kept between 0 and 1: AddDamage subtracts damageStep and clamps at 0, and AddHealth clamps
	/// at 1.
	/// </summary>
	protected float health = 1f;
    
	protected bool hitGround;
	protected bool particlesEnabled;

	/// <summary>
	/// Frame counter that limits grid painting to every third emitting frame.
	/// </summary>
	protected int gridUpdateFrame = 0;
	protected MaskCamera maskCamera;
	protected CarCamera carCamera;
	/// <summary>
	/// targetFuel is refuel still to be added; UpdateFuel moves 10% of it into currentFuel per
	/// call.
	/// </summary>
	protected float currentFuel;
	protected float targetFuel;

	/// <summary>
	/// Velocity magnitude divided by the speed cap; it sets engine pitch and wheel spin.
	/// </summary>
	public float currentSpeed;
	protected EngineStateType engineState = EngineStateType.None;
	/// <summary>
	/// Time gathered while the engine is Damaged; when it reaches playEngineExtraSoundAtTime an
	/// extra sound plays and a new threshold between 0.5 and 2 seconds is picked.
	/// </summary>
	protected float engineExtraSoundTime = 0f;
	protected float playEngineExtraSoundAtTime = 1f;

	/// <summary>
	/// Two looping tyre-slide sources, added in Start and faded by SteerSounds.
	/// </summary>
	protected AudioSource turnSlideChannel1;
	protected AudioSource turnSlideChannel2;

	/// <summary>
	/// Added on the first SetEngineState call. UpdateEngineSound uses it with no null check, so
	/// SetEngineState has to be called before the first Update.
	/// </summary>
	protected AudioSource engineAudioSource;

	/// <summary>
	/// Fraction of a meter carried between frames; whole meters are moved into
	/// GameController.MetersTravelled.
	/// </summary>
	protected float meterIncrement = 0f;
	/// <summary>
	/// Filled by CacheAllCollectables. UpdateCashOMagnet walks it with no null check on the array,
	/// so it must be cached before the magnet is enabled.
	/// </summary>
	protected Collectable[] allCollectables;

	protected bool cashOMagnetEnabled;
	#endregion
	
	#region OriginalColliders
	/// <summary>
	/// Shapes changed by power-ups. ConfigureMyColliders saves center and size for the main and
	/// front colliders, but only size for the object and collectable colliders.
	/// </summary>
	[Header("Colliders references")]
	[SerializeField]
	protected BoxCollider myFrontCollider;
	[SerializeField]
	protected BoxCollider myObjectCollider;
	[SerializeField]
	protected BoxCollider myCollider;
	[SerializeField]
	protected BoxCollider myCollectableCollider;
	protected Vector3 myFrontColliderOriginalCenter;
	protected Vector3 myFrontColliderOriginalSize;
	protected Vector3 myColliderOriginalCenter;
	protected Vector3 myColliderOriginalSize;
	protected Vector3 myCollectableColliderOriginalSize;
	protected Vector3 myObjectColliderOriginalSize;
	#endregion
	
	#region Speeds
	/// <summary>
	/// Saved in Awake. Turbo, micromachine and AddFuel set speeds back to these values rather than
	/// dividing out their own multipliers.
	/// </summary>
	protected float maxSpeedOriginal = 0f;
	protected float speedWhenSteeringOriginal = 0f;
	#endregion
	
	#region CopTime
	[Header("CopTime Settings")]
	public GameObject copGraphicsParent;
	#endregion
	
	#region SuperSwitch
	[Header("SuperSwitch Settings")]
	public SuperSwitchData[] carsGraphicsParent;
	#endregion
	
	#region MagnetPUP
	[Header("Magnet Settings")]
	public UnityEngine.ParticleSystem magnetParticles;
	#endregion
	
	#region BrushUPPUP
	[Header("BrushUP Settings")]
	public UnityEngine.ParticleSystem brushUpParticles;
	#endregion
	
	#region MicromachinePUP
	/// <summary>
	/// Local scale of the default graphics, saved in Awake; DeactivateBrushUp scales back toward
	/// half of it.
	/// </summary>
	protected Vector3 myGraphicsOriginalSize;
	#endregion
	
	#region InvisibilityPUP
	[Header("Invisibility Settings")]
	public UnityEngine.ParticleSystem invisibilityParticles;
	protected float invisibilityAlpha = 1f;
	#endregion
	
	#region TurboPUP
	[Header("Turbo Settings")]
	public UnityEngine.ParticleSystem[] turboParticles;
	#endregion
	
	#region Damager
	/// <summary>
	/// touchingReduceTime is how long, in seconds, the contact window stays open after each touch.
	/// hitsToZeroHealth is the number of hits from full to zero health (50, or 100 for a tank), and
	/// damageStep is derived from it.
	/// </summary>
	protected float touchingReduceTime = 0.3f;
	protected int hitsToZeroHealth = 50;
	#endregion
	
	#region cachedRenderers
	/// <summary>
	/// Filled in Start from the graphics roots, including inactive children.
	/// </summary>
	protected MeshRenderer[] myCachedRenderers;
	protected MeshRenderer[] copCachedRenderers;
	protected MeshRenderer[][] carsCachedRenderers;
	#endregion
	
	#region SnapshotVariables
	/// <summary>
	/// Set only during turbo; while true, AddDamage has no effect.
	/// </summary>
	protected bool isInvincible;
	protected Vector3 velocityBeforePause;
	#endregion
	
	#region Varaibles for SnapshotLogic
	[HideInInspector]
	public bool isInvisible;
	/// <summary>
	/// Power-up flags; IsAnyPowerupWorthSnapshotActive ORs four of them to choose higher snapshot
	/// priorities.
	/// </summary>
	protected bool copTimeActive;
	protected bool brushUpActive;
	protected bool micromachineActive;
	protected bool turboActive;
	/// <summary>
	/// Index 0 keeps the linear velocity and index 1 the angular velocity saved by Deactivate and
	/// restored by Activate.
	/// </summary>
	protected Vector3[] storedVelocities = new Vector3[2];

	/// <summary>
	/// Current contact counts, and the highest counts seen. Update clears the current counts when
	/// the window closes; the max counts are left as they are there.
	/// </summary>
	protected float touchingActualTime;
	protected int touchingDynamicObjects;
	protected int touchingCars;
	protected int touchingMaxDynamicObjects;
	protected int touchingMaxCars;
	
	protected bool superSwitchActive;

	/// <summary>
	/// anyCarInAir is consumed by Update, which clears it after requesting the priority 10
	/// snapshot; slowingDown makes SteerSounds fade out.
	/// </summary>
	[HideInInspector]
	public bool anyCarInAir;
	[HideInInspector]
	public bool slowingDown;
	#endregion
	
	#region Tank

	[SerializeField]
	[Header("Tank Settings")]
	private TankProjectile projectilePrefab;

	[SerializeField]
	private bool isTank;

	/// <summary>
	/// The turret and its fire point, found under Pivot/TurretParent of the graphics in use.
	/// </summary>
	private Transform turretTransform;
	private Transform turretFirePivot;
	private Transform transformToLookAt;
	
	/// <summary>
	/// Captured once by StartTank; null entries are skipped when a target is chosen.
	/// </summary>
	private PathfindingCarFollow[] allPoliceCars;
	private RouteController routeController;

	/// <summary>
	/// Gates TankTurretUpdate, and is set for real tanks and for Titan picks.
	/// </summary>
	private bool tankUpdate;

	/// <summary>
	/// Kept so DeactivateSuperSwitch can stop the fire loop started for a Titan pick.
	/// </summary>
	private Coroutine tankFireCoroutine;
	#endregion

	private CarOriginalSettings carOriginalSettings;

	public Car () {
		
	}
	
	public Transform MyTransform {
		get {
			return myTransform;
		}
	}

	public float CurrentAccelerate {
		get { return currentAccelerate;}
	}
	
	public float TargetAccelerate {
		get { return targetAccelerate;}
	}
	
	public float Health {
		get { return health;}
	}

	#region DebugCopy
	/// <summary>
	/// Copies tuning from another Car while keeping the fuel fraction: 50 of 100 is 0.5, so a
	/// copied capacity of 80 leaves 40. Colliders and graphics are left alone, and callers switch
	/// those themselves.
	/// </summary>
	public void CopyCarPreferences(Car copyFrom)
	{
		float fuelPercentage = currentFuel / fuelCapacity;
		
		fuelConsumption = copyFrom.fuelConsumption;
		fuelCapacity = copyFrom.fuelCapacity;
		
		power = copyFrom.power;
		maxSpeed = copyFrom.maxSpeed;
		speedWhenSteering = copyFrom.speedWhenSteering;
		accelerateLerp = copyFrom.accelerateLerp;

		steerStrength = copyFrom.steerStrength;
		steerLerp = copyFrom.steerLerp;

		maxSlide = copyFrom.maxSlide;
		slidePower = copyFrom.slidePower;

		maxLeanAngle = copyFrom.maxLeanAngle;
		leanPower = copyFrom.leanPower;
		extraSteer = copyFrom.extraSteer;
		
		obstacleHitRecovery = copyFrom.obstacleHitRecovery;
		damageHitRecovery = copyFrom.damageHitRecovery;

		currentFuel = fuelCapacity * fuelPercentage;
	}
	#endregion

	/// <summary>
	/// Same fuel-fraction rule as CopyCarPreferences, but the values come from carOriginalSettings,
	/// so it is only meaningful after Start has saved them.
	/// </summary>
	protected void RestoreOriginalCarPreferences()
	{
		float fuelPercentage = currentFuel / fuelCapacity;
		
		fuelConsumption = carOriginalSettings.fuelConsumption;
		fuelCapacity = carOriginalSettings.fuelCapacity;
		
		power = carOriginalSettings.power;
		maxSpeed = carOriginalSettings.maxSpeed;
		speedWhenSteering = carOriginalSettings.speedWhenSteering;
		accelerateLerp = carOriginalSettings.accelerateLerp;

		steerStrength = carOriginalSettings.steerStrength;
		steerLerp = carOriginalSettings.steerLerp;

		maxSlide = carOriginalSettings.maxSlide;
		slidePower = carOriginalSettings.slidePower;

		maxLeanAngle = carOriginalSettings.maxLeanAngle;
		leanPower = carOriginalSettings.leanPower;
		extraSteer = carOriginalSettings.extraSteer;
		
		obstacleHitRecovery = carOriginalSettings.obstacleHitRecovery;
		damageHitRecovery = carOriginalSettings.damageHitRecovery;

		currentFuel = fuelCapacity * fuelPercentage;
	}

	/// <summary>
	/// Called once at the start of Start, before any power-up can overwrite the fields it records.
	/// </summary>
	protected void SaveOriginalSettings() {
		carOriginalSettings.fuelConsumption = fuelConsumption;
		carOriginalSettings.fuelCapacity = fuelCapacity;
		
		carOriginalSettings.power = power;
		carOriginalSettings.maxSpeed = maxSpeed;
		carOriginalSettings.speedWhenSteering = speedWhenSteering;
		carOriginalSettings.accelerateLerp = accelerateLerp;

		carOriginalSettings.steerStrength = steerStrength;
		carOriginalSettings.steerLerp = steerLerp;

		carOriginalSettings.maxSlide = maxSlide;
		carOriginalSettings.slidePower = slidePower;

		carOriginalSettings.maxLeanAngle = maxLeanAngle;
		carOriginalSettings.leanPower = leanPower;
		carOriginalSettings.extraSteer = extraSteer;
		
		carOriginalSettings.obstacleHitRecovery = obstacleHitRecovery;
		carOriginalSettings.damageHitRecovery = damageHitRecovery;
	}

	/// <summary>
	/// Saves the transform and the pre-power-up collider, brush, graphics scale and speed values
	/// that the Deactivate methods return to. Unity runs it before Start, so these values exist
	/// before SaveOriginalSettings.
	/// </summary>
	protected void Awake()
	{
		myTransform = transform;

		ConfigureMyColliders();

        originalBrushSize = brushSize;

        myGraphicsOriginalSize = myGraphicsParent.transform.localScale;
        brushPSOriginalSize = brushPS.startSize;

        maxSpeedOriginal = maxSpeed;
        speedWhenSteeringOriginal = speedWhenSteering;   
	}

	/* These colliders states are modified by powerUPS, but they're changed back in original state just with
	 * hard-coded values, as colliders are created, if the powerUp is enabled and we stop the game.
	 * Thus it's necessary to save original colliders (if they are enabled at the time) for loadings
	 */
	protected void ConfigureMyColliders() {
		// Also called on a loaded prefab during super switch, so that prefab's saved shapes are
		// filled in from its own colliders.
		this.myColliderOriginalCenter = this.myCollider.center;
		this.myColliderOriginalSize = this.myCollider.size;
		
		this.myFrontColliderOriginalCenter = this.myFrontCollider.center;
		this.myFrontColliderOriginalSize = this.myFrontCollider.size;
		
		this.myObjectColliderOriginalSize = this.myObjectCollider.size;
		this.myCollectableColliderOriginalSize = this.myCollectableCollider.size;
	}

	/// <summary>
	/// Order matters here: tuning is saved first, then audio and renderer caches are set up, the
	/// default graphics are bound, tank setup runs, and damageStep is derived.
	/// </summary>
	protected void Start() {
		SaveOriginalSettings();
		
		maskCamera = Singleton<GameController>.Instance.maskCamera;
		
		currentFuel = fuelCapacity;

		// Two separate looping sources, so the two slide clips can fade at different rates.
		turnSlideChannel1 = gameObject.AddComponent<AudioSource>();
		turnSlideChannel1.playOnAwake = false;
		turnSlideChannel2 = gameObject.AddComponent<AudioSource>();
		turnSlideChannel2.playOnAwake = false;
		
		turnSlideChannel1.clip = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.TurnSlideChannel1).audioClip;
		turnSlideChannel2.clip = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.TurnSlideChannel2).audioClip;

		turnSlideChannel1.loop = true;
		turnSlideChannel2.loop = true;

		myMaterial.EnableKeyword("SHADOWRT_ON");

		
		// Cache only child graphics of main (graphics) parent - there are many more mesh_renderers on higher levels
		// which won't be handled.
		myCachedRenderers = myGraphicsParent.GetComponentsInChildren<MeshRenderer>(true);
		copCachedRenderers = copGraphicsParent.GetComponentsInChildren<MeshRenderer>(true);
		// When there are no candidates, carsCachedRenderers stays null.
		if (carsGraphicsParent.Length > 0) {
			carsCachedRenderers = new MeshRenderer[carsGraphicsParent.Length][];
			for (int i = 0; i < carsGraphicsParent.Length; i++) {
				carsCachedRenderers[i] = carsGraphicsParent[i].carGraphics.GetComponentsInChildren<MeshRenderer>(true);
			}
		}
		
		// Activates the default graphics and binds the lean pivot and wheel transforms that Update
		// and UpdateWheels use.
		SwitchGraphicsTransforms(myGraphicsParent);
		
		if (isTank) {
			StartTank();
		}

		// With the default 50 hits this gives 0.02 health per hit; a tank has already set 100 in
		// StartTank.
		RecalculateDamageStep();
	}

	#region TankFunctions
	
	/// <summary>
	/// Doubles the hits needed (100 gives 0.01 per hit), finds targets and starts the fire loop.
	/// Super switch passes false because it looks for the turret in the candidate graphics instead.
	/// </summary>
	private void StartTank(bool findTransforms = true) {
		hitsToZeroHealth = 100;
		RecalculateDamageStep();
		routeController = FindObjectOfType<RouteController>();
		allPoliceCars = FindObjectsOfType<PathfindingCarFollow>();

		if (findTransforms) {
			FindTankNecessaryTransforms(myGraphicsParent.transform);
		}
		
		tankFireCoroutine = StartCoroutine(IE_FireProjectileUpdate());

		tankUpdate = true;
	}

	private void FindTankNecessaryTransforms(Transform t) {
		turretTransform = t.FindChild("Pivot").FindChild("TurretParent");
		turretFirePivot = turretTransform.FindChild("TurretFirePivot");
	}
	
	/// <summary>
	/// Fires every 2 seconds. A turn is skipped while paused or before the game starts, and for a
	/// real tank during super switch or cop time. The shot travels along the turret's forward, as
	/// far as the current target, or 30 units when there is none.
	/// </summary>
	private IEnumerator IE_FireProjectileUpdate() {
		var wait = new WaitForSeconds(2.0f);
		while (true) {
			yield return wait;
			
			if (GameController.isPaused || !GameController.IsGameStarted || (isTank && (superSwitchActive || copTimeActive))) continue;
			
			var projectile = (TankProjectile) Instantiate(projectilePrefab, turretFirePivot.position, turretTransform.rotation);
			projectile.maskCamera = maskCamera;
			
			float shotDistance = 30f;

			if (transformToLookAt != null) {
				shotDistance = Vector3.Distance(myTransform.position, transformToLookAt.position);
			}
			
			projectile.DestinationPos = turretTransform.position + turretTransform.forward * shotDistance;

			Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.TankShot);
		}
	}
	#endregion
	
	/// <summary>
	/// Health taken per damaging hit, e.g. 1 / 50 = 0.02.
	/// </summary>
	private void RecalculateDamageStep() {
		damageStep = 1f / hitsToZeroHealth;
	}

	/// <summary>
	/// Gets the rigidbody on each enable, before Start, and puts the center of mass at the
	/// transform origin.
	/// </summary>
	protected void OnEnable() {
		myRigidbody = GetComponent<Rigidbody>();
		myRigidbody.centerOfMass = Vector3.zero;
	}
	
	public void CacheAllCollectables() {
		allCollectables = GameObject.FindObjectsOfType<Collectable>();
	}
	
	#region GameLogic
	protected void Update() {
		UpdateSmoke();
		UpdateCashOMagnet();
		UpdateMicroMachine();
		InvisibilityUpdate();

		// While the contact window is open, each frame may request snapshots; higher numbers are
		// passed as priorities to RenderSnapshot.
		if (touchingActualTime > 0f) {
			touchingActualTime -= Time.deltaTime;

			// With a power-up active, any dynamic contact requests priority 5 on every frame of
			// the window; without one, only a new highest count requests priority 2.
			if (touchingDynamicObjects > 0 && IsAnyPowerupWorthSnapshotActive()) {
				StartCoroutine(SnapCoroutine(0f, 5));
			} else if (touchingDynamicObjects > touchingMaxDynamicObjects) {
				StartCoroutine(SnapCoroutine(0f, 2));
				touchingMaxDynamicObjects = touchingDynamicObjects;
			}

			// Car2CarCollision
			if (touchingCars > 0 && touchingDynamicObjects > 0 && IsAnyPowerupWorthSnapshotActive()) {
				StartCoroutine(SnapCoroutine(0.1f, 7));
			}
				
			// A new highest car count while a power-up is active.
			if (touchingMaxCars < touchingCars && IsAnyPowerupWorthSnapshotActive()) {
				touchingMaxCars = touchingCars;
				StartCoroutine(SnapCoroutine(0f, 8));
			}
			if (touchingMaxDynamicObjects < touchingDynamicObjects && IsAnyPowerupWorthSnapshotActive()) {
				StartCoroutine(SnapCoroutine(0.1f, 9));
				touchingMaxDynamicObjects = touchingDynamicObjects;
			}
			
			// Several cars and objects in contact while a car is in the air; clearing anyCarInAir
			// limits this to one request.
			if (touchingCars > 1 && touchingDynamicObjects > 1 && IsAnyPowerupWorthSnapshotActive() && anyCarInAir) {
				anyCarInAir = false;
				StartCoroutine(SnapCoroutine(0f, 10));
			}
				
			// Window closed: contact counts go back to zero.
			if (touchingActualTime <= 0f) {
				touchingActualTime = 0f;
				touchingCars = 0;
				touchingDynamicObjects = 0;
			}
		}

		// Sounds are updated even while inactive or paused, so pause can mute and fade them.
		UpdateEngineSound();
		SteerSounds(currentSteer);
		
		if (isActive && !GameController.isPaused)
		{
			UpdateFuel();
			// An empty tank has just stopped the car (zero speed caps): no driving with them this frame.
			if (!isActive) return;

			// Blends the speed caps by steer: maxSpeed 30, speedWhenSteering 20, steer 0.5 gives
			// 15 + 10 = 25.
			float speedCap = maxSpeed * (1f - Mathf.Abs(currentSteer)) + speedWhenSteering * Mathf.Abs(currentSteer);
			
			// The health factor ranges from 0.5 at zero health to 1 at full health.
			m_maxSpeed = speedCap * (health * 0.5f + 0.5f) * myRigidbody.mass;
			m_steerStrength = steerStrength;
			m_spring = spring;
			
			// Dividing by 0.03 scales the per-step values up; with speedCap 25, health 1 and
			// mass 1, m_maxSpeed becomes 25 / 0.03 ≈ 833.
			m_maxSpeed /= (0.02f * 1.5f);
			m_steerStrength /= (0.02f * 1.5f);
			m_spring /= (0.02f * 1.5f);

			// The squared-speed threshold 20 is about 4.47 units per second; cop time always turns
			// emission off.
			if (myRigidbody.velocity.sqrMagnitude > 20f && !particlesEnabled && !copTimeActive)
			{
				particlesEnabled = true;
				brushPS.enableEmission = true;
			}
			else if (myRigidbody.velocity.sqrMagnitude < 20f && particlesEnabled || copTimeActive)
			{
				particlesEnabled = false;
				brushPS.enableEmission = false;
			}

			if (particlesEnabled)
			{
				// The grid is painted only every third frame while emitting.
				if (gridUpdateFrame++ % 3 == 0)
				{
					maskCamera.UpdateGrid(GetBrushPosition(), brushSize);
				}
			}
			
			// Physics spin is cancelled so that yaw comes only from the Rotate call below.
			myRigidbody.angularVelocity = Vector3.zero;
			// Forward direction flattened onto the ground plane.
			var drivePull = new Vector3(myTransform.forward.x, 0f, myTransform.forward.z);
			currentAccelerate = Mathf.Lerp(currentAccelerate, targetAccelerate, accelerateLerp);
			currentSteer = targetSteer;

			// 0.5 at zero health and 1 at full health; it scales drive, force and the speed clamp.
			float healthTerm = 0.5f * (1f + health);
			
			if (currentAccelerate != 0f)
			{
				// force keeps the unrotated drive vector so drift can be added from it below.
				drivePull *= currentAccelerate * m_maxSpeed * healthTerm * Time.deltaTime;
				var force = drivePull;
				drivePull = Quaternion.Euler(0, steerStrength * currentSteer, 0) * drivePull;
				
				// Slide decreases while steering right or when releasing with a positive slide,
				// and increases otherwise.
				float slideSign = Time.deltaTime;

				if (targetSteer > 0) {
					slideSign = -Time.deltaTime;
				} else if (targetSteer == 0 && currentSlide > 0) {
					slideSign = -Time.deltaTime;
				}

				var lastFrameSign = Mathf.Sign(currentSlide);
				
				// With no steer the rate doubles: slidePower 0.15 at deltaTime 0.02 moves slide by
				// 0.003, or 0.006 with no steer, within ±maxSlide.
				currentSlide = Mathf.Clamp(	currentSlide + slideSign * slidePower * (currentSteer == 0 ? 2 : 1), -maxSlide, maxSlide);

				var currentFrameSign = Mathf.Sign(currentSlide);
				// On release, a slide that crosses zero snaps to zero instead of swinging the
				// other way.
				if (targetSteer == 0 && lastFrameSign != currentFrameSign) {
					currentSlide = 0f;
				}

				// Lean grows with the speed fraction, so a stopped car doesn't lean.
				var leanPowerTemp = leanPower * (myRigidbody.velocity.magnitude / speedCap);

				currentLean = Mathf.Lerp (currentLean, maxLeanAngle * leanPowerTemp * targetSteer, 0.2f);
				currentLean = Mathf.Clamp (currentLean, -maxLeanAngle, maxLeanAngle);
				
				if (currentSlide != 0f)
				{
					var slidePosPull = Quaternion.Euler(0, currentSlide, 0) * force;
					drivePull += slidePosPull;
				}
				
				// Yaw per frame without deltaTime, so the turn rate depends on frame rate.
				myTransform.Rotate(Vector3.up, steerStrength * currentSteer);

				if (!hitObstacle)
				{
					// The velocity takes the drive direction, its magnitude is limited to speedCap
					// times healthTerm, and a force is added along the same direction.
					myRigidbody.velocity = drivePull.normalized * Mathf.Clamp(myRigidbody.velocity.magnitude, 0f, speedCap * healthTerm);
					myRigidbody.AddForce(drivePull.normalized * (power * healthTerm));
					myLeanPivot.localRotation = Quaternion.Euler(0f, 0f, currentLean);
				}

				// Distance is counted only on frames with throttle, and whole meters are passed
				// on.
				meterIncrement += myRigidbody.velocity.magnitude * Time.deltaTime;
				if (meterIncrement > 1f) {
					var extraMeters = Mathf.FloorToInt(meterIncrement);
					meterIncrement -= extraMeters;
					Singleton<GameController>.Instance.MetersTravelled += extraMeters;
				}
			}
			
			// Can exceed 1 when the rigidbody moves faster than the cap.
			currentSpeed = myRigidbody.velocity.magnitude / speedCap;
			UpdateWheels();
		}

		if (tankUpdate) {
			TankTurretUpdate();
		}


	}

	/// <summary>
	/// Finds the local rotation that faces the target flat on the ground by calling LookAt and then
	/// undoing it, then turns at most 90 degrees per second toward it, or 75 degrees per second
	/// back to rest with no target.
	/// </summary>
	private void TankTurretUpdate() {
		Quaternion newRot = turretTransform.localRotation;

		if (transformToLookAt != null) {
			turretTransform.LookAt(new Vector3(transformToLookAt.position.x, turretTransform.position.y, transformToLookAt.position.z));
			Quaternion turretTransformLocalRotation = turretTransform.localRotation;
			turretTransform.localRotation = newRot;
			newRot = Quaternion.RotateTowards(newRot, turretTransformLocalRotation, 90 * Time.deltaTime);
		} else {
			newRot = Quaternion.RotateTowards(newRot, Quaternion.identity, 75 * Time.deltaTime);
		}

		turretTransform.localRotation = newRot;

		// Picks the police car within 20 units with the highest vehicleType that isn't frozen;
		// among equal types the first in the array is kept.
		PathfindingCarFollow targetPoliceCar = null;
		
		for (int i = 0; i < allPoliceCars.Length; i++) {
			if (allPoliceCars[i] != null) {
				if (Vector3.Distance(myTransform.position, allPoliceCars[i].MyTransform.position) < 20) {
					if (targetPoliceCar == null || allPoliceCars[i].vehicleType > targetPoliceCar.vehicleType)
					{
						if (allPoliceCars[i].IsFrozen == false) { 
							targetPoliceCar = allPoliceCars[i];
						}
					}
				}
			}
		}

		// The target chosen here is used for aiming on the next frame, since the turret has
		// already turned this frame.
		if (targetPoliceCar != null) {
			transformToLookAt = targetPoliceCar.MyTransform;
		} else {
			transformToLookAt = null;
		}
		
		// Traffic is a fallback: the last spawned car within 25 units with ParticlesFriendly false
		// wins.
		if (routeController != null && transformToLookAt == null) {
			var allCars = routeController.GetSpawnedCars();
			for (int i = 0; i < allCars.Count; i++) {
				if (allCars[i] != null 
				    && Vector3.Distance(myTransform.position, allCars[i].MyTransform.position) < 25
				    && allCars[i].ParticlesFriendly == false
				    ) {
					transformToLookAt = allCars[i].MyTransform;
				}			
			}
		}
		
		
		
		
	}

	/// <summary>
	/// Spins the wheels by currentSpeed × Rad2Deg degrees per frame (about 57.3 at currentSpeed 1).
	/// The front pivots are reset before rotating, so their steer angle is absolute.
	/// </summary>
	private void UpdateWheels()
	{
		if (wheelsRear == null) {
			return;
		}
		
		float rotSpeed = currentSpeed * Mathf.Rad2Deg;
		wheelsRear.Rotate(rotSpeed, 0, 0, Space.Self);
		wheelFL.Rotate(rotSpeed, 0, 0);
		wheelFR.Rotate(rotSpeed, 0, 0);

		float steer = steerStrength * currentSteer * extraSteer;
		wheelFLPivot.localRotation = Quaternion.identity;
		wheelFLPivot.Rotate(0, steer, 0, Space.Self);
		wheelFRPivot.localRotation = Quaternion.identity;
		wheelFRPivot.Rotate(0, steer, 0, Space.Self);
	}

	/// <summary>
	/// Activates the given graphics and binds its children. It doesn't hide the previous graphics,
	/// so callers do that.
	/// </summary>
	protected void SwitchGraphicsTransforms(GameObject graphicsParentGO) {
		graphicsParentGO.SetActive(true);
		Transform graphicsT = graphicsParentGO.transform;
		
		myLeanPivot = graphicsT.FindChild("Pivot");
		wheelFLPivot = graphicsT.FindChild("WheelFLPivot");
		wheelFRPivot = graphicsT.FindChild("WheelFRPivot");
		wheelsRear = graphicsT.FindChild("WheelsRear");
		wheelFL = wheelFLPivot.FindChild("WheelFL");
		wheelFR = wheelFRPivot.FindChild("WheelFR");
	}

	/// <summary>
	/// Steer within ±0.05 counts as straight. Pause pauses both channels; otherwise straight or
	/// slowing fades them out at 0.3 and 0.5 per second.
	/// </summary>
	private void SteerSounds(float steer) {
		if (steer > -0.05f && steer < 0.05f || GameController.isPaused || slowingDown)
		{
			if (GameController.isPaused) {
				turnSlideChannel1.Pause();
				turnSlideChannel2.Pause();
			} else {
				turnSlideChannel1.volume -= Time.deltaTime * 0.3f;
				turnSlideChannel2.volume -= Time.deltaTime * 0.5f;
			}
		}
		else
		{
			// Newly started channels begin silent and then ramp up at 0.04 and 0.2 per second to
			// the volumes set in MusicManager.
			if (!turnSlideChannel1.isPlaying) {
				turnSlideChannel1.Play();
				turnSlideChannel1.volume = 0;
			}
			if (!turnSlideChannel2.isPlaying) {
				turnSlideChannel2.Play();
				turnSlideChannel2.volume = 0;
			}
			
			var turnSlideVolume1 = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.TurnSlideChannel1).volume;
			if (turnSlideChannel1.volume <= turnSlideVolume1)
			{
				turnSlideChannel1.volume += Time.deltaTime * 0.04f;

				if (turnSlideChannel1.volume > turnSlideVolume1) {
					turnSlideChannel1.volume = turnSlideVolume1;
				}
			}
			var turnSlideVolume2 = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.TurnSlideChannel2).volume;
			if (turnSlideChannel2.volume <= turnSlideVolume2)
			{
				turnSlideChannel2.volume += Time.deltaTime * 0.2f;

				if (turnSlideChannel2.volume > turnSlideVolume2) {
					turnSlideChannel2.volume = turnSlideVolume2;
				}
			}
		}
	}
	
	/// <summary>
	/// Creates the audio source on first use, unmutes it, and for every state other than None loads
	/// that state's clip and volume at pitch 1 before playing.
	/// </summary>
	public void SetEngineState(EngineStateType state) {
		if (engineAudioSource == null) {
			engineAudioSource = gameObject.AddComponent<AudioSource>();
			engineAudioSource.playOnAwake = false;
		}

		engineAudioSource.mute = false;
		if (state == EngineStateType.None) {
			engineAudioSource.Stop();
		}
		else if (state == EngineStateType.Starts) {
			engineAudioSource.clip = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CarEngineStart).audioClip;
			engineAudioSource.loop = false;
			engineAudioSource.volume = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CarEngineStart).volume;
			engineAudioSource.pitch = 1f;
			engineAudioSource.Play();
		}
		else if (state == EngineStateType.Idle) {
			engineAudioSource.clip = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CarEngineIdle).audioClip;
			engineAudioSource.loop = true;
			engineAudioSource.volume = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CarEngineIdle).volume;
			engineAudioSource.pitch = 1f;
			engineAudioSource.Play();
		}
		else if (state == EngineStateType.Damaged) {
			engineAudioSource.clip = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CarEngineDamagedLoop).audioClip;
			engineAudioSource.loop = true;
			engineAudioSource.volume = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CarEngineDamagedLoop).volume;
			engineAudioSource.pitch = 1f;
			engineAudioSource.Play();
		}

		engineState = state;
	}

	/// <summary>
	/// Mute follows pause; pitch rises with speed; a damaged engine adds random extra sounds.
	/// </summary>
	private void UpdateEngineSound() {
		engineAudioSource.mute = GameController.isPaused;

		if (engineState == EngineStateType.Starts && !engineAudioSource.isPlaying) {
			SetEngineState(EngineStateType.Idle);
		} else if (engineState == EngineStateType.Idle && health <= 0f) {
			SetEngineState(EngineStateType.Damaged);
		}

		if (engineState == EngineStateType.Idle || engineState == EngineStateType.Damaged) {
			engineAudioSource.pitch = 1f + currentSpeed;
		}

		if (!GameController.isPaused && engineState == EngineStateType.Damaged) {
			engineExtraSoundTime += Time.deltaTime;

			if (engineExtraSoundTime >= playEngineExtraSoundAtTime) {
				// Range with int arguments excludes the top value, so this picks 0 or 1.
				if (Random.Range(0, 2) == 0) {
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.CarEngineDamagedEXH);
				} else {
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.CarEngineDamagedGLG);
				}
				
				engineExtraSoundTime = 0f;
				playEngineExtraSoundAtTime = Random.Range(0.5f, 2f);
			}
		}
	}

	/// <summary>
	/// Adds pending refuel before burning: targetFuel 20 adds 2, then 1.8, and so on. While the
	/// tank is empty, OutOfFuel is called on every call.
	/// </summary>
	private void UpdateFuel()
	{
		if (targetFuel > 0f)
		{
			float step = targetFuel * 0.1f;
			currentFuel += step;
			targetFuel -= step;
		}
		
		if (currentFuel > 0f) {
			currentFuel = Mathf.Clamp(currentFuel - Time.deltaTime * fuelConsumption, 0f, fuelCapacity);
		}

		if (Singleton<GameController>.Instance.GuiGame) {
			Singleton<GameController>.Instance.GuiGame.SetFuel(currentFuel / fuelCapacity);
		}

		if (currentFuel <= 0f) {
			Singleton<GameController>.Instance.OutOfFuel();
		}
	}

	/// <summary>
	/// Alpha goes from 0.3 at health 0.5 to 1 at health 0. For any health at or below 0.5 the clamp
	/// gives 1, so the size stays at startMinMaxSize.x.
	/// </summary>
	private void UpdateSmoke() {
		if (health <= 0.5f) {
			if (!smokeParticles.enableEmission) {
				smokeParticles.enableEmission = true;
				smokeParticles.Play();
			}
			var color = smokeParticles.startColor;
			color.a = 0.3f + 0.7f * (health - 0.5f) / -0.5f;
			smokeParticles.startColor = color;
			smokeParticles.startSize = startMinMaxSize.x * Mathf.Clamp01(0.5f + (1f - health));
		} else if (smokeParticles.enableEmission) {
			smokeParticles.enableEmission = false;
			smokeParticles.Stop();
		}
	}
	#endregion

	#region PublicFunctionality
	/// <summary>
	/// Only the target is stored; the next driving frame applies it.
	/// </summary>
	public void Steer(float input) {
		targetSteer = input;
	}

	public void Accelerate(float input) {
		targetAccelerate = input;
	}

	/// <summary>
	/// When the out-of-gas screen is showing, driving resumes: full throttle, original speeds,
	/// traffic and AI agents running again. Pending fuel is clamped so current plus pending stays
	/// within capacity: capacity 100, current 70, adding 50 keeps 30 pending.
	/// </summary>
	public void AddFuel(float value) {
		if (Singleton<GameController>.Instance.GuiGame.outOfGasObject.activeSelf) {
			Singleton<GameController>.Instance.GuiGame.outOfGasObject.SetActive(false);
			Accelerate(1f);
			maxSpeed = maxSpeedOriginal;
			speedWhenSteering = speedWhenSteeringOriginal;
			
			RouteController rc = FindObjectOfType<RouteController>();
			if (rc != null) {
				rc.RunAllTraffic();
			}
			
			PathfindingCarFollow[] allCars = FindObjectsOfType<PathfindingCarFollow>();
			for (int i = 0; allCars != null && i < allCars.Length; i++) {
				allCars[i].nmAgent.speed = allCars[i].nmAgentOrigSpeed;
			}
			
			PathfindingRandomRoam[] allRoaming = FindObjectsOfType<PathfindingRandomRoam>();
			for (int i = 0; allRoaming != null && i < allRoaming.Length; i++) {
				allRoaming[i].nmAgent.speed = allRoaming[i].nmAgentOrigSpeed;
			}
		}
		
		targetFuel = Mathf.Clamp(targetFuel + value, 0f, fuelCapacity - currentFuel);
		isActive = true;
	}

	public Vector3 GetBrushPosition()
	{
		return myTransform.position + myTransform.forward * brushOffset.z + myTransform.right * brushOffset.x + myTransform.up * brushOffset.y;
	}
	#endregion

	public bool ParticlesEnabled
	{
		get { return particlesEnabled; }
	}

	public float CurrentFuel
	{
		get { return currentFuel; }
	}

	private float damageStep;

	#region OnGameLogic

	/// <summary>
	/// Clamps at 1 and always sets the engine to Idle; if health is still 0, UpdateEngineSound
	/// switches it to Damaged again.
	/// </summary>
	public void AddHealth(float healthToAdd) {
		health += healthToAdd;
		if (health > 1f) {
			health = 1f;
		}

		if (Singleton<GameController>.Instance.GuiGame) {
			Singleton<GameController>.Instance.GuiGame.SetHealth(health);
		}

		SetEngineState(Car.EngineStateType.Idle);
	}
	
	/// <summary>
	/// No damage during turbo invincibility.
	/// </summary>
	public void AddDamage() {
		if (!isInvincible) {
			health -= damageStep;

			if (health < 0f) {
				health = 0f;
			}

			if (Singleton<GameController>.Instance.GuiGame) {
				Singleton<GameController>.Instance.GuiGame.SetHealth(health);
			}
		}
	}
	
	/// <summary>
	/// Asks the GUI for a snapshot at the given priority, after an optional delay.
	/// </summary>
	private IEnumerator SnapCoroutine(float waitTime, int priority = 0) {
		if (waitTime > 0f) {
			yield return new WaitForSeconds(waitTime);
		}

		Singleton<GameController>.Instance.GuiGame.RenderSnapshot(priority);
		yield return null;	
	}

	
	/// <summary>
	/// Tags are matched by substring. Non-Rigid obstacles deal damage once per damageHitRecovery
	/// window; Rigid obstacles only count as dynamic contacts.
	/// </summary>
	protected void OnCollisionEnter (Collision collision)
	{
		if (collision.transform.tag.Contains("Obstacle"))
		{
			if (!hitDamage && !collision.transform.tag.Contains("Rigid"))
			{
				AddDamage();
				StartCoroutine(DamageHitTimeout());
				hitDamage = true;
				if (!GameController.isPaused) {
					// Picks one of four consecutive SoundType values starting at HitObstacle1.
					int soundNum = (int)MusicManager.SoundType.HitObstacle1 + Random.Range(0, 4);
					Singleton<MusicManager>.Instance.PlayOneShotSound((MusicManager.SoundType) soundNum);
				}
				// Each contact on the front collider pushes the camera forward by the car's speed.
				for (int i = 0 ; i < collision.contacts.Length; i++) {
					if (collision.contacts[i].thisCollider.name.Equals("FrontCollider") && !collision.transform.tag.Contains("Rigid"))
					{
						carCamera.SetHitOffset(myTransform.forward * myRigidbody.velocity.magnitude);
					}
				}
			} else if (collision.transform.tag.Contains("Rigid")) {
				AddTouchingObject(false);
			}
		}
		else if (collision.transform.CompareTag("Enemy") || collision.transform.CompareTag("Civil"))
		{
			// Car hits aren't limited by hitDamage, so each collision entry deals damage.
			AddDamage();
			
			if (!GameController.isPaused) {
				
				if (collision.transform.CompareTag("Enemy")) {
					// 0 plays the police hit sound, 1 to 4 play the obstacle sounds.
					int soundNum = UnityEngine.Random.Range(0, 5);
					if (soundNum == 0) {
						Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.HitPolice);
					} else {
						// For soundNum 1 to 4 this maps onto the same four sounds from HitObstacle1 used for
						// obstacle hits.
						Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.HitObstacle1 + (soundNum - 1));
					}
				}
				else if (collision.transform.CompareTag("Civil"))
				{
					Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.HitCivil);
				}
			}
			
			PathfindingCarFollow enemyCar = collision.transform.GetComponent<PathfindingCarFollow>();
			if (enemyCar != null) {
				Vector3 enemyVelocity = collision.transform.GetComponent<PathfindingCarFollow>().GetVelocity();
				// Difference of speed magnitudes, not of velocity vectors.
				float relativeSpeed = Mathf.Abs(enemyVelocity.magnitude - myRigidbody.velocity.magnitude);
				// 0.5 since we have (max) 5 police cars at ones and 20 m/s * 5 > 120km/h :)
				carCamera.StartCameraShake(relativeSpeed / maxSpeed * 0.5f);
			} else {
				carCamera.StartCameraShake(1f);
			}
			
			
			// Priority 4 with a power-up active, otherwise 1.
			if (IsAnyPowerupWorthSnapshotActive()) {
				StartCoroutine(SnapCoroutine(0f, 4));
			} else {
				StartCoroutine(SnapCoroutine(0f, 1));
			}

			AddTouchingObject(true);
		}
	}

	/// <summary>
	/// Each contact extends the window to touchingReduceTime.
	/// </summary>
	private void AddTouchingObject(bool isCar) {
		if (isCar) {
			touchingCars++;
		} else {
			touchingDynamicObjects++;
		}
		
		touchingActualTime = touchingReduceTime;
	}
	
	public bool IsAnyPowerupWorthSnapshotActive() {
		return brushUpActive || micromachineActive || turboActive || copTimeActive;
	}
	
	private IEnumerator ObstacleHitTimeout ()
	{
		yield return new WaitForSeconds(obstacleHitRecovery);
		hitObstacle = false;
	}

	private IEnumerator DamageHitTimeout ()
	{
		yield return new WaitForSeconds(damageHitRecovery);
		hitDamage = false;
	}

	/// <summary>
	/// Saves and zeroes velocities; a second call before Activate would save zeros over them.
	/// </summary>
	public void Deactivate()
	{
		isActive = false;
		brushPS.Pause();
		
		storedVelocities[0] = myRigidbody.velocity;
		storedVelocities[1] = myRigidbody.angularVelocity;
		myRigidbody.velocity = Vector3.zero;
		myRigidbody.angularVelocity = Vector3.zero;
	}

	public void Activate()
	{
		isActive = true;
		brushPS.Play();
		myRigidbody.velocity = storedVelocities[0];
		myRigidbody.angularVelocity = storedVelocities[1];
	}

	public CarCamera CarCamera {
		set { carCamera = value; }
		get { return carCamera; }
	}
	#endregion
	
	#region PowerUpMagnet
	public void EnableCashOMagnet()
	{
		cashOMagnetEnabled = true;
		magnetParticles.enableEmission = true;
	}

	public void DisableCashOMagnet()
	{
		cashOMagnetEnabled = false;
		magnetParticles.enableEmission = false;
		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
	}

	/// <summary>
	/// Pulls collectables within 15 + 3 × bonus units toward the car, covering 8 × deltaTime of the
	/// distance per frame.
	/// </summary>
	private void UpdateCashOMagnet()
	{
		if (cashOMagnetEnabled)
		{
			for (int i = 0; i < allCollectables.Length; i++) {
				if (allCollectables[i] != null) {
					float distanceBonus = 3 * Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.magnetSizeBonus);
					if (Vector3.Distance(myTransform.position, allCollectables[i].myTransform.position) < 15+distanceBonus)	{
						allCollectables[i].myTransform.position = Vector3.Lerp(allCollectables[i].myTransform.position, myTransform.position, Time.deltaTime * 8);	
					}
				}
			}	
		}	
	}
	#endregion

	#region PowerUpCopTime
	/// <summary>
	/// Uses fixed collider shapes and takes tuning from a prefab loaded from Resources; the tag
	/// change marks the object collider for cop time.
	/// </summary>
	public void ActivateCopTime()
	{
		copTimeActive = true;

		myCollider.center = new Vector3(0, 0.6f, 0.1f);
		myCollider.size = new Vector3(1.48f, 1.1f, 3.49f);
		myFrontCollider.center = new Vector3(0, 0.5f, 1.65f);
		myFrontCollider.size = new Vector3(1.42f, 1, 0.6f);
		
		Car copCar = (Car) Resources.Load("Car_09_Celerator", typeof(Car));
		CopyCarPreferences(copCar);

		myGraphicsParent.SetActive(false);
		
		SwitchGraphicsTransforms(copGraphicsParent);

		myObjectCollider.tag = "ObjectColliderCopTime";
	}

	/// <summary>
	/// Restores tuning and the saved collider shapes, hides the cop graphics and binds the default
	/// ones again.
	/// </summary>
	public void DeactivateCopTime()
	{
		copTimeActive = false;
		
		RestoreOriginalCarPreferences();

		myCollider.center = myColliderOriginalCenter;
		myCollider.size = myColliderOriginalSize;
		myFrontCollider.center = myFrontColliderOriginalCenter;
		myFrontCollider.size = myFrontColliderOriginalSize;
		
		copGraphicsParent.SetActive(false);

		SwitchGraphicsTransforms(myGraphicsParent);
		
		myObjectCollider.tag = "ObjectCollider";

		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
	}
	#endregion

	#region PowerUpMicromachine
	/// <summary>
	/// Colliders shrink to 0.5 + bonus of their current size, and speeds rise by 1.2 over their
	/// current values.
	/// </summary>
	public void ActivateMicromachine()
	{
		micromachineActive = true;
		var micromachineBonus = Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.micromachineSizeBonus);

		myGraphicsParent.GetComponent<ScaleObject>().Scale(myGraphicsParent.transform.localScale, myGraphicsParent.transform.localScale * (-0.5f - micromachineBonus), false);

		myCollider.size *= (0.5f + micromachineBonus);
		myCollectableCollider.size *= (0.5f + micromachineBonus);
		
		maxSpeed *= 1.2f;
		speedWhenSteering *= 1.2f;
	}

	/// <summary>
	/// Speeds return to the Awake values, which also drops any other speed multiplier applied
	/// meanwhile.
	/// </summary>
	public void DeactivateMicromachine()
	{
		micromachineActive = false;
		var micromachineBonus = Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.micromachineSizeBonus);
		
		myCollider.size = myColliderOriginalSize;
		myCollectableCollider.size = myCollectableColliderOriginalSize;
		myGraphicsParent.GetComponent<ScaleObject>().Scale(myGraphicsParent.transform.localScale, Vector3.one * (0.5f + micromachineBonus), false);

		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
		
		maxSpeed = maxSpeedOriginal;
		speedWhenSteering = speedWhenSteeringOriginal;
	}

	private void UpdateMicroMachine()
	{
	}
	#endregion

	#region PowerUpBrushUp
	/// <summary>
	/// Widens the colliders on x and z by 1.5 + bonus and the brush by 2 + bonus: with bonus 0, a
	/// 5×5 brush becomes 10×10.
	/// </summary>
	public void ActivateBrushUp()
	{
		brushUpActive = true;

		var brushUpBonus = Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.brushUPSizeBonus);
		
		myGraphicsParent.GetComponent<ScaleObject>().Scale(myGraphicsParent.transform.localScale, myGraphicsParent.transform.localScale * (0.5f + brushUpBonus), false);
		myCollider.size = new Vector3(myCollider.size.x * (1.5f + brushUpBonus), myCollider.size.y, myCollider.size.z * (1.5f + brushUpBonus));
		myCollectableCollider.size = new Vector3(myCollectableCollider.size.x * (1.5f + brushUpBonus), myCollectableCollider.size.y, myCollectableCollider.size.z * (1.5f + brushUpBonus));
		
		brushSize *= (2f + brushUpBonus);
		brushPS.startSize *= (2f + brushUpBonus);
		brushUpParticles.enableEmission = true;

		myObjectCollider.size *= (1.5f + brushUpBonus);

		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPBrushUP);
	}

	/// <summary>
	/// Everything goes back to the saved originals rather than dividing out the multipliers.
	/// </summary>
	public void DeactivateBrushUp()
	{
		brushUpActive = false;
		
		myGraphicsParent.GetComponent<ScaleObject>().Scale(Vector3.one, myGraphicsOriginalSize * 0.5f, true);
		
		myCollider.size = myColliderOriginalSize;
		myCollectableCollider.size = myCollectableColliderOriginalSize;
		brushPS.startSize = brushPSOriginalSize;
		brushSize = originalBrushSize;
		brushUpParticles.enableEmission = false;

		myObjectCollider.size = myObjectColliderOriginalSize;
		
		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
	}
	#endregion

	#region PowerUpInvisibility
	/// <summary>
	/// Moves the car and its front collider to layer 14; deactivation puts both back on layer 0.
	/// </summary>
	public void ActivateInvisibility()
	{
		isInvisible = true;
		
		invisibilityParticles.Play();
		myGraphicsParent.GetComponent<ScaleObject>().Scale(true);
		
		gameObject.layer = 14;
		myFrontCollider.gameObject.layer = 14;
		
		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPInvisibility);
	}

	public void DeactivateInvisibility()
	{
		isInvisible = false;
		
		myGraphicsParent.GetComponent<ScaleObject>().Scale(false);
		
		gameObject.layer = 0;
		myFrontCollider.gameObject.layer = 0;

		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
	}

	private void InvisibilityUpdate() {
	}
	#endregion

	#region PowerUpTurbo

	/// <summary>
	/// Speeds ×1.5 over their current values, and damage is blocked until deactivation.
	/// </summary>
	public void ActivateTurbo()
	{
		turboActive = true;
		
		maxSpeed *= 1.5f;
		speedWhenSteering *= 1.5f;
		
		isInvincible = true;
		
		for (int i = 0; i < turboParticles.Length; i++) {
			turboParticles[i].enableEmission = true;
		}
		
		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPTurbo);
	}

	public void DeactivateTurbo()
	{
		turboActive = false;
		
		maxSpeed = maxSpeedOriginal;
		speedWhenSteering = speedWhenSteeringOriginal;
		
		isInvincible = false;
		
		for (int i = 0; i < turboParticles.Length; i++) {
			turboParticles[i].enableEmission = false;
		}

		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
	}
	#endregion

	#region PowerUpSuperSwitch
	/// <summary>
	/// Draws two random indices and uses the second when the first matches this car's own name or
	/// the second is a Titan. Setting the seed from seconds since startup changes Unity's shared
	/// generator for every later Random call.
	/// </summary>
	public void ActivateSuperSwitch() {

		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.BuyCar);
		
		Car randomCar = null;
		int carResourceCount = carsGraphicsParent.Length;
		UnityEngine.Random.seed = (int) Time.realtimeSinceStartup;
		int randomIndex = UnityEngine.Random.Range(0, carResourceCount);
		int anotherRandomIndex = UnityEngine.Random.Range(0, carResourceCount);
		
		// If randomIndex has found same carType as we selected at the beginning, try another case.
		if (carResourceCount > 0
			&& (myTransform.name.Contains(carsGraphicsParent[randomIndex].carResourceName)
			|| carsGraphicsParent[anotherRandomIndex].carResourceName.Contains("Titan"))) {
			randomIndex = anotherRandomIndex;
		}
		
		if (carResourceCount > 0) {
			randomCar = (Car) Resources.Load(carsGraphicsParent[randomIndex].carResourceName, typeof(Car));
		}
		
		// When no candidates exist or loading fails, only superSwitchActive changes.
		if (randomCar != null)
		{
			// Copy all preferences and then switch graphics- switch them always after preferences being copied
			CopyCarPreferences(randomCar);
			
			myGraphicsParent.SetActive(false);
			
			SwitchGraphicsTransforms(carsGraphicsParent[randomIndex].carGraphics);
            
            // For safety reasons: 
            // 1) Re-set original colliders in our car (it doesn't have to be neccessary)
            // 2) get correct info about car's proper colliders by getting colliders from car's generator
			randomCar.ConfigureMyColliders();
			// Configure - Copy all values - so it's not equal to randomCar but they are similar - now.
			
			myCollectableCollider.size = randomCar.myCollectableCollider.size;
			
			// The prefab's collider shapes are copied onto this car's colliders.
			myCollider.center = randomCar.myCollider.center;
			myCollider.size = randomCar.myCollider.size;
			
			myObjectCollider.size = randomCar.myObjectCollider.size;
			
			myFrontCollider.center = randomCar.myFrontCollider.center;
			myFrontCollider.size = randomCar.myFrontCollider.size;

			// A Titan pick turns a car that is no tank into a firing tank (a tank keeps its own
			// fire loop); DeactivateSuperSwitch stops it.
			if (!isTank && carsGraphicsParent[randomIndex].carResourceName.Contains("Titan")) {
				tankUpdate = true;
				StartTank(false);
				FindTankNecessaryTransforms(carsGraphicsParent[randomIndex].carGraphics.transform);
			}
		}

		// Set even when no prefab was loaded; the tank fire loop reads it.
		superSwitchActive = true;
	}

	/// <summary>
	/// Restores tuning, hides all candidate graphics, binds the default graphics and saved collider
	/// shapes, and stops the fire loop when it came from a Titan pick.
	/// </summary>
	public void DeactivateSuperSwitch()
	{
		RestoreOriginalCarPreferences();
		
		for (int i = 0; i < carsGraphicsParent.Length; i++) {
			carsGraphicsParent[i].carGraphics.SetActive(false);
		}
		
		SwitchGraphicsTransforms(myGraphicsParent);

		Singleton<MusicManager>.Instance.PlayPowerUPSound(MusicManager.SoundType.PUPEnd);
		
		myCollectableCollider.size = myCollectableColliderOriginalSize;
		
		myCollider.center = myColliderOriginalCenter;
		myCollider.size = myColliderOriginalSize;
		myObjectCollider.size = myObjectColliderOriginalSize;
		myFrontCollider.center = myFrontColliderOriginalCenter;
		myFrontCollider.size = myFrontColliderOriginalSize;

		// A real tank keeps its fire loop and its 100-hit damage step.
		if (!isTank && tankUpdate) {
			StopCoroutine(tankFireCoroutine);
			hitsToZeroHealth = 50;
			RecalculateDamageStep();
			tankUpdate = false;
		}

		superSwitchActive = false;
	}
	#endregion
}
