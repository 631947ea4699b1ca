#if UNITY_ANDROID
using System;
using System.Collections.Generic;
using UnityEngine;
using GWCoreUtils;

namespace com.norriria.gameworks {
	[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Performance", "CS0414:Remove unread private members", Justification = "False positive regarding the attributes.")]
	[DisallowMultipleComponent]
	public class GameworkPaymentAndroidMgr : MonoBehaviour, IStoreCallback, IPaymentMgr {

        public class AndroidConfig 
        {        
            public static string MGR_CLASS_NAME = "com.norriria.unitybridge.UnityBridge";

            [Serializable]
            public class QAndroidConfigFile
            {                
                public string WXPAY_APP_ID;
                public string ALIPAY_APP_ID;
                public string SUB_CHANNEL_ID;
                public string PRUCHASE_BASE_UR;

                public bool USE_DEBUG_MODE;
                public bool ACTIVE_ALIPAY = true;
                public bool ACTIVE_WXPAY = true;
            };

            public QAndroidConfigFile Config;

            public AndroidConfig()
            {
            }

            public void ReadConfig(string json)
            {
                var data = Load(json);
                Config = data;
            }

            public static QAndroidConfigFile Load(string json) 
            {
                json = json.Trim(new char[] { '\ufeff' });
                if (json.Contains("{") && json.Contains ("}"))
                {
                    Debug.Log("Load QAndroidConfigFile... ok");
                    return FrameworkUtils.JsonDeserialize<QAndroidConfigFile>(json);
                }
                Debug.Log("Load QAndroidConfigFile... failed");
                return new QAndroidConfigFile(); 
            }

        }        
        
		#region Public properties

        private static GameworkPaymentAndroidMgr s_instance = null;
		public static GameworkPaymentAndroidMgr Instance {
			get {

                if (s_instance == null)
                {
                    var obj = new GameObject("GameworkPaymentAndroidMgr");
                    return obj.AddComponent<GameworkPaymentAndroidMgr>();
                }
				return s_instance;
			}
		}
        				
		public static bool Initialized {
			get {
				return GameworkPaymentAndroidMgr.Instance.m_bInitialized;
			}
		}

		#endregion        
        
		#region Private properties


		private bool m_bInitialized = false;
		private bool isPurchasing;


		private Action onInitAction;
        private Action<string> onPriceTableGet;

		private Action<IPaymentCallbackMsg> consumableDelegate;
		private Action<IPaymentCallbackMsg> nonconsumableDelegate;
		private Action<IPaymentCallbackMsg> failDelegate;
		private Action<string[]> restoreDelegate;		

		private AndroidJavaObject mBridgeInstance;

		#endregion

		#region Unity methods


		void Awake() {
			if (s_instance != null)
			{
				Destroy(this.gameObject);
				return;
			}
			
			s_instance = this;
			DontDestroyOnLoad(this.gameObject);
			
			m_bInitialized = true;
		}

		void OnEnable() {
			
			if (s_instance == null)
			{
				s_instance = this;
			}
			
			if (!m_bInitialized)
				return;
			
		}
		
		void OnDestroy() {
			
			if (s_instance != this)
				return;
			
			s_instance = null;
			
			if (!m_bInitialized)
				return;
			
		}
		
		void Update() {
			
			if (!m_bInitialized)
				return;

		}

		#endregion




		#region Public methods
		public void Init(Action onInitCallback) {

			if (m_bInitialized){
				return;
			}
			
			m_bInitialized = true;
			
			mBridgeInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            mBridgeInstance.Call ("InitPlugin");

            this.onInitAction = onInitCallback;

            var sg = new GWCoreUtils.GWSafeGuard();
            int result = sg.VerifyAddon();
            if (result == 101 || result == 103){
                GWCoreUtils.ExecApplicationQuit();
            }
            sg.Dispose();
		}

        public void SetEnvironment()
        {
            Debug.Log("mGameworksInstance.Call(SetEnvironment);");
            if (mBridgeInstance == null){
                mBridgeInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            }

            mBridgeInstance.Call("SetEnvironment");
            Debug.Log("onInitAction.Invoke();");

            if(this.onInitAction != null){
                this.onInitAction.Invoke();
            }
        }

		public Dictionary< string, GameStoreProduct > GetProductDictionary() {
			return GameworkPaymentMgr.Instance.ProductDictionary;
		}

		public void AddProducts( GameStoreProduct product ) {
			if (!GameworkPaymentMgr.Instance.ProductDictionary.ContainsKey(product.ProductID)){
				Debug.Log( "[GameworksPaymentAndroidMgr]add product " + product.ProductID );
				GameworkPaymentMgr.Instance.ProductDictionary.Add(product.ProductID, product);
			}
		}

        public void BuyConsumable(GameStorePurchaserOptions options)
        {
            consumableDelegate = options.consumableDelegate;
            nonconsumableDelegate = options.nonconsumableDelegate;
            failDelegate = options.failDelegate;
            BuyProduct(options.product);
        }

        public void GetPriceTable(Action<string> onPriceTableGetcallback)
        {
            this.onPriceTableGet = onPriceTableGetcallback;
            Internal_GetPriceTable();
        }

		void BuyProduct(string curProductID) {


			if (this.isPurchasing){
				return;
			}

			this.isPurchasing = true;

			if (Application.platform != RuntimePlatform.Android){	

				if (this.GetProductDictionary().ContainsKey(curProductID)){

					Debug.Log("product found :" + curProductID);

					var product = this.GetProductDictionary()[curProductID];				
					if (product.Consumable){
						if (consumableDelegate!=null) {
							consumableDelegate(new PaymentCallbackMsg(curProductID));
						}
					} else {
						if (nonconsumableDelegate!=null) {
							nonconsumableDelegate(new PaymentCallbackMsg(curProductID));
						}
					}

				}else{
					Debug.LogError("not product found :" + curProductID);
					if (failDelegate!=null) {
						failDelegate(new PaymentCallbackMsg("Item not avaliable."));
					}
				}				

				consumableDelegate = null;
	            nonconsumableDelegate = null;
	            failDelegate = null;
				this.isPurchasing = false;
				
				return;
			}

			// check network
			if (!Internal_GetNetworkAndIMEI()){
				ShowSystemAlert("错误", "当前网络不可用。\n请确认已开启网络或已获取网络权限");
				if (failDelegate!=null) {
					failDelegate(new PaymentCallbackMsg("Network Error"));
				}
				consumableDelegate = null;
	            nonconsumableDelegate = null;
	            failDelegate = null;
				this.isPurchasing = false;
				return;
			}

			if (this.GetProductDictionary().ContainsKey(curProductID)){
				var product = this.GetProductDictionary()[curProductID];
				if (product != null) {
					Debug.Log(string.Format("product={0}", product));
					Debug.Log(string.Format("product.isConsumable={0}", product.Consumable));
					var order = new System.Text.StringBuilder();
					order.Append(product.ProductID);
					order.Append(",");
					order.Append(product.ProductName);
					order.Append(",");
					order.Append(product.ProductDesc);
					order.Append(",");
					if (product.Consumable) {
						order.Append("true");
					} else {
						order.Append("false");
					}
					order.Append(",");
					Internal_PurchaseItem(order.ToString());
					return;
				}
			} else {
				ShowSystemAlert("错误", "暂时无法购买指定的商品");
				if (failDelegate!=null) {
					failDelegate(new PaymentCallbackMsg("Item not avaliable."));
				}
				consumableDelegate = null;
	            nonconsumableDelegate = null;
	            failDelegate = null;
				this.isPurchasing = false;
				return;
			}			

            consumableDelegate = null;
            nonconsumableDelegate = null;
            failDelegate = null;
		}
		
		public void RestorePurchases(Action<string[]> p) {
			
            restoreDelegate = null;

			if (Application.internetReachability == NetworkReachability.NotReachable)
				return;

			Debug.LogWarning("RestorePurchases ");         
			restoreDelegate = p;
			Internal_RestorePurchase();
		}




        public void SavePaymentState()
        {
            Internal_SavePayState();
        }


		#endregion
		


		#region Private methods
        internal void Internal_PurchaseItem(string order) {


            AndroidJavaObject mGameworksInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            mGameworksInstance.Call("PurchaseItem", new object[]{order});

		}

        internal void Internal_RestorePurchase() {

            AndroidJavaObject mGameworksInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            mGameworksInstance.Call("RestorePurchase");		
		}

		internal bool Internal_GetNetworkAndIMEI()
		{
			AndroidJavaObject mGameworksInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
			return mGameworksInstance.Call<bool>("GetNetworkAndIMEI");
		}

        internal string Internal_ReadFromAssets(string configName)
        {

            AndroidJavaObject mGameworksInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            
            Debug.Log("[PAYMENTMGR] Internal_ReadFromAssets:" + configName);
            string json = mGameworksInstance.Call<string>("ReadTextFileFromAssets", new object[]{configName});
            Debug.Log(json);
            return json;
        }

        internal void Internal_SavePayState()
        {
            AndroidJavaObject mGameworksInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            mGameworksInstance.Call("SaveInventory");
        }

        internal void Internal_GetPriceTable()
        {
            AndroidJavaObject mGameworksInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            mGameworksInstance.Call("GetPriceTable");
        }

		#endregion


		#region NATIVE callbacks

		public void OnProcessPurchaseCallback(string callbackStr) {
			this.isPurchasing = false;
			Debug.LogWarning("OnProcessPurchaseCallback" + callbackStr);
			if (callbackStr.Contains(",")){
				var strT = callbackStr.Split(',');
				var productId = strT[0];
				var resultCode = strT[1];
				var orderId = strT[2];
				if (resultCode.Equals(GamepayConst.RESULT_CODE_SUCCESS) &&  this.GetProductDictionary().ContainsKey(productId)){
					var product = this.GetProductDictionary()[productId];
                    if(GameworkPaymentMgr.PriceDict.ContainsKey(productId))
                        OnRecordPurchaseSuccsee(orderId, productId);

					if (product.Consumable){
		            	Debug.LogWarning("consumableDelegate" + callbackStr);
						if (consumableDelegate!=null) {
							consumableDelegate(new PaymentCallbackMsg(callbackStr));
                            consumableDelegate = null;
                            nonconsumableDelegate = null;
                            failDelegate = null;
                            return;
						}
					}else {
		            	Debug.LogWarning("nonconsumableDelegate" + callbackStr);
						if (nonconsumableDelegate!=null) {
							nonconsumableDelegate(new PaymentCallbackMsg(callbackStr));
                            consumableDelegate = null;
                            nonconsumableDelegate = null;
                            failDelegate = null;
                            return;
                        }
					}

				}
				else
				{
					if (failDelegate != null)
					{
						failDelegate(new PaymentCallbackMsg(callbackStr));
					}
					return;
				}
				
			}else{

				if (failDelegate != null)
				{
					failDelegate(new PaymentCallbackMsg(callbackStr));
				}
				return;
			}

			if (failDelegate != null)
			{
				failDelegate(new PaymentCallbackMsg(callbackStr));
			}

		}

		public void OnPurchaseFailedCallback (string callbackStr){
			this.isPurchasing = false;
			Debug.LogWarning("OnPurchaseFailedCallback");
			if (failDelegate != null)
			{
				failDelegate(new PaymentCallbackMsg(callbackStr));
			}
		}

		public void OnRestoreCallback(string callbackStr) {

            var list = new List<string>();

            var result = new Dictionary<string, string>();
            if (callbackStr.Contains("{") && callbackStr.Contains("}"))
            {
                try
                {
                    result = FrameworkUtils.JsonDeserialize<Dictionary<string, string>>(callbackStr);
                }
                catch (Exception)
                {
                    
                }
            }
            
            //将information的信息取出来将非消耗型购买信息返回
            foreach (var key in result.Keys)
            {
                if (result[key].Equals("true"))
                    list.Add(key);
            }
            var appInfo = list.ToArray();
            
            if (restoreDelegate!=null) {
                Debug.LogWarning("OnRestoreCallback:" + callbackStr);
                restoreDelegate(appInfo);
                SavePaymentState();
                return;
            }
            
            Debug.LogWarning("OnRestoreCallback delegate is null");
            restoreDelegate = null;
        }

        public void OnRequestPurchaseCallback(string callback)
        {
            Debug.LogWarning("OnRequestPurchaseCallback :" + callback);

            string orderId = string.Empty;
            string productId = string.Empty;
            string price = string.Empty;
            string currencyType = string.Empty;
            string payWay = string.Empty;

            if (callback.Contains(","))
            {
                var strJ = callback.Split(',');
                if (strJ.Length >= 4)
                {
                    orderId = strJ[0];
                    productId = strJ[1];
                    price = strJ[2];
                    payWay = strJ[3];
                    var localPrice = GameworkPaymentMgr.Instance.GetLocalPrice(productId);
                    OnRecordPurchaseRequest(orderId, productId, localPrice.Price, localPrice.CurrencyType, payWay);
                }
            }
        }
        
        public void OnPriceGetCallback(string callback)
        {
            Debug.LogWarning("OnPriceGetCallback :" + callback);

            if (callback.Contains("{") && callback.Contains("}"))
            {
                try
                {
                    GameworkPaymentMgr.PriceDict = FrameworkUtils.JsonDeserialize<Dictionary<string, GProductPrice>>(callback);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message.ToString());
                }
            }

            if (this.onPriceTableGet != null)
            {
                this.onPriceTableGet(callback);
            }
        }

		#endregion

        #region Share Methods
        public void ShowSystemAlert(string title, string desc) {

			Debug.LogWarning(string.Format("{0}:{1}", title, desc));

			if (mBridgeInstance == null){
				mBridgeInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
			}

			mBridgeInstance.Call ("ShowAlartDialog", new object[]{title, desc});

		}

        public void EnablePaymentSandbox(bool actived)
        {

            Debug.LogFormat("Sandbox enabled :{0}", actived);

            if (mBridgeInstance == null){
                mBridgeInstance = new AndroidJavaObject(AndroidConfig.MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
            }

            mBridgeInstance.Call ("EnablePaymentSandbox", actived);
        }

        public void OnRecordPurchaseRequest(string orderId,
                                                   string productId,
                                                   string price_yuan,
                                                   string currencyType,
                                                   string paymentMethod) {
            float price = 0f;
            float.TryParse(price_yuan, out price);
            Singleton<GameEventMgr>.Instance.Send<TGlobalEvents>(TGlobalEvents.RECORD_PURCHASE_REQUEST, TEventLayer.LayerEnum.GAMEWORKS_INTERNAL, orderId, productId, price, currencyType, paymentMethod);
        }
        
        public void OnRecordPurchaseSuccsee(string orderId,
                                                   string productId) {
            Singleton<GameEventMgr>.Instance.Send<TGlobalEvents>(TGlobalEvents.RECORD_PURCHASE_PURCHASE_SUCCESS, TEventLayer.LayerEnum.GAMEWORKS_INTERNAL, orderId, productId);
        }
        
        public void OnRecordPurchaseFail(string orderId,
                                                   string productId) {
            Singleton<GameEventMgr>.Instance.Send<TGlobalEvents>(TGlobalEvents.RECORD_PURCHASE_PURCHASE_FAIL, TEventLayer.LayerEnum.GAMEWORKS_INTERNAL, orderId, productId);
        }
        

        public void OnRecordPurchaseSuccessOnly (string tradeNo, 
                                                        string productId, 
                                                        string price_yuan, 
                                                        string currencyType, 
                                                        string tradeType) {
                
            float price = 0f;
            float.TryParse(price_yuan, out price);
            Singleton<GameEventMgr>.Instance.Send<TGlobalEvents>(TGlobalEvents.RECORD_PURCHASE_PURCHASE_SUCCESSONLY, TEventLayer.LayerEnum.GAMEWORKS_INTERNAL, tradeNo, productId, price, currencyType, tradeType);
        }        
        #endregion

    }
}
#endif
