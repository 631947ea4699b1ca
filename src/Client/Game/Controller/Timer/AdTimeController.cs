using System.Collections.Generic;
using Client.Framework.Core;

namespace Client.Game.Controller.Timer
{
	/// <summary>
	/// Cool-down timers of the video ads, one per key: StartCoolDown saves the moment a video was
	/// watched, and the rest time counts down from it by the interval the caller asks with. The
	/// moments are saved, so a cool-down runs on across restarts.
	/// </summary>
	public static class AdTimeController
	{
		private const string SaveKeyPrefix = "AdTime";

		/// <summary>
		/// The interval each key was last asked with, for GetRestTimeString.
		/// </summary>
		private static readonly Dictionary<string, int> intervals = new Dictionary<string, int>();

		public static void StartCoolDown(string key)
		{
			PlayerPrefsEx.SetString(SaveKeyPrefix + key, Utility.GetUnixTime().ToString(), true);
		}

		/// <summary>
		/// Seconds left until a video of this key may be watched again; 0 when it may.
		/// </summary>
		public static int GetRestTime(string key, int intervalSec)
		{
			intervals[key] = intervalSec;

			long watchedAt;
			if (!long.TryParse(PlayerPrefsEx.GetString(SaveKeyPrefix + key), out watchedAt))
			{
				return 0;
			}

			long rest = watchedAt + intervalSec - Utility.GetUnixTime();
			return rest > 0 ? (int)rest : 0;
		}

		/// <summary>
		/// The rest time as "mm:ss", by the interval this key was last asked with.
		/// </summary>
		public static string GetRestTimeString(string key)
		{
			int intervalSec;
			intervals.TryGetValue(key, out intervalSec);
			return Utility.UnixToMMSS(GetRestTime(key, intervalSec));
		}
	}
}
