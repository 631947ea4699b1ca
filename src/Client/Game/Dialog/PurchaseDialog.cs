/*
 * Builds a scrolling list of purchase buttons from product data once, then wires the selection and
 * cancel callbacks on each Show. SetProducts stores the products and waits for ResourceManager to
 * finish loading before CreateButtonList creates the buttons. isActive gates both handlers: it
 * turns off after a selection, so a second tap does nothing until the next Show.
 */
using System.Collections.Generic;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Game.View.UI;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Localization;
using Client.Game.Model;
using Client.Game.Model.Master;
using Client.Framework.Behaviours.UI.Buttons;
using Client.Framework.Purchases;

namespace Client.Game.Dialog
{
    public class PurchaseDialog : AnimationDialog
    {
        [SerializeField]
        private ScrollRect scroll;

        [SerializeField]
        private GameObject scrollRoot;

        [SerializeField]
        private GameObject PurchaseButtonPrefab;

        [SerializeField]
        private GameObject PurchaseFirstButtonPrefab;

        private System.Collections.Generic.List<ProductData> buttonList;

        private GameObject removeAdButton;

        private bool isActive;
        private bool initalize;

        private System.Action<string> onSelected = (a) => { };
        private System.Action onCancel = () => { };

        /// <summary>
        /// Only the first call builds buttons; later calls run onCompleted at once and ignore the
        /// products passed in.
        /// </summary>
        public void SetProducts(System.Collections.Generic.List<ProductData> products, System.Action onCompleted)
        {
            if (this.initalize)
            {
                onCompleted();
                return;
            }

            this.initalize = true;
            this.buttonList = products;
            // Button creation and onCompleted both wait for the resource-load callback, so the
            // caller learns of completion only after the list exists.
            GameSingleton<ResourceManager>.Instance.ResourcesLoaded(() =>
            {
                CreateButtonList();
                onCompleted();
            });
        }

        private void CreateButtonList()
        {
            var productMaster = GameSingleton<Framework.Dao.MasterManager>.Instance.Get<ProductMaster>();
            for (int i = 0; i < this.buttonList.Count; i++)
            {
                var product = this.buttonList[i];
                // Skips products that are already owned, and limited products whose purchase count
                // has reached the limit. A buyableCount of 0 passes the second test, so 0 works as
                // no limit.
                if (product.has)
                {
                    continue;
                }

                if (product.buyableCount > 0 && product.buyedCount >= product.buyableCount)
                {
                    continue;
                }

                // The first-purchase style button is also skipped once the remove-ads flag is
                // saved, detected by the stored string equalling the key's own name.
                if (product.prefabName == PurchaseFirstButtonPrefab.name)
                {
                    if (PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) == GameConfig.SaveKey.RemoveAd.ToString())
                    {
                        continue;
                    }
                }

                var prefab = product.prefabName == PurchaseFirstButtonPrefab.name ? PurchaseFirstButtonPrefab : PurchaseButtonPrefab;
                var purchaseButton = SceneSingleton<Framework.Pools.ObjectPool>.Instance.CreateGameObject(prefab);
                purchaseButton.transform.SetParent(scrollRoot.transform);
                purchaseButton.transform.localScale = Vector3.one;
                // The name uses the index in products, not the number of buttons created, so
                // skipped products leave gaps in the numbering.
                purchaseButton.name = "PurchaseButton" + i;

                // Only the first product, and only when it has no purchase limit, is kept as
                // removeAdButton so that Show can hide it later.
                if (i == 0)
                {
                    if (product.buyableCount == 0)
                    {
                        this.removeAdButton = purchaseButton;
                    }
                }

                var itemData = SceneSingleton<Controller.PurchaserController>.Instance.GetItemData(product.key);
                var buyList = purchaseButton.GetComponent<Game.View.UI.BuyList>();
                buyList.SetText(product.key, Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText(itemData.title), Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText(itemData.comment), product.localizedPriceString);
                // Each button reports its product key back through OnClickButtons.
                buyList.onSelected = OnClickButtons;
            }

            isActive = true;
        }

        public void Show(System.Action<string> onSelected, System.Action onCancel)
        {
            isActive = true;
            this.onSelected = onSelected;
            this.onCancel = onCancel;

            // Checked on every Show, not only when the list is built, so a flag saved after the
            // buttons were created still hides the button.
            if (this.removeAdButton != null)
            {
                if (PlayerPrefsEx.GetString(GameConfig.SaveKey.RemoveAd.ToString()) == GameConfig.SaveKey.RemoveAd.ToString())
                {
                    this.removeAdButton.SetActive(false);
                }
            }

            base.Show();
        }

        public void OnClickCancel()
        {
            if (!this.isActive)
            {
                return;
            }

            // Cancelling leaves isActive true, unlike a selection.
            Hide(onCancel);
        }

        public void OnClickButtons(string key)
        {
            if (!this.isActive)
            {
                return;
            }

            // isActive is cleared before onSelected runs, so further taps are ignored until Show
            // sets it again.
            this.Close();
            isActive = false;
            onSelected(key);
        }

        /// <summary>
        /// Routes the framework's cancel through OnClickCancel, so it goes through the same
        /// isActive check.
        /// </summary>
        public override void Cancel()
        {
            OnClickCancel();
        }
    }
}
