using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using LitJson;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// A tile layer: width × height global tile ids, row by row from the top; 0 is an empty cell. Tiled
	/// writes the ids as a JSON array, or as base64 of little-endian 32-bit ids, zlib-compressed or not.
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
			if (json["data"].IsString)
			{
				data = Decode((string)json["data"], json.Keys.Contains("compression") ? (string)json["compression"] : "");
			}
			else
			{
				foreach (JsonData id in json["data"])
				{
					data.Add((int)id);
				}
			}
			if (json.Keys.Contains("properties"))
			{
				properties = new Property(json["properties"]);
			}
		}

		private static List<int> Decode(string base64, string compression)
		{
			Stream stream = new MemoryStream(Convert.FromBase64String(base64));
			if (compression == "zlib")
			{
				stream = new ZLibStream(stream, CompressionMode.Decompress);
			}
			var ids = new List<int>();
			var bytes = new byte[4];
			using (stream)
			{
				while (stream.ReadAtLeast(bytes, 4, false) == 4)
				{
					// The top bits of a gid flag flipped tiles.
					ids.Add(BitConverter.ToInt32(bytes, 0) & 0x1FFFFFFF);
				}
			}
			return ids;
		}

		public int GetSerialtileId(int x, int y)
		{
			return data[y * width + x];
		}
	}
}
