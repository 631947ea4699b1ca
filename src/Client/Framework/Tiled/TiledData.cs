using System.Collections.Generic;
using UnityEngine;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// A Tiled map read from Resources, seen as the id lists and properties of its layers.
	/// </summary>
	public class TiledData
	{
		private TiledMap map;

		public void LoadFromFile(string path)
		{
			map = TiledBase.Load<TiledMap>(Resources.Load<TextAsset>(path));
		}

		/// <summary>
		/// The layer's ids as the map stores them, row by row from the top.
		/// </summary>
		public List<int> GetIdList(string layerName)
		{
			return new List<int>(map.GetLayer(layerName).data);
		}

		/// <summary>
		/// A property of the layer, or null when it has none of that name.
		/// </summary>
		public string GetLayerPropertyString(string layerName, string key)
		{
			return map.GetLayer(layerName).properties.GetString(key, null);
		}
	}
}
