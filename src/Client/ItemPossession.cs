/*
 * Stores how many of each item id is owned, as a map from item id to count, saved to PlayerPrefsEx
 * as one string. Every public method except Save calls Initialize first, so the map is loaded on
 * first use. Counts are added, reduced and removed at zero or below, and ids can be listed,
 * optionally filtered by master item type.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Model.Master;

namespace Client
{
    /// <summary>
    /// 所持アイテム管理コントローラー
    /// </summary>
    public class ItemPossession : Singleton<ItemPossession>
    {
        private bool _initialized;
        /// <summary>
        /// Item id to owned count; an id is present only while its count is above zero, or after a
        /// zero or negative add.
        /// </summary>
        Dictionary<int,int> itemDict = new Dictionary<int, int>();
        private ItemMaster master;

        /// <summary>
        /// セーブキー
        /// </summary>
        private enum SaveKey
        {
            ItemPossession,
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            if(_initialized){return;}

            _Load();
            master = MasterManager.Instance.Get<ItemMaster>();
            
            _initialized = true;
        }

        /// <summary>
        /// アイテム追加
        /// </summary>
        /// <param name="itemId"></param>
        public void Add(int itemId,int count = 1, bool save = true)
        {
            Initialize();
            if (itemDict.ContainsKey(itemId))
            {
                // Adds to the existing count, e.g. 3 owned plus 2 gives 5.
                itemDict[itemId] += count;
            }
            else
            {
                itemDict[itemId] = count;
            }

            if(save){ Save();}
        }

        public void Destory(int itemId,int count = 1, bool save = true)
        {
            Initialize();
            // Removing an id that is not owned does nothing and saves nothing.
            if (!itemDict.ContainsKey(itemId))
            {
                return;
            }
            
            itemDict[itemId] -= count;
            if (itemDict[itemId] <= 0)
            {
                // A count of zero or below removes the id, so GetItemCount reports 0 for it.
                itemDict.Remove(itemId);
            }
            if(save){ Save();}            
        }

        /// <summary>
        /// アイテムIDのリストを取得する
        /// </summary>
        /// <returns></returns>
        public List<int> GetItemIdList()
        {
            Initialize();

            // Returns a new list, so changing it does not affect the map.
            return new List<int>(itemDict.Keys);
        }

        /// <summary>
        /// アイテムIDのリストを取得する
        /// </summary>
        /// <returns></returns>
        public List<int> GetItemIdList(ItemModel.ItemType type)
        {
            Initialize();
            // Compares the master type string with the enum name, e.g. ItemType.Ability matches
            // type "Ability".
            return new List<int>(itemDict.Keys).Where(id => master.Get(id).type == type.ToString()).ToList();
            
        }

        /// <summary>
        /// アイテムの所持数を取得する
        /// </summary>
        /// <returns></returns>
        public int GetItemCount(int itemId)
        {
            Initialize();
            if (!itemDict.ContainsKey(itemId))
            {
                return 0;
            }

            return itemDict[itemId];
        }


        public void Save()
        {
            var list = new List<string>();
            foreach (var itemId in itemDict.Keys)
            {
                // Each entry is written as id:count and joined with commas, e.g. "5:2,7:1".
                list.Add(string.Format("{0}:{1}",itemId,itemDict[itemId]));
            }

            PlayerPrefsEx.SetString(SaveKey.ItemPossession.ToString(), string.Join(",", list.ToArray()));
        }

        private void _Load()
        {
            // Clears first so entries from an earlier load do not remain.
            itemDict.Clear();

            var str = PlayerPrefsEx.GetString(SaveKey.ItemPossession.ToString());
            var entries = str.Split(',');
            if(entries == null || entries.Length == 0){return;}

            foreach (var itemStr in entries)
            {
                // An empty saved string splits into one empty entry, which is skipped here,
                // leaving the map empty.
                if(string.IsNullOrEmpty(itemStr)){continue;}
                var data = itemStr.Split(':');
                // Reverses Save's format, e.g. "5:2,7:1" gives id 5 with 2 and id 7 with 1; a
                // later duplicate id overwrites an earlier one.
                itemDict[int.Parse(data[0])] = int.Parse(data[1]);
            }
        }
    }
}
