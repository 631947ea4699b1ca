namespace Game.Managers
{
    /// <summary>
    /// A row of IAPProductstTable: a store product and its price as the store last reported it.
    /// </summary>
    public class IAPProdcutItem
    {
        public E_ITEMIAPType Type;
        public string PurchaseID;
        public bool IsConsumable;
        public string Price;
        public string CurrencyType;

        public IAPProdcutItem(E_ITEMIAPType type, string purchaseId, bool isConsumable)
        {
            var price = com.norriria.gameworks.GProductPrice.GetDefaultPrice();
            this.Type = type;
            this.PurchaseID = purchaseId;
            this.IsConsumable = isConsumable;
            this.Price = price.Price;
            this.CurrencyType = price.CurrencyType;
        }
    }
}
