using System;
using System.Collections;
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Effect
{
	/// <summary>
	/// A pop-up on the UI (points, combo) that shows a value for a moment, then reports it is done.
	/// </summary>
	public class EffectBase : SystemBehaviour
	{
		[SerializeField] private Text valueText;
		[SerializeField] private float duration = 0.8f;

		public void Show(int value, Action onFinished)
		{
			valueText.text = value.ToString();
			StartCoroutine(_Finish(onFinished));
		}

		private IEnumerator _Finish(Action onFinished)
		{
			yield return new WaitForSeconds(duration);
			onFinished();
		}
	}
}
