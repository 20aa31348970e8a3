/*
 * Reparents its object directly under the nearest Canvas on itself or an ancestor at Start,
 * keeping its local position, rotation and scale rather than its world placement.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetUIAnchor : MonoBehaviour {

    public UIAnchors anchor = UIAnchors.center;

	void Start () 
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Canvas canvas = GetComponentInParent<Canvas>();

        rectTransform.SetParent(canvas.transform, false);
	}
}

public enum UIAnchors
{
    center,
}
