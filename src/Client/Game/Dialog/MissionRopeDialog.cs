/*
 * Shows a three-stage rope-walk mission: a character model over a row of stage tiles, one reward
 * button per stage, and a next button. Callers set the character, rewards and progress through the
 * overridden hooks. SetClearIndex and SetGettedIndex each store a counter and redraw every stage
 * through UpdateStageInfomation. The cancel and challenge handlers call the stored onClosed and
 * onSelected callbacks, and both do nothing while DialogManager reports an active dialog.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Behaviours.UI;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;
using Client.Framework.Utility;
using Client.Game.Controller.Items;
using Client.Game.Model;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Client.Game.Controller.Actor;
using Client.Game.View.Objects;
using Client.Game.Controller.Server.Response;
using Client.Game.Controller.Server.Request;
using Client.Game.Scene;
using Client.Framework.Analytics;
using Client.Game.Controller.Audio;
using Client.Framework.Behaviours.UI.Buttons;
using Client.Game.View.Map;
using Client.Game.View.UI;
using Client.Game.Model.Master;

namespace Client.Game.Dialog
{
    public class MissionRopeDialog : MissionDialog
    {
        [SerializeField]
        private Transform catRoot;

        [SerializeField]
        private List<TiledButtonChip> tiledButtonList;

        [SerializeField]
        private List<ItemRewardButton> itemRewordButtonList;

        [SerializeField]
        private ButtonObserver nextButton;

        /// <summary>
        /// Number of stages drawn; tiledButtonList and itemRewordButtonList each need at least this
        /// many entries.
        /// </summary>
        private const int StageCount = 3;

        private CatContainer catContainer;

        /// <summary>
        /// These act as counts, starting at 0: currentClearIndex is the number of cleared stages,
        /// and currentGettedIndex is the number of stages whose reward is collected.
        /// </summary>
        private int currentClearIndex;
        private int currentGettedIndex;

        public override void Initialize()
        {
            if (this.initalize)
            {
                return;
            }

            this.initalize = true;
        }

        public override void Show(System.Action onClosed)
        {
            // onClosed is stored here and null goes to the base Show, so the caller's callback
            // runs from OnMissionCancel and is not handed to the base dialog.
            this.onClosed = onClosed;

            this.UpdateStageInfomation();

            base.Show(null);
        }

        public override void SetCharaIndex(int index)
        {
            // Any previous character is returned to the pool first, so repeated calls leave only
            // one model under catRoot.
            if (this.catContainer != null)
            {
                SceneSingleton<Framework.Pools.ObjectPool>.Instance.DestroyPool(this.catContainer.gameObject);
                this.catContainer = null;
            }
            this.catContainer = SceneSingleton<Framework.Pools.ObjectPool>.Instance.CreateGameObject<CatContainer>(SceneSingleton<CharaTypeController>.Instance.GetPrefab(index));
            this.catContainer.cachedTransform.SetParent(this.catRoot);
            this.catContainer.InitializeTransform();
            this.catContainer.SetSortingLayer("Object");
            this.catContainer.cachedTransform.localScale = new Vector3(50.0f, 50f, 1.0f);

            int hatItemId = GameSingleton<Game.Controller.Items.EquipmentController>.Instance.GetCurrentHatItemId(index);
            // Only positive item IDs are attached; a value of 0 or below skips the hat, and the
            // neck item is checked separately the same way.
            if (hatItemId > 0)
            {
                GameSingleton<Game.Controller.Items.EquipmentController>.Instance.AttachSprite(this.catContainer.spine, hatItemId);
            }

            int neckItemId = GameSingleton<Game.Controller.Items.EquipmentController>.Instance.GetCurrentNeckItemId(index);
            if (neckItemId > 0)
            {
                GameSingleton<Game.Controller.Items.EquipmentController>.Instance.AttachSprite(this.catContainer.spine, neckItemId);
            }

            // Every newly created character starts on the first tile.
            this.SetPosition(0);
        }

        public override void SetPosition(int index)
        {
            // Tiles are 133 units apart, starting at x = -200: index 0 gives -200, index 1 gives
            // -67, and index 2 gives 66.
            this.catContainer.cachedTransform.localPosition = new Vector3(-200 + index * 133, -10.0f, -5.0f);
        }

        public override void SetClearIndex(int index)
        {
            this.currentClearIndex = index;
            this.UpdateStageInfomation();
        }

        public override void SetGettedIndex(int index)
        {
            this.currentGettedIndex = index;
            this.UpdateStageInfomation();
        }

        public override void SetReward(int stageIndex, int productId)
        {
            Debug.Log("index:" + stageIndex + " / productId:" + productId);
            // stageIndex selects the reward button directly, so it must be 0 to StageCount - 1.
            this.itemRewordButtonList[stageIndex].SetItemSprite(ItemThumbnailController.Instance.GetProductThumbnail(productId));
            // Rewards other than coins and crystals show a fixed generic label, while coins and
            // crystals show the product's thumbnail text. Only the product's first item decides
            // which case applies.
            var reward = "アイテム";
            var product = ProductController.Instance.Get(productId);
            var itemModel = GameSingleton<Framework.Dao.MasterManager>.Instance.Get<Game.Model.Master.ItemMaster>().Get(product.itemDataList[0].itemId);
            if (itemModel.GetItemType() == Model.Master.ItemModel.ItemType.Coin || itemModel.GetItemType() == Game.Model.Master.ItemModel.ItemType.Crystal)
            {
                reward = ItemThumbnailController.Instance.GetProductThumbnailText(productId);
            }
            this.itemRewordButtonList[stageIndex].SetText(reward);
        }

        public override void UpdateStageInfomation()
        {
            for (var i = 0; i < StageCount; i++)
            {
                // Example with currentClearIndex 1: stage 0 is enabled and clear, stage 1 is
                // enabled but not clear, and stage 2 is disabled.
                var enable = i <= this.currentClearIndex;
                var clear = i < this.currentClearIndex;
                this.tiledButtonList[i].Initialize(i + 1, enable, clear ? 1 : 0, (touchIndex) =>
                {
                });

                // With currentGettedIndex 2, the first two reward buttons show as collected.
                this.itemRewordButtonList[i].Getted(i < this.currentGettedIndex ? true : false);
            }

            // The next button stays visible until currentClearIndex reaches 3, that is, until all
            // stages are cleared.
            this.nextButton.SetActive(this.currentClearIndex < StageCount);

            // The title embeds the full weekday name of DateTimeEx.Now, formatted with
            // DateTimeEx.cultureInfo.
            this.titleText.text = string.Format("塀の綱渡りミッション({0})", DateTimeEx.Now.ToString("dddd", Client.Framework.Core.DateTimeEx.cultureInfo));
        }

        public void OnMissionCancel()
        {
            // Ignored while DialogManager.IsActive(true) returns true, so a press made while
            // another dialog is showing does not close this one.
            if (SceneSingleton<DialogManager>.Instance.IsActive(true))
            {
                return;
            }

            this.onClosed();
        }

        /// <summary>
        /// Uses the same guard as OnMissionCancel, then raises onSelected, which is inherited from
        /// MissionDialog.
        /// </summary>
        public void OnCharengeClick()
        {
            if (SceneSingleton<DialogManager>.Instance.IsActive(true))
            {
                return;
            }

            this.onSelected();
        }
    }
}
