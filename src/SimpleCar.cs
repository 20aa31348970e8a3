using UnityEngine;

/// <summary>
/// Base of the traffic cars: transforms, wheels, lean, particles, and once the car is made friendly (the player caught
/// it) the paint it leaves on the level.
/// </summary>
public class SimpleCar : MonoBehaviour
{
	public float carSpeed = 8f;
	public float maxLeanAngle = 10f;
	public GameObject myGraphicsParent;
	[Tooltip("Run while the car drives (exhaust...)")]
	public ParticleSystem[] driveParticles = new ParticleSystem[0];
	[Tooltip("Paint particles, run once the car is friendly")]
	public ParticleSystem friendlyParticles;
	public Vector2 brushSize = new Vector2(3f, 3f);

	protected Transform myTransform;
	protected MeshRenderer[] myCachedRenderers;
	protected Transform myLeanPivot;
	protected Transform wheelFL;
	protected Transform wheelFR;
	protected Transform wheelFLPivot;
	protected Transform wheelFRPivot;
	protected Transform wheelsRear;
	protected bool particlesFriendly;

	private bool particlesRunning;
	private bool particlesPaused;
	private int gridUpdateFrame;

	public Transform MyTransform {
		get { return myTransform; }
	}

	public bool ParticlesFriendly {
		get { return particlesFriendly; }
	}

	protected void BaseAwake()
	{
		myTransform = transform;
		if (friendlyParticles) {
			friendlyParticles.enableEmission = false;
		}
	}

	/// <summary>
	/// Running particles hold still while the game is paused.
	/// </summary>
	protected void BaseUpdate()
	{
		bool pause = GameController.isPaused && particlesRunning;
		if (pause == particlesPaused) {
			return;
		}
		particlesPaused = pause;
		for (int i = 0; i < driveParticles.Length; i++) {
			if (pause) driveParticles[i].Pause(); else driveParticles[i].Play();
		}
		if (friendlyParticles && particlesFriendly) {
			if (pause) friendlyParticles.Pause(); else friendlyParticles.Play();
		}
	}

	/// <summary>
	/// A friendly car paints where it drives, every third frame as the player's car does.
	/// </summary>
	protected void BaseUpdateGrid()
	{
		if (!particlesFriendly || ++gridUpdateFrame < 3) {
			return;
		}
		gridUpdateFrame = 0;
		Singleton<GameController>.Instance.maskCamera.UpdateGrid(myTransform.position, brushSize);
	}

	public void SetParticlesFriendly()
	{
		particlesFriendly = true;
		if (friendlyParticles) {
			friendlyParticles.enableEmission = true;
			friendlyParticles.Play();
		}
	}

	public void StartParticles()
	{
		particlesRunning = true;
		for (int i = 0; i < driveParticles.Length; i++) {
			driveParticles[i].enableEmission = true;
			driveParticles[i].Play();
		}
	}

	public void StopParticles()
	{
		particlesRunning = false;
		particlesPaused = false;
		for (int i = 0; i < driveParticles.Length; i++) {
			driveParticles[i].Stop();
		}
		if (friendlyParticles) {
			friendlyParticles.enableEmission = false;
			friendlyParticles.Stop();
		}
	}

	/// <summary>
	/// The car leaves the road; a pooled car comes back grey and unfriendly.
	/// </summary>
	public virtual void RemoveCar()
	{
		StopParticles();
		particlesFriendly = false;
		for (int i = 0; myCachedRenderers != null && i < myCachedRenderers.Length; i++) {
			myCachedRenderers[i].material.SetFloat("_Lerp", 1f);
		}
	}
}
