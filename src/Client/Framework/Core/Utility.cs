using System;
using System.Globalization;
using UnityEngine;

namespace Client.Framework.Core
{
	public static class Utility
	{
		/// <summary>
		/// True when any bit of mask is set in flag.
		/// </summary>
		public static bool IsBit(this int flag, int mask)
		{
			return (flag & mask) != 0;
		}

		public static bool IsBit(int flag, uint mask)
		{
			return ((uint)flag & mask) != 0;
		}

		/// <summary>
		/// Parses "#RRGGBB" or "#RRGGBBAA".
		/// </summary>
		public static Color ColorTranslator_FromHtml(string html)
		{
			string hex = html.TrimStart('#');
			float Channel(int index) => int.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber) / 255f;
			return new Color(Channel(0), Channel(1), Channel(2), hex.Length >= 8 ? Channel(3) : 1f);
		}

		public static long GetUnixTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// Seconds as "mm:ss".
		/// </summary>
		public static string UnixToMMSS(long seconds)
		{
			return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
		}
	}
}
