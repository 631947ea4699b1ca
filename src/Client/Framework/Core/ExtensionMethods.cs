/*
 * Extensions that pick the element with the highest key and turn arrays into joined strings.
 */
using System;
using System.Collections.Generic;

namespace Client.Framework.Core
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// The element with the largest key; the first one on a tie.
		/// </summary>
		public static T FindMax<T>(this IEnumerable<T> source, Func<T, int> key)
		{
			T max = default(T);
			int maxKey = int.MinValue;
			// The found flag lets the first item win even when its key is int.MinValue. An empty
			// source returns default(T).
			bool found = false;
			foreach (var item in source)
			{
				int k = key(item);
				if (!found || k > maxKey)
				{
					max = item;
					maxKey = k;
					found = true;
				}
			}
			return max;
		}

		/// <summary>
		/// Calls ToString on each element, in order.
		/// </summary>
		public static string[] ToStrings<T>(this T[] array)
		{
			return Array.ConvertAll(array, item => item.ToString());
		}

		public static string Join(this string[] array, string separator)
		{
			return string.Join(separator, array);
		}
	}
}
