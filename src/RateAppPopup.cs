/*
 * Asks the player to rate the app. Rating sets ratedUs, tells RateAppManager and opens the store
 * page on iPhone or Android, while closing without rating reports the close to RateAppManager
 * instead.
 */
using UnityEngine;

public class RateAppPopup : PopupTemplate
{
    public bool ratedUs = false;

    public void ExecuteRateUs()
    {
        // Set before Hide so the Hide override skips CloseRatePopUp; it is never reset in this
        // class.
        ratedUs = true;

        Singleton<RateAppManager>.Instance.RatedUs();
        OpenRatingWindow();

        Hide();
    }

    public void OpenRatingWindow()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("itms-apps://itunes.apple.com/us/app/splash-cars/id1042273323");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.brarozo.artdrive");   
        }
    }

    public override void Hide()
    {
        base.Hide();
        if(!ratedUs)
        {
            Singleton<RateAppManager>.Instance.CloseRatePopUp();
        }
    }
}
