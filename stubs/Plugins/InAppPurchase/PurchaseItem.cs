// Stands in for the Brarozo in-app purchase plug-in's item entry: a store id and the reward it gives.
using System;

namespace Brarozo.InAppPurchase
{
	[Serializable]
	public class PurchaseItem
	{
		public string id;
		public int reward;
	}
}
