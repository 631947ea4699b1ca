/*
 * Shows the result screen after a stage. Play fills the title, subtitle and next-button texts for
 * success or failure and shows the stored item count. When points were earned, it adds them to the
 * saved total at once, and Update then counts the displayed total up. Button handlers report the
 * choice through onClick, with the selected flag letting only the first choice through, while
 * _FinishPoint jumps the counter to its end. The video-ad handlers grant one item or a second
 * award of addBasePoint, and the record button opens RecordFrame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Client.Framework.Behaviours.UI;
using Client.Framework.Behaviours;
using Client.Framework.Sounds;
using Client.Game.Controller.Route;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.UI.Dialog;
using Client.Game.UI;
using com.norriria.gameworks;

namespace Client.Game.View.UI
{
    /// <summary>
    /// リザルトの時に出すやつ
    /// </summary>
    public class ResultContainer : SystemBehaviour
    {
        /// <summary>
        /// Choice reported through onClick by the play, stage-select and retry buttons.
        /// </summary>
        public enum Result
        {
            Play = 0,
            ToStageSelect,
            Retry
        }

        [SerializeField, ReadOnlyInInspector]
        public RecordFrame recordFrame = default;

        [SerializeField, ReadOnlyInInspector]
        private CanvasGroupObserver canvasGroup = default;

        [SerializeField, ReadOnlyInInspector]
        private Text titleText = default;

        [SerializeField, ReadOnlyInInspector]
        private Text subTitleText = default;

        [SerializeField, ReadOnlyInInspector]
        ButtonInteractObserver pointButton = default;

        [SerializeField, ReadOnlyInInspector]
        private GameObject retryButton = default;

        [SerializeField, ReadOnlyInInspector]
        Text itemCountText = default;

        [SerializeField, ReadOnlyInInspector]
        GameObject pointRoot = default;

        [SerializeField, ReadOnlyInInspector]
        Text currentPointText = default;

        [SerializeField, ReadOnlyInInspector]
        Text getPointText = default;


        [SerializeField, ReadOnlyInInspector]
        Text nextText = default;

        [SerializeField, ReadOnlyInInspector]
        Image nextIcon = default;

        [SerializeField, ReadOnlyInInspector]
        Sprite iconRetrySprite = default;


        /// <summary>
        /// Defaults to a no-op so handlers can invoke it when nothing has subscribed.
        /// </summary>
        [HideInInspector]
        public Action<Result> onClick = (a) => { };

        enum Step
        {
            Idle = 0,
            PointAnimationStart,
            PointAnimation
        }

        Step step = Step.Idle;
        /// <summary>
        /// Seconds accumulated from Time.deltaTime; reset to 0 each time a wait or a tick
        /// completes.
        /// </summary>
        float interval;

        /// <summary>
        /// currentPoint is the displayed total, addPoint the part not yet counted up, and
        /// addBasePoint the original award reused by the point-doubling video.
        /// </summary>
        int currentPoint = 0, addPoint = 0, addBasePoint = 0;
        /// <summary>
        /// Set by the play, stage-select and retry handlers; once true, every handler that checks
        /// it returns early, so a result is reported at most once.
        /// </summary>
        bool selected = false;
        bool adNativeAdvanceActive = false;

        /// <summary>
        /// ネクストステージ設定
        /// </summary>
        public void SetNextStage(bool active)
        {
        }

        public void LoadNativeAd()
        {
            if (GameSingleton<LocalizeManager>.Instance.GetCurrentShortLang() == "kr")
            {
                return;
            }
        }

        public void ShowNativeAdvance(bool active)
        {
            if (GameSingleton<LocalizeManager>.Instance.GetCurrentShortLang() == "kr")
            {
                return;
            }
        }

        /// <summary>
        /// リザルト演出再生
        /// </summary>
        /// <param name="result">成功or失敗</param>
        /// <param name="currentStage">対象のステージindex + 1を渡す</param>
        /// <param name="nextStage">ネクストステージ有り無し</param>
        /// <param name="addPoint">獲得ポイント</param>
        /// <param name="showNativeAd">Nativeアドバンス出して良いか</param>
        /// <param name="onFaded">フェード終了時</param>
        public void Play(bool result, int currentStage, bool nextStage, int addPoint, bool showNativeAd, Action onFaded)
        {
            Debug.Log("ResultContainer.Play");
            

            // On failure the next button gets the retry icon and text, and the separate retry
            // button is hidden.
            if (result)
            {
                var titleKey = "MAIN_RESULT_TITLE_SUCCESS";
                titleText.text = GameSingleton<LocalizeManager>.Instance.GetText(titleKey);

                // The perfect subtitle is chosen whenever any points were earned.
                var subTitle = addPoint > 0 ? "MAIN_RESULT_SUB_TITLE_SUCCESS_PERFECT" : "MAIN_RESULT_SUB_TITLE_SUCCESS";
                subTitleText.text = GameSingleton<LocalizeManager>.Instance.GetText(subTitle, currentStage);

                nextText.text = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_RESULT_BTN_NEXT_SUCCESS");
            }
            else
            {
                var titleKey = "MAIN_RESULT_TITLE_FAILED";
                titleText.text = GameSingleton<LocalizeManager>.Instance.GetText(titleKey);

                subTitleText.text = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_RESULT_SUB_TITLE_FAILED", currentStage);

                nextIcon.sprite = iconRetrySprite;
                nextText.text = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_RESULT_BTN_NEXT_FAILED");

                retryButton.SetActive(false);
            }

            // アイテム数
            int itemCount = PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0);
            itemCountText.text = itemCount.ToString();

            // With no award, the point display and doubling button are hidden and no animation
            // runs.
            if (addPoint <= 0)
            {
                pointRoot.SetActive(false);
                pointButton.SetActive(false);
                step = Step.Idle;
            }
            else
            {
                pointRoot.SetActive(true);
                pointButton.SetActive(true);
                getPointText.gameObject.SetActive(true);

                // Read before AddInt below, so the display starts at the old total. Example: a
                // saved 100 with addPoint 20 shows 100 and + 20 while the saved value becomes 120,
                // and the animation then counts to 120 and + 0.
                currentPoint = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString(), 0);
                currentPointText.text = currentPoint.ToString();
                getPointText.text = "+ " + addPoint.ToString();

                // ポイント追加
                PlayerPrefsEx.AddInt(GameConfig.SaveKey.CurrentPoint.ToString(), addPoint);

                // The parameter shadows the field, hence this.addPoint.
                this.addPoint = addPoint;
                addBasePoint = addPoint;

                step = Step.PointAnimationStart;
            }


            canvasGroup.gameObject.SetActive(true);
            // Starts the canvas group's transition with onFaded as its completion callback.
            canvasGroup.Play(false, 0.5f, true, onFaded);
        }

        void Update()
        {
            switch (step)
            {
                case Step.PointAnimationStart:
                    {
                        // Waits 1.5 seconds before counting begins.
                        interval += Time.deltaTime;

                        if (interval >= 1.5f)
                        {
                            interval = 0.0f;
                            step = Step.PointAnimation;

                            GameSingleton<SoundManager>.Instance.PlaySE("cancel5");
                        }
                    }
                    break;

                case Step.PointAnimation:
                    {
                        interval += Time.deltaTime;
                        // Moves one point per tick of about 1/30 s, so 20 points take about 0.67
                        // s. Because interval is reset to 0 rather than reduced, a slow frame
                        // still moves only one point.
                        if (interval >= 0.033333335f)
                        {
                            interval = 0.0f;
                            ++currentPoint;
                            --addPoint;

                            currentPointText.text = currentPoint.ToString();
                            getPointText.text = "+ " + addPoint.ToString();

                            GameSingleton<SoundManager>.Instance.PlaySE("cancel5");

                            // Counting ends when the remaining award reaches 0, and the + label is
                            // then hidden.
                            if (addPoint <= 0)
                            {
                                step = Step.Idle;
                                getPointText.gameObject.SetActive(false);

                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Jumps the count to its end, for example a display of 110 with 10 left becomes 120. The
        /// saved total already includes the award, so only the labels change; nothing happens when
        /// Idle.
        /// </summary>
        void _FinishPoint()
        {
            if (step == Step.Idle)
            {
                return;
            }

            currentPoint += addPoint;
            addPoint = 0;
            step = Step.Idle;

            currentPointText.text = currentPoint.ToString();
            getPointText.text = addPoint.ToString();
            getPointText.gameObject.SetActive(false);
        }

        /// <summary>
        /// プレイする
        /// </summary>
        public void OnClickPlay()
        {
            if (selected)
            {
                return;
            }

            selected = true;

            // Snaps the counter so the final total is shown before the choice is handled.
            _FinishPoint();

            ShowNativeAdvance(false);
            onClick(Result.Play);
        }

        /// <summary>
        /// ステージセレクトトップに戻る
        /// </summary>
        public void OnClickStageSelect()
        {
            if (selected)
            {
                return;
            }

            selected = true;

            _FinishPoint();
            SingletonMono<GameAdManager>.Instance.RemoveBanner(); 

            ShowNativeAdvance(false);
            onClick(Result.ToStageSelect);
        }

        // Retry
        public void OnClickRetry()
        {
            // The banner is removed before the selected check, so this happens even after a choice
            // has been made.
            SingletonMono<GameAdManager>.Instance.RemoveBanner();
            if (selected)
            {
                return;
            }

            selected = true;

            _FinishPoint();
            ShowNativeAdvance(false);
            onClick(Result.Retry);
        }

        // 録画
        public void OnClickRecord()
        {
            // Opens the record panel without setting selected, so the other buttons stay usable
            // after it closes; the banner is removed before the check.
            SingletonMono<GameAdManager>.Instance.RemoveBanner();
            if (selected)
            {
                return;
            }

            ShowNativeAdvance(false);
            recordFrame.Show(true,
                () => {
                });
        }

        // 動画広告アイテム
        public void OnClickMovieItemGet()
        {
            if (selected)
            {
                return;
            }

            SingletonMono<GameAdManager>.Instance.RemoveBanner();
            ShowNativeAdvance(false);

            var dialog = SceneSingleton<DialogManager>.Instance;

            // The item is granted only in the video's success callback, and the label is refreshed
            // from the saved count after the confirmation is dismissed.
            dialog.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_MOVIE_ITEM") , (result) => {
                
                if (result == (int)DialogManager.DialogButtons.Yes)
                {
                    // Snaps the counter before the video plays.
                    _FinishPoint();
                    SingletonMono<GameAdManager>.Instance.ShowVideo (() => {
                        PlayerPrefsEx.SetInt(GameConfig.SaveKey.FastItemCount.ToString(), PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0) + 1);
                        dialog.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_GETTED_ITEM"), () => {
							itemCountText.text = PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0).ToString();
                        });
                    },
                    () => {
                        dialog.ShowOkDialog(string.Empty,  GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_MOVIE_ERROR"), () => {
                        });
                    });
                }
            });
        }

        // ポイント２倍
        public void OnClickMoviePoint()
        {
            if (selected)
            {
                return;
            }

            SingletonMono<GameAdManager>.Instance.RemoveBanner();
            ShowNativeAdvance(false);

            var dialog = SceneSingleton<DialogManager>.Instance;

            // The question shows addBasePoint, the amount the video would add again.
            dialog.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("MAIN_DIALOG_MOVIE_POINT", addBasePoint), (result) => {
                if (result == (int)DialogManager.DialogButtons.Yes)
                {
                    _FinishPoint();
                    SingletonMono<GameAdManager>.Instance.ShowVideo (() => {
                        // Hides the doubling button after one successful video; it comes back only
                        // on the next Play with an award.
                        pointButton.SetActive(false);
                        // Saved immediately while the display catches up after the dialog.
                        // Example: a base of 20 with a display of 120 restarts at 120 and counts
                        // to 140, matching the saved total.
                        PlayerPrefsEx.AddInt(GameConfig.SaveKey.CurrentPoint.ToString(), addBasePoint);
                        dialog.ShowOkDialog (string.Empty, GameSingleton<LocalizeManager>.Instance.GetText ("MAIN_DIALOG_MOVIE_POINT_RESULT"), () => {
                            // Restarts the 1.5 s wait and the counting from the currentPoint
                            // already snapped by _FinishPoint.
                            step = Step.PointAnimationStart;

                            addPoint = addBasePoint;
                            getPointText.text = "+ " + addPoint.ToString();
                            getPointText.gameObject.SetActive(true);
                        });
                    },
                    () => {
                        // A failed video only informs the player and adds no points.
                        dialog.ShowOkDialog(string.Empty,  GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_MOVIE_ERROR"), () => {
                        });
                    });
                }
            });
        }
    }
}
