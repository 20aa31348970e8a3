/*
 * Shows a title and message taken from the PopupData set before Show, and closes with a click
 * sound when Continue is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimplePopup : PopupTemplate
{
    public Text title;
    public Text text;

    private GameSettings gs;

    public override void Show()
    {
        base.Show();
        gs = Singleton<GameSettings>.Instance;

        title.text = popupData.title;
        text.text = popupData.text;
    }

    public void ExecuteContinue()
    {
        Hide();

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }
}
