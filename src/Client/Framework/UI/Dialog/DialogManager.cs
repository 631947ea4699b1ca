using System;
using System.Collections.Generic;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.UI.Dialog
{
	/// <summary>
	/// The scene's common dialogs: a message with OK, a Yes/No question and a text input. Each
	/// answers its callback once; Yes and OK are 1, No is 0.
	/// </summary>
	public class DialogManager : SceneSingleton<DialogManager>
	{
		public enum Result
		{
			No,
			Yes,
		}

		public enum YesNoResult
		{
			No,
			Yes,
		}

		public enum DialogButtons
		{
			No,
			Yes,
		}

		[SerializeField] private TextDialog okDialog;
		[SerializeField] private YesNoDialog yesNoDialog;
		[SerializeField] private InputTextDialog inputDialog;

		private readonly List<AnimationDialog> openOrder = new List<AnimationDialog>();

		private void Awake()
		{
			okDialog.SetActive(false);
			yesNoDialog.SetActive(false);
			inputDialog.SetActive(false);
		}

		public void ShowOkDialog(string title, string message, Action onClosed = null)
		{
			okDialog.SetText(title, message);
			Open(okDialog);
			okDialog.Show(onClosed);
		}

		public void ShowYesNoDialog(string title, string message, Action<int> onResult)
		{
			Open(yesNoDialog);
			yesNoDialog.Show(title, message, () => Answer(onResult, (int)YesNoResult.Yes), () => Answer(onResult, (int)YesNoResult.No));
		}

		public void ShowInputDialog(string message, string text, Action<int, string> onResult)
		{
			Open(inputDialog);
			inputDialog.Show(message, text, value => onResult((int)Result.Yes, value), () => onResult((int)Result.No, inputDialog.text));
		}

		/// <summary>
		/// True while one of these dialogs is open; with closing, also while one is still closing.
		/// </summary>
		public bool IsActive(bool closing = false)
		{
			return okDialog.IsActive(closing) || yesNoDialog.IsActive(closing) || inputDialog.IsActive(closing);
		}

		/// <summary>
		/// Cancels the open dialog that was opened last, as the back key does.
		/// </summary>
		public void CurrentDialogClose()
		{
			openOrder.RemoveAll(dialog => !dialog.IsActive());
			if (openOrder.Count > 0)
			{
				openOrder[openOrder.Count - 1].Cancel();
			}
		}

		private void Open(AnimationDialog dialog)
		{
			openOrder.Remove(dialog);
			openOrder.Add(dialog);
		}

		private void Answer(Action<int> onResult, int result)
		{
			yesNoDialog.Hide();
			onResult(result);
		}
	}
}
