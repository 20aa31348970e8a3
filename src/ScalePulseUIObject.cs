/*
 * Pulses a UI element's scale back and forth between scaleMin times minScaleFactor and scaleMax
 * times maxScaleFactor, one way every pulseDuration seconds, and restores the starting scale when
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScalePulseUIObject : MonoBehaviour
{
    private RectTransform myRect;
    private float t;
    private float elapsed;
    private Vector3 originalScale;

    public Vector3 scaleMin = Vector3.one;
    public Vector3 scaleMax = Vector3.one;
    public float pulseDuration = 1;

    public float minScaleFactor = 1;
    public float maxScaleFactor = 1;

    void Start()
    {
        myRect = transform.GetComponent<RectTransform>();
        originalScale = myRect.localScale;
    }

    void Update()
    {
        // pulseDuration must be above zero. With 1 s, elapsed 1.5 gives a PingPong value of 0.5
        // and t of 0.5 on the way back.
        t = Mathf.PingPong(elapsed, pulseDuration) / pulseDuration;
        elapsed += Time.deltaTime;

        myRect.localScale = Vector3.Lerp(scaleMin * minScaleFactor, scaleMax * maxScaleFactor, t);
    }

    void OnEnable()
    {
        minScaleFactor = 1;
        maxScaleFactor = 1;
    }

    void OnDisable()
    {
        if(myRect)
            myRect.localScale = originalScale;

        t = 0;
        elapsed = 0;
    }
}
