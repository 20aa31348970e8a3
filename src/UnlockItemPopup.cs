/*
 * Asks whether to spend blueprints on a car; the cost and the car index come from the PopupData
 * set before Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockItemPopup : PopupTemplate
{
    public Text price;


    private GameSettings gs;

    public override void Show()
    {
        base.Show();
        gs = Singleton<GameSettings>.Instance;
        price.text = popupData.blueprints.ToString();
    }

    public void ExecuteYes()
    {
        // Blueprints are spent and the car unlocked before the states are rechecked and the store
        // screen redrawn, so both refreshes see the unlocked car.
        Singleton<GameSettings>.Instance.UnlockForBlueprints(popupData.blueprints);
        Singleton<GameSettings>.Instance.CarPreferences.UnlockCar(popupData.carIndex);

        Singleton<GameSettings>.Instance.CarPreferences.CheckAndSetStates();

        Singleton<GameSettings>.Instance.data.carIconNotification.show = false;

        Singleton<UiManagerMenu>.Instance.uiScreenStoreCars.UpdateVisual();

        Hide();

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }

    public void ExecuteNo()
    {
        Hide();

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }
}
