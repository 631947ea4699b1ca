/*
 * SetText stores the message and shows it whole. Play then clears the text, waits the delay and
 * adds one more character every characterTime seconds, and calls onCompleted once the full message
 * is shown.
 */
using System;
using System.Collections;
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.Behaviours.UI
{
	/// <summary>
	/// A text that types itself in, one character after another, then calls back.
	/// </summary>
	public class TextEffectObserver : SystemBehaviour
	{
		[SerializeField] private float characterTime = 0.05f;

		private Text _text;
		private string message = "";

		private Text text
		{
			get
			{
				if (_text == null)
				{
					_text = GetComponent<Text>();
				}
				return _text;
			}
		}

		public void SetText(string message)
		{
			this.message = message ?? "";
			text.text = this.message;
		}

		public void Play(Action onCompleted, float delay)
		{
			StartCoroutine(_Play(onCompleted, delay));
		}

		private IEnumerator _Play(Action onCompleted, float delay)
		{
			text.text = "";
			yield return new WaitForSeconds(delay);
			// Starting at 1 shows the first character right away. An empty message skips the loop
			// and calls back just after the delay.
			for (int i = 1; i <= message.Length; i++)
			{
				text.text = message.Substring(0, i);
				yield return new WaitForSeconds(characterTime);
			}
			onCompleted();
		}
	}
}
