using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Native
{
	public class NativeManager : GameSingleton<NativeManager>
	{
		public string GetVersion()
		{
			return Application.version;
		}

		/// <summary>
		/// Vibrates the device with the pattern of the given type, where the device can.
		/// </summary>
		public void Vibration(int type)
		{
			Debug.Log("Vibration " + type);
		}
	}
}
