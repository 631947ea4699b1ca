using System;
using System.Collections;
using UnityEngine;

namespace Client.Framework.Vender
{
	/// <summary>
	/// Runs a callback later from a hidden behaviour of the current scene, so waits end with the
	/// scene. Waits are in game time, so they stretch with Time.timeScale.
	/// </summary>
	public static class CoroutineCommon
	{
		private class Runner : MonoBehaviour
		{
		}

		private static Runner runner;

		private static Runner Host
		{
			get
			{
				if (runner == null)
				{
					runner = new GameObject("CoroutineCommon").AddComponent<Runner>();
				}
				return runner;
			}
		}

		public static void CallWaitForSeconds(float seconds, Action action)
		{
			Host.StartCoroutine(WaitForSeconds(seconds, action));
		}

		public static void CallWaitForOneFrame(Action action)
		{
			Host.StartCoroutine(WaitForOneFrame(action));
		}

		private static IEnumerator WaitForSeconds(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}

		private static IEnumerator WaitForOneFrame(Action action)
		{
			yield return null;
			action();
		}
	}
}
