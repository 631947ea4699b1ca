/*
 * Owns every character model the player holds, the decks that group them by unique id, and the
 * deck currently chosen, all persisted through PlayerPrefsEx. Initialize restores the id counter,
 * loads models and decks, then rebuilds the selected list if a positive deck id was saved. Decks
 * are stored as deck id to a JSON array of unique ids; for example, deck 2 holding ids 4 and 7 is
 * kept as "2" -> "[4,7]". Model and deck edits stay in memory until Save runs, while the id
 * counter is written at each allocation.
 */
using System.Numerics;
using System;
using Client.Framework.Core;
using System.Collections.Generic; 
using Client.Game.Model;
using System.Linq;
using UnityEngine;

namespace Client.Game.Controller.Actors
{
    public class CharaActorManager : GameSingleton<CharaActorManager>
    {
        /// <summary>
        /// Holds the models resolved from the selected deck's ids; SelectDeck rebuilds it whole.
        /// </summary>
        List<CharaActorModel> playerList; // 選択した編成のリスト

        /// <summary>
        /// Maps a deck id to the ordered unique ids of its members. AddDeck keeps each id at most
        /// once per deck.
        /// </summary>
        Dictionary<int, List<int>> deckDict; 

        List<CharaActorModel> allList; // 全部のリスト

        int selectedDeckId = 0; // 選択した編成のID
        int serialUniqId;

        public CharaActorManager()
        {
            
        }


        public void Initialize()
        {
            serialUniqId = PlayerPrefsEx.GetInt(SaveKey.CharaUniqId.ToString());

            Load();

            playerList = new List<CharaActorModel>();

            selectedDeckId = PlayerPrefsEx.GetInt(SaveKey.SelectedDeckId.ToString());

            // Zero means no saved selection, so a deck with id 0 is never restored here.
            if (selectedDeckId > 0)
            {
                SelectDeck(selectedDeckId);
            }
        }

        public void Load()
        {
            var deckStrDict = PlayerPrefsEx.GetDict<string, string>(SaveKey.CharaActorDeckDict.ToString());
            deckDict = new Dictionary<int, List<int>>();
            // Save writes the keys as integer strings, so int.Parse reverses them; a non-numeric
            // key would throw.
            foreach (var key in deckStrDict.Keys)
            {
                int deckId = int.Parse(key);
                deckDict[deckId] = LitJson.JsonMapper.ToObject<List<int>>(deckStrDict[key]);
            }

            allList = PlayerPrefsEx.GetList<CharaActorModel>(SaveKey.CharaActorList.ToString());
            // Each loaded model runs UpdateValue, just as it does after every level change below.
            foreach (CharaActorModel model in allList)
            {
                model.UpdateValue();
            }
        }

        public void Save()
        {
            var deckStrDict = new Dictionary<string, string>();
            foreach (var deckId in deckDict.Keys)
            {
                deckStrDict[deckId.ToString()] = LitJson.JsonMapper.ToJson(deckDict[deckId]);
                Debug.Log("[" + deckId.ToString() + "] = " + deckStrDict[deckId.ToString()]);
            }

            PlayerPrefsEx.SetList(SaveKey.CharaActorList.ToString(), allList);
            PlayerPrefsEx.SetDict(SaveKey.CharaActorDeckDict.ToString(), deckStrDict);
        }

        public CharaActorModel CreateActorModel(int charaId, int uniqId = 0, int level = 1)
        {
            CharaActorModel actorModel = new CharaActorModel(charaId, uniqId);
            actorModel.dopingLevel = level;
            actorModel.UpdateValue();
            return actorModel;
        }

        public CharaActorModel GetCharaActor(int uniqId)
        {
            // This is a linear search that returns null when no model has the id.
            return GetAllList().FirstOrDefault(model => model.GetUniqId() == uniqId);
        }

        public List<CharaActorModel> GetAllList()
        {
            if (allList == null)
            {
                return new List<CharaActorModel>();
            }
            return allList;
        }

        public List<CharaActorModel> GetSelectedList()
        {
            // Before models are loaded, a new empty list is returned instead of playerList.
            if (allList == null)
            {
                return new List<CharaActorModel>();
            }
            return playerList;
        }

        public int AddChara(int charaId)
        {
            // The counter only moves upward, so this method never hands out a removed character's
            // id again.
            var model = CreateActorModel(charaId, GetUniqId());
            allList.Add(model);
            return model.GetUniqId();
        }

        public void RemoveChara(int uniqId)
        {
            var model = GetCharaActor(uniqId);
            if (model == null) { return; }
            allList.Remove(model);
        }

        public void AddDeck(int deckId, int uniqId)
        {
            // Unknown characters are ignored, a missing deck is created on the first add, and
            // duplicates are skipped, so insertion order is kept.
            if (GetCharaActor(uniqId) == null) { return; }
            if (!deckDict.ContainsKey(deckId))
            {
                deckDict[deckId] = new List<int>();
            }
            if (deckDict[deckId].Contains(uniqId)) { return; } 
            deckDict[deckId].Add(uniqId);
        }

        public void SelectDeck(int deckId)
        {
            playerList = new List<CharaActorModel>();
            // The selection id is saved before resolving. deckId must be a key in deckDict, or the
            // indexing below throws KeyNotFoundException.
            PlayerPrefsEx.SetInt(SaveKey.SelectedDeckId.ToString(), deckId);

            foreach (var uniqId in deckDict[deckId])
            {
                playerList.Add(GetCharaActor(uniqId));
            }
        }

        public void AddBaseLevel(int uniqId, int addBaseLevel)
        {
            var model = GetCharaActor(uniqId);
            if (model == null) { return; }
            model.baseLevel += addBaseLevel;
            model.UpdateValue();
        }

        public int ResetBaseLevel(int uniqId)
        {
            return 0;
        }

        /// <summary>
        /// dopingLevel starts at the level passed to CreateActorModel (1 by default), and
        /// ResetDorpingLevel returns it to 1.
        /// </summary>
        public void AddDorpingLevel(int uniqId, int addLevel)
        {
            var model = GetCharaActor(uniqId);
            if (model == null) { return; }
            model.dopingLevel += addLevel;
            model.UpdateValue();
        }

        public void ResetDorpingLevel(int uniqId)
        {
            var model = GetCharaActor(uniqId);
            if (model == null) { return; }
            model.dopingLevel = 1;
            model.UpdateValue();
        }

        /// <summary>
        /// Increments and then persists: a stored value n yields id n+1, written at once so a
        /// restart continues from it.
        /// </summary>
        int GetUniqId()
        {
            serialUniqId++;
            PlayerPrefsEx.SetInt(SaveKey.CharaUniqId.ToString(), serialUniqId);
            return serialUniqId;
        }


        void _DebugPrintDeck()
        {
            foreach (var key in deckDict.Keys)
            {
                Debug.Log("Deck[" + key.ToString() + "]==============");
                Debug.Log(deckDict[key].ToArray().ToStrings().Join(","));
            }
        }

        enum SaveKey
        {
            SelectedDeckId,
            CharaUniqId,
            CharaActorDeckDict,
            CharaActorList,
        }
    }


}
