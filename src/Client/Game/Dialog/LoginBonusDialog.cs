/*
 * Fills the login bonus dialog's reward images from master data and then opens it. Show reads the
 * bonus entries for one bonus ID and looks up each entry's product. It picks a sprite for each
 * image slot, then hands the caller's close callback to the base dialog's Show.
 */
using System.Collections.Generic;
using Client.Framework.Behaviours.UI.Buttons;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;
using Client.Framework.Utility;
using Client.Game.Controller.Items;
using Client.Game.Controller.Server.Response;
using Client.Game.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.Dialog
{
    public class LoginBonusDialog : AnimationDialog
    {
        [SerializeField]
        private List<Image> loginBonusImageList;

        [SerializeField]
        private List<Image> loginBonusGettedIconList;

        [SerializeField]
        private Text nextComment;

        private bool initalize;

        private System.Action<string> onSelected = (a) => { };
        private System.Action onCancel = () => { };

        /// <summary>
        /// Slot i of loginBonusImageList gets entry i of the master list. The serialized image list
        /// therefore needs at least as many entries as the bonus ID has, or indexing throws.
        /// </summary>
        public void Show(int bonusId, int currentDay, System.Action onClosed)
        {
            var masterManager = GameSingleton<Framework.Dao.MasterManager>.Instance;
            var loginBonusMaster = masterManager.Get<Game.Model.Master.LoginBonusMaster>();
            var loginBonusList = loginBonusMaster.GetList(bonusId);
            for (int i = 0; i < loginBonusList.Count; i++)
            {
                var loginBonus = loginBonusList[i];
                var itemProduct = ProductController.Instance.Get(loginBonus.productId);
                // A product without its own thumbnail falls back to the thumbnail of its first
                // item, so such a product needs at least one entry in itemDataList.
                if (string.IsNullOrEmpty(itemProduct.thumbnail))
                {
                    loginBonusImageList[i].sprite = ItemThumbnailController.Instance.GetItemThumbnail(itemProduct.itemDataList[0].itemId);
                }
                else
                {
                    loginBonusImageList[i].sprite = ItemThumbnailController.Instance.GetProductThumbnail(itemProduct.productId);
                }
            }

            CreateShopLoginBonusList();
            base.Show(onClosed);
        }

        private void CreateShopLoginBonusList()
        {
        }

        public void OnClickClose()
        {
            Close();
        }
    }
}
