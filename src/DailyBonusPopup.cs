/*
 * Shows a row of daily bonus slots, labelling the current one TODAY, the next one TOMORROW and the
 * rest BONUS with a day number. It plays an intro animation unless
 * DailyBonusPreferences.justLooking is set. Show sets animatingDay only when justLooking is false,
 * and AcceptReward and HideBigPicture use it only under that same condition, so justLooking must
 * not change between Show and those calls. AcceptReward grants the reward, clears justLooking and
 * hides the popup. HideBigPicture plays the intro animations backwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusPopup : PopupTemplate
{
    /// <summary>
    /// Indexed in parallel with dayTexts, so it needs at least as many entries as dayTexts.
    /// </summary>
    public SimpleAnimation[] dayGOs;
    public Text[] dayTexts;

    [Space(10)]
    public GameObject background2;
    public Text claimButtonText;
    public SimpleAnimation titleText;
    public SimpleAnimation bgGodRays;

    private GameSettings gs;
    private Animator animator;

    private SimpleAnimation animatingDay;

    string baseDayText = "BONUS ";

    public override void Show()
    {
        base.Show();
        gs = Singleton<GameSettings>.Instance;
        int dayShift = Singleton<GameSettings>.Instance.DailyBonusPreferences.GetDayShift();
        int currentDay = Singleton<GameSettings>.Instance.DailyBonusPreferences.currentDay;

        // Caps the shift so the highlighted slot index (currentDay - dayShift) stays within the
        // shown days. For example, currentDay 9 with shift 4 gives 5 > 4, so dayShift becomes 5
        // and index 4, the last slot, is marked TODAY.
        dayShift = currentDay - dayShift > 4 ? currentDay - 4 : dayShift;
        
        for (int i = 0; i < dayTexts.Length; i++)
        {
            string label = string.Empty;
            if (i == 0 + (currentDay - dayShift))
            {
                label = "TODAY";
            }
            else if (i == 1 + (currentDay - dayShift))
            {
                label = "TOMORROW";
            }
            else
            {
                // Other slots are numbered from the stored shift rather than the capped one, minus
                // one when only looking. For example, with shift 0 and today at slot 0, slot 2
                // reads BONUS 3.
                label = baseDayText + (i + 1 + gs.DailyBonusPreferences.GetDayShift() - (Singleton<DailyBonusPreferences>.Instance.justLooking ? 1 : 0));
            }
            dayTexts[i].text = label;

            // Only today's slot animates, and only when a reward can be claimed; that slot is kept
            // for AcceptReward and HideBigPicture.
            if(i == currentDay - dayShift && !Singleton<DailyBonusPreferences>.Instance.justLooking)
            {
                dayGOs[i].StartAnimation();
                animatingDay = dayGOs[i];
            }
        }

        if (!Singleton<DailyBonusPreferences>.Instance.justLooking)
        {
            background2.GetComponent<SimpleAnimation>().StartAnimation();
            titleText.StartAnimation();
            bgGodRays.StartAnimation();
        }
            

        if (Singleton<DailyBonusPreferences>.Instance.justLooking)
        {
            // With nothing to claim, the claim button only closes the popup.
            claimButtonText.text = "CLOSE";
        }

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.DailyBonus);
    }

    public void AcceptReward()
    {
        if (!Singleton<DailyBonusPreferences>.Instance.justLooking)
        {
            Singleton<DailyBonusPreferences>.Instance.GiveReward();
            animatingDay.StopAnimation();
        }
        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
        // Cleared on every close, so the next Show runs in claim mode unless a caller sets it
        // again.
        Singleton<DailyBonusPreferences>.Instance.justLooking = false;
        Hide();
    }

    public void HideBigPicture()
    {
        if (!Singleton<DailyBonusPreferences>.Instance.justLooking)
        {
            
            animatingDay.ReverseAnimation();

            titleText.ReverseAnimation();
            bgGodRays.ReverseAnimation();

            background2.GetComponent<SimpleAnimation>().ReverseAnimation();

            Singleton<DailyBonusPreferences>.Instance.PlayRewardSound();
        }
    }

    public void ChangeBG2State()
    {
        background2.SetActive(!background2.activeSelf);
    }
}
