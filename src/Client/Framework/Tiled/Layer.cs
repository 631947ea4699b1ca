using System.Collections.Generic;
using LitJson;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// A tile layer: width × height global tile ids, row by row from the top; 0 is an empty cell.
	/// </summary>
	public class Layer
	{
		public string name;
		public int width;
		public int height;
		public List<int> data = new List<int>();
		public Property properties = new Property();

		public Layer()
		{
		}

		public Layer(JsonData json)
		{
			name = (string)json["name"];
			width = (int)json["width"];
			height = (int)json["height"];
			foreach (JsonData id in json["data"])
			{
				data.Add((int)id);
			}
			if (json.Keys.Contains("properties"))
			{
				properties = new Property(json["properties"]);
			}
		}

		public int GetSerialtileId(int x, int y)
		{
			return data[y * width + x];
		}
	}
}
