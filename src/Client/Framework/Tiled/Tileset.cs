using System.Collections.Generic;
using System.IO;
using LitJson;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// A tileset: its tiles are numbered from 0 within the set, and a map's global id is firstgid plus
	/// that number. Each tile may name a sprite (its image's file name) and carry properties.
	/// </summary>
	public class Tileset
	{
		public string name;
		public int firstgid = 1;
		protected Dictionary<int, string> spriteNames = new Dictionary<int, string>();
		protected Dictionary<int, Property> tileProperties = new Dictionary<int, Property>();

		public Tileset()
		{
		}

		public Tileset(Tileset source)
		{
			name = source.name;
			firstgid = source.firstgid;
			spriteNames = new Dictionary<int, string>(source.spriteNames);
			tileProperties = new Dictionary<int, Property>(source.tileProperties);
		}

		public Tileset(JsonData json)
		{
			name = (string)json["name"];
			firstgid = (int)json["firstgid"];
			if (json.Keys.Contains("tiles"))
			{
				foreach (JsonData tile in json["tiles"])
				{
					int id = (int)tile["id"];
					if (tile.Keys.Contains("image"))
					{
						spriteNames[id] = Path.GetFileNameWithoutExtension((string)tile["image"]);
					}
					if (tile.Keys.Contains("properties"))
					{
						tileProperties[id] = new Property(tile["properties"]);
					}
				}
			}
		}

		public void SetSpriteName(int tileId, string spriteName)
		{
			spriteNames[tileId] = spriteName;
		}

		/// <summary>
		/// The sprite of a global id, or "" where the set has none.
		/// </summary>
		public string GetSpriteName(int gid)
		{
			string spriteName;
			return spriteNames.TryGetValue(gid - firstgid, out spriteName) ? spriteName : string.Empty;
		}

		/// <summary>
		/// The properties of a global id; empty where the tile has none.
		/// </summary>
		public Property GetTileProperty(int gid)
		{
			Property property;
			return tileProperties.TryGetValue(gid - firstgid, out property) ? property : new Property();
		}
	}
}
