using System.Collections.Generic;
using Client.Framework.Tiled;

namespace Client.Game.Model.Tiled
{
	/// <summary>
	/// A tileset built in code rather than read from a map: tile ids are the layer's ids as they are
	/// (firstgid 0), each naming its sprite.
	/// </summary>
	public class TilesetData : Tileset
	{
		public void Initialize(Dictionary<int, string> idToSpriteName)
		{
			firstgid = 0;
			spriteNames.Clear();
			foreach (var pair in idToSpriteName)
			{
				SetSpriteName(pair.Key, pair.Value);
			}
		}
	}
}
