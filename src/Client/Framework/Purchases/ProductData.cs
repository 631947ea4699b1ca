namespace Client.Framework.Purchases
{
	/// <summary>
	/// A store product as the purchase dialog lists it: the store's key, owned state and price, and
	/// the game's own catalogue values that the caller copies in.
	/// </summary>
	public class ProductData
	{
		public string key;
		public int productId;
		public string prefabName;
		public int buyableCount;
		public int buyedCount;
		/// <summary>
		/// A non-consumable that the store says is already owned.
		/// </summary>
		public bool has;
		public string localizedPriceString;

		public ProductData(string key, bool has, string localizedPriceString)
		{
			this.key = key;
			this.has = has;
			this.localizedPriceString = localizedPriceString;
		}
	}
}
