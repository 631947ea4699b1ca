/*
 * Asks a question and passes a Yes or No choice to the matching callback. Unlike the other dialogs
 * it never closes itself, so closing is left to the callbacks, as DialogManager's Answer does with
 * Hide.
 */
using System;
using Client.Framework.Behaviours.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.UI.Dialog
{
	/// <summary>
	/// A question with Yes (yesButton) and No (noButton); the back key answers No.
	/// </summary>
	public class YesNoDialog : AnimationDialog
	{
		[SerializeField] private Text titleText;
		[SerializeField] private Text messageText;
		[SerializeField] private Button yesButton;
		[SerializeField] private Button noButton;

		private Action onYes;
		private Action onNo;

		private void Awake()
		{
			yesButton.onClick.AddListener(OnClickYes);
			noButton.onClick.AddListener(OnClickNo);
		}

		public void Show(string title, string message, Action onYes, Action onNo)
		{
			titleText.text = title;
			messageText.text = message;
			this.onYes = onYes;
			this.onNo = onNo;
			Show();
		}

		public void OnClickYes()
		{
			Answer(onYes);
		}

		public void OnClickNo()
		{
			Answer(onNo);
		}

		public override void Cancel()
		{
			OnClickNo();
		}

		private void Answer(Action answer)
		{
			if (!IsActive())
			{
				return;
			}
			// Both callbacks are cleared before either runs, so a second click while the dialog is
			// still active finds null and does nothing.
			onYes = null;
			onNo = null;
			if (answer != null)
			{
				answer();
			}
		}
	}
}
