/*
 * Groups product master rows into products by id, keeps a saved purchase log and grants the items
 * of a bought product. Initialize builds the product dictionary from ProductMaster and loads the
 * log from PlayerPrefsEx, sorted by purchase time. Buy records the purchase through RegistLog,
 * then routes each item by its master type to GemManager, CoinManager, ItemInventory or
 * ItemPossession. The log answers last-purchase and today-count queries and is capped at
 * MaxLogCount entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Model;
using Client.Game.Model.Master;
using Client.Framework.Server;

namespace Client.Game.Controller.Items
{
    /// <summary>
    /// 商品の管理
    /// </summary>
    public class ProductController : Singleton<ProductController>
    {
        /// <summary>
        /// 購入履歴リスト
        /// </summary>
        private class ProductLog
        {
            /// <summary>
            /// Parameterless constructor kept alongside the id constructor, so
            /// PlayerPrefsEx.GetList has one to call when it rebuilds the entries.
            /// </summary>
            public ProductLog()
            {
                
            }

            public ProductLog(int productId)
            {
                this.productId = productId;
                // Stored as local-time text; the readers turn it back into a date with
                // DateTime.Parse.
                createdAt = DateTime.Now.ToString();
            }

            /// <summary>
            /// プロダクトID
            /// </summary>
            public int productId { get; set; }

            public string createdAt { get; set; }
        }

        /// <summary>
        /// セーブキー
        /// </summary>
        private enum SaveKey
        {
            ProductLogList,
        }

        private Dictionary<int, Client.Game.Model.ItemProduct> productDict = new Dictionary<int, ItemProduct>();
        private List<ProductLog> productLogList = new List<ProductLog>();

        /// <summary>
        /// The log is capped at this many entries; the oldest one is dropped when it is exceeded.
        /// </summary>
        private int MaxLogCount = 50;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // IDでまとめる
            var master = MasterManager.Instance.Get<ProductMaster>();
            foreach (var model in master.allList)
            {
                if (!productDict.ContainsKey(model.productId))
                {
                    // The first row for an id creates the product; later rows with the same id are
                    // appended to it.
                    productDict[model.productId] = new ItemProduct(model);
                }
                else
                {
                    productDict[model.productId].Add(model);
                }
            }

            // ローカルセーブデータから有効な履歴を取得
            productLogList = PlayerPrefsEx.GetList<ProductLog>(SaveKey.ProductLogList.ToString());
            if (productLogList.Count > 1)
            {
                // Sorting by time puts the newest entry last, which GetLastBuyDay relies on.
                productLogList = productLogList.OrderBy(log => DateTimeEx.ToUnixTime(DateTime.Parse(log.createdAt)))
                    .ToList();
            }
        }

        /// <summary>
        /// 商品ID指定で商品情報取得
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public Client.Game.Model.ItemProduct Get(int productId)
        {
            if (!productDict.ContainsKey(productId))
            {
                return null;
            }
            return productDict[productId];
        }

        /// <summary>
        /// 指定した商品の最後の購入日を取得する
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public string GetLastBuyDay(int productId)
        {
            // Because the list is sorted oldest first and appended to in order, the last match is
            // the latest purchase.
            var productLog = productLogList.LastOrDefault(product => product.productId == productId);
            if (productLog == null)
            {
                return string.Empty;
            }

            return productLog.createdAt;
        }

        /// <summary>
        /// 本日の指定した商品の購入数を取得する
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public int GetTodayBuyCount(int productId)
        {
            var today = DateTime.Today;
            // Compares calendar dates only, so a purchase at any time today counts.
            return productLogList.Count(product => product.productId == productId && 
                                                   DateTime.Parse(product.createdAt).Date == today);
        }

        /// <summary>
        /// 商品購入処理（仮）
        /// </summary>
        /// <param name="productId"></param>
        public void Buy(int productId)
        {
            // マスターデータ一覧を取得
            var itemMaster = MasterManager.Instance.Get<ItemMaster>();

            // 商品の購入日時登録
            RegistLog(productId);

            // アイテム付与
            var product = Get(productId);
            // Get returns null for an unknown id, so the id must exist in the product master.
            foreach (var itemData in product.itemDataList)
            {
                var itemModel = itemMaster.Get(itemData.itemId);

                switch (itemModel.GetItemType())
                {
                    // ダイヤ追加
                    case ItemModel.ItemType.Gem:
                        GemManager.Instance.Add(itemData.count, true, true);
                        break;
                    // コイン追加
                    case ItemModel.ItemType.Coin:
                        CoinManager.Instance.Add(itemData.count, false);
                        break;
                    // キャラクター追加
                    case ItemModel.ItemType.Chara:

                        break;
                    case ItemModel.ItemType.StartAbility:
                    case ItemModel.ItemType.Ability:
                    case ItemModel.ItemType.Equipment:
                        // Item id 300 goes into the pending ItemInventory list with the product
                        // comment; every other item of these types is added straight to
                        // ItemPossession.
                        if (itemModel.id == 300)
                        {
                            ItemInventory.Instance.Add(itemData.itemId,
                                itemData.count,
                                product.comment);
                        }
                        else
                        {                    
                            ItemPossession.Instance.Add(itemData.itemId,itemData.count);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 商品の購入日時登録
        /// </summary>
        /// <param name="productId">商品ID</param>
        public void RegistLog(int productId)
        {
            // 購入日時登録
            productLogList.Add(new ProductLog(productId));
            if (productLogList.Count > MaxLogCount)
            {
                // Removes the oldest entry, e.g. with 51 entries after the add the first is
                // dropped and 50 remain.
                productLogList.RemoveAt(0);
            }
            // The whole list is written back on each call.
            PlayerPrefsEx.SetList(SaveKey.ProductLogList.ToString(), productLogList);
        }

        /// <summary>
        /// 登録信を削除する
        /// </summary>
        public void ClearRegistList()
        {
            // Writes an empty list under the log key, so the next Initialize loads no entries;
            // productLogList in memory is not changed.
            PlayerPrefsEx.SetList(SaveKey.ProductLogList.ToString(), new List<ProductLog>());
        }
    }
}
