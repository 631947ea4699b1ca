using LitJson;
using UnityEngine;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// Reads a map saved by the Tiled editor in its JSON format.
	/// </summary>
	public abstract class TiledBase
	{
		public static T Load<T>(TextAsset asset) where T : TiledBase, new()
		{
			var map = new T();
			map.Parse(JsonMapper.ToObject(asset.text));
			return map;
		}

		protected abstract void Parse(JsonData json);
	}
}
