/*
 * Describes a platform's store wrapper: products are added one at a time and read back as a
 * dictionary, while prices and restores arrive later through callbacks.
 */
using System;
using System.Collections.Generic;

namespace com.norriria.gameworks
{
    /// <summary>
    /// A platform's payment manager as GameworkPaymentMgr drives it.
    /// </summary>
    public interface IPaymentMgr
    {
        void AddProducts(GameStoreProduct product);

        void SetEnvironment();

        /// <summary>
        /// The price table arrives as one string passed to the callback.
        /// </summary>
        void GetPriceTable(Action<string> onPriceTableGetcallback);

        void BuyConsumable(GameStorePurchaserOptions option);

        Dictionary<string, GameStoreProduct> GetProductDictionary();

        void RestorePurchases(Action<string[]> p);

        void EnablePaymentSandbox(bool value);
    }
}
