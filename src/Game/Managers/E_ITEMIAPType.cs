namespace Game.Managers
{
    /// <summary>
    /// The store products of the game, one per row of IAPProductstTable.
    /// </summary>
    public enum E_ITEMIAPType
    {
        REMOVE_AD,
        ITEM0,
        ITEM1,
        ITEM2,
        ITEM3,
    }
}
