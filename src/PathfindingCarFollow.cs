using UnityEngine;

/// <summary>
/// A police car: its NavMeshAgent chases the player from the first tap on, at its speed slowed by the slowCops
/// achievement. It holds still while the game is paused or CopFreezer has frozen it, and loses an invisible player.
/// </summary>
public class PathfindingCarFollow : MonoBehaviour
{
	public NavMeshAgent nmAgent;
	[HideInInspector]
	public float nmAgentOrigSpeed;
	[Tooltip("Higher types are the tank's preferred targets")]
	public int vehicleType;

	private Transform myTransform;
	private bool isFrozen;

	public Transform MyTransform {
		get { return myTransform; }
	}

	public bool IsFrozen {
		get { return isFrozen; }
	}

	void Awake()
	{
		myTransform = transform;
		if (nmAgent == null) {
			nmAgent = GetComponent<NavMeshAgent>();
		}
		nmAgentOrigSpeed = nmAgent.speed * (1f - Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.slowCops));
		nmAgent.speed = nmAgentOrigSpeed;
	}

	void Update()
	{
		nmAgent.enabled = GameController.IsGameStarted && !GameController.isPaused && !isFrozen;
		Car player = Singleton<GameController>.Instance.CarScript;
		if (nmAgent.enabled && player != null && !player.isInvisible) {
			nmAgent.destination = player.MyTransform.position;
		}
	}

	/// <summary>
	/// CopFreezer (PowerUpManager) freezes and frees the police.
	/// </summary>
	public void Freeze(bool frozen)
	{
		isFrozen = frozen;
	}

	public Vector3 GetVelocity()
	{
		return nmAgent.enabled ? nmAgent.velocity : Vector3.zero;
	}
}
