/*
 * Stands in for the native store outside Android builds, where GameworkPaymentMgr sends purchases,
 * restores and price-table requests here instead of to the Android bridge. Products live in
 * GameworkPaymentMgr's shared ProductDictionary, so both managers see the same catalogue. A
 * purchase stores the caller's delegates, then hands the matching success delegate and the fail
 * delegate to a FakeStoreDialog loaded from Resources, which reports the outcome. Restore and
 * price-table requests answer at once with an empty array and an empty JSON object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GWCoreUtils;

namespace com.norriria.gameworks {
	[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Performance", "CS0414:Remove unread private members", Justification = "False positive regarding the attributes.")]
	[DisallowMultipleComponent]
	public class GameworkPaymentPCStubMgr : MonoBehaviour, IStoreCallback, IPaymentMgr {

		
		#region Public properties
		
		static GameworkPaymentPCStubMgr s_instance = null;
		/// <summary>
		/// Creates a GameObject when no instance exists; AddComponent runs Awake at once, which
		/// registers the component as s_instance, so later reads return that same object.
		/// </summary>
		public static GameworkPaymentPCStubMgr Instance {
			get {
				
				if (s_instance == null)
				{
					var obj = new GameObject("GameworkPaymentAndroidMgr");
					return obj.AddComponent<GameworkPaymentPCStubMgr>();
				}
				return s_instance;
			}
		}
		
		public static bool Initialized {
			get {
				return GameworkPaymentPCStubMgr.Instance.m_bInitialized;
			}
		}
		
		#endregion
		
		#region Private properties

		
		private bool m_bInitialized = false;
		
		
		private Action onInitAction;
        private Action<string> onPriceTableGet;

		private Action<IPaymentCallbackMsg> consumableDelegate;
		private Action<IPaymentCallbackMsg> nonconsumableDelegate;
		private Action<IPaymentCallbackMsg> failDelegate;
		private Action<string[]> restoreDelegate;

		
		#endregion
		
		#region Unity methods
		
		
		/// <summary>
		/// A second copy destroys its own GameObject, so only one manager survives, and the first
		/// one is kept across scene loads.
		/// </summary>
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
		
		/// <summary>
		/// Only the registered instance clears s_instance, so destroying a duplicate in Awake
		/// leaves the live manager in place.
		/// </summary>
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



		#region NATIVE callbacks

        /// <summary>
        /// Left empty: purchases in this stub complete through FakeStoreDialog instead.
        /// </summary>
        public void OnProcessPurchaseCallback(string callback)
        {
        }

        public void OnPurchaseFailedCallback(string callback)
        {
        }

        public void OnRestoreCallback(string callback)
        {
        }

        public void OnRequestPurchaseCallback(string callback)
        {
        }
        
        public void OnPriceGetCallback(string callback)
        {
        }

        #endregion
		
		
		
		
		#region Public methods
		public void Init(Action onInitCallback) {
			
			if (m_bInitialized){
				return;
			}
			
			m_bInitialized = true;
			
			this.onInitAction = onInitCallback;

            Debug.LogWarning("GameworkPaymentPCStubMgr::Init()");
            
            if(this.onInitAction != null){
                this.onInitAction.Invoke();
            }
        }
        
        /// <summary>
        /// Duplicate IDs are ignored, so the first product added under an ID stays.
        /// </summary>
        public void AddProducts(GameStoreProduct product) {
            if (!GameworkPaymentMgr.Instance.ProductDictionary.ContainsKey(product.ProductID))
            {
                Debug.Log( "[GameworkPaymentPCStubMgr]add product " + product.ProductID );
                GameworkPaymentMgr.Instance.ProductDictionary.Add(product.ProductID, product);
            }        
        }
        
        public void SetEnvironment()
        {
            
        }

        /// <summary>
        /// Handles consumable and non-consumable products alike; the fields must be set before
        /// BuyProduct, which reads them to pick the delegate by the product's Consumable flag.
        /// </summary>
        public void BuyConsumable(GameStorePurchaserOptions options)
        {
            consumableDelegate = options.consumableDelegate;
            nonconsumableDelegate = options.nonconsumableDelegate;
            failDelegate = options.failDelegate;
            
            BuyProduct(options.product);
        }


		/// <summary>
		/// Example: a consumable ID whose consumableDelegate is null opens no dialog and calls no
		/// delegate, and the fields are then cleared, so the request ends without any report.
		/// </summary>
		void BuyProduct(string curProductID) {

			if (this.GetProductDictionary().ContainsKey(curProductID)){

				Debug.Log("product found :" + curProductID);

				var product = this.GetProductDictionary()[curProductID];				
				if (product.Consumable){
					if (consumableDelegate!=null) {
						Debug.Log("consumableDelegate found :" + curProductID);
						// The dialog receives the delegate references as arguments, so clearing
						// the fields at the end of BuyProduct does not stop it from reporting the
						// result; parenting keeps it under the persistent manager.
						var dlg = Instantiate<FakeStoreDialog>(Resources.Load<FakeStoreDialog>("UI/_Gameworks_FakeStoreDialog"));
						dlg.gameObject.transform.SetParent(this.gameObject.transform);
						dlg.ButItem(curProductID, consumableDelegate, failDelegate);
					}
				} else {
					if (nonconsumableDelegate!=null) {
						Debug.Log("nonconsumableDelegate found :" + curProductID);
                        var dlg = Instantiate<FakeStoreDialog>(Resources.Load<FakeStoreDialog>("UI/_Gameworks_FakeStoreDialog"));
                        dlg.gameObject.transform.SetParent(this.gameObject.transform);
                        dlg.ButItem(curProductID, nonconsumableDelegate, failDelegate);
                    }
				}

			}else{
				// An unknown ID logs the alert and reports this text through the fail delegate.
				string msg = "product not found";
				ShowSystemAlert("错误", "暂时无法购买指定的商品");
				if (failDelegate!=null) {
					failDelegate(new PaymentCallbackMsg(msg));
				}
				consumableDelegate = null;
				nonconsumableDelegate = null;
				failDelegate = null;				
				return;
			}			
			
			consumableDelegate = null;
			nonconsumableDelegate = null;
			failDelegate = null;
		}
		
		/// <summary>
		/// Answers synchronously with an empty array, meaning no restored products.
		/// </summary>
		public void RestorePurchases(Action<string[]> p) {
			
            restoreDelegate = null;

			Debug.LogWarning("RestorePurchasesore ");         
			restoreDelegate = p;
			restoreDelegate(new string[0]);
		}
		
		/// <summary>
		/// Stores nothing, so PriceDict is unchanged and GetLocalPrice falls back to the default
		/// price.
		/// </summary>
		public void GetPriceTable(Action<string> onPriceTableGetcallback)
        {
            onPriceTableGetcallback("{}");
        }


		#endregion
		
		#region Share Methods
		/// <summary>
		/// Only logs the title and description.
		/// </summary>
		public void ShowSystemAlert(string title, string desc) {
			
			Debug.Log(string.Format("{0}:{1}", title, desc));

		}
        public void EnablePaymentSandbox(bool actived)
        {
            Debug.LogFormat("Sandbox enabled :{0}", actived);

        }
        #endregion

        #region IPaymentMgr implementation

        /// <summary>
        /// Returns the shared dictionary itself, so callers' changes affect GameworkPaymentMgr's
        /// catalogue.
        /// </summary>
        public Dictionary<string, GameStoreProduct> GetProductDictionary()
        {
            return GameworkPaymentMgr.Instance.ProductDictionary;
        }

        #endregion

    }
}
