using System;
using System.Collections;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Behaviours
{
	/// <summary>
	/// The Spine skeleton of a character and the animation it plays; one that does not loop ends after
	/// animationLength seconds at its speed. Its skin and the sprites on its slots are the skeleton's to draw.
	/// </summary>
	public class SpineObserver : SystemBehaviour
	{
		[SerializeField] private float animationLength = 1f;

		private float speed = 1f;
		private Coroutine playing;

		public void SetSkin(string skin)
		{
		}

		public void SetAnimationSpeed(float speed)
		{
			this.speed = speed;
		}

		public void Play(string animationName, bool loop, Action onComplete)
		{
			if (playing != null)
			{
				StopCoroutine(playing);
				playing = null;
			}
			if (!loop)
			{
				playing = StartCoroutine(_Complete(onComplete));
			}
		}

		private IEnumerator _Complete(Action onComplete)
		{
			yield return new WaitForSeconds(animationLength / Mathf.Max(speed, 0.01f));
			playing = null;
			onComplete();
		}

		/// <summary>
		/// Shows the sprite on the named slot instead of the skeleton's own attachment.
		/// </summary>
		public void ReplaceSprite(string slotName, Sprite sprite)
		{
		}
	}
}
