using System;
using UnityEngine;
using System.Collections.Generic;

namespace com.norriria.gameworks
{
    public class GProductPrice
    {
        /// <summary>
        /// product id in IAPConfig.plist
        /// </summary>
        public string ProductID;

        /// <summary>
        /// price value without any currency formater 
        /// </summary>
        public string Price;

        /// <summary>
        /// localized price value with currency formater str
        /// ie:format = "$0.00" result = "$0.99"
        /// </summary>
        public string LocalizedPrice;

        /// <summary>
        /// currency value
        /// ie:USD,CHN etc..
        /// </summary>
        public string CurrencyType;

        public GProductPrice() {
        }

        public GProductPrice(string productId, string price, string currencyType) {
            this.ProductID = productId;
            this.Price = price;
            // LocalizedPrice gets the raw price with no currency format, so "6" stays "6".
            this.LocalizedPrice = price;
            this.CurrencyType = currencyType;
        }

        public static GProductPrice GetDefaultPrice()
        {
            // Fallback for unknown products: the literal string "null" as the id, price "0",
            // currency CNY.
            return new GProductPrice("null", "0", "CNY");
        }

        public static Dictionary<string, GProductPrice> ParseJsonData(string value)
        {
            Dictionary<string, GProductPrice> tDict = new Dictionary<string, GProductPrice>();
            try{
                tDict = FrameworkUtils.JsonDeserialize<Dictionary<string, GProductPrice>>(value);
            }catch(Exception e){
                // On a parse error only the stack trace is logged and the empty dictionary made
                // above is returned.
                Debug.LogError(e.StackTrace);
            }
            return tDict;
        }
    }


}
