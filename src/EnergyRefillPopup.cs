/*
 * Offers one battery for coins, for a rewarded video or for an in-app purchase, and keeps those
 * options in step with network and store state. Show finds the purchase controller, registers as a
 * connection listener, fills in prices and counts, and enables the video button when an ad is
 * ready. The listener callbacks then rerun SetStateNoInternet, which disables buying while offline
 * or while the store is not loaded. The listener is removed on each exit path and again in
 * OnDisable. A failed coin purchase flashes the price and balance red through a guarded coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Brarozo.InAppPurchase;

public class EnergyRefillPopup : PopupTemplate, InternetConnectionStatus.Listener
{
    public Text priceText;
    public Text priceInAppText;
    public Text totalCoinsText;
    public Text batteryAmountText;
    public Text batteryAmountTextFree;

    public Button buyButton;
    public Button watchVideoButton;

    public GameObject noInternetObject;

    private GameSettings gs;
    private PurchaseController purchaseController;

    /// <summary>
    /// True while AnimateCoinsText runs, so repeated failed taps don't start overlapping flashes.
    /// </summary>
    private bool textAnimRunning = false;

    /// <summary>
    /// Product id looked up in the purchase controller for both the in-app price and the purchase.
    /// </summary>
    public string chargeAllBatteryInAppKey = string.Empty;

    public override void Show()
    {
        purchaseController = GameObject.Find("BrarozoInAppPurchaseController").GetComponent<PurchaseController>();


        InternetConnectionStatus.RegisterListener(this);

        base.Show();
        gs = Singleton<GameSettings>.Instance;

        // The price array is indexed by the count of batteries bought, so that count must stay
        // below the array length.
        priceText.text = gs.batteryPrices[gs.GetBatteriesBought()].ToString();
        totalCoinsText.text = ((int)gs.data.coins).ToString();
        batteryAmountText.text = "1 / " + ((int)gs.data.maxBattery).ToString();
        batteryAmountTextFree.text = "1 / " + ((int)Singleton<GameSettings>.Instance.data.maxBattery).ToString();

        LoadPurchases();

        if(Singleton<AdsController>.Instance.rewardedVideosReady)
        {
            watchVideoButton.interactable = true;
        }
        else
        {
            watchVideoButton.interactable = false;
        }
    }

    public void ExecuteBuyForCoins()
    {
        int currentPrice = gs.batteryPrices[gs.GetBatteriesBought()];
        // BuyForPrice reports whether the coins were spent; only on success is the battery
        // granted, the bought count raised and everything saved.
        bool success = gs.BuyForPrice(currentPrice);

        if (success)
        {
            InternetConnectionStatus.UnregisterListener(this);
            gs.AddBattery(1);
            gs.data.batteriesBought++;
            gs.SaveAll();
            Hide();

            Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.BuyBatts);
        }
        else
        {
            Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.NoCoins);
            if (!textAnimRunning)
            {
                StartCoroutine(AnimateCoinsText());
                textAnimRunning = true;
            }
        }
    }

    private void LoadPurchases()
    {
        if (purchaseController != null && purchaseController.IsLoaded)
        {
            // If the id is not found, the in-app price label keeps its previous text.
            Purchase p = purchaseController.GetPurchaseByID(chargeAllBatteryInAppKey);

            if (p != null)
            {
                priceInAppText.text = p.formattedPrice;
            }
        }
    }

    void OnDisable()
    {
        InternetConnectionStatus.UnregisterListener(this);
        // A flash cut short by closing the popup ends here, so the next one can run.
        textAnimRunning = false;
        priceText.color = Color.black;
        totalCoinsText.color = Color.black;
    }

    public void ExecuteBuyForVideo()
    {
        InternetConnectionStatus.UnregisterListener(this);
        Singleton<AdsController>.Instance.callVideo();
        Hide();
    }

    public void ExecuteButtonForInApp()
    {
        if (purchaseController != null && purchaseController.IsLoaded)
        {
            Purchase p = purchaseController.GetPurchaseByID(chargeAllBatteryInAppKey);

            if (p != null)
            {
                purchaseController.BuyPurchase(p);
                // The popup hides only once a purchase has started; when the store is not loaded
                // or the id is unknown, it stays open.
                Hide();
            }
        }
    }

    IEnumerator AnimateCoinsText()
    {
        float progress = 0;

        priceText.color = Color.red;
        totalCoinsText.color = Color.red;

        while (true)
        {
            priceText.color = Color.Lerp(Color.red, Color.black, progress);
            totalCoinsText.color = Color.Lerp(Color.red, Color.black, progress);

            // At five per second, the fade from red to black takes about 0.2 s, or roughly twelve
            // steps at 60 frames per second.
            progress += Time.deltaTime * 5;
            if(progress >= 1)
            {
                textAnimRunning = false;
                priceText.color = Color.black;
                totalCoinsText.color = Color.black;
                break;
            }

            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    public void BrarozoServerOnlineChanged(bool oldBrarozoServerOnline, bool newBrarozoServerOnline)
    {
        SetStateNoInternet();
    }

    public void InternetConnectionChanged(bool oldInternetConnection, bool newInternetConnection)
    {
        SetStateNoInternet();
    }

    /// <summary>
    /// Reachability changes are ignored; only server and connection changes refresh the popup.
    /// </summary>
    public void InternetReachabilityChanged(NetworkReachability oldInternetReachability, NetworkReachability newInternetReachability)
    {
    }

    public void SetStateNoInternet()
    {
        // Any one of these conditions counts as offline for this popup.
        bool state = !InternetConnectionStatus.IsBrarozoServerOnline() || !InternetConnectionStatus.IsInternetConnection()
                || purchaseController == null || !purchaseController.IsLoaded;

        noInternetObject.SetActive(state);
        buyButton.enabled = !state;
        // The video button needs both a ready ad and a connection.
        watchVideoButton.interactable = Singleton<AdsController>.Instance.rewardedVideosReady && !state;

        if(!state)
        {
            LoadPurchases();
        }
    }    
}
