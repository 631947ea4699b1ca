/*
 * Keeps the character roster: which prefab each character index uses, which indices the player has
 * obtained, the current selection and names per index. Persistent values go through PlayerPrefsEx
 * under keys built from the SaveKey names. Initialize must run first: it seeds and loads the
 * obtained list and starts loading every prefab, and isReady becomes true only when the resource
 * manager reports the loads finished. GetPrefab is usable only after that point, and IsReadyed
 * lets callers wait for it.
 */
using System.Numerics;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.Controller.Actor
{
    public class CharaTypeController : SceneSingleton<CharaTypeController>
    {
        bool initialize = false;

        List<string> prefabList = new List<string> {
            "Spine/Prefab/Chara0",
            "Spine/Prefab/Chara1",
            "Spine/Prefab/Chara2",
            "Spine/Prefab/Chara3",
            "Spine/Prefab/Chara4",
            "Spine/Prefab/Chara5",
        };

        string grandmother = "Spine/Prefab/CharaGranma";

        public bool isReady
        {
            get;
            private set;
        }

        public List<int> gettedCatIndexList
        {
            get;
            private set;
        }

        List<string> defaultName = new List<string> {
            "ねこすけ",
            "しろちゃん",
            "とらきち",
            "はーちゃん",
            "くろすけ",
            "きいちゃん",
        };

        public void Initialize()
        {
            // Repeat calls return here, so seeding and prefab loading happen once.
            if (initialize) {
                return;
            }
            base.Initialize();

            // The list is created before the seeding call because GettedCatIndex appends to it.
            gettedCatIndexList = new List<int>();
            // On a first run with no saved list, index 0 is recorded and saved as obtained, so the
            // reload below yields at least [0].
            if (!PlayerPrefsEx.HasKey(SaveKey.GettedCatIndexList.ToString()))
            {
                GettedCatIndex(0);
            }
            gettedCatIndexList = PlayerPrefsEx.GetList<int>(SaveKey.GettedCatIndexList.ToString());
            
            GameSingleton<ResourceManager>.Instance.LoadPrefabs(prefabList.ToArray());
            GameSingleton<ResourceManager>.Instance.LoadPrefabs(grandmother);
            GameSingleton<ResourceManager>.Instance.ResourcesLoaded(()=>{
                isReady = true;
            });
            initialize = true;
        }

        public int GetCurrentIndex()
        {
            return PlayerPrefsEx.GetInt(SaveKey.CurrentCatIndex.ToString());
        }

        public void SetCurrentIndex(int index)
        {
            PlayerPrefsEx.SetInt(SaveKey.CurrentCatIndex.ToString(), index);
        }

        public void GettedCatIndex(int index)
        {
            gettedCatIndexList.Add(index);
            PlayerPrefsEx.SetList(SaveKey.GettedCatIndexList.ToString(), gettedCatIndexList);
        }

        /// <summary>
        /// A negative index selects the grandmother prefab. Otherwise the index must lie from 0 to
        /// 5, matching the six prefabList entries.
        /// </summary>
        public GameObject GetPrefab(int index)
        {
            if (index < 0)
            {
                return GameSingleton<ResourceManager>.Instance.Get<GameObject>(grandmother);
            }
            else
            {
                return GameSingleton<ResourceManager>.Instance.Get<GameObject>(prefabList[index]);
            }
        }

        public void IsReadyed(Action onLoaded)
        {
            // StartCoroutine runs the coroutine up to its first yield. If loading is already done,
            // onLoaded therefore runs before this call returns; otherwise readiness is polled once
            // per frame.
            StartCoroutine(_waitLoading(onLoaded));
        }

        IEnumerator _waitLoading(Action onLoaded)
        {
            while (true)
            {
                if (isReady) { break; }
                yield return null;
            }
            onLoaded();
        }

        public string GetName(int index)
        {
            // The key is the enum name plus the index, for example "CatName2" for index 2. An
            // empty or missing value falls back to defaultName, so the index must also lie from 0
            // to 5.
            var n = PlayerPrefsEx.GetString(SaveKey.CatName.ToString() + index.ToString());
            if (string.IsNullOrEmpty(n))
            {
                return defaultName[index];
            }
            else
            {
                return n;
            }
        }

        public void SetName(int index, string name)
        {
            PlayerPrefsEx.SetString(SaveKey.CatName.ToString() + index.ToString(), name);
        }

        /// <summary>
        /// The member names themselves are the stored keys, so renaming a member changes which
        /// saved value is read.
        /// </summary>
        enum SaveKey
        {
            CurrentCatIndex,
            GettedCatIndexList,
            CatName,
        }


    }
}
