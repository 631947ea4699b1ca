/*
 * Shows a message with editable text, then passes the field's text to onDecide or calls onNo. The
 * callbacks given to Show stay in place until the next Show replaces them.
 */
using System;
using Client.Framework.Behaviours.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.UI.Dialog
{
	/// <summary>
	/// A text field with a decide button (decideButton) and a no button (noButton); the back key
	/// answers no.
	/// </summary>
	public class InputTextDialog : AnimationDialog
	{
		[SerializeField] private Text messageText;
		[SerializeField] private InputField inputField;
		[SerializeField] private Button decideButton;
		[SerializeField] private Button noButton;

		protected Action<string> onClickedDecide;
		protected Action onClickedNoButton;

		private void Awake()
		{
			decideButton.onClick.AddListener(OnClickDecide);
			noButton.onClick.AddListener(OnClickNo);
		}

		public void Show(string message, string text, Action<string> onDecide, Action onNo)
		{
			messageText.text = message;
			inputField.text = text;
			onClickedDecide = onDecide;
			onClickedNoButton = onNo;
			Show(null);
		}

		public string text
		{
			get { return inputField.text; }
		}

		public void OnClickDecide()
		{
			// Clicks are ignored unless IsActive reports the dialog open, which keeps a hidden
			// dialog from calling back.
			if (!IsActive())
			{
				return;
			}
			Close();
			if (onClickedDecide != null)
			{
				onClickedDecide(inputField.text);
			}
		}

		public void OnClickNo()
		{
			if (!IsActive())
			{
				return;
			}
			Close();
			if (onClickedNoButton != null)
			{
				onClickedNoButton();
			}
		}

		/// <summary>
		/// The back key path through DialogManager.CurrentDialogClose ends here and is handled the
		/// same as pressing No.
		/// </summary>
		public override void Cancel()
		{
			OnClickNo();
		}
	}
}
