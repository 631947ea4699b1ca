using System;
using System.Globalization;

namespace Client.Framework.Core
{
	/// <summary>
	/// The device's date and time in the forms the game saves and shows.
	/// </summary>
	public static class DateTimeEx
	{
		public static readonly CultureInfo cultureInfo = new CultureInfo("ja-JP");

		public static DateTime Now
		{
			get { return DateTime.Now; }
		}

		/// <summary>
		/// Today as "yyyy/MM/dd".
		/// </summary>
		public static string Today
		{
			get { return Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Now as "yyyy/MM/dd HH:mm:ss", which DateTime.Parse reads back.
		/// </summary>
		public static string NowString()
		{
			return Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static long ToUnixTime(DateTime time)
		{
			return new DateTimeOffset(time).ToUnixTimeSeconds();
		}

		/// <summary>
		/// True when today is the named day of the week ("Monday", "monday", ...).
		/// </summary>
		public static bool IsDayOfWeek(string dayOfWeek)
		{
			return string.Equals(Now.DayOfWeek.ToString(), dayOfWeek, StringComparison.OrdinalIgnoreCase);
		}
	}
}
