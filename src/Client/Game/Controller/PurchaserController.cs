/*
 * Runs the in-app purchase flow on top of a lazily created Purchaser component. ShowItemDialog
 * shows the loading overlay and initializes the purchaser on first use. On success,
 * InializeSuccess merges the static item table into the product list and the purchase dialog
 * opens. A pick in the dialog goes to Buy, which either restores purchases or starts a product
 * purchase. Its callbacks hide the overlay, count purchases in PlayerPrefsEx, notify onBuySuccess
 * and show localized error dialogs. The onClosed callback stored by ShowItemDialog runs at the end
 * of the dialog-close, purchase, restore and error paths, and it stays a no-op until
 * ShowItemDialog sets it.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Client.Framework.Behaviours.UI;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Localization;
using Client.Framework.Purchases;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Puzzle;
using Client.Game.Controller.Puzzle.Commands;
using Client.Game.Dialog;
using Client.Game.Model.Master;
using Client.Game.Puzzle;
using Client.Game.View.Common;
using Client.Game.View.Puzzle;

namespace Client.Game.Controller
{

    /// <summary>
    ///	PurchaserController
    /// </summary>
    public class PurchaserController : SceneSingleton<PurchaserController>
    {
        // ----------------------------------------
        // Keys

        private enum SaveKey
        {
            // 購入回数
            PurchaserBuyCount,
        }
        // ----------------------------------------
        // Classes

        public class ItemData
        {
            /// <summary>
            /// Store product identifier; GetItemData matches it against the keys in
            /// purchaser.productDataList.
            /// </summary>
            public string key;
            public int productId;
            public string prefabName;
            /// <summary>
            /// In the table this is 1 for the single remove-ad entry and 0 for the consumables.
            /// InializeSuccess copies it into the product data and checks for 1 to spot the
            /// remove-ad product.
            /// </summary>
            public int buyableCount;
            public int count;
            /// <summary>
            /// Title and comment hold text keys such as PURCHASE_TITLE_ITEM0 rather than display
            /// text.
            /// </summary>
            public string title;
            public string comment;

            /// <summary> コンストラクタ </summary>
            public ItemData(string key, int productId, string prefabName, int buyableCount, int count, string title, string comment)
            {
                this.key = key;
                this.productId = productId;
                this.prefabName = prefabName;
                this.buyableCount = buyableCount;
                this.count = count;
                this.title = title;
                this.comment = comment;
            }
        }

        // ----------------------------------------
        // Member

        public const string RestoreKey = "com.obvotix.infection.restore";
        /// <summary>
        /// These two keys are passed to onBuySuccess after a restore in place of a product key, so
        /// listeners can tell the restore outcome apart from a product purchase.
        /// </summary>
        public const string RestoreSuccessKey = "com.obvotix.infection.restore.success";
        public const string RestoreFailedKey = "com.obvotix.infection.restore.failed";
        /// <summary>
        /// Handed to Purchaser.Initialize as the non-consumable product set; ConsumableItemList
        /// below is the consumable set.
        /// </summary>
        public static readonly List<string> NonConsumableItemList = new List<string> ()
        {
            "com.obvotix.infection.removead",
        };
        public static readonly List<string> ConsumableItemList = new List<string> ()
        {
            "com.obvotix.infection.item0",
            "com.obvotix.infection.item1",
            "com.obvotix.infection.item2",
            "com.obvotix.infection.item3",
        };
        /// <summary>
        /// Static product table. Every key the purchaser reports must appear here, otherwise
        /// GetItemData returns null for it.
        /// </summary>
        private static readonly List<ItemData> itemList = new List<ItemData>()
        {
            new ItemData( "com.obvotix.infection.removead"
                        , 100
                        , "PurchaseRemoveAdButton"
                        , 1
                        , 0
                        , "PURCHASE_TITLE_REMOVE_AD"
                        , "PURCHASE_COMMENT_REMOVE_AD"
                        ),
            new ItemData( "com.obvotix.infection.item0"
                        , 201
                        , "PurchaseFastItemButton"
                        , 0
                        , 10
                        , "PURCHASE_TITLE_ITEM0"
                        , "PURCHASE_COMMENT_ITEM0"
                        ),
            new ItemData( "com.obvotix.infection.item1"
                        , 202
                        , "PurchaseFastItemButton"
                        , 0
                        , 35
                        , "PURCHASE_TITLE_ITEM1"
                        , "PURCHASE_COMMENT_ITEM1"
                        ),
            new ItemData( "com.obvotix.infection.item2"
                        , 203
                        , "PurchaseFastItemButton"
                        , 0
                        , 65
                        , "PURCHASE_TITLE_ITEM2"
                        , "PURCHASE_COMMENT_ITEM2"
                        ),
            new ItemData( "com.obvotix.infection.item3"
                        , 204
                        , "PurchaseFastItemButton"
                        , 0
                        , 130
                        , "PURCHASE_TITLE_ITEM3"
                        , "PURCHASE_COMMENT_ITEM3"
                        ),
        };

        /// <summary>
        /// Assigned in the inspector; LoginedShowItemDialog uses it to list products and open the
        /// dialog.
        /// </summary>
        [SerializeField]
        private PurchaseDialog dialog = null;
        /// <summary>
        /// Backing field for the purchaser property; stays null until the property is first read.
        /// </summary>
        Purchaser _purchaser;
        /// <summary>
        /// Receives a product key, RestoreSuccessKey or RestoreFailedKey. It starts as an empty
        /// lambda so it can be invoked without a null check.
        /// </summary>
        public System.Action<string> onBuySuccess = (result) => { };
        /// <summary>
        /// Completion callback shared by every exit of the flow; ShowItemDialog replaces it on each
        /// call.
        /// </summary>
        System.Action onClosed = () => { };

        // ----------------------------------------
        // Accessor

        /// <summary> ItemDataを取得する </summary>
        public ItemData GetItemData(string key)
        {
            // Linear search over the table; returns null when no entry has the key.
            return itemList.FirstOrDefault(item => item.key == key);
        }

        /// <summary> 購入オブジェクトを取得する </summary>
        Purchaser purchaser
        {
            get
            {
                // On first access a child GameObject named Purchaser is created under this
                // controller's transform and the component is added to it; later reads reuse the
                // same component.
                if (_purchaser == null)
                {
                    var purchaserObj = new GameObject("Purchaser");
                    purchaserObj.transform.SetParent(cachedTransform);
                    _purchaser = purchaserObj.AddComponent<Purchaser>();
                }
                return _purchaser;
            }
        }

        // ----------------------------------------
        // Method

        private void ShowLoading(bool active)
        {
            // ロード中ダイアログを表示・非表示
            SceneSingleton<LoadingContainer>.Instance.SetActive(active);
        }

        /// <summary> アイテム購入ダイアログを表示する </summary>
        public void ShowItemDialog(System.Action onComplete)
        {
            // Overwrites any callback left from an earlier call, so only the latest caller is
            // notified.
            onClosed = onComplete;

            // ロード画面を表示する
            ShowLoading(true);

            // 初期化済みであれば即座に表示する
            if (purchaser.IsInitialized())
            {
                Debug.Log("ShowItemDialog : LoadingShowItemDialog");
                LoginedShowItemDialog();
            }
            else
            {
                // 初期化する
                Debug.Log("ShowItemDialog : purchaser.Initalize");
                // Initialization reports back through exactly one of the two callbacks passed
                // here, which either opens the dialog or shows an error.
                purchaser.Initialize(NonConsumableItemList, ConsumableItemList, InializeSuccess, OnInitializeFailed);
            }
        }

        /// <summary>
        /// Fills each product entry with productId, prefabName and buyableCount from the table,
        /// restores its stored buy count, then opens the dialog.
        /// </summary>
        private void InializeSuccess()
        {
            Debug.Log("InializeSuccess");

            for (int i = 0; i < purchaser.productDataList.Count; i++)
            {
                var item = GetItemData(purchaser.productDataList[i].key);

                purchaser.productDataList[i].productId = item.productId;
                purchaser.productDataList[i].prefabName = item.prefabName;
                purchaser.productDataList[i].buyableCount = item.buyableCount;

                // Per-product save key built from the enum name plus productId; for example,
                // productId 201 gives "PurchaserBuyCount201".
                var saveKey = SaveKey.PurchaserBuyCount.ToString() + item.productId;
                // 広告削除のもの
                if (purchaser.productDataList[i].buyableCount == 1 && purchaser.productDataList[i].has && i == 0)
                {
                    // This runs when the first product entry has buyableCount 1 and is reported as
                    // owned, and the RemoveAd preference does not hold its own name. The stored
                    // count is then set to 1 and listeners get the product key, so they see the
                    // owned purchase again.
                    if (PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) !=
                        GameConfig.SaveKey.RemoveAd.ToString())
                    {
                        PlayerPrefsEx.SetInt(saveKey, 1);
                        onBuySuccess(purchaser.productDataList[i].key);
                    }
                }

                // buyedCount comes from the saved count, so counts added by OnBuySuccess persist
                // between sessions.
                purchaser.productDataList[i].buyedCount = PlayerPrefsEx.GetInt(saveKey);
            }

            LoginedShowItemDialog();
        }

        private void LoginedShowItemDialog()
        {
            // The loading overlay stays up until SetProducts invokes this callback.
            dialog.SetProducts(purchaser.productDataList, () =>
            {
                // ロード画面を非表示
                ShowLoading(false);

                // A pick in the dialog starts Buy; whether the purchase finishes or the dialog is
                // closed, onClosed is called.
                dialog.Show(key => Buy(key, result => onClosed()), () => onClosed());
            });
        }

        /// <summary>
        /// Hides the overlay and shows an OK dialog whose message key depends on the failure
        /// reason.
        /// </summary>
        private void OnInitializeFailed(string error)
        {
            // ロード画面を非表示
            ShowLoading(false);

            // The error name picks a numbered suffix; for example, "PurchasingUnavailable" gives
            // "DIALOG_PURCHASE_ERROR2". An unrecognized error keeps the bare key.
            var message = "DIALOG_PURCHASE_ERROR";

            Debug.Log("OnInitializeFailed:" + error);
            switch (error)
            {
                case "UserCancelled":
                    {
                        message += "1";
                        break;
                    }
                case "PurchasingUnavailable":
                    {
                        message += "2";
                        break;
                    }
                case "NoProductsAvailable":
                    {
                        message += "3";
                        break;
                    }
                case "AppNotKnown":
                    {
                        message += "4";
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // The dialog has an empty title, and onClosed runs after the player presses OK.
            SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText(message), () => onClosed());
        }

        /// <summary> 購入 </summary>
        /// <param name="itemKey">Item key.</param>
		public void Buy(string itemKey, System.Action<string> onSuccess)
        {
            // ロード画面を表示する
            ShowLoading(true);

            // The restore key is handled separately from product keys and never reaches
            // BuyProductID.
            if (itemKey == RestoreKey)
            {
                // Products restored by the store go through OnBuySuccess, so each one is counted
                // and announced like a fresh purchase before the restore result arrives.
                purchaser.onBuySuccess = OnBuySuccess;
                purchaser.RestorePurchases((bool result) =>
                {
                    // The listener is told the overall restore outcome, then the overlay is hidden
                    // and the flow closes.
                    onBuySuccess(result ? RestoreSuccessKey : RestoreFailedKey);

                    // ロード画面を非表示
                    ShowLoading(false);

                    onClosed();
                });
            }
            else
            {
                // Returns whether the purchase could start; when it did, OnBuySuccess or
                // OnBuyFailed finishes the flow.
                var start = purchaser.BuyProductID(itemKey, OnBuySuccess, OnBuyFailed);

                // The purchase never started, so no purchase callback will close the flow; it is
                // closed here instead.
                if (!start)
                {
                    Debug.Log("エラーが発生したため、購入をキャンセルします");

                    // ロード画面を非表示
                    ShowLoading(false);

                    onClosed();
                }
            }
        }

        /// <summary>
        /// result is the purchased product key. It is looked up in the table to find the productId
        /// for the counter.
        /// </summary>
        private void OnBuySuccess(string result)
        {
            // ロード画面を非表示
            ShowLoading(false);

            var item = GetItemData(result);

            Debug.Log("購入完了:" + result);
			onBuySuccess(result);

            // Increments the same key InializeSuccess reads; for example, a first purchase of
            // item1 moves "PurchaserBuyCount202" from 0 to 1.
            var key = SaveKey.PurchaserBuyCount.ToString() + item.productId;
            PlayerPrefsEx.AddInt(key, 1);

            onClosed();
        }

        private void OnBuyFailed(string error)
        {
            // ロード画面を非表示
            ShowLoading(false);

            var title = string.Empty;

            // Buy failures use suffixes 5 to 11, separate from the initialization errors 1 to 4.
            // "Unknown" and any unrecognized error both map to 11.
            var message = "DIALOG_PURCHASE_ERROR";

            Debug.Log("OnBuyFailed: " + error);
            switch (error)
            {
                case "PurchasingUnavailable":
                    {
                        message += "5";
                        break;
                    }
                case "ExistingPurchasePending":
                    {
                        message += "6";
                        break;
                    }
                case "ProductUnavailable":
                    {
                        message += "7";
                        break;
                    }
                case "SignatureInvalid":
                    {
                        message += "8";
                        break;
                    }
                case "UserCancelled":
                    {
                        message += "9";
                        break;
                    }
                case "PaymentDeclined":
                    {
                        message += "10";
                        break;
                    }
                case "Unknown":
                default:
                    {
                        message += "11";
                        break;
                    }
            }

            // Unlike the purchase path, an error dialog calls onClosed only after the player
            // dismisses it.
            SceneSingleton<DialogManager>.Instance.ShowOkDialog(title, GameSingleton<LocalizeManager>.Instance.GetText(message), () => onClosed());
        }
    }

}
