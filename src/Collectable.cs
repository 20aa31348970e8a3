using UnityEngine;

/// <summary>
/// A pickup on the level (trigger BoxCollider); GameController gives it its value at the start and takes it when a
/// collider tagged "Player" enters it.
/// </summary>
public class Collectable : MonoBehaviour
{
	public enum CollectableType {
		Coin,
		Blueprint,
		Fuel,
		PowerUp
	}

	public CollectableType type;
	public float value = 1f;
	[HideInInspector]
	public PowerUpType powerUpType = PowerUpType.Count;
	[HideInInspector]
	public Transform myTransform;

	private bool collected;

	void Awake()
	{
		myTransform = transform;
	}

	void OnTriggerEnter(Collider other)
	{
		if (collected || !other.CompareTag("Player")) {
			return;
		}
		collected = true;
		Singleton<GameController>.Instance.Collect(this);
		gameObject.SetActive(false);
	}
}
