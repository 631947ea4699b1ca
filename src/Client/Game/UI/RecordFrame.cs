/*
 * Drives the recorded-play panel on the result window. It lists recorded clips as thumbnails with
 * time ranges, converts a chosen clip to a GIF through RecordManager, previews it in a
 * UniGifImageCustom, and shares it with a localized message. Show activates the root and runs
 * _Initialize, which clears leftover RecordGif files and queues thumbnail loading. Update advances
 * a Step state machine, and callbacks from RecordManager and the GIF loader move it forward.
 * Clicks are ignored unless the step is Idle, and replaceGifIndex and replacedGifPath carry the
 * chosen clip from click to preview to share.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Client.Framework.Behaviours.UI;
using Client.Framework.Behaviours;
using Client.Framework.Sounds;
using Client.Game.Controller.Route;
using Client.Framework.Core;
using Client.Framework.UI;
using Client.Game.UI;
using Client.Framework.Localization;
using Client.Framework.UI.Dialog;
using System.IO;

namespace Client.Game.UI
{
    /// <summary>
    /// リザルトの窓に付いてるやつ
    /// </summary>
    public class RecordFrame : MonoBehaviour
    {
        [SerializeField, ReadOnlyInInspector]
        GameObject rootObject = default;

        [SerializeField, ReadOnlyInInspector]
        RectTransform selectFrame = default;

        [SerializeField, ReadOnlyInInspector]
        RectTransform convertFrame = default;

        [SerializeField, ReadOnlyInInspector]
        Text convertTitleText = default;

        [SerializeField, ReadOnlyInInspector]
        Text convertProgressText = default;

        [SerializeField, ReadOnlyInInspector]
        List<RawImage> thumbnailList = default;

        [SerializeField, ReadOnlyInInspector]
        List<UniGifImageCustom> unigifImageList = default;

        [SerializeField, ReadOnlyInInspector]
        List<Text> timeTextList = default;


        [SerializeField, ReadOnlyInInspector]
        ButtonInteractObserver tweetButton = default;

        [SerializeField, ReadOnlyInInspector]
        ButtonInteractObserver closeButton = default;

        [SerializeField, ReadOnlyInInspector]
        Sprite iconSprite = default;

        [SerializeField, ReadOnlyInInspector]
        Image shareIcon = default;

        [SerializeField, ReadOnlyInInspector]
        Text shareText = default;

        /// <summary>
        /// Number of RecordGif{n}.gif slots, 0 to 3, that _Initialize deletes; OnClickThumbnail
        /// rebuilds the same naming pattern for clips already converted.
        /// </summary>
        const int GifMaxCount = 4; 

        /// <summary>
        /// Both this and deadCount are passed as format arguments to the share text in
        /// OnClickTweet.
        /// </summary>
        [HideInInspector]
        public int stageIndex;

        [HideInInspector]
        public int deadCount;

        /// <summary>
        /// Start time of each recording, read as whole seconds when thumbnail labels are built; it
        /// needs an entry for every index below RecordCount().
        /// </summary>
        [HideInInspector]
        public List<int> recordTimeList = new List<int>();

        /// <summary>
        /// Guards the one-time setup in _Initialize, so later Show calls keep the loaded
        /// thumbnails, the converted clips and the selection.
        /// </summary>
        bool initialize = false;
        int selectIndex = 0;
        int loadThumbnailIndex = 0;
        /// <summary>
        /// Clip whose GIF is waiting to be previewed or was last selected; -1 means none.
        /// </summary>
        int replaceGifIndex = -1;
        /// <summary>
        /// Clips already saved as GIFs; a second click on one reuses its file instead of converting
        /// it again.
        /// </summary>
        List<int> convertedList = new List<int>();

        string replacedGifPath = string.Empty;

        /// <summary>
        /// Fraction from 0 to 1 written by the GIF loader's progress callback and shown as a
        /// percentage by Update.
        /// </summary>
        float createGifProgress = 0.0f;

        /// <summary>
        /// Starts as a no-op; Show overwrites it and OnClickCancel calls it before closing.
        /// </summary>
        Action onClosed = () => {};

        /// <summary>
        /// Stores onClose even when hiding, so Show(false, null) from OnClickCancel clears the
        /// callback.
        /// </summary>
        public void Show(bool active, Action onClose)
        {
            onClosed = onClose;

            rootObject.SetActive(active);
            if (active)
            {
                _Initialize();
            }
        }

        public bool IsActive()
        {
            return rootObject.activeSelf;
        }

        /// <summary>
        /// Phases are thumbnail loading, waiting for RecordManager.Save, waiting for the saved file
        /// before starting the preview, and following the preview's load progress.
        /// </summary>
        enum Step
        {
            Idle = 0,

            LoadInitThumbnail,

            CreatingGif,
            CreatingPreview,
            CreatingPreviewProgress,
        }

        Step step = Step.Idle;

        /// <summary>
        /// Runs on every activation. The confirmation part repeats until the player answers Yes,
        /// while everything after the initialize check happens only once.
        /// </summary>
        void _Initialize()
        {
            //初回表示時に説明付きのトグルキーをInvokeしてあげる感じ
            if (PlayerPrefsEx.GetInt(GameConfig.SaveKey.ReplayMode.ToString(), 0) == 0)
            {
                // Close stays hidden until the dialog is answered either way, so the panel cannot
                // be closed behind it.
                closeButton.SetActive(false);

                SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("RECORD_CATION_DIALOG"),
                    (result) =>
                    {
                        if (result == (int)DialogManager.DialogButtons.Yes)
                        {
                            // Storing 1 stops the dialog from appearing on later activations, and
                            // it is the value the close-button check below reads.
                            PlayerPrefsEx.SetInt(GameConfig.SaveKey.ReplayMode.ToString(), 1);
                            SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("RECORD_CATION_SWITCH_DIALOG"),
                                () =>
                                {
                                });

                            closeButton.SetActive(true);
                        }
                        else
                        {
                            closeButton.SetActive(true);
                        }
                    });
            }

            if (initialize)
            {
                return;
            }

            var buttonKey = "RECORD_BUTTON2";
            shareText.text = GameSingleton<LocalizeManager>.Instance.GetText(buttonKey);

            selectIndex = -1;
            replaceGifIndex = -1;
            // Kept hidden while the first-time confirmation above is still open.
            closeButton.SetActive(PlayerPrefsEx.GetInt(GameConfig.SaveKey.ReplayMode.ToString(), 0) != 0);
            tweetButton.SetActive(false);

            selectFrame.gameObject.SetActive(false);
            convertFrame.gameObject.SetActive(false);

            // シェア用ファイルを削除する
            var persistentDir = Application.persistentDataPath;
            // Removes share files left from an earlier session so a stale GIF is not previewed or
            // shared.
            for (int i = 0; i < GifMaxCount; i++)
            {
                var path = Path.Combine(persistentDir, string.Format("RecordGif{0}.gif", i));
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            loadThumbnailIndex = 0;
            foreach (var thumbnail in thumbnailList)
            {
                thumbnail.gameObject.SetActive(false);
            }

            // Update picks this up on the next frame and requests thumbnails one index at a time.
            step = Step.LoadInitThumbnail;
            initialize = true;
        }

        void Update()
        {
            // The index advances only inside the thumbnail callback; once it reaches RecordCount()
            // the step returns to Idle.
            if (step == Step.LoadInitThumbnail)
            {
                // サムネイルの読み込み
                if (loadThumbnailIndex < SceneSingleton<RecordManager>.Instance.RecordCount())
                {
                    SceneSingleton<RecordManager>.Instance.GetThumbnailTexture(loadThumbnailIndex, (texture) => {
                        thumbnailList[loadThumbnailIndex].texture = texture;
                        thumbnailList[loadThumbnailIndex].gameObject.SetActive(true);

                        var time = recordTimeList[loadThumbnailIndex];
                        // Example: a time of 125 gives 2:05 - 2:15, since each label spans ten
                        // seconds from the start.
                        var min = time / 60;
                        var sec = time % 60; 

                        var endMin = (time + 10) / 60;
                        var endSec = (time + 10) % 60;

                        timeTextList[loadThumbnailIndex].text = string.Format("{0:D1}:{1:D2} - {2:D1}:{3:D2}", min, sec, endMin, endSec);

                        ++loadThumbnailIndex;
                    });
                }
                else
                {
                    step = Step.Idle;
                }
            }

            // RecordManager.progress is read as a 0 to 1 fraction, so 0.456 shows as 45.6%.
            if (step == Step.CreatingGif)
            {
                if (convertFrame.gameObject.activeSelf)
                {
                    convertProgressText.text = string.Format("{0:F1}%", SceneSingleton<RecordManager>.Instance.progress * 100.0f);
                }
            }
            else if (step == Step.CreatingPreview)
            {
                // Polls every frame until the file that Save reported exists; until then the title
                // shows the file-save text.
                if (replaceGifIndex >= 0)
                {
                    convertTitleText.text = GameSingleton<LocalizeManager>.Instance.GetText("RECORD_FILE_SAVE");
                    convertProgressText.text = string.Empty;

                    if (File.Exists(replacedGifPath))
                    {
                        convertTitleText.text = GameSingleton<LocalizeManager>.Instance.GetText("RECORD_PREVIEW");
                        convertProgressText.text = string.Format("{0:F1}%", createGifProgress * 100.0f);

                        // The GIF is loaded only while the panel is visible; if it is hidden, the
                        // step stays CreatingPreview and loading starts once it is shown again.
                        if (rootObject.activeSelf)
                        {
                            Debug.Log("replaceIndex:" + replaceGifIndex);

                            // Both buttons stay hidden while loading so the panel cannot be closed
                            // or shared mid-load.
                            closeButton.SetActive(false);
                            tweetButton.SetActive(false);

                            unigifImageList[replaceGifIndex].Load(replacedGifPath, 
                                                                    (progress) => {
                                                                        createGifProgress = progress;
                                                                    },
                                                                    () => {
                                                                        // When Load finishes, this restores the buttons,
                                                                        // highlights the clip and returns to Idle so
                                                                        // thumbnails respond again.
                                                                        convertFrame.gameObject.SetActive(false);

                                                                        tweetButton.SetActive(true);
                                                                        closeButton.SetActive(true);

                                                                        _SelectFrame(replaceGifIndex);

                                                                        replaceGifIndex = -1;
                                                                        step = Step.Idle;
                                                                    });
                            // Leaving CreatingPreview at once stops Load from being started again
                            // on the next frame.
                            step = Step.CreatingPreviewProgress;
                        }
                    }
                }
            }
            else if (step == Step.CreatingPreviewProgress)
            {
                convertProgressText.text = string.Format("{0:F1}%", createGifProgress * 100.0f);
            }
        }

        /// <summary>
        /// Thumbnail buttons pass their list index. Clicks during any non-Idle step are dropped, so
        /// only one conversion or preview runs at a time.
        /// </summary>
        public void OnClickThumbnail(int index)
        {
            if (step != Step.Idle)
            {
                return;
            }

            // On the first click for a clip, this places the progress frame over its thumbnail and
            // starts saving it.
            if (!convertedList.Contains(index))
            {
                convertFrame.localPosition = thumbnailList[index].rectTransform.localPosition;

                convertFrame.gameObject.SetActive(true);
                convertTitleText.text = GameSingleton<LocalizeManager>.Instance.GetText("RECORD_CONVERT");
                convertProgressText.text = "0.0%";

                //////////////////////////////
                /// シリアライズ作業を開始する
                step = Step.CreatingGif;
                // The callback marks the clip converted and hands its path to Update, which waits
                // for the file and starts the preview.
                SceneSingleton<RecordManager>.Instance.Save(index, (path) =>
                {
                    convertedList.Add(index);
                    replaceGifIndex = index;
                    replacedGifPath = path;
                    createGifProgress = 0.0f;
                    step = Step.CreatingPreview;
                });
            }
            else
            {
                // For a clip already converted, this selects it at once and points sharing at its
                // existing file without reloading the preview.
                _SelectFrame(index);
                replaceGifIndex = index;

                var persistentDir = Application.persistentDataPath;
                replacedGifPath = Path.Combine(persistentDir, string.Format("RecordGif{0}.gif", replaceGifIndex));
                createGifProgress = 1.0f;
                step = Step.Idle;
            }
        }

        /// <summary>
        /// Moves the selection frame over the thumbnail, remembers the index and hides the first
        /// Image found under that thumbnail.
        /// </summary>
        void _SelectFrame(int index)
        {
            selectFrame.localPosition = thumbnailList[index].rectTransform.localPosition;

            selectFrame.gameObject.SetActive(true);

            selectIndex = index;

            var image = thumbnailList[index].GetComponentInChildren<Image>();
            if (image != null) 
            {
                image.gameObject.SetActive(false);
            }
        }

        // Share
        public void OnClickTweet()
        {
            // The attached file is whichever GIF was last converted or selected; the tweet button
            // is first enabled when a preview finishes loading.
            string desc = GameSingleton<LocalizeManager>.Instance.GetText("RECORD_SHARE", stageIndex, deadCount);
            
            SocialConnector.SocialConnector.Share(desc, "share.example/app", replacedGifPath);
        }

        // 閉じる
        public void OnClickCancel()
        {
            // Calls the stored callback first, then hides the panel; the null check matters
            // because an earlier Show call may have stored null.
            if (onClosed != null)
            {
                onClosed();
            }
            Show(false, null);
        }
    }
}
