namespace com.norriria.gameworks
{
    /// <summary>
    /// A product registered with the payment manager: its store ID and whether it is used up.
    /// </summary>
    public class GameStoreProduct
    {
        public string ProductID { get; private set; }

        public bool Consumable { get; private set; }

        public GameStoreProduct(string productId, E_GameStoreConsumable consumable)
        {
            this.ProductID = productId;
            this.Consumable = consumable == E_GameStoreConsumable.Consumable;
        }
    }
}
