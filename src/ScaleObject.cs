using UnityEngine;

/// <summary>
/// Scale tween of an object (the car graphics, a traffic car).
/// </summary>
public class ScaleObject : MonoBehaviour
{
	public float duration = 0.25f;

	private Vector3 originalScale;
	private Vector3 startScale;
	private Vector3 endScale;
	private float t = 1f;

	void Awake()
	{
		originalScale = transform.localScale;
	}

	/// <summary>
	/// From `from` to `from + by`; backwards: from `from + by` back to `from`.
	/// </summary>
	public void Scale(Vector3 from, Vector3 by, bool backwards)
	{
		Begin(backwards ? from + by : from, backwards ? from : from + by);
	}

	/// <summary>
	/// hide: shrinks to nothing; otherwise grows back to the scale it started with.
	/// </summary>
	public void Scale(bool hide)
	{
		Begin(transform.localScale, hide ? Vector3.zero : originalScale);
	}

	void Begin(Vector3 from, Vector3 to)
	{
		startScale = from;
		endScale = to;
		t = 0f;
		transform.localScale = from;
	}

	void Update()
	{
		if (t >= 1f) {
			return;
		}
		t = Mathf.Min(1f, t + Time.deltaTime / duration);
		transform.localScale = Vector3.Lerp(startScale, endScale, t);
	}
}
