// Stands in for the Brarozo in-app purchase plug-in's controller, which sells store items over native billing
// callbacks (AndroidPlugin forwards them here). A billing stand-in: no store is here, so it answers unpaid and never
// grants a purchase. Its catalogue loads only through LoadInAppPurchasesCallbackOK: a JSON array of
// {"id": ..., "formattedPrice": ...}.
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace Brarozo.InAppPurchase
{
	public class PurchaseController : MonoBehaviour
	{
		private List<Purchase> purchases = new List<Purchase>();
		private bool isLoaded = false;

		public bool IsLoaded
		{
			get { return isLoaded; }
		}

		public Purchase GetPurchaseByID(string id)
		{
			foreach (Purchase p in purchases)
			{
				if (p.id == id)
					return p;
			}
			return null;
		}

		// No store to pay: the purchase ends unpaid at once and nothing is granted.
		public void BuyPurchase(Purchase purchase)
		{
			Debug.Log("InAppPurchase: no store here, " + purchase.id + " (" + purchase.formattedPrice + ") not bought");
			BuyPurchaseCallbackCancelled(purchase.id);
		}

		public void LoadInAppPurchasesCallbackOK(string data)
		{
			List<object> list = Json.Deserialize(data) as List<object>;
			if (list == null)
			{
				LoadInAppPurchasesCallbackError("catalogue is not a JSON array: " + data);
				return;
			}
			purchases.Clear();
			foreach (object entry in list)
			{
				Dictionary<string, object> item = entry as Dictionary<string, object>;
				object id, price;
				if (item != null && item.TryGetValue("id", out id) && id != null)
				{
					item.TryGetValue("formattedPrice", out price);
					purchases.Add(new Purchase(id.ToString(), price != null ? price.ToString() : string.Empty));
				}
			}
			isLoaded = true;
			Debug.Log("InAppPurchase: catalogue loaded, " + purchases.Count + " items");
		}

		public void LoadInAppPurchasesCallbackError(string data)
		{
			Debug.Log("InAppPurchase: catalogue not loaded: " + data);
		}

		// The stand-in sells nothing, so a "bought" report is not honoured.
		public void BuyPurchaseCallbackBought(string data)
		{
			Debug.Log("InAppPurchase: bought reported but not sold here, nothing granted: " + data);
		}

		public void BuyPurchaseCallbackFailed(string data)
		{
			Debug.Log("InAppPurchase: purchase failed: " + data);
		}

		public void BuyPurchaseCallbackNotVerified(string data)
		{
			Debug.Log("InAppPurchase: purchase not verified: " + data);
		}

		public void BuyPurchaseCallbackCancelled(string data)
		{
			Debug.Log("InAppPurchase: purchase cancelled: " + data);
		}
	}
}
