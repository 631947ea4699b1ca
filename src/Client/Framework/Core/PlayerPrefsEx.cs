using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Client.Framework.Core
{
	/// <summary>
	/// PlayerPrefs with lists and dictionaries kept as JSON. Values are written to disk at once when
	/// immediate is set, else when PlayerPrefs saves.
	/// </summary>
	public static class PlayerPrefsEx
	{
		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		public static void SetInt(string key, int value, bool immediate = false)
		{
			PlayerPrefs.SetInt(key, value);
			Save(immediate);
		}

		public static void AddInt(string key, int value, bool immediate = false)
		{
			SetInt(key, GetInt(key) + value, immediate);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return PlayerPrefs.GetFloat(key, defaultValue);
		}

		public static void SetFloat(string key, float value, bool immediate = false)
		{
			PlayerPrefs.SetFloat(key, value);
			Save(immediate);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return PlayerPrefs.GetString(key, defaultValue);
		}

		public static void SetString(string key, string value, bool immediate = false)
		{
			PlayerPrefs.SetString(key, value);
			Save(immediate);
		}

		/// <summary>
		/// An empty list when the key is missing.
		/// </summary>
		public static List<T> GetList<T>(string key)
		{
			string json = GetString(key);
			return string.IsNullOrEmpty(json) ? new List<T>() : JsonMapper.ToObject<List<T>>(json);
		}

		public static void SetList<T>(string key, List<T> list, bool immediate = false)
		{
			SetString(key, JsonMapper.ToJson(list), immediate);
		}

		/// <summary>
		/// An empty dictionary when the key is missing.
		/// </summary>
		public static Dictionary<TKey, TValue> GetDict<TKey, TValue>(string key)
		{
			string json = GetString(key);
			return string.IsNullOrEmpty(json) ? new Dictionary<TKey, TValue>() : JsonMapper.ToObject<Dictionary<TKey, TValue>>(json);
		}

		public static void SetDict<TKey, TValue>(string key, Dictionary<TKey, TValue> dict, bool immediate = false)
		{
			SetString(key, JsonMapper.ToJson(dict), immediate);
		}

		public static void DeleteAll()
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}

		private static void Save(bool immediate)
		{
			if (immediate)
			{
				PlayerPrefs.Save();
			}
		}
	}
}
