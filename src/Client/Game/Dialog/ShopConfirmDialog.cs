/*
 * Fills in a buy prompt for a shop row and keeps the yes and no callbacks; pressing Yes, pressing
 * No or cancelling hides the dialog and passes the matching callback to Hide.
 */
using System;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Controller.Items;
using Client.Game.Model.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.Dialog
{
    /// <summary>
    /// Asks whether to buy a shop row, naming the product and its price.
    /// </summary>
    public class ShopConfirmDialog : AnimationDialog
    {
        [SerializeField]
        private Text messageText;

        private Action onYes;
        private Action onNo;

        public void Show(ShopModel model, Action onYes, Action onNo)
        {
            this.onYes = onYes;
            this.onNo = onNo;

            var product = Singleton<ProductController>.Instance.Get(model.productId);
            var name = product.name;
            if (string.IsNullOrEmpty(name))
            {
                // A product with no name of its own takes the name of the item in its first item
                // row.
                name = GameSingleton<MasterManager>.Instance.Get<ItemMaster>().Get(product.itemDataList[0].itemId).name;
            }
            // Gem shop rows are priced in gems, any other shop type in coins.
            var price = model.GetShopType() == ShopModel.ShopType.GemShop ? model.gem + "ジェム" : model.coin + "コイン";
            this.messageText.text = string.Format("{0}を{1}で購入しますか？", name, price);
            base.Show();
        }

        public void OnClickYes()
        {
            Hide(this.onYes);
        }

        public void OnClickNo()
        {
            Hide(this.onNo);
        }

        /// <summary>
        /// Cancelling counts as pressing No.
        /// </summary>
        public override void Cancel()
        {
            OnClickNo();
        }
    }
}
