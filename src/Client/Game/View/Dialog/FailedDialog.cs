using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Game.Controller.Infection;
using Client.Game.Model.Master;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Dialog
{
    /// <summary>
    /// 失敗ダイアログ
    /// </summary>
    public class FailedDialog : AnimationDialog
    {
        #region define field

        public enum Result
        {
            /// <summary>
            /// もう一度挑戦する.
            /// </summary>
            Retry,
            /// <summary>
            /// やめる.
            /// </summary>
            Exit,
            /// <summary>
            /// もう1手.
            /// </summary>
            AddMove,
        }
        
		[SerializeField] Text stageText = default;
        #endregion define field

        #region private field
        
		/// <summary>
		/// Show overwrites this with its argument, or with one that does nothing when Show() is
		/// called with the default null.
		/// </summary>
		private Action<Result> onSelected = (Result result)=>{};
        #endregion private field

        #region public method

		/// <summary>
		/// Private and not called from any code in this class.
		/// </summary>
		private void SetStageName(string text)
		{
			stageText.text = text;
		}
		
        public void Show(Action<Result> onClosed = null)
        {
            onSelected = onClosed ?? ((_) => { });
        	base.Show(null);
        }
        
        /// <summary>
        /// もう1度挑戦する.
        /// </summary>
        public void OnClickRetry()
        {
            // Clicking a button does not close this dialog; the callback decides what happens
            // next.
            onSelected(Result.Retry);
        }

        /// <summary>
        /// やめる.
        /// </summary>
        public void OnClickExit()
        {
            onSelected(Result.Exit);
        }

        /// <summary>
        /// もう1手ボタンクリック.
        /// </summary>
        public void OnClickAddMove()
        {
            onSelected(Result.AddMove);
        }
        #endregion public method
    }
}
