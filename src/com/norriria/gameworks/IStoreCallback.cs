namespace com.norriria.gameworks
{
    /// <summary>
    /// The messages a native store plugin sends back to its payment manager.
    /// </summary>
    public interface IStoreCallback
    {
        void OnProcessPurchaseCallback(string callback);

        void OnPurchaseFailedCallback(string callback);

        void OnRestoreCallback(string callback);

        void OnRequestPurchaseCallback(string callback);

        void OnPriceGetCallback(string callback);
    }
}
