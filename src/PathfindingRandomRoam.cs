using UnityEngine;

/// <summary>
/// A car that wanders: its NavMeshAgent drives to one random roam point after another from the first tap on.
/// </summary>
public class PathfindingRandomRoam : MonoBehaviour
{
	public NavMeshAgent nmAgent;
	[HideInInspector]
	public float nmAgentOrigSpeed;
	public Transform[] roamPoints = new Transform[0];
	public float reachDistance = 1f;

	void Awake()
	{
		if (nmAgent == null) {
			nmAgent = GetComponent<NavMeshAgent>();
		}
		nmAgentOrigSpeed = nmAgent.speed;
	}

	void Update()
	{
		nmAgent.enabled = GameController.IsGameStarted && !GameController.isPaused;
		if (nmAgent.enabled && roamPoints.Length > 0 && nmAgent.remainingDistance <= reachDistance) {
			nmAgent.destination = roamPoints[Random.Range(0, roamPoints.Length)].position;
		}
	}
}
