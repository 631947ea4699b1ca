// Stand-in for the Unity engine: PlayerPrefs kept in a file under Application.persistentDataPath, and
// Resources read from src/Resources (UNITY_RESOURCES_PATH points elsewhere); a path with no file gives a
// blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Headless;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) Reload();
				return s_Values;
			}
		}

		/// <summary>Reads the saved file again, dropping what was not saved: what a restart of the player sees.</summary>
		internal static void Reload()
		{
			s_Values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
			foreach (var p in doc.RootElement.EnumerateObject())
			{
				var v = p.Value;
				s_Values[p.Name] = v.ValueKind == JsonValueKind.String ? v.GetString()
					: v.TryGetInt32(out int i) && !v.GetRawText().Contains('.') ? i : (object)v.GetSingle();
			}
		}

		public static void Save()
		{
			var dict = Values.ToDictionary(p => p.Key, p => p.Value is float f ? (object)(double)f : p.Value);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(dict));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }

		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static void SetFloat(string key, float value) { Values[key] = value; }

		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
		static string s_Root;

		/// <summary>The folder that stands for the project's Resources: UNITY_RESOURCES_PATH, else src/Resources above the program.</summary>
		internal static string Root
		{
			get
			{
				if (s_Root != null) return s_Root;
				var env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				if (!string.IsNullOrEmpty(env)) return s_Root = env;
				foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
					for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					{
						var candidate = Path.Combine(dir.FullName, "src", "Resources");
						if (Directory.Exists(candidate)) return s_Root = candidate;
					}
				return s_Root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
		}

		internal static void Reset() { s_Cache.Clear(); }

		/// <summary>The file under the Resources folder at that path, with any extension, or null.</summary>
		internal static string FindFile(string path)
		{
			var full = Path.Combine(Root, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var name = Path.GetFileName(full);
			return Directory.GetFiles(dir, name + ".*").OrderBy(f => f).FirstOrDefault();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			var key = (path, systemTypeInstance);
			if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
			Object result;
			var file = FindFile(path);
			bool text = systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object);
			if (file != null && text && IsText(file))
				result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			else if (file == null && systemTypeInstance == typeof(TextAsset))
				result = null;
			else
				result = Placeholders.Asset(systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance, Path.GetFileName(path));
			if (result != null) s_Cache[key] = result;
			return result;
		}

		/// <summary>The sprites of a sheet. No art is held here, so a sheet has none.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return new T[0];
		}

		static bool IsText(string file)
		{
			var ext = Path.GetExtension(file).ToLowerInvariant();
			return ext == ".json" || ext == ".txt" || ext == ".bytes" || ext == ".csv" || ext == ".xml" || ext == ".tmx" || ext == ".tsx" || ext == ".yaml";
		}
	}
}
