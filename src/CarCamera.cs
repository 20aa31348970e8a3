using UnityEngine;

/// <summary>
/// The game camera (orthographic, on the MainCamera): follows the car at an offset, zooms (last-chance screen, zoom
/// option), shakes on hits and is pushed by a hit offset that settles back.
/// </summary>
public class CarCamera : MonoBehaviour
{
	public Transform target;
	public Vector3 offset = new Vector3(0f, 40f, -20f);
	public float followLerp = 5f;

	[Header("Orthographic sizes: zoom 0, zoom 1, zoom 1 with the zoom option")]
	public float sizeClose = 12f;
	public float sizeNormal = 20f;
	public float sizeFar = 26f;
	public float zoomLerp = 3f;

	public float shakeTime = 0.3f;
	public float shakeAmount = 0.5f;
	public float hitOffsetScale = 0.05f;
	public float hitOffsetRecovery = 4f;

	private Camera myCamera;
	private Transform myTransform;
	private Transform followed;
	private Vector3 followPos;
	private Vector3 hitOffset;
	private Vector3 savedPos;
	private float zoom = 1f;
	private bool optionsZoom;
	private float shake;
	private float shakeStrength;

	void Awake()
	{
		myTransform = transform;
		myCamera = GetComponent<Camera>();
	}

	float TargetSize {
		get { return Mathf.Lerp(sizeClose, optionsZoom ? sizeFar : sizeNormal, zoom); }
	}

	void LateUpdate()
	{
		if (target == null) {
			return;
		}
		float dt = Time.deltaTime;
		if (followed != target) {
			followed = target;
			followPos = target.position + offset;
		}
		followPos = Vector3.Lerp(followPos, target.position + offset, Mathf.Clamp01(followLerp * dt));
		hitOffset = Vector3.Lerp(hitOffset, Vector3.zero, Mathf.Clamp01(hitOffsetRecovery * dt));

		Vector3 shakeOffset = Vector3.zero;
		if (shake > 0f && !GameController.isPaused) {
			shake -= dt;
			shakeOffset = Random.insideUnitSphere * shakeAmount * shakeStrength * Mathf.Clamp01(shake / shakeTime);
		}
		myTransform.position = followPos + hitOffset + shakeOffset;

		if (myCamera) {
			myCamera.orthographicSize = Mathf.Lerp(myCamera.orthographicSize, TargetSize, Mathf.Clamp01(zoomLerp * dt));
		}
	}

	/// <summary>
	/// 0 is close on the car (last-chance screen), 1 the driving view.
	/// </summary>
	public void SetZoom(float value)
	{
		zoom = Mathf.Clamp01(value);
	}

	public void SetOptionsZoom(bool zoomOut)
	{
		optionsZoom = zoomOut;
	}

	public void StartCameraShake(float strength)
	{
		shake = shakeTime;
		shakeStrength = strength;
	}

	public void SetHitOffset(Vector3 hit)
	{
		hitOffset = hit * hitOffsetScale;
	}

	/// <summary>
	/// For a snapshot: the camera exactly over the car, without lag, shake or hit offset, until ResetAbsolutePos.
	/// </summary>
	public void SetAbsolutePos()
	{
		savedPos = myTransform.position;
		if (target != null) {
			myTransform.position = target.position + offset;
		}
	}

	public void ResetAbsolutePos()
	{
		myTransform.position = savedPos;
	}
}
