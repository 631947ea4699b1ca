/*
 * Keeps a list of pending items waiting to be received and a saved history of received ones. The
 * Add overloads turn a product id or an item id and count into ItemInventoryModel entries and
 * append them. Recieve grants one pending entry to its target by master item type, stamps it,
 * moves it to the history and removes it. Each change can save both lists to PlayerPrefsEx and
 * calls onUpdateInventory with the new pending count.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Game.Controller.Actor;
using Client.Game.Controller.Items;
using Client.Game.Controller.Timer;
using Client.Game.Model;
using Client.Game.Model.Master;
using Client.Framework.Dao;
using Client.Framework.Server;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// 所持アイテムの管理
    /// </summary>
    public class ItemInventory : Client.Framework.Core.Singleton<ItemInventory>
    {
        private ItemMaster master;
        /// <summary>
        /// Starts as an empty lambda, so Invoke can be called before anyone subscribes.
        /// </summary>
        public Action<int> onUpdateInventory = (a) => { };
        private List<Client.Game.Model.ItemInventoryModel> itemInventoryList = new List<Game.Model.ItemInventoryModel>();
        private List<Client.Game.Model.ItemInventoryModel> recievedInventoryList = new List<Game.Model.ItemInventoryModel>();

        /// <summary>
        /// The history is trimmed only when its count is above this value, before the add in
        /// Recieve, so it can reach 31 entries.
        /// </summary>
        private const int HistoryCount = 30;

        /// <summary>
        /// セーブキー
        /// </summary>
        private enum SaveKey
        {
            // アイテムインベントリ情報リスト
            ItemInventoryList,
            // 受け取ったアイテムなどの履歴
            RecievedItemInventoryList,
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            master = MasterManager.Instance.Get<ItemMaster>();

            // Both lists are replaced by the saved ones, dropping anything added before
            // Initialize.
            itemInventoryList = PlayerPrefsEx.GetList<ItemInventoryModel>(SaveKey.ItemInventoryList.ToString());
            recievedInventoryList = PlayerPrefsEx.GetList<ItemInventoryModel>(SaveKey.RecievedItemInventoryList.ToString());
        }

        /// <summary>
        /// アイテムインベントリのリストに追加
        /// </summary>
        /// <param name="productId"></param>
        public void Add(int productId, string overrideComment = "",int periodDay = 0, bool save = true)
        {
            var productModel = ProductController.Instance.Get(productId);
            if (productModel == null)
            {
                Debug.LogWarningFormat("[ItemInvetory] productId[{0}]がマスターにありません", productId);
                return;
            }
            foreach (var itemData in productModel.itemDataList)
            {
                // An empty overrideComment falls back to the product name, and the same comment is
                // used for every item.
                var comment = string.IsNullOrEmpty(overrideComment) ? productModel.name : overrideComment;
                Add(itemData.itemId, itemData.count, comment, periodDay, save);
            }
        }

        /// <summary>
        /// Builds one entry for the item with the given count, comment and period day.
        /// </summary>
        public void Add(int itemId, int count, string comment,int periodDay = 0, bool save = true)
        {
            var model = new ItemInventoryModel(itemId, count, comment, periodDay);
            Add(model, save);
        }

        /// <summary>
        /// リストに追加
        /// </summary>
        /// <param name="item"></param>
        public void Add(ItemInventoryModel item,bool save = true)
        {
            itemInventoryList.Add(item);
            // Callers that pass save false must call Save themselves for the entry to persist.
            if(save){Save();}
            onUpdateInventory.Invoke(itemInventoryList.Count);
        }

        /// <summary>
        /// セーブ
        /// </summary>
        public void Save()
        {
            PlayerPrefsEx.SetList(SaveKey.ItemInventoryList.ToString(), itemInventoryList);
            PlayerPrefsEx.SetList(SaveKey.RecievedItemInventoryList.ToString(), recievedInventoryList);
        }

        /// <summary>
        /// アイテムインベントリリストを取得
        /// </summary>
        /// <returns></returns>
        public List<Client.Game.Model.ItemInventoryModel> GetItemInventryList()
        {
            // Returns the live list itself, not a copy.
            return itemInventoryList;
        }

        /// <summary>
        /// 受け取り済みリストを取得
        /// </summary>
        /// <returns></returns>
        public List<Client.Game.Model.ItemInventoryModel> GetRecievedInventryList()
        {
            return recievedInventoryList;
        }

        /// <summary>
        /// 全て受け取る
        /// </summary>
        public void AllRecieve()
        {
            // Goes from the end because Recieve removes the entry at the index, which would shift
            // any later index.
            for (var i = itemInventoryList.Count - 1; i >= 0; i--)
            {
                // Each call saves both lists, since save is left at its default.
                Recieve(i);
            }
        }

        /// <summary>
        /// ひとつ受け取る
        /// </summary>
        /// <param name="index"></param>
        public void Recieve(int index, bool save = true)
        {
            // The index must be within the pending list.
            var target = itemInventoryList[index];

            // アイテム取得
            var itemMasterData = master.Get(target.itemId);
            // An item missing from the master is left in the pending list and nothing is saved or
            // notified.
            if(itemMasterData == null){return;}

            switch (itemMasterData.GetItemType())
            {
                case Game.Model.Master.ItemModel.ItemType.Gem:
                    GemManager.Instance.Add(target.count, true, true);
                    break;
                case Game.Model.Master.ItemModel.ItemType.Coin:
                    CoinManager.Instance.Add(target.count, false);
                    break;
                case Game.Model.Master.ItemModel.ItemType.Chara:
                    // The master comment text is parsed as the index passed to
                    // CharaTypeController; it must be an integer.
                    SceneSingleton<CharaTypeController>.Instance.GettedCatIndex(int.Parse(itemMasterData.comment));
                    break;
                case Game.Model.Master.ItemModel.ItemType.StartAbility:
                case Game.Model.Master.ItemModel.ItemType.Ability:
                case Game.Model.Master.ItemModel.ItemType.Equipment:
                    // マグネット & ライフ
                    if (itemMasterData.id == 300)
                    {
                        SceneSingleton<LifeCountController>.Instance.AddLife(1);
                    }
                    else
                    {                    
                        ItemPossession.Instance.Add(itemMasterData.id,target.count);
                    }
                    break;
            }

            // 履歴に保存
            if (recievedInventoryList.Count > HistoryCount)
            {
                recievedInventoryList.RemoveAt(0);
            }

            // 受信日記録
            target.createdAt = DateTimeEx.NowString();

            recievedInventoryList.Add(target);
            // Removal comes after the grant and the move, so target stays valid throughout.
            itemInventoryList.RemoveAt(index);

            if(save){Save();}
            // Reports the pending count left after the removal.
            onUpdateInventory.Invoke(itemInventoryList.Count);
        }
    }
}
