namespace Client
{
    /// <summary>
    /// Puzzle settings shared by the engine and its callers.
    /// </summary>
    public static class PuzzleConfig
    {
        /// <summary> 盤面に使うアイテム </summary>
        public enum AbilityItem
        {
            OneErase,
            HorizonErase,
            VerticalErase,
            AroundErase,
            ColorErace,
            ReplaceStripe,
            ReplaceAround,
            ReplaceRainbow,
        }
    }
}
