/*
 * Shows a password input dialog: it stores the decide callback, replaces the no-button callback
 * only when one is given, and then shows the dialog with no close callback.
 */
using Client.Framework.UI.Dialog;
using System;

namespace Client.Game.View.Dialog
{
    /// <summary>
    /// デバイス変更-入力パスワードダイアログ
    /// </summary>
    public class DeviceChangeInputPasswordDialog : InputTextDialog
    {
		#region public method
        public void Show(Action<string> onClickedDecide, Action onClickedNoButton = null)
		{
			this.onClickedDecide = onClickedDecide;
			if (onClickedNoButton != null)
			{
				this.onClickedNoButton = onClickedNoButton;
			}
			base.Show (null);
		}
		#endregion public method
    }
}
