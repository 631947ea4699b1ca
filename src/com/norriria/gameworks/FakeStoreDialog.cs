using System;
using Headless;
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// The desktop store's purchase dialog: it asks for Buy or Cancel and answers once, then goes.
    /// No money can be taken here, so Buy answers unpaid unless the host has paid for the product.
    /// </summary>
    public class FakeStoreDialog : MonoBehaviour
    {
        private string productId;
        private Action<IPaymentCallbackMsg> onBought;
        private Action<IPaymentCallbackMsg> onFailed;

        public void ButItem(string productId, Action<IPaymentCallbackMsg> successCallback, Action<IPaymentCallbackMsg> failCallback)
        {
            this.productId = productId;
            this.onBought = successCallback;
            this.onFailed = failCallback;
            this.gameObject.SetActive(true);
        }

        public void OnClickBuy()
        {
            if (HostStore.TakePayment(productId))
            {
                Answer(onBought, "purchased " + productId);
            }
            else
            {
                Answer(onFailed, "unpaid " + productId);
            }
        }

        public void OnClickCancel()
        {
            Answer(onFailed, "cancelled " + productId);
        }

        private void Answer(Action<IPaymentCallbackMsg> callback, string msg)
        {
            onBought = null;
            onFailed = null;
            Destroy(this.gameObject);
            if (callback != null)
            {
                callback(new PaymentCallbackMsg(msg));
            }
        }
    }
}
