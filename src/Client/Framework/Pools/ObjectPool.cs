using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Pools
{
	/// <summary>
	/// Reuses instances per prefab: DestroyPool hides an object under the pool, and the next
	/// CreateGameObject of its prefab hands it out again, active and with the prefab's local
	/// transform.
	/// </summary>
	public class ObjectPool : SceneSingleton<ObjectPool>
	{
		private readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
		private readonly Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

		public GameObject CreateGameObject(GameObject prefab)
		{
			GameObject obj = null;
			Stack<GameObject> pool;
			if (pools.TryGetValue(prefab, out pool))
			{
				while (obj == null && pool.Count > 0)
				{
					obj = pool.Pop();
				}
			}
			if (obj == null)
			{
				obj = Instantiate(prefab);
				prefabs[obj] = prefab;
			}
			else
			{
				obj.transform.SetParent(null, false);
				obj.transform.localPosition = prefab.transform.localPosition;
				obj.transform.localRotation = prefab.transform.localRotation;
				obj.transform.localScale = prefab.transform.localScale;
			}
			obj.SetActive(true);
			return obj;
		}

		/// <summary>
		/// An instance of the prefab that ResourceManager loaded from that path.
		/// </summary>
		public GameObject CreateGameObject(string path)
		{
			return CreateGameObject(GameSingleton<ResourceManager>.Instance.Get<GameObject>(path));
		}

		public T CreateGameObject<T>(GameObject prefab) where T : Component
		{
			return CreateGameObject(prefab).GetComponent<T>();
		}

		/// <summary>
		/// Returns an object to its prefab's pool; one that the pool did not create is destroyed.
		/// </summary>
		public void DestroyPool(GameObject obj)
		{
			GameObject prefab;
			if (!prefabs.TryGetValue(obj, out prefab))
			{
				Destroy(obj);
				return;
			}
			obj.SetActive(false);
			obj.transform.SetParent(cachedTransform, false);
			if (!pools.ContainsKey(prefab))
			{
				pools[prefab] = new Stack<GameObject>();
			}
			pools[prefab].Push(obj);
		}
	}
}
