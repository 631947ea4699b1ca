using System;

namespace Client.Game.Model.Master
{
	/// <summary>
	/// A shop row: a product sold for gems or coins, at most count times a day; dayOfWeek is a
	/// weekday name, or empty / "all" for every day.
	/// </summary>
	public class ShopModel
	{
		public enum ShopType
		{
			GemShop,
			CoinShop,
		}

		public int id;
		public string shopType;
		public int productId;
		public int gem;
		public int coin;
		public int count;
		public string dayOfWeek;

		public ShopType GetShopType()
		{
			return (ShopType)Enum.Parse(typeof(ShopType), shopType);
		}
	}
}
