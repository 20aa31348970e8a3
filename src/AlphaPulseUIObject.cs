/*
 * Fades the alpha of any Text, Image, RawImage or CanvasGroup on the same object up and down
 * between alphaMin and alphaMax each frame, timed from the global game clock so every instance
 * pulses in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaPulseUIObject : MonoBehaviour
{
    public float alphaMin = 0.2f;
    public float alphaMax = 1f;
    public float pulseDuration = 1f;

    private Text myText;
    private Image myImage;
    private RawImage myRawImage;
    private CanvasGroup myCanvasGroup;

    private float t;

    void Start()
    {
        // Any of these may be missing and stays null; Update checks each one before writing, so a
        // single object can carry several and all of them pulse together.
        myText = transform.GetComponent<Text>();
        myImage = transform.GetComponent<Image>();
        myRawImage = transform.GetComponent<RawImage>();
        myCanvasGroup = transform.GetComponent<CanvasGroup>();
    }

    void Update()
    {
        // PingPong runs from 0 to pulseDuration and back, so t goes 0 to 1 to 0; with
        // pulseDuration 1 at Time.time 1.5, PingPong gives 0.5 and t is 0.5. pulseDuration must be
        // above zero as it is the divisor.
        t = Mathf.PingPong(Time.time, pulseDuration) / pulseDuration;
        float alpha = Mathf.Lerp(alphaMin, alphaMax, t);

        if (myText)
        {
            myText.color = new Color(myText.color.r, myText.color.g, myText.color.b, alpha);
        }
        if (myImage)
        {
            myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, alpha);
        }
        if (myRawImage)
        {
            myRawImage.color = new Color(myRawImage.color.r, myRawImage.color.g, myRawImage.color.b, alpha);
        }
        if (myCanvasGroup)
        {
            myCanvasGroup.alpha = alpha;
        }
    }
}
