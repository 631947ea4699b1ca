using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.UI.Dialog;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Client.Game.View.Dialog
{
    public class StageStartDialog : AnimationDialog
    {
        public enum Result
        {
            ItemFast,
            MovieFast,
            Normal,
            Cancel,
        }

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text itemCountText;

        [SerializeField]
        private Text movieCountText;

        [SerializeField]
        private UnityEngine.UI.Button itemButton;

        [SerializeField]
        private UnityEngine.UI.Button movieButton;

        private bool selected;

        Action<Result> onSelected = delegate { };

        public void Show(int stageIndex, int itemCount, System.Action<Result> onClosed = null)
        {
            if (this.titleText != null)
            {
                this.titleText.text = GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_START_MESSAGE", stageIndex);
            }

            if (this.itemCountText != null)
            {
                this.itemCountText.text = itemCount.ToString();
            }

            this.itemButton.interactable = (itemCount > 0);

#if Zombie
#else
            int restSkipFastStart = PlayerPrefsEx.GetInt(GameConfig.SaveKey.MovieInterval.ToString(), 0);
            this.movieCountText.text = GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_BTN_MOVIE");
            this.movieButton.interactable = true;
            if (!com.norriria.gameworks.SingletonMono<com.norriria.gameworks.GameworksAdMgr>.Instance.GetRewardPlugin().IsVideoAdAvaliable() || restSkipFastStart > 0)
            {
                this.movieButton.interactable = false;
                if (restSkipFastStart > 0)
                {
                    this.movieCountText.text = GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_BTN_MOVIE_REST_COUNT", restSkipFastStart);
                }
            }
#endif

            this.selected = false;
            this.onSelected = onClosed ?? delegate { };
            base.Show(null);
        }

        public void OnClickItemFastButton()
        {
            if (this.selected)
            {
                return;
            }

            this.selected = true;
            this.onSelected(Result.ItemFast);
            base.Hide();
        }

        public void OnClickMovieFastButton()
        {
            if (this.selected)
            {
                return;
            }

            this.selected = true;
            this.onSelected(Result.MovieFast);
            base.Hide();
        }

        public void OnClickNormalButton()
        {
            if (this.selected)
            {
                return;
            }

            this.selected = true;
            this.onSelected(Result.Normal);
            base.Hide();
        }

        public void OnClickCancelButton()
        {
            if (this.selected)
            {
                return;
            }

            this.selected = true;
            this.onSelected(Result.Cancel);
            base.Hide();
        }

        public override void Cancel()
        {
            this.OnClickCancelButton();
        }
    }
}
