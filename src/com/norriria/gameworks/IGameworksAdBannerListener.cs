namespace com.norriria.gameworks
{
    /// <summary>
    /// Told of a banner's events; the argument names the network or carries its error message.
    /// </summary>
    public interface IGameworksAdBannerListener
    {
        void OnBannerLoaded(string msg);

        void OnBannerFailed(string msg);

        void OnBannerClicked(string msg);

        void OnBannerClosed(string msg);
    }
}
