/*
 * Callers queue paths with the Load methods. The next Update loads the whole queue synchronously
 * through Resources, storing prefabs, texts and clips by path and sprite sheets as name-to-sprite
 * maps. When the queue is empty, Update runs each waiting ResourcesLoaded callback and then clears
 * the list, so Get and GetSprite return results only after that pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Client.Framework.Core
{
	/// <summary>
	/// Cache of Resources by path. Loads are queued and run on the next frame; ResourcesLoaded calls
	/// back once the queue is empty, also when nothing was queued. Sprite sheets keep their sprites
	/// by name.
	/// </summary>
	public class ResourceManager : GameSingleton<ResourceManager>
	{
		private readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		private readonly Dictionary<string, Dictionary<string, Sprite>> spriteSheets = new Dictionary<string, Dictionary<string, Sprite>>();
		private readonly List<KeyValuePair<string, Type>> queue = new List<KeyValuePair<string, Type>>();
		private readonly List<Action> loadedCallbacks = new List<Action>();

		public void Loads<T>(string[] paths) where T : Object
		{
			foreach (var path in paths)
			{
				// A path that is already loaded is skipped. A path queued twice before Update is
				// loaded twice, and the later result replaces the earlier one.
				if (!resources.ContainsKey(path))
				{
					queue.Add(new KeyValuePair<string, Type>(path, typeof(T)));
				}
			}
		}

		public void LoadPrefabs(string path)
		{
			Loads<GameObject>(new string[] { path });
		}

		public void LoadPrefabs(string[] paths)
		{
			Loads<GameObject>(paths);
		}

		public void LoadTextAssets(string[] paths)
		{
			Loads<TextAsset>(paths);
		}

		public void LoadAudioClips(string[] paths)
		{
			Loads<AudioClip>(paths);
		}

		public void LoadSpriteSheets(string path)
		{
			LoadSpriteSheets(new string[] { path });
		}

		public void LoadSpriteSheets(string[] paths)
		{
			foreach (var path in paths)
			{
				if (!spriteSheets.ContainsKey(path))
				{
					queue.Add(new KeyValuePair<string, Type>(path, typeof(Sprite[])));
				}
			}
		}

		public void ResourcesLoaded(Action onLoaded)
		{
			loadedCallbacks.Add(onLoaded);
		}

		public bool IsLoading()
		{
			return queue.Count > 0;
		}

		public bool IsGet(string path)
		{
			return resources.ContainsKey(path) || spriteSheets.ContainsKey(path);
		}

		public T Get<T>(string path) where T : Object
		{
			Object resource;
			return resources.TryGetValue(path, out resource) ? resource as T : null;
		}

		public Sprite GetSprite(string sheetPath, string spriteName)
		{
			Dictionary<string, Sprite> sheet;
			Sprite sprite;
			if (spriteSheets.TryGetValue(sheetPath, out sheet) && sheet.TryGetValue(spriteName, out sprite))
			{
				return sprite;
			}
			return null;
		}

		private void Update()
		{
			if (queue.Count > 0)
			{
				var loads = queue.ToArray();
				queue.Clear();
				foreach (var load in loads)
				{
					if (load.Value == typeof(Sprite[]))
					{
						var sheet = new Dictionary<string, Sprite>();
						foreach (var sprite in Resources.LoadAll<Sprite>(load.Key))
						{
							sheet[sprite.name] = sprite;
						}
						spriteSheets[load.Key] = sheet;
					}
					else
					{
						// A path with no asset is stored as null, so IsGet reports it as loaded
						// while Get returns null.
						resources[load.Key] = Resources.Load(load.Key, load.Value);
					}
				}
			}
			// This check runs after the loads, so callbacks that waited on the queue just drained
			// run in the same frame.
			if (queue.Count == 0 && loadedCallbacks.Count > 0)
			{
				// Callbacks are copied and the list is cleared before any of them run. A callback
				// that queues more loads or registers another callback is handled by a later
				// Update.
				var callbacks = loadedCallbacks.ToArray();
				loadedCallbacks.Clear();
				foreach (var callback in callbacks)
				{
					callback();
				}
			}
		}
	}
}
