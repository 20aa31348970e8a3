/*
 * Shows the free car whose index is stored in GameSettings and plays a short reveal: after a delay
 * the car scale animation and purchase sound start, then both car lights blink three times and end
 * switched off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FreeCarPopup : PopupTemplate
{
    public Image carImage;
    public GameObject carLightLeft;
    public GameObject carLightRight;

    public Animation carScaleAnimation;

    public override void Show()
    {
        base.Show();

        // gotFreeCarLevel10CarIndex must be a valid index into carSettings.
        CarSettings carSettings = Singleton<GameSettings>.Instance.CarPreferences.carSettings[Singleton<GameSettings>.Instance.data.gotFreeCarLevel10CarIndex];
        carImage.sprite = carSettings.uiSprite;

        PlayCarLightAnimation();
    }

    /// <summary>
    /// Lets the light sequence be started from the component's context menu in the Editor.
    /// </summary>
    [ContextMenu("PlayCarLightAnimation")]
    public void PlayCarLightAnimation()
    {
        StartCoroutine(CarLightAnimation());
    }
    public IEnumerator CarLightAnimation()
    {
        // The whole sequence takes about 1.2 s: a 0.2 s wait, 0.2 s before the lights, then on for
        // 0.2, off for 0.1, on for 0.2, off for 0.1 and on for 0.2.
        yield return new WaitForSeconds(0.2f);

        carScaleAnimation.Play();
        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyCar);

        yield return new WaitForSeconds(0.2f);


        carLightLeft.SetActive(true);
        carLightRight.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        carLightLeft.SetActive(false);
        carLightRight.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        carLightLeft.SetActive(true);
        carLightRight.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        carLightLeft.SetActive(false);
        carLightRight.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        carLightLeft.SetActive(true);
        carLightRight.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        carLightLeft.SetActive(false);
        carLightRight.SetActive(false);
    }
}
