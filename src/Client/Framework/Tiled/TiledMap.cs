using System.Collections.Generic;
using LitJson;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// A Tiled map: its tile layers and tilesets, each found by name.
	/// </summary>
	public class TiledMap : TiledBase
	{
		public int width;
		public int height;
		public List<Layer> layers = new List<Layer>();
		public List<Tileset> tilesets = new List<Tileset>();

		protected override void Parse(JsonData json)
		{
			width = (int)json["width"];
			height = (int)json["height"];
			foreach (JsonData layer in json["layers"])
			{
				if (!layer.Keys.Contains("data"))
				{
					continue;
				}
				layers.Add(new Layer(layer));
			}
			foreach (JsonData tileset in json["tilesets"])
			{
				tilesets.Add(new Tileset(tileset));
			}
		}

		public Layer GetLayer(string name)
		{
			return layers.Find(layer => layer.name == name);
		}

		public Tileset GetTileset(string name)
		{
			return tilesets.Find(tileset => tileset.name == name);
		}

		/// <summary>
		/// Puts a tileset in the place of the one of that name.
		/// </summary>
		public void SetTileset(string name, Tileset tileset)
		{
			int index = tilesets.FindIndex(t => t.name == name);
			tilesets[index] = tileset;
		}
	}
}
