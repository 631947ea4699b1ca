/*
 * Wraps one string handed to payment delegates, such as a callback payload or error text; the
 * parameterless form holds an empty string.
 */
using System;
namespace com.norriria.gameworks {
	public class PaymentCallbackMsg : IPaymentCallbackMsg {

        private string tMsg = String.Empty;

        public PaymentCallbackMsg() {
        }

        public PaymentCallbackMsg(string msg) {
            this.tMsg = msg;
        }

        public string GetMsg(){
            return this.tMsg;
        }              

	}
}
