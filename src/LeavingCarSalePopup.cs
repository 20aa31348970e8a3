/*
 * Asks whether to leave a car sale. Yes rejects the current offer and returns to the lobby, no
 * just closes the popup, and both play the click sound.
 */
using UnityEngine;

public class LeavingCarSalePopup : PopupTemplate {
    private GameSettings gs;

    public override void Show()
    {
        base.Show();
        gs = Singleton<GameSettings>.Instance;
    }

    public void ExecuteYes()
    {
        Singleton<GameSettings>.Instance.CarPreferences.carSaleManager.RejectOffer();

        Singleton<UiManagerMenu>.Instance.SwitchToScreen(UiManagerMenu.Screens.Lobby, 0.3f);
        Hide();

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }

    public void ExecuteNo()
    {
        Hide();

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }
}
