using UnityEngine;

namespace Client.Framework.Core
{
	/// <summary>
	/// One instance per scene: the scene's own object when it has one, else a new one. Instance does
	/// not wait for the component's Awake.
	/// </summary>
	public class SceneSingleton<T> : SystemBehaviour where T : SceneSingleton<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}
	}
}
