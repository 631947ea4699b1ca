using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.norriria.gameworks {

	public class GameworkPaymentMgr : SingletonMono<GameworkPaymentMgr> ,IPaymentMgr {

		#region Private properties

		private IPaymentMgr platformPayMgr;
        static internal Dictionary<string, GProductPrice> PriceDict = new Dictionary<string, GProductPrice>();

        internal Dictionary< string, GameStoreProduct > ProductDictionary = new Dictionary< string, GameStoreProduct >();
		#endregion
		#region Private methods
		
		private bool isInit;
	
		#endregion


		#region Public methods
		public void Init(Action onInitAction) {

			if (isInit){
				return;
			}

			isInit = true;

#if UNITY_ANDROID
			GameworkPaymentAndroidMgr.Instance.Init(onInitAction);
            platformPayMgr = GameworkPaymentAndroidMgr.Instance;
#else
			GameworkPaymentPCStubMgr.Instance.Init(onInitAction);
            platformPayMgr = GameworkPaymentPCStubMgr.Instance;
#endif
		}
		
		public void AddProducts( GameStoreProduct product ) {

			if (platformPayMgr != null)
			{
				platformPayMgr.AddProducts(product);
			}
			else
			{
				if (!SingletonMono<GameworkPaymentMgr>.Instance.ProductDictionary.ContainsKey(product.ProductID)){
					Debug.Log( "[GameworksPaymentAndroidMgr]add product " + product.ProductID );
					SingletonMono<GameworkPaymentMgr>.Instance.ProductDictionary.Add(product.ProductID, product);
				}
			}

		}
		
		public void SetEnvironment() {
            platformPayMgr.SetEnvironment();
		}

        public void GetPriceTable(Action<string> onPriceTableGetcallback)
        {
            platformPayMgr.GetPriceTable(onPriceTableGetcallback);
        }


        public void BuyProduct(string productID, Action<IPaymentCallbackMsg> successCallback, Action<IPaymentCallbackMsg> failCallback)
        {

            if (!SingletonMono<GameworkPaymentMgr>.Instance.GetProductDictionary().ContainsKey(productID))
            {
                Debug.LogErrorFormat("[GameworksPaymentMgr] product_id: [{0}] not exist, please try AddProducts()", productID);
                return;
            }

            var product = SingletonMono<GameworkPaymentMgr>.Instance.GetProductDictionary()[productID];

            GameStorePurchaserOptions option;
            if (product.Consumable)
            {
                option = new GameStorePurchaserOptions (){
					product = productID, 
					consumableDelegate = successCallback,
					nonconsumableDelegate = null,
					failDelegate = failCallback
				};
            }
            else
            {
                option = new GameStorePurchaserOptions() {
					product = productID, 
					consumableDelegate = null,
					nonconsumableDelegate = successCallback,
					failDelegate = failCallback
				};
            }

            BuyProduct(option);
        }
        
		public void BuyProduct (GameStorePurchaserOptions option) {

            StartCoroutine (CoroBuyItem (option, 0.5f));
		}

        IEnumerator CoroBuyItem(GameStorePurchaserOptions option, float time)
        {

            yield return new WaitForSeconds (time);

            if (platformPayMgr != null)
            {
                platformPayMgr.BuyConsumable(option);
            }

        }

        [Obsolete]
        public void BuyConsumable(GameStorePurchaserOptions option)
        {
            
            if (platformPayMgr != null)
            {
                platformPayMgr.BuyConsumable(option);
            }
            
        }
		
		public Dictionary< string, GameStoreProduct > GetProductDictionary() {
            if (platformPayMgr != null)
            {
                return platformPayMgr.GetProductDictionary();
            }
			return new Dictionary< string, GameStoreProduct > ();
		}

		public void RestorePurchases(Action<string[]> p) {
            StartCoroutine(CallOnDelay(0.5f, () =>
            {
                if (platformPayMgr!=null)
                {
                    platformPayMgr.RestorePurchases(p);
                }
            }));         
		}

        /// <summary>
        ///     仅仅在Android,iOS平台有效,当需要重新测试时(如代码更新)可以开启
        /// </summary>
        /// <param name="value"></param>
        public void EnablePaymentSandbox(bool value)
        {
            if (platformPayMgr!=null)
            {
                platformPayMgr.EnablePaymentSandbox(value);
            }
        }

        /// <summary>
        ///     获取本地的产品信息,请在GetPriceTable之后调用,否则可能获取到的是默认数据
        /// </summary>
        /// <param name="productId">Product identifier.</param>
        public GProductPrice GetLocalPrice (string productId) {
            if (PriceDict.ContainsKey (productId)) {
                return PriceDict [productId];
            } else {
                return GProductPrice.GetDefaultPrice();
            }
        }
        

        public static string GetCurrencyTag (string CurrencyType) {
            if (CurrencyType.ToUpper().Equals("CNY")) {
                return "￥";
            }

            if (CurrencyType.ToUpper().Equals("JPY")) {
                return "￥";
            }

            if (CurrencyType.ToUpper().Equals("EUR")) {
                return "€";
            }

            if (CurrencyType.ToUpper().Equals("GBP")) {
                return "£";
            }

            return "$";
        }

		#endregion

        #region Share Methods

        IEnumerator CallOnDelay(float time, Action evt)
        {
            yield return new WaitForSeconds(time);
            if (evt != null)
            {
                evt.Invoke();
            }
        }

        #endregion
	}
}
