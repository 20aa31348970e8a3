using UnityEngine;

/// <summary>
/// The tank's shell: flies to DestinationPos, paints the level there and is gone.
/// </summary>
public class TankProjectile : MonoBehaviour
{
	public float speed = 40f;
	public Vector2 brushSize = new Vector2(6f, 6f);
	[HideInInspector]
	public MaskCamera maskCamera;

	public Vector3 DestinationPos { get; set; }

	void Update()
	{
		if (GameController.isPaused) {
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, DestinationPos, speed * Time.deltaTime);
		if (transform.position == DestinationPos) {
			maskCamera.UpdateGrid(DestinationPos, brushSize);
			Destroy(gameObject);
		}
	}
}
