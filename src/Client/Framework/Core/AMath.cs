using System.Collections.Generic;
using UnityEngine;

namespace Client.Framework.Core
{
	/// <summary>
	/// Random draws, clamps and linear maps used across the game.
	/// </summary>
	public static class AMath
	{
		/// <summary>
		/// A random int from min to max, both included.
		/// </summary>
		public static int Rand(int min, int max)
		{
			return Random.Range(min, max + 1);
		}

		public static float FRand(float min, float max)
		{
			return Random.Range(min, max);
		}

		/// <summary>
		/// A random float from min to max in steps of 1/precision.
		/// </summary>
		public static float FRand(float min, float max, int precision)
		{
			return Rand(Mathf.RoundToInt(min * precision), Mathf.RoundToInt(max * precision)) / (float)precision;
		}

		/// <summary>
		/// The value clamped to min and max; the arguments come in the order min, value, max.
		/// </summary>
		public static int Range(int min, int value, int max)
		{
			return Mathf.Clamp(value, min, max);
		}

		public static float Range(float min, float value, float max)
		{
			return Mathf.Clamp(value, min, max);
		}

		/// <summary>
		/// Maps value from the range inMin..inMax onto outMin..outMax, without clamping.
		/// </summary>
		public static float Liner(float value, float inMin, float inMax, float outMin, float outMax)
		{
			if (inMax == inMin)
			{
				return outMin;
			}
			return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
		}

		public static int RoundToInt(float value)
		{
			return Mathf.RoundToInt(value);
		}

		/// <summary>
		/// Draws a key at random, each with the chance of its weight.
		/// </summary>
		public static T LotsDictonary<T>(Dictionary<T, int> weights)
		{
			int total = 0;
			foreach (var weight in weights.Values)
			{
				total += weight;
			}
			int lot = Rand(0, total - 1);
			foreach (var pair in weights)
			{
				if (lot < pair.Value)
				{
					return pair.Key;
				}
				lot -= pair.Value;
			}
			return default(T);
		}
	}
}
