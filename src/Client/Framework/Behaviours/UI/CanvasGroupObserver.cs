using System;
using System.Collections;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Behaviours.UI
{
	/// <summary>
	/// Fades the CanvasGroup on its object in or out, then sets whether it takes input.
	/// </summary>
	public class CanvasGroupObserver : SystemBehaviour
	{
		private CanvasGroup _canvasGroup;

		private CanvasGroup canvasGroup
		{
			get
			{
				if (_canvasGroup == null)
				{
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		public void Play(bool fadeOut, float time, bool interactable, Action onCompleted)
		{
			StartCoroutine(_Fade(fadeOut ? 1f : 0f, fadeOut ? 0f : 1f, time, interactable, onCompleted));
		}

		private IEnumerator _Fade(float from, float to, float time, bool interactable, Action onCompleted)
		{
			// Input stays off for the whole fade. Only the end sets interactable and
			// blocksRaycasts to the requested value.
			canvasGroup.interactable = false;
			// With a time of zero or less the loop never runs, and alpha jumps straight to its end
			// value.
			for (float t = 0f; t < time; t += Time.deltaTime)
			{
				canvasGroup.alpha = Mathf.Lerp(from, to, t / time);
				yield return null;
			}
			// t / time stays below 1 inside the loop, so the exact end value is set here.
			canvasGroup.alpha = to;
			canvasGroup.interactable = interactable;
			canvasGroup.blocksRaycasts = interactable;
			if (onCompleted != null)
			{
				onCompleted();
			}
		}
	}
}
