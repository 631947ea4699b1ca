/*
 * Tracks which area-clear bonuses have been claimed and grants them. Initialize loads the master
 * tables and the saved claim list, a comma-joined string of "areaId-level" tokens. IsGetted
 * matches against those tokens. Give adds every item of the bonus product to ItemInventory, then
 * appends the token and saves the whole list.
 */
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Model.Master;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Client.Game.Controller.Items
{
    public class AreaClearBonusController : GameSingleton<AreaClearBonusController>
    {
        public bool isReady { get; private set; }
        private bool initialize = false;

        private AreaClearBonusMaster master;
        private ItemMaster itemMaster;

        private enum SaveKey
        {
            AreaClearBonus,
        }

        /// <summary>
        /// 保存しているフラグチェック用
        /// </summary>
        private List<string> cleardList = new List<string>();

        public override void Initialize()
        {
            if (initialize)
            {
                return;
            }
            base.Initialize();

            master = GameSingleton<MasterManager>.Instance.Get<AreaClearBonusMaster>();
            itemMaster = GameSingleton<MasterManager>.Instance.Get<ItemMaster>();

            cleardList.Clear();
            var str = PlayerPrefsEx.GetString(SaveKey.AreaClearBonus.ToString());
            // An empty saved string splits into one empty token, which never equals an
            // "areaId-level" token.
            cleardList = str.Split(new char[] { ',' }).ToList();
        }

        public bool IsGetted(int areaId, int level)
        {
            var found = cleardList.FirstOrDefault(str =>
            {
                // Example: areaId 2 and level 1 match only the token "2-1".
                return str == string.Format("{0}-{1}", areaId, level);
            });

            return (found == null ? false : true);
        }

        public Client.Game.Model.ItemProduct Get(int areaId, int level)
        {
            var mdl = master.Get(areaId, level);
            if (mdl == null)
            {
                return null;
            }

            return Singleton<ProductController>.Instance.Get(mdl.productId);
        }

        public void Give(int areaId, int level)
        {
            Debug.Log("Area:" + areaId + " / level:" + level);

            // Give expects Get to find a bonus for this area and level.
            var product = Get(areaId, level);
            foreach (var data in product.itemDataList)
            {
                // 存在深いもしたけど、一応探しておく
                var itemModel = itemMaster.Get(data.itemId);
                if (itemModel == null)
                {
                    Debug.LogWarningFormat("AreaId[{0}] Level[{1}]のAreaClearBonusMasterが設定されていません", areaId, level);
                    // Stops at the first item missing from ItemMaster; items already added stay
                    // added, and the claim is not saved.
                    return;
                }

                // The message shows the area as areaId + 1 and the stars as (level + 1) * 20, so
                // areaId 0 and level 2 read as area 1 with 60 stars.
                ItemInventory.Instance.Add(data.itemId, data.count, string.Format("エリア{0}の星{1}個を獲得した報酬です", areaId + 1, (level + 1) * 20));
            }

            // 保存しておく
            cleardList.Add(string.Format("{0}-{1}", areaId, level));
            // The full list is written each time, so the saved string grows by one token per Give.
            var saveStr = cleardList.ToArray().ToStrings().Join(",");
            PlayerPrefsEx.SetString(SaveKey.AreaClearBonus.ToString(), saveStr);
        }

        public Sprite GetThumbnailSprite(int itemId)
        {
            var itemModel = GameSingleton<MasterManager>.Instance.Get<ItemMaster>().Get(itemId);

            return null;
        }
    }
}
