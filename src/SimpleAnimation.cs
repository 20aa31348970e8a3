using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small tween of scale and alpha between inspector values. Scale is only driven when scaleFrom and
/// scaleTo differ, alpha (CanvasGroup, else the Graphic on the object) only when alphaFrom and alphaTo differ.
/// </summary>
public class SimpleAnimation : MonoBehaviour
{
	public float duration = 0.3f;
	public bool pingPong = false;
	public Vector3 scaleFrom = Vector3.one;
	public Vector3 scaleTo = Vector3.one;
	public float alphaFrom = 1f;
	public float alphaTo = 1f;

	float t;
	int direction;
	bool reversing;

	public void StartAnimation()
	{
		t = 0f;
		direction = 1;
		reversing = false;
		Apply();
	}

	/// <summary>
	/// Stops and puts the object back to its start values.
	/// </summary>
	public void StopAnimation()
	{
		direction = 0;
		t = 0f;
		Apply();
	}

	/// <summary>
	/// Plays back from where it is to the start values, then stops.
	/// </summary>
	public void ReverseAnimation()
	{
		direction = -1;
		reversing = true;
	}

	void Update()
	{
		if(direction == 0) return;
		t += direction * Time.deltaTime / Mathf.Max(duration, 0.0001f);
		if(t >= 1f)
		{
			t = 1f;
			direction = pingPong ? -1 : 0;
		}
		else if(t <= 0f)
		{
			t = 0f;
			direction = (pingPong && !reversing) ? 1 : 0;
		}
		Apply();
	}

	void Apply()
	{
		if(scaleFrom != scaleTo)
		{
			transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, t);
		}
		if(alphaFrom != alphaTo)
		{
			float alpha = Mathf.Lerp(alphaFrom, alphaTo, t);
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			Graphic graphic = GetComponent<Graphic>();
			if(canvasGroup != null)
			{
				canvasGroup.alpha = alpha;
			}
			else if(graphic != null)
			{
				Color c = graphic.color;
				c.a = alpha;
				graphic.color = c;
			}
		}
	}
}
