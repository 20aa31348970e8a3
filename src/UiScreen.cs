using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the menu screens. UiManagerMenu waits until IsActivated turns false before it shows the next
/// screen, so Deactivate clears it only when the hiding is over.
/// </summary>
public class UiScreen : MonoBehaviour
{
	public float hideTime = 0.15f;

	public bool IsActivated { get; private set; }

	public virtual void Activate()
	{
		gameObject.SetActive(true);
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if(canvasGroup != null) canvasGroup.alpha = 1f;
		IsActivated = true;
	}

	public virtual void Deactivate()
	{
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(IE_Hide());
		}
		else
		{
			gameObject.SetActive(false);
			IsActivated = false;
		}
	}

	IEnumerator IE_Hide()
	{
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		float t = 0f;
		while(t < hideTime)
		{
			t += Time.deltaTime;
			if(canvasGroup != null) canvasGroup.alpha = 1f - Mathf.Clamp01(t / hideTime);
			yield return null;
		}
		IsActivated = false;
		gameObject.SetActive(false);
	}
}
