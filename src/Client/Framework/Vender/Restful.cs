using System;
using System.Collections;
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Vender
{
	/// <summary>
	/// Form POSTs to the game's server. The callback gets the request when it finishes, or unfinished
	/// (isDone false) once the timeout has passed.
	/// </summary>
	public class Restful : GameSingleton<Restful>
	{
		private const float Timeout = 10f;

		public void POST(string url, Dictionary<string, string> post, Action<WWW> onFinished)
		{
			WWWForm form = new WWWForm();
			foreach (var field in post)
			{
				form.AddField(field.Key, field.Value);
			}
			StartCoroutine(_Request(new WWW(url, form), onFinished));
		}

		private IEnumerator _Request(WWW www, Action<WWW> onFinished)
		{
			float limit = Time.realtimeSinceStartup + Timeout;
			while (!www.isDone && Time.realtimeSinceStartup < limit)
			{
				yield return null;
			}
			onFinished(www);
		}
	}
}
