using System.Collections.Generic;
using com.norriria.gameworks;

namespace Game.Managers
{
    /// <summary>
    /// The game's store products (the remove-ad unlock and four fast-start packs), with their prices
    /// once the store has reported them.
    /// </summary>
    public static class IAPProductstTable
    {
        public static readonly List<IAPProdcutItem> Data = new List<IAPProdcutItem>()
        {
            new IAPProdcutItem(E_ITEMIAPType.REMOVE_AD, "com.obvotix.infection.removead", false),
            new IAPProdcutItem(E_ITEMIAPType.ITEM0, "com.obvotix.infection.item0", true),
            new IAPProdcutItem(E_ITEMIAPType.ITEM1, "com.obvotix.infection.item1", true),
            new IAPProdcutItem(E_ITEMIAPType.ITEM2, "com.obvotix.infection.item2", true),
            new IAPProdcutItem(E_ITEMIAPType.ITEM3, "com.obvotix.infection.item3", true),
        };

        /// <summary>
        /// Null when no row has that type.
        /// </summary>
        public static IAPProdcutItem GetItem(E_ITEMIAPType type)
        {
            return Data.Find(item => item.Type == type);
        }

        /// <summary>
        /// Null when no row has that product ID.
        /// </summary>
        public static IAPProdcutItem GetItem(string productId)
        {
            return Data.Find(item => item.PurchaseID == productId);
        }

        /// <summary>
        /// Takes the price and currency of each product the store reported; the others keep theirs.
        /// </summary>
        public static void UpdatePrice(Dictionary<string, GProductPrice> prices)
        {
            foreach (var item in Data)
            {
                GProductPrice price;
                if (prices.TryGetValue(item.PurchaseID, out price))
                {
                    item.Price = price.Price;
                    item.CurrencyType = price.CurrencyType;
                }
            }
        }
    }
}
