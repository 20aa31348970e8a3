/*
 * Queues popup requests and shows them one at a time. Each public Show method only appends a
 * PopupData to popupPool. A coroutine started in Start checks every 0.1 s and, when no popup is
 * active, removes the oldest entry, activates the matching popup object, passes it the data, calls
 * its Show and starts a background fade. actualPopup stays set until TryClearActualPopup is called
 * with that same popup, and nothing else is shown until then. Tapping outside closes the active
 * popup, except for a daily bonus that can still be claimed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : Singleton<PopupManager>
{
    public SimplePopup simplePopup;
    public DailyBonusPopup dailyBonusPopup;
    public EnergyRefillPopup energyRefillPopup;
    public InAppConfirmPopup inAppConfirmPopup;
    public RateAppPopup rateAppPopup;

    public UnlockItemPopup unlockItemPopup;

    public InApp1SalePopUp inApp1SalePopUp;

    public LeavingCarSalePopup leavingCarSalePopup;

    public iCloudPopup iCloudPopup;

    public FreeCarPopup freeCarPopup;

    [Space(20)]
    public Image popupBackground;

    public PopupTemplate GetActualPopup { get { return actualPopup; } }

    /// <summary>
    /// Set to true by ShowPopup whenever a popup opens.
    /// </summary>
    public bool IsShowingPopUp { get; set; }

    /// <summary>
    /// First-in, first-out queue of requests not yet shown; duplicates are allowed except for the
    /// daily bonus.
    /// </summary>
    private List<PopupData> popupPool;
    /// <summary>
    /// The popup on screen, or null; while it is non-null, the queue is held.
    /// </summary>
    private PopupTemplate actualPopup;

    private Coroutine periodicUpdateHandle;

    private void Awake()
    {
        // Registers in Awake so other objects can queue popups from their own Start, which Unity
        // runs after all Awake calls in a loaded scene.
        Singleton<PopupManager>.instance = this;
        popupPool = new List<PopupData>();

        IsShowingPopUp = false;
    }

    void Start()
    {
        periodicUpdateHandle = StartCoroutine(PeriodicUpdate());
    }

    IEnumerator PeriodicUpdate()
    {
        while (true)
        {
            CheckPopupPool();
            yield return new WaitForSeconds(0.1f);
        }
    }

    void CheckPopupPool()
    {
        // The oldest request is read before RemoveAt(0), and only while nothing is on screen, so
        // at most one popup is open at a time.
        if (popupPool.Count > 0 && actualPopup == null)
        {
            ShowPopup(popupPool[0]);
            popupPool.RemoveAt(0); 
        }
    }

    /// <summary>
    /// PopupType values with no case here, such as LastSave, leave actualPopup unchanged and show nothing.
    /// </summary>
    void ShowPopup(PopupData data)
    {
        switch (data.popupType)
        {
            case PopupType.Simple:
                {
                    simplePopup.MyGameObject.SetActive(true);
                    // SetData runs before Show because SimplePopup.Show reads the title and text
                    // from popupData.
                    simplePopup.SetData(data);
                    actualPopup = simplePopup;
                    break;
                }
            case PopupType.DailyBonus:
                {
                    dailyBonusPopup.MyGameObject.SetActive(true);
                    actualPopup = dailyBonusPopup;
                    break;
                }
            case PopupType.EnergyRefill:
                {
                    energyRefillPopup.MyGameObject.SetActive(true);
                    actualPopup = energyRefillPopup;
                    break;
                }
            case PopupType.InAppConfirm:
                {
                    inAppConfirmPopup.MyGameObject.SetActive(true);
                    actualPopup = inAppConfirmPopup;
                    break;
                }
            case PopupType.RateApp:
                {
                    rateAppPopup.MyGameObject.SetActive(true);
                    actualPopup = rateAppPopup;
                    break;
                }
            case PopupType.UnlockItem:
                {
                    unlockItemPopup.MyGameObject.SetActive(true);
                    actualPopup = unlockItemPopup;
                    // UnlockItemPopup.Show reads the blueprint cost, so its data must also be set
                    // before Show.
                    actualPopup.SetData(data);
                    break;
                }
            case PopupType.InApp1Sale:
                {
                    inApp1SalePopUp.MyGameObject.SetActive(true);
                    actualPopup = inApp1SalePopUp;
                    break;
                }
            case PopupType.LeavingCarSale:
                {
                    leavingCarSalePopup.MyGameObject.SetActive(true);
                    actualPopup = leavingCarSalePopup;
                    break;
                }
            case PopupType.iCloud:
                {
                    iCloudPopup.MyGameObject.SetActive(true);
                    actualPopup = iCloudPopup;
                    break;
                }
            case PopupType.FreeCar:
                {
                    freeCarPopup.MyGameObject.SetActive(true);
                    actualPopup = freeCarPopup;
                    break;
                }
        }

        // The queue entry has already been removed at this point, so a request with an unhandled
        // type is simply dropped.
        if (actualPopup != null)
        {
            IsShowingPopUp = true;
            actualPopup.Show();
            StartCoroutine(IE_UpdatePopupBG());
        }
    }

    /// <summary>
    /// Ties the dimming to the popup's scale: alpha is 0.7 times the x scale, so a popup at half
    /// size gives 0.35 and a full-size one gives 0.7. The loop ends and hides the background once
    /// actualPopup is cleared.
    /// </summary>
    IEnumerator IE_UpdatePopupBG()
    {
        popupBackground.gameObject.SetActive(true);

        while (true)
        {
            if (actualPopup == null)
            {
                popupBackground.gameObject.SetActive(false);
                break;
            }

            Color color = popupBackground.color;
            color.a = 0.7f * actualPopup.MyRectTransform.localScale.x;

            popupBackground.color = color;
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }


    public void ShowSimplePopup(string _title, string _text)
    {
        popupPool.Add(new PopupData(PopupType.Simple, _title, _text));
    }

    public void ShowDailyBonusPopup()
    {
        bool alreadyQueued = false;

        // The daily bonus is skipped if it is already showing or waiting in the queue, so repeated
        // calls add it at most once.
        if (actualPopup is DailyBonusPopup)
        {
            alreadyQueued = true;
        }
        else
        {
            for (int i = 0; i < popupPool.Count; i++)
            {
                if (popupPool[i].popupType == PopupType.DailyBonus)
                {
                    alreadyQueued = true;
                    break;
                }
            }
        }

        if (!alreadyQueued)
        {
            popupPool.Add(new PopupData(PopupType.DailyBonus));
        }
    }

    public void ShowEnergyRefillPopup()
    {
        popupPool.Add(new PopupData(PopupType.EnergyRefill));
    }

    public void ShowInAppConfirmPopup()
    {
        popupPool.Add(new PopupData(PopupType.InAppConfirm));
    }

    public void ShowLastSavePopup()
    {
        popupPool.Add(new PopupData(PopupType.LastSave));
    }

    public void ShowRateAppPopup()
    {
        popupPool.Add(new PopupData(PopupType.RateApp));
    }

    public void ShowUnlockItemPopup(int carIndex, int blueprints)
    {
        popupPool.Add(new PopupData(PopupType.UnlockItem, carIndex, blueprints));
    }

    public void ShowInApp1SalePopup()
    {
        popupPool.Add(new PopupData(PopupType.InApp1Sale));
    }

    public void ShowLeavingCarSalePopup()
    {
        popupPool.Add(new PopupData(PopupType.LeavingCarSale));
    }

    public void ShowFreeCarPopup()
    {
        popupPool.Add(new PopupData(PopupType.FreeCar));
    }

    public void ShowiCloudPopup()
    {
        popupPool.Add(new PopupData(PopupType.iCloud));
    }

    /// <summary>
    /// Ignored unless the given popup is the active one, so a stale close cannot release the queue
    /// for another popup.
    /// </summary>
    public void TryClearActualPopup(PopupTemplate popup)
    {
        if (popup == actualPopup)
        {
            actualPopup = null;
        }
    }

    public void HideActualPopupByTappingElsewhere()
    {
        if (actualPopup != null)
        {
            // A daily bonus that can still be claimed today cannot be dismissed this way.
            if(actualPopup is DailyBonusPopup && Singleton<DailyBonusPreferences>.Instance.isAvailableToday)
            {
                return;
            }

            // Any other daily bonus closes through AcceptReward, which grants the reward unless
            // justLooking is set and then hides.
            if(actualPopup is DailyBonusPopup)
            {
                (actualPopup as DailyBonusPopup).AcceptReward();
            }
            else
            {
                actualPopup.Hide();
            }    
        }
    }
}
