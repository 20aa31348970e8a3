using UnityEngine;

/// <summary>
/// A police car: from the first tap on, its NavMeshAgent chases the player while the car's object collider (tag
/// "ObjectCollider", which CopTime changes) is within its radar range, at its speed slowed by the slowCops achievement;
/// the policeTrigger achievement shortens the range. It holds still while the game is paused or CopFreezer has frozen it,
/// and loses an invisible player.
/// </summary>
public class PathfindingCarFollow : MonoBehaviour
{
	public NavMeshAgent nmAgent;
	[HideInInspector]
	public float nmAgentOrigSpeed;
	[Tooltip("Higher types are the tank's preferred targets")]
	public int vehicleType;
	public float radarRange;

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
		radarRange *= 1f - Singleton<AchievementsPreferences>.Instance.GetAchievementValue(AchievementType.policeTrigger);
	}

	void Update()
	{
		nmAgent.enabled = GameController.IsGameStarted && !GameController.isPaused && !isFrozen;
		Car player = Singleton<GameController>.Instance.CarScript;
		GameObject objectCollider = GameObject.FindWithTag("ObjectCollider");
		if (nmAgent.enabled && player != null && !player.isInvisible && objectCollider != null
			&& Vector3.Distance(myTransform.position, objectCollider.transform.position) <= radarRange) {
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
