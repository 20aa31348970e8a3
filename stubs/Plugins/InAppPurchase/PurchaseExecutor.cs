// Stands in for the Brarozo in-app purchase plug-in's executor, which holds what each store item gives
// (inspector list `items`, filled from the scene's values).
using System.Collections.Generic;
using UnityEngine;

namespace Brarozo.InAppPurchase
{
	public class PurchaseExecutor : MonoBehaviour
	{
		public List<PurchaseItem> items = new List<PurchaseItem>();

		public PurchaseItem GetPurchaseItemByID(string id)
		{
			foreach (PurchaseItem item in items)
			{
				if (item != null && item.id == id)
					return item;
			}
			return null;
		}
	}
}
