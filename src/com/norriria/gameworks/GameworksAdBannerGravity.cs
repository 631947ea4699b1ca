namespace com.norriria.gameworks
{
    /// <summary>
    /// The screen edge a banner sits on.
    /// </summary>
    public enum GameworksAdBannerGravity
    {
        TOP,
        BOTTOM,
    }
}
