/*
 * Fills price labels for the configured product ids from the in-app purchase controller and starts
 * a purchase when a row is pressed. Activate looks the controller up each time and keeps it for
 * ExecuteBuy. The no-internet cover stays up while the catalogue is unloaded or the connection is
 * down, and Deactivate always lowers it.
 */
using UnityEngine;
using UnityEngine.UI;
using Brarozo.InAppPurchase;

/// <summary>
/// Coins store: lists the billing catalogue's products. Without internet or a loaded catalogue the
/// no-internet screen covers it.
/// </summary>
public class UiScreenStoreCoins : UiScreen
{
	public string[] productIds;
	public Text[] priceTexts;

	PurchaseController purchaseController;

	public override void Activate()
	{
		base.Activate();
		GameObject go = GameObject.Find("BrarozoInAppPurchaseController");
		purchaseController = go != null ? go.GetComponent<PurchaseController>() : null;
		bool loaded = purchaseController != null && purchaseController.IsLoaded;

		for(int i = 0; i < productIds.Length && i < priceTexts.Length; i++)
		{
			Purchase p = loaded ? purchaseController.GetPurchaseByID(productIds[i]) : null;
			// A product missing from the catalogue shows "-", and so does every product while the
			// catalogue is not loaded.
			priceTexts[i].text = p != null ? p.formattedPrice : "-";
		}
		Singleton<UiManagerMenu>.Instance.NoInternetScreenVisibility = !loaded || !InternetConnectionStatus.IsInternetConnection();
	}

	public override void Deactivate()
	{
		Singleton<UiManagerMenu>.Instance.NoInternetScreenVisibility = false;
		base.Deactivate();
	}

	public void ExecuteBuy(int index)
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		if(purchaseController == null || !purchaseController.IsLoaded || index < 0 || index >= productIds.Length) return;
		Purchase p = purchaseController.GetPurchaseByID(productIds[index]);
		if(p != null)
		{
			purchaseController.BuyPurchase(p);
		}
	}
}
