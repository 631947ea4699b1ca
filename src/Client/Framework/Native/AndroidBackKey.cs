using System;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Native
{
	/// <summary>
	/// The back key (Escape) calls the handler that the scene set last.
	/// </summary>
	public class AndroidBackKey : SceneSingleton<AndroidBackKey>
	{
		private Action onBack;

		public void Set(Action onBack)
		{
			this.onBack = onBack;
		}

		public void Reset()
		{
			onBack = null;
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && onBack != null)
			{
				onBack();
			}
		}
	}
}
