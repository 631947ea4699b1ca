/*
 * Marks a store product as used up or not; GameStoreProduct reads Consumable as true.
 */
namespace com.norriria.gameworks
{
    public enum E_GameStoreConsumable
    {
        Consumable,
        NonConsumable,
    }
}
