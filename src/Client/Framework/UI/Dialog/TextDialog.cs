using Client.Framework.Behaviours.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.UI.Dialog
{
	/// <summary>
	/// A message with an OK button (okButton) that closes it.
	/// </summary>
	public class TextDialog : AnimationDialog
	{
		private const float Padding = 40f;

		[SerializeField] private Text titleText;
		[SerializeField] private Text messageText;
		[SerializeField] private Button okButton;
		[SerializeField] private RectTransform frame;

		private void Awake()
		{
			okButton.onClick.AddListener(OnClickOk);
		}

		public void SetText(string title, string message)
		{
			titleText.text = title;
			messageText.text = message;
			UpdateSize();
		}

		/// <summary>
		/// Fits the frame's height to the message.
		/// </summary>
		public void UpdateSize()
		{
			var lines = messageText.text.Split('\n').Length;
			frame.sizeDelta = new Vector2(frame.sizeDelta.x, lines * messageText.fontSize * 1.5f + Padding * 2);
		}

		public void OnClickOk()
		{
			Close();
		}
	}
}
