/*
 * Shows a given password in a text dialog, setting the text and calling UpdateSize before
 * base.Show so the dialog is sized to fit it.
 */
using Client.Framework.UI.Dialog;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Dialog
{
    /// <summary>
    /// デバイス変更-パスワード表示ダイアログ
    /// </summary>
    public class DeviceChangeShowPasswordDialog : TextDialog
    {
		#region define field

		[SerializeField] Text passwordText = default;
		#endregion define field

		#region public method

		public void Show(string password, Action onClosed)
		{
			this.passwordText.text = password;

			this.UpdateSize();

			base.Show(onClosed);
		}
		#endregion public method
    }
}
