using UnityEngine;

/// <summary>
/// Bounces the local scale around the scale it had when StartUpdate was first called.
/// </summary>
public class ScaleBounce : MonoBehaviour
{
	public float amplitude = 0.1f;
	public float period = 0.6f;

	Vector3 baseScale;
	float time;
	bool running;

	public void StartUpdate()
	{
		if(!running)
		{
			baseScale = transform.localScale;
			running = true;
		}
		time = 0f;
	}

	void Update()
	{
		if(!running) return;
		time += Time.deltaTime;
		transform.localScale = baseScale * (1f + amplitude * Mathf.Abs(Mathf.Sin(time * Mathf.PI / period)));
	}
}
