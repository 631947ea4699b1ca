/*
 * Offers to restore a heart by watching a movie or spending gems, or to cancel. Show first sets
 * which buttons can be pressed and stores the callback. Each button then reports its Result to
 * that callback without closing the dialog itself.
 */
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;
using Client.Game.View.UI;
using Client.Game.Controller.Timer;
using Client.Framework.Server;

namespace Client.Game.View.Dialog
{
	/// <summary>
	/// ハート回復ダイアログ
	/// </summary>
    public class HeartHealDialog : AnimationDialog
    {
		#region define field

        public enum Result{
            Movie,
            UseGem,
            Cancel,
        }

		[SerializeField] Button gemButton = default;
		[SerializeField] Button movieButton = default;
		[SerializeField] Text movieButtonText = default;

		#endregion define field

		#region private field

		private Action<Result> onSelected = (Result result)=>{};

		#endregion private field

		#region public method

		public void Show(Action<Result> onClosed = null)
        {
            // While the ad timer for this video type reports time left, the movie button shows the
            // remaining time and is disabled. Turning off raycastTarget also stops its image from
            // catching touches.
            if (AdTimeController.GetRestTime(GameConfig.AnalyticsVideoType.MovieHealHeart.ToString(), 600) > 0)
            {
                movieButtonText.text = string.Format("動画回復まであと{0}", AdTimeController.GetRestTimeString(GameConfig.AnalyticsVideoType.MovieHealHeart.ToString()));
                movieButton.interactable = false;
                movieButton.GetComponent<Image>().raycastTarget = false;
            }
            else
            {
                movieButtonText.text = "動画を見てハートを1つ回復";
                movieButton.interactable = true;
                movieButton.GetComponent<Image>().raycastTarget = true;
            }

            //ジェムボタン
            bool isEnoughMoney = GameSingleton<GemManager>.Instance.Gems >= 3;
            // The gem button is enabled only when the player has at least 3 gems.
            gemButton.interactable = isEnoughMoney;
            gemButton.GetComponent<Image>().raycastTarget = isEnoughMoney;

            // A null callback becomes a no-op, so the click handlers can invoke it without
            // checking.
            onSelected = onClosed ?? ((_) => { });
        	base.Show(null);
        }
        
		/// <summary>
		/// 動画ボタンクリック.
		/// </summary>
		public void OnClickMovie()
        {
			onSelected(Result.Movie);
		}
        
		/// <summary>
		/// ジェムボタンクリック.
		/// </summary>
		public void OnClickGem()
        {
			onSelected(Result.UseGem);
		}

		/// <summary>
		/// キャンセルボタンクリック.
		/// </summary>
		public void OnClickCancel()
        {
			onSelected(Result.Cancel);
		}
		#endregion public method
    }
}
