/*
 * Builds and runs a two-tab shop in which items are bought with gems or coins. A tab handler sets
 * the current shop type and calls CreateShopItemButtonList, which rebuilds the pooled item buttons
 * from ShopMaster rows that match the current currency and day and still have purchases left
 * today. Tapping a button sends the shop id to OnClickButtons. That method checks the balance,
 * shows a confirm dialog, and on confirm buys the product, deducts the price, refreshes the money
 * labels and rebuilds the list. One openDialog flag blocks every tab and button handler while any
 * sub-dialog is open.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Behaviours.UI;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Pools;
using Client.Framework.Server;
using Client.Framework.UI.Dialog;
using Client.Game.Controller;
using Client.Game.Controller.Items;
using Client.Game.Model;
using Client.Game.Model.Master;
using Client.Game.View.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace Client.Game.Dialog
{
    public class ShopDialog : AnimationDialog
    {
        [SerializeField]
        private ShopConfirmDialog shopConfirmDialog;

        [SerializeField]
        private ScrollRect scroll;

        [SerializeField]
        private GameObject scrollRoot;

        [SerializeField]
        private Text gemText;

        [SerializeField]
        private Text coinText;

        [SerializeField]
        private TabButton gemShopTab;

        [SerializeField]
        private TabButton coinShopTab;

        [SerializeField]
        private GameObject shopItemButtonPrefab;

        private List<ProductModel> productList;

        /// <summary>
        /// Holds the buttons currently under scrollRoot; each rebuild hands all of them to the pool
        /// and starts the list again.
        /// </summary>
        private List<ShopItemButton> shopItemButtonList = new List<ShopItemButton>();

        /// <summary>
        /// Set only by the two tab handlers; it picks which rows are listed and which balance is
        /// checked and charged.
        /// </summary>
        private ShopModel.ShopType currentShopType;

        /// <summary>
        /// Fetched on every rebuild; OnClickButtons looks shop ids up here, so a list must have
        /// been built before any button click.
        /// </summary>
        private ShopMaster master;

        private bool initalize;

        /// <summary>
        /// Stays true while a sub-dialog is open; each sub-dialog's close callback sets it back to
        /// false.
        /// </summary>
        private bool openDialog;

        private Action<string> onSelected = delegate {
        };

        private Action onCancel = delegate {
        };

        public override void Show(Action onClosed)
        {
            this._UpdateMoney();
            // Must come before the tab call, because OnClickGemShopTab returns early while the
            // flag is set and would leave the list stale.
            this.openDialog = false;
            this.OnClickGemShopTab();
            base.Show(onClosed);
        }
        //=========================================================
        // __END_OF_SHOW__
        //=========================================================

        private void _UpdateMoney()
        {
            this.gemText.text = GameSingleton<GemManager>.Instance.Gems.ToString();
            this.coinText.text = GameSingleton<CoinManager>.Instance.Coins.ToString();
        }
        //=========================================================
        // __END_OF__UPDATE_MONEY__
        //=========================================================

        private void CreateShopItemButtonList()
        {
            // Previous buttons go back through the pool before new ones are created, so switching
            // tabs never stacks duplicates.
            foreach (var obj in this.shopItemButtonList)
            {
                SceneSingleton<ObjectPool>.Instance.DestroyPool(obj.gameObject);
            }

            this.shopItemButtonList.Clear();

            this.master = GameSingleton<MasterManager>.Instance.Get<ShopMaster>();
            var allList = this.master.allList;
            var productMaster = GameSingleton<MasterManager>.Instance.Get<ProductMaster>();
            var itemMaster = GameSingleton<MasterManager>.Instance.Get<ItemMaster>();
            for (int i = 0; i < allList.Count; i++)
            {
                ShopModel shopModel = allList[i];
                if (this.currentShopType != shopModel.GetShopType())
                {
                    continue;
                }

                // A zero price in the current currency means the row is not sold in this tab, so
                // it is skipped.
                if (this.currentShopType == ShopModel.ShopType.GemShop && shopModel.gem == 0)
                {
                    continue;
                }

                if (this.currentShopType == ShopModel.ShopType.CoinShop && shopModel.coin == 0)
                {
                    continue;
                }

                // Empty, "all" and "All" rows pass on any day; any other value is listed only when
                // DateTimeEx says it matches today.
                if (this._IsSetDay(shopModel.dayOfWeek) && !DateTimeEx.IsDayOfWeek(shopModel.dayOfWeek))
                {
                    continue;
                }

                ItemProduct itemProduct = Singleton<ProductController>.Instance.Get(shopModel.productId);
                // Only the first entry of the product's item list supplies the fallback thumbnail,
                // name, comment and shown quantity.
                ItemModel itemModel = itemMaster.Get(itemProduct.itemDataList[0].itemId);
                int num = shopModel.count;
                // Sold-out check: with count 3 and 3 bought today, 3 <= 3 skips the row; with 2
                // bought, the row is shown.
                if (num <= Singleton<ProductController>.Instance.GetTodayBuyCount(shopModel.productId))
                {
                    continue;
                }

                ShopItemButton shopItemButton = SceneSingleton<ObjectPool>.Instance.CreateGameObject<ShopItemButton>(this.shopItemButtonPrefab);
                shopItemButton.cachedTransform.SetParent(this.scrollRoot.transform);
                shopItemButton.InitializeTransform();
                // i is the row's index in the full master list, so the names of shown buttons can
                // skip numbers.
                shopItemButton.name = "ShopItemButton" + i;
                // The shop id stored here is the value the button passes back to OnClickButtons.
                shopItemButton.SetIndex(shopModel.id);
                Sprite sprite = null;
                if (!string.IsNullOrEmpty(itemProduct.thumbnail))
                {
                    sprite = GameSingleton<ItemThumbnailController>.Instance.GetProductThumbnail(shopModel.productId);
                }
                else
                {
                    sprite = GameSingleton<ItemThumbnailController>.Instance.GetItemThumbnail(itemModel.id);
                }

                string itemName = itemProduct.name;
                if (string.IsNullOrEmpty(itemName))
                {
                    itemName = itemModel.name;
                }

                // Name and comment fall back in the same order: the product's own wins over the
                // item's.
                string comment = itemProduct.comment;
                if (string.IsNullOrEmpty(comment))
                {
                    comment = itemModel.comment;
                }

                bool isLimit = false;
                // isLimit is set only for rows whose dayOfWeek is "all" or "All".
                if (shopModel.dayOfWeek == "all" || shopModel.dayOfWeek == "All")
                {
                    isLimit = true;
                }

                shopItemButton.onClicked = new Action<int>(this.OnClickButtons);
                shopItemButton.SetSprite(sprite);
                shopItemButton.SetText(itemName, itemProduct.itemDataList[0].count, num, comment, isLimit);
                if (shopModel.GetShopType() == ShopModel.ShopType.CoinShop)
                {
                    shopItemButton.SetCoinPrice(shopModel.coin);
                }
                else
                {
                    shopItemButton.SetGemPrice(shopModel.gem);
                }

                this.shopItemButtonList.Add(shopItemButton);
            }
        }
        //=========================================================
        // __END_OF__SHOP_ITEM_LIST__
        //=========================================================

        private bool _IsSetDay(string day)
        {
            // Returns true only for a specific day value; null, empty, "all" and "All" all mean no
            // day restriction.
            if (string.IsNullOrEmpty(day))
            {
                return false;
            }

            if (day == "all" || day == "All")
            {
                return false;
            }

            return true;
        }
        //=========================================================
        // __END_OF__IS_SET_DAY__
        //=========================================================

        public void OnClickCancel()
        {
            base.Hide(this.onCancel);
        }
        //=========================================================
        // __END_OF__ON_CLICK_CANCEL__
        //=========================================================

        public void OnClickGemShopTab()
        {
            // The tab cannot be switched while a sub-dialog is open.
            if (this.openDialog)
            {
                return;
            }

            this.gemShopTab.SetActive(true);
            this.coinShopTab.SetActive(false);
            this.currentShopType = ShopModel.ShopType.GemShop;
            this.CreateShopItemButtonList();
        }
        //=========================================================
        // __END_OF__ON_CLICK_GEM_SHOP_TAB__
        //=========================================================

        public void OnClickCoinShopTab()
        {
            if (this.openDialog)
            {
                return;
            }

            this.gemShopTab.SetActive(false);
            this.coinShopTab.SetActive(true);
            this.currentShopType = ShopModel.ShopType.CoinShop;
            this.CreateShopItemButtonList();
        }
        //=========================================================
        // __END_OF__ON_CLICK_COIN_SHOP_TAB__
        //=========================================================

        public void OnClickBuyButton()
        {
            if (this.openDialog)
            {
                return;
            }

            // Stays locked until the purchaser dialog reports that it has closed.
            this.openDialog = true;
            SceneSingleton<PurchaserController>.Instance.ShowItemDialog(delegate {
                this.openDialog = false;
            });
        }
        //=========================================================
        // __END_OF__ON_CLICK_BUY_BUTTON__
        //=========================================================

        public void OnClickButtons(int shopId)
        {
            Debug.Log("Click :" + shopId);
            if (this.openDialog)
            {
                return;
            }

            ShopModel model = this.master.Get(shopId);
            // Checks the current tab's currency, for example a price of 50 gems against a balance
            // of 40 shows the shortage dialog and stops.
            if (this.currentShopType == ShopModel.ShopType.GemShop)
            {
                if (model.gem > GameSingleton<GemManager>.Instance.Gems)
                {
                    this.openDialog = true;
                    SceneSingleton<DialogManager>.Instance.ShowOkDialog("購入できません", "ジェムが足りません", delegate {
                        this.openDialog = false;
                    });
                    return;
                }
            }
            else if (model.coin > GameSingleton<CoinManager>.Instance.Coins)
            {
                this.openDialog = true;
                SceneSingleton<DialogManager>.Instance.ShowOkDialog("購入できません", "コインが足りません", delegate {
                    this.openDialog = false;
                });
                return;
            }

            // The lock is held from the confirm dialog through the completion dialog and is
            // released only when that closes or on cancel.
            this.openDialog = true;
            this.shopConfirmDialog.Show(model, delegate {
                // Purchase steps run in order: record the buy, deduct the price, refresh the money
                // labels, then rebuild the list so a sold-out row disappears before the completion
                // dialog.
                Singleton<ProductController>.Instance.Buy(model.productId);
                if (this.currentShopType == ShopModel.ShopType.GemShop)
                {
                    GameSingleton<GemManager>.Instance.Add(-model.gem, true, true);
                }
                else
                {
                    GameSingleton<CoinManager>.Instance.Add(-model.coin, false);
                }

                this._UpdateMoney();
                this.CreateShopItemButtonList();
                SceneSingleton<DialogManager>.Instance.ShowOkDialog("購入完了", "購入が完了しました", delegate {
                    this.openDialog = false;
                });
            }, delegate {
                // Cancelling the confirm dialog only releases the lock; nothing is bought or
                // charged.
                this.openDialog = false;
            });
        }
        //=========================================================
        // __END_OF__ON_CLICK_BUTTONS__
        //=========================================================
    }
}
