/*
 * Presents a timed sale of an in-app coin pack, showing the regular price, the sale price, the
 * coin reward and a live countdown. Show reads both prices from the purchase controller and
 * registers for connection changes, which toggle the buy button through SetStateNoInternet. Hide
 * removes that listener. Update redraws the countdown every frame and closes the popup once
 * InAppSales reports that the sale is over.
 */
using UnityEngine;
using UnityEngine.UI;
using Brarozo.InAppPurchase;

public class InApp1SalePopUp : PopupTemplate, InternetConnectionStatus.Listener
{
    public Text coinReward;
    public Text time;
    public Text oldPrice;
    public Text newPrice;

    public GameObject noInternetObject;
    public GameObject buyButtonObject;

    /// <summary>
    /// Ids of the regular and the sale product; the sale id is also the one bought, and its reward
    /// is the one shown.
    /// </summary>
    public string inApp1Key;
    public string inApp1SaleKey;

    private PurchaseController purchaseController;
    private GameSettings gs;
    private bool isInApp1SaleContentActive = true;

    public override void Show()
    {
        base.Show();
        gs = Singleton<GameSettings>.Instance;
        purchaseController = GameObject.Find("BrarozoInAppPurchaseController").GetComponent<PurchaseController>();
        InternetConnectionStatus.RegisterListener(this);


        // The sale price is filled in only when the regular product is also found, so a missing
        // regular product leaves both labels unchanged.
        if (purchaseController.IsLoaded)
        {
            Purchase p = purchaseController.GetPurchaseByID(inApp1Key);

            if (p != null)
            {
                oldPrice.text = p.formattedPrice;

                p = purchaseController.GetPurchaseByID(inApp1SaleKey);

                if (p != null)
                {
                    newPrice.text = "NOW " + p.formattedPrice;
                }
            }
        }

        LoadPurchases();
    }

    void Update()
    {
        InAppSales inAppSale = Singleton<InAppSales>.Instance;

        if (inAppSale.IsInApp1Available)
        {
            // Each field has two digits, so 1 h 5 min 7 s shows as 01:05:07.
            time.text = string.Format("{0:D2}:{1:D2}:{2:D2}", inAppSale.InApp1RemainingTime.Hours, inAppSale.InApp1RemainingTime.Minutes, inAppSale.InApp1RemainingTime.Seconds);
        }

        if (!inAppSale.IsInApp1Available && isInApp1SaleContentActive)
        {
            Hide();
        }
    }

    public override void Hide()
    {
        base.Hide();
        // Removes the listener registered in Show on every close, whether by button or because the
        // sale ended.
        InternetConnectionStatus.UnregisterListener(this);
    }

    private void LoadPurchases()
    {
        PurchaseExecutor purchaseExecutor = GameObject.Find("BrarozoInAppPurchaseExecutor").GetComponent<PurchaseExecutor>();
        PurchaseItem pi = purchaseExecutor.GetPurchaseItemByID(inApp1SaleKey);

        if(pi != null)
        {
            // With no item for the sale id, the reward label keeps its previous text.
            coinReward.text = Functions.GetCurrencyFormat(pi.reward);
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

    public void InternetReachabilityChanged(NetworkReachability oldInternetReachability, NetworkReachability newInternetReachability)
    {
    }

    public void ExecuteButtonInApp()
    {
        if (purchaseController != null)
        {
            Purchase p = purchaseController.GetPurchaseByID(inApp1SaleKey);

            if (p != null)
            {
                // The loading screen is turned on before BuyPurchase; the popup then closes
                // whether or not a product was found.
                Singleton<UiManagerMenu>.Instance.LoadingScreenVisibility = true;
                purchaseController.BuyPurchase(p);
            }
        }
        Hide();
    }

    public void SetStateNoInternet()
    {
        bool state = !InternetConnectionStatus.IsBrarozoServerOnline() || !InternetConnectionStatus.IsInternetConnection()
                || purchaseController == null || !purchaseController.IsLoaded;

        noInternetObject.SetActive(state);
        // In the offline state the buy button object is hidden entirely, not just disabled.
        buyButtonObject.SetActive(!state);

        if (!state)
        {
            LoadPurchases();
        }
    }
}
