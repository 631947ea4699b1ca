/*
 * Manages hat and neck equipment: owned levels, the equipped item per slot index, combined
 * effects, and sprite attachment. Initialize takes each owned Equipment item's possession count
 * from ItemPossession as its level, starts loading the hat and neck sprite sheets, and sets
 * isReady once resources finish loading. Equipped ids are stored in PlayerPrefsEx under keys that
 * include the slot index. Most lookups return a neutral value for item id 0. AttachSprite waits on
 * isReady in a coroutine before swapping Spine sprites.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Behaviours;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Model.Master;
using Client.Game.View.Puzzle;
using UnityEngine;

namespace Client.Game.Controller.Items
{
    public class EquipmentController : GameSingleton<EquipmentController>
    {
        public bool isReady { get; private set; }
        private bool initialize = false;

        private EquipmentMaster master;

        /// <summary>
        /// Maps item id to level; its keys are the owned equipment ids, so it also answers
        /// ownership.
        /// </summary>
        private Dictionary<int, int> gettedItemLevelDict = new Dictionary<int, int>();

        private const string ItemHatSheet = "Spine/Items/itemHats";
        private const string ItemNeckSheet = "Spine/Items/itemNecks";

        /// <summary>
        /// Format strings filled with the slot index; for example, slot 1 gives
        /// "CurrentHat1ItemId".
        /// </summary>
        private const string SaveKeyCurrentHatItemId = "CurrentHat{0}ItemId";
        private const string SaveKeyCurrentNeckItemId = "CurrentNeck{0}ItemId";

        public override void Initialize()
        {
            if (initialize)
            {
                return;
            }
            base.Initialize();

            master = GameSingleton<MasterManager>.Instance.Get<EquipmentMaster>();

            var ids = ItemPossession.Instance.GetItemIdList(ItemModel.ItemType.Equipment);

            gettedItemLevelDict.Clear();
            foreach (var id in ids)
            {
                gettedItemLevelDict[id] = ItemPossession.Instance.GetItemCount(id);
            }

            GameSingleton<ResourceManager>.Instance.LoadSpriteSheets(new string[] { ItemHatSheet, ItemNeckSheet });

            // Until this callback runs, isReady stays false and AttachSprite callbacks keep
            // waiting in their coroutines.
            GameSingleton<ResourceManager>.Instance.ResourcesLoaded(() =>
            {
                isReady = true;
            });

            initialize = true;
        }

        /// <summary>
        /// 現在のHatとNeck情報をまとめたものを、文字列で取得する
        /// </summary>
        public string GetCurrentEffectString(int index)
        {
            return GetCurrentEffectString(GetCurrentHatItemId(index), GetCurrentNeckItemId(index));
        }

        /// <summary>
        /// Hat・Neckの組み合わせの情報を文字列で取得する。
        /// </summary>
        public string GetCurrentEffectString(int hatItemId, int neckItemId)
        {
            var list = GameSingleton<EquipmentController>.Instance.GetCurrentEffectList(hatItemId, neckItemId);
            return EquipmentModel.GetEffectString(list);
        }

        /// <summary>
        /// Effect Listを取得する。Lvはそのまま取得する
        /// </summary>
        public List<EquipmentModel.EffectData> GetEffectDataList(int itemId)
        {
            List<EquipmentModel.EffectData> list = new List<EquipmentModel.EffectData>();
            var mdl = master.Get(itemId);
            if (mdl == null)
            {
                // An id with no master row gives an empty list, so it adds no effects to a
                // combined list.
                return new List<EquipmentModel.EffectData>();
            }

            // Passes the possession count as the level, not the value held in gettedItemLevelDict.
            return mdl.GetEffectDataList(ItemPossession.Instance.GetItemCount(itemId));
        }

        /// <summary>
        /// Effect Listを取得する。Lvはそのまま取得する
        /// 足し算とかしてくれる
        /// </summary>
        public List<EquipmentModel.EffectData> GetCurrentEffectList(int index)
        {
            return GetCurrentEffectList(GetCurrentHatItemId(index), GetCurrentNeckItemId(index));
        }

        /// <summary>
        /// Effect Listを取得する。Hat NeckのIDをそれぞれ指定する。Lvはそのまま取得する
        /// 足し算とかしてくれる
        /// </summary>
        public List<EquipmentModel.EffectData> GetCurrentEffectList(int hatItemId, int neckItemId)
        {
            // The hat's list is the base: a neck effect with the same type and color adds its
            // value into that entry, and any other is appended. Example: a hat with {type A, red,
            // 5} and a neck with {type A, red, 3} and {type B, blue, 2} give {type A, red, 8} and
            // {type B, blue, 2}.
            List<EquipmentModel.EffectData> list = GetEffectDataList(hatItemId);
            var neckList = GetEffectDataList(neckItemId);

            foreach (var neckEffect in neckList)
            {
                var unmatched = true;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].type == neckEffect.type &&
                        list[i].color == neckEffect.color)
                    {
                        list[i].value =
                            list[i].value + neckEffect.value;
                        unmatched = false;
                        // Only the first matching entry takes the neck value.
                        break;
                    }
                }

                if (unmatched)
                {
                    list.Add(neckEffect);
                }
            }

            return list;
        }

        public List<int> GettedHatList(bool sort = false)
        {
            // The filter calls GetEquipmentType, which reads the master row for every owned id.
            var list = gettedItemLevelDict.Keys.Where(itemId => GetEquipmentType(itemId) == EquipmentModel.EquipmentType.Hat).ToList();

            if (sort)
            {
                // Sorted lists go by ascending rarity, then by ascending id, and need a master row
                // for every owned id.
                list = list.OrderBy(id => master.Get(id).rarity).ThenBy(id => id).ToList();
            }

            return list;
        }

        public List<int> GettedNeckList(bool sort = false)
        {
            var list = gettedItemLevelDict.Keys.Where(itemId => GetEquipmentType(itemId) == EquipmentModel.EquipmentType.Neck).ToList();

            if (sort)
            {
                list = list.OrderBy(id => master.Get(id).rarity).ThenBy(id => id).ToList();
            }

            return list;
        }

        /// <summary>
        /// EquipmentType を取得します
        /// itemIdが0の場合、Hatが返却されます
        /// </summary>
        public EquipmentModel.EquipmentType GetEquipmentType(int itemId)
        {
            if (itemId == 0)
            {
                return EquipmentModel.EquipmentType.Hat;
            }

            return master.Get(itemId).GetEquipmentType();
        }

        /// <summary>
        /// Ownership means a key in the level map, which only Initialize and Acquire fill.
        /// </summary>
        public bool IsGetted(int itemId)
        {
            if (itemId == 0)
            {
                return false;
            }

            return gettedItemLevelDict.ContainsKey(itemId);
        }

        public int GetLevel(int itemId)
        {
            if (itemId == 0)
            {
                return 0;
            }

            if (!gettedItemLevelDict.ContainsKey(itemId))
            {
                return 0;
            }

            return gettedItemLevelDict[itemId];
        }

        public int GetRarity(int itemId)
        {
            if (itemId == 0)
            {
                return 0;
            }

            var mdl = master.Get(itemId);
            return mdl.rarity;
        }

        public string GetName(int itemId)
        {
            if (itemId == 0)
            {
                return string.Empty;
            }

            // The name comes from ItemMaster, not from the equipment master.
            var mdl = GameSingleton<MasterManager>.Instance.Get<ItemMaster>().Get(itemId);
            return mdl.name;
        }

        public Sprite GetSprite(int itemId, int index = 0)
        {
            if (itemId == 0)
            {
                return null;
            }

            var mdl = master.Get(itemId);
            // The sheet is chosen by equipment type, and index selects one of the model's sprite
            // names; AttachSprite passes the slot position as that index.
            return GameSingleton<ResourceManager>.Instance.GetSprite(mdl.GetEquipmentType() == EquipmentModel.EquipmentType.Hat ? ItemHatSheet : ItemNeckSheet, mdl.GetSpriteName()[index]);
        }

        public int GetCurrentHatItemId(int index)
        {
            var key = string.Format(SaveKeyCurrentHatItemId, index);
            return PlayerPrefsEx.GetInt(key);
        }

        public int GetCurrentNeckItemId(int index)
        {
            var key = string.Format(SaveKeyCurrentNeckItemId, index);
            return PlayerPrefsEx.GetInt(key);
        }

        /// <summary>
        /// 装備を変更します。
        /// 所持していなくても変更できます
        /// </summary>
        public void Equipment(int index, int itemId, EquipmentModel.EquipmentType type)
        {
            // Any type other than Hat is stored as the neck item.
            if (type == EquipmentModel.EquipmentType.Hat)
            {
                var key = string.Format(SaveKeyCurrentHatItemId, index);
                PlayerPrefsEx.SetInt(key, itemId);
            }
            else
            {
                var key = string.Format(SaveKeyCurrentNeckItemId, index);
                PlayerPrefsEx.SetInt(key, itemId);
            }
        }

        /// <summary>
        /// 装備アイテムを獲得する。すでに持ってるアイテムの場合、レベルが上昇する
        /// </summary>
        /// <returns>すでに持ってるアイテムで、レベルが上昇した場合はtrue</returns>
        public bool Acquire(int itemId, int count = 1)
        {
            // At or above MaxLevel, nothing is added and the method returns true, the same as for
            // a level-up.
            if (gettedItemLevelDict.ContainsKey(itemId) && gettedItemLevelDict[itemId] >= EquipmentModel.MaxLevel)
            {
                // すでに最大を超えていたら増えないよ
                return true;
            }

            // Possession and the level both grow by count, as Initialize reads the level back
            // from possession.
            ItemPossession.Instance.Add(itemId, count);
            if (gettedItemLevelDict.ContainsKey(itemId))
            {
                gettedItemLevelDict[itemId] += count;
                // Lvが上がった
                return true;
            }
            else
            {
                // Example: Acquire on a new item sets level 1 and returns false; a second call
                // makes it 2 and returns true.
                gettedItemLevelDict[itemId] = count;
                return false;
            }
        }

        public void IsReadyed(System.Action onLoaded)
        {
            // Each call starts its own coroutine, so several callbacks can be waiting at once.
            StartCoroutine(_waitLoading(onLoaded));
        }

        private IEnumerator _waitLoading(System.Action onLoaded)
        {
            // Checks once per frame; if loading never completes, onLoaded is never called.
            while (!isReady)
            {
                yield return null;
            }

            onLoaded();
        }

        public void AttachSprite(SpineObserver spine, int itemId)
        {
            if (itemId == 0)
            {
                return;
            }

            AttachSprite(spine, GetEquipmentType(itemId), itemId);
        }

        public void AttachSprite(SpineObserver spine, EquipmentModel.EquipmentType type, int itemId)
        {
            if (itemId == 0)
            {
                return;
            }

            // Initializing here lets attachment work even when nothing else has initialized the
            // controller yet.
            if (!initialize)
            {
                Initialize();
            }

            IsReadyed(() =>
            {
                // The slot list and sprite names are read when the callback runs, after loading,
                // and slot i receives sprite name i.
                var list = master.Get(itemId).GetAttachSlot();
                for (int i = 0; i < list.Count; i++)
                {
                    spine.ReplaceSprite(list[i], GetSprite(itemId, i));
                }
            });
        }
    }
}
