/*
 * Lets the player pick a background track from a list of buttons and confirm the choice. Show
 * stores the close callback and builds one pooled button per SoundBGMList entry, only on first
 * open. A click plays that track as a preview and opens a yes/no dialog. Yes saves the index to
 * PlayerPrefsEx, closes the dialog and reports the index. No replays the saved track. The isActive
 * flag blocks clicks while the confirmation is open.
 */
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Framework.UI.Dialog;
using Client.Framework.Sounds;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.norriria.gameworks;
using Client.Game.Controller;

namespace Client.Game.Dialog
{
    public class BGMSelectDialog : AnimationDialog
    {
        [SerializeField]
        ScrollRect scroll;
        [SerializeField]
        GameObject scrollRoot;
        [SerializeField]
        YesNoDialog confirmDialog;

        [SerializeField] private GameObject buttonPrefab;

        /// <summary>
        /// Set by the first Initalize call, so buttons are built only once even though Show calls
        /// Initalize on every open.
        /// </summary>
        bool initalize = false;
        /// <summary>
        /// Cleared while the confirmation is open and set again by either answer, so the close
        /// button and other track buttons do nothing in between.
        /// </summary>
        bool isActive = false;

        /// <summary>
        /// Starts as a no-op and is replaced in Show. It receives the chosen list index, or -1 when
        /// the dialog is closed without a choice.
        /// </summary>
        Action<int> onCompleted = (_) => { };

        /// <summary>
        /// Each entry pairs the file name passed to SoundManager.PlayBGM with the label shown on
        /// its button. The saved setting is an index into this list, so reordering entries changes
        /// what saved indexes mean.
        /// </summary>
        public static readonly List<BGMData> SoundBGMList = new List<BGMData>{
            new BGMData("tw009","タイトルBGM"),
            new BGMData("yumekatari","ゲームBGM"),
        };

        public static readonly List<string> SoundSEList = new List<string>{
            "boo","coin06","click","bosu11_c","bosu12","kansei","long",
        };

        List<Button> buttonList = new List<Button>();

        void Initalize()
        {
            if (initalize)
            {
                return;
            }
            initalize = true;

            for (int i = 0; i < SoundBGMList.Count; i++)
            {
                // One button per list entry, so with the two entries above the scroll root gets
                // BGMButton0 and BGMButton1.
                GameObject obj = SceneSingleton<ObjectPool>.Instance.CreateGameObject(buttonPrefab);

                obj.transform.SetParent(scrollRoot.transform);
                // SetParent keeps the world transform by default, which can change the local scale
                // under the scroll root, so the scale is reset to one.
                obj.transform.localScale = Vector3.one;
                obj.name = "BGMButton" + i;

                Button button = obj.GetComponent<Button>();

                // Binding in a separate method gives each listener its own copy of the index
                // instead of the shared loop variable.
                AddButtonEvent(button, i);

                //BGM名設定
                Text buttonText = obj.transform.Find("Text").GetComponent<Text>();
                buttonText.text = SoundBGMList[i].name;

                Text pointText = obj.transform.Find("PointText").GetComponent<Text>();
                pointText.text = "25";
            }
        }

        void AddButtonEvent(Button button, int index)
        {
            button.onClick.AddListener(() => OnClickButtons(index));
        }

        public void Show(Action<int> onClosed)
        {
            isActive = true;

            onCompleted = onClosed;

            gameObject.SetActive(true);

            Initalize();

            // A normalized value of 1 scrolls the list back to its top each time the dialog opens.
            scroll.verticalNormalizedPosition = 1.0f;

            base.Show(null);
        }

        public void OnClickClose()
        {
            if (!isActive)
            {
                return;
            }

            onCompleted(-1);
            Close();
        }

        public void OnClickButtons(int index)
        {
            if (!isActive)
            {
                return;
            }
            isActive = false;

            // The track plays at once as a preview, before the player confirms it.
            GameSingleton<SoundManager>.Instance.PlayBGM(SoundBGMList[index].file);
            var message = string.Format("「{0}」にBGMを変更しますか？", SoundBGMList[index].name);

            confirmDialog.Show(string.Empty, message, () =>
            {
                isActive = true;
                confirmDialog.Hide(null);
                Close();

                // Only a confirmed choice is written, so the cancel branch can still read the
                // previous selection.
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.SoundBGMIndex.ToString(), index, true);
                onCompleted(index);
                    
            }, () =>
            {
                isActive = true;
                confirmDialog.Hide(null);
                // Falls back to index 0 when nothing has been saved, then replays that track to
                // undo the preview.
                var selectedIndex = PlayerPrefsEx.GetInt(GameConfig.SaveKey.SoundBGMIndex.ToString(),0);
                GameSingleton<SoundManager>.Instance.PlayBGM(SoundBGMList[selectedIndex].file);

            });

        }

        public class BGMData
        {
            public string file;
            public string name;

            public BGMData(string file, string name)
            {
                this.file = file;
                this.name = name;
            }

        }
    }
}
