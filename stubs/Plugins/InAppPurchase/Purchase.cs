// Stands in for the Brarozo in-app purchase plug-in's store item: its id and the price text the store gives.
namespace Brarozo.InAppPurchase
{
	public class Purchase
	{
		public string id;
		public string formattedPrice;

		public Purchase(string id, string formattedPrice)
		{
			this.id = id;
			this.formattedPrice = formattedPrice;
		}
	}
}
