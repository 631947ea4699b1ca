using System;

namespace com.norriria.gameworks
{
    /// <summary>
    /// One purchase request: the product and the callbacks for a bought consumable, a bought
    /// non-consumable and a failure.
    /// </summary>
    public class GameStorePurchaserOptions
    {
        public string product;
        public Action<IPaymentCallbackMsg> consumableDelegate;
        public Action<IPaymentCallbackMsg> nonconsumableDelegate;
        public Action<IPaymentCallbackMsg> failDelegate;
    }
}
