using System;
using System.Collections;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Behaviours
{
	/// <summary>
	/// Calls back when its particle effect has played out, duration seconds after Completed.
	/// </summary>
	public class ParticleObserver : SystemBehaviour
	{
		[SerializeField] private float duration = 1f;

		public void Completed(Action onCompleted)
		{
			StartCoroutine(_WaitCompleted(onCompleted));
		}

		private IEnumerator _WaitCompleted(Action onCompleted)
		{
			yield return new WaitForSeconds(duration);
			onCompleted();
		}
	}
}
