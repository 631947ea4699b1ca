using UnityEngine;

namespace Client.Framework.Core
{
	/// <summary>
	/// One instance for the whole run: found or created on first use, kept across scene loads, and
	/// initialized once. Instance already answers inside the component's own Awake.
	/// </summary>
	public class GameSingleton<T> : SystemBehaviour where T : GameSingleton<T>
	{
		private static T instance;
		private bool initialized;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						instance = go.AddComponent<T>();
					}
					if (!instance.initialized)
					{
						instance.initialized = true;
						instance.Initialize();
					}
				}
				return instance;
			}
		}
	}
}
