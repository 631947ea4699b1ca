/*
 * Asks the player for an evaluation through three buttons; each button closes the dialog and
 * passes its Result, cast to int, to the callback given to Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Core;
using Client.Framework.Behaviours.UI;
using Client.Framework.Behaviours.UI.Dialog;

namespace Client.Game.Dialog
{
	/// <summary>
	/// 評価ダイアログ
	/// </summary>
    public class EvaluateDialog : AnimationDialog
    {
        #region define field

        public enum Result
        {
            None,
            Evaluate,
            NoEvaluate,
            Later,
        }
        #endregion define field

        #region private field

        /// <summary>
        /// Show must be given a non-null callback, since Close(int) invokes this directly.
        /// </summary>
        private Action<int> onClosed = (int result) => { };

        #endregion private field

        #region public method

        public void Show(Action<int> onClosed)
        {
        	this.onClosed = onClosed;
            // The base close callback is null, so results reach the caller only through onClosed.
            base.Show(null);
        }
        
        /// <summary>
        /// 評価するボタンクリック.
        /// </summary>
        public void OnClickEvaluate()
        {
            Close ((int)Result.Evaluate);
        }

        /// <summary>
        /// 評価しないボタンクリック.
        /// </summary>
        public void OnClickNoEvaluate()
        {
            Close((int)Result.NoEvaluate);
        }

        /// <summary>
        /// 後でするボタンクリック.
        /// </summary>
        public void OnClickLater()
        {
            Close((int)Result.Later);
        }
        #endregion public method

        #region private method

        /// <summary>
        /// Closes first, then reports the result, so the callback runs after the dialog has started
        /// closing.
        /// </summary>
        private void Close(int result)
        {
            Close();
            onClosed(result);
        }
        #endregion private method
    }
}
