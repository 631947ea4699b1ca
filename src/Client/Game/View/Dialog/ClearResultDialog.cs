/*
 * Shows the stage clear result: up to three stars that pop in one after another, and a coin reward
 * line. When star popping starts, it counts unfinished star animations in tweening. The movie and
 * exit buttons ignore clicks until that count reaches zero. The coin line appears after the last
 * star finishes and only when coins were earned. The movie button is usable only when coins were
 * earned and a rewarded video ad is available. Clicks report a Result through the callback stored
 * in Show.
 */
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Items;
using Client.Game.Properties;
using Client.Game.Model.Stage;
using Client.Game.Sceane;
using Client.Framework.Effects;
using Client.Framework.Core;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using com.norriria.gameworks;
using Client.Framework.Sounds;

namespace Client.Game.View.Dialog
{
    public class ClearResultDialog : AnimationDialog
    {
        public enum Result
        {
            Movie,
            OK,
        }

        private Action<Result> onSelected = (_) => { };

        [SerializeField] private Text addCoinText;
        [SerializeField] private Button movieButton;
        [SerializeField] private List<GameObject> starList;
        [SerializeField] private TypefaceAnimator textAnimation;
        /// <summary>
        /// Number of star animations still running. Both click handlers return early while it is
        /// above zero.
        /// </summary>
        private int tweening;

        public void Show(
            int addCoins,
            int starCount,
            Action<Result> onClosed = null)
        {
            SetCoins(addCoins);
            // The coin line stays hidden until the star animations finish, even though SetCoins
            // may have just shown it.
            addCoinText.transform.parent.gameObject.SetActive(false);

            //動画ボタンの状態設定
            var buttonActive =
                    addCoins > 0 &&
                    SingletonMono<GameworksAdMgr>.Instance.GetRewardPlugin().IsVideoAdAvaliable();

            movieButton.interactable = buttonActive;
            movieButton.image.raycastTarget = buttonActive;


            textAnimation.progress = 0;
            // With a star count of zero no sequences are created, tweening is already zero, and
            // the coin line stays hidden.
            tweening = starCount;

            for (int i = 0; i < 3; i++)
            {
                if (i >= starCount)
                {
                    starList[i].SetActive(false);
                    continue;
                }

                GameObject star = starList[i];

                star.transform.localScale = Vector3.zero;

                Sequence sequence = DOTween.Sequence();
                // Star i waits 0.7 + 0.4 * i seconds, grows to three times size in 0.25 s, then
                // shrinks back in 0.25 s. The third star therefore finishes at 2.0 s.
                sequence
                    .AppendInterval(0.7f + i * 0.4f)
                    .Append(star.transform.DOScale(new Vector3(3, 3, 3), 0.25f))
                    .Append(star.transform.DOScale(Vector3.one, 0.25f))
            .AppendCallback(() =>
            {
                tweening--;

                        GameSingleton<SoundManager>.Instance.PlaySE("gacha_get");

                if (tweening <= 0)
                {
                            if (addCoins > 0)
                            {
                                addCoinText.transform.parent.gameObject.SetActive(true);
                                buttonActive = SingletonMono<GameworksAdMgr>.Instance.GetRewardPlugin().IsVideoAdAvaliable();
                                PlayTextAnimation();
                            }
                        }
                    });
            }

            // A null callback becomes a no-op, so the click handlers can call onSelected without
            // checking.
            onSelected = onClosed ?? ((_) => { });
            base.Show(null);
        }

        public void PlayTextAnimation()
        {
            textAnimation.Play();
        }

        public void SetCoins(int coins)
        {
            addCoinText.text = string.Format("コイン{0}枚GET!", coins);
            // Hides the coin line entirely when no coins were earned.
            addCoinText.transform.parent.gameObject.SetActive(coins > 0);
        }

        public void OnClickMovie()
        {
            if (tweening > 0)
            {
                return;
            }

            // Disabled before reporting, so the movie result can be sent only once for each Show.
            movieButton.interactable = false;
            onSelected(Result.Movie);
        }

        public void OnClickExit()
        {
            if (tweening > 0)
            {
                return;
            }

            onSelected(Result.OK);
        }
    }
}
