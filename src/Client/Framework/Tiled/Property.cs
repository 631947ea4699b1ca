using System.Collections.Generic;
using System.Globalization;
using LitJson;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// The custom properties of a Tiled map, layer or tile.
	/// </summary>
	public class Property
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public Property()
		{
		}

		/// <summary>
		/// Reads either form Tiled writes: an array of {name, type, value} or an object of key to value.
		/// </summary>
		public Property(JsonData json)
		{
			if (json == null)
			{
				return;
			}
			if (json.IsArray)
			{
				foreach (JsonData entry in json)
				{
					values[(string)entry["name"]] = Text(entry["value"]);
				}
			}
			else if (json.IsObject)
			{
				foreach (var key in json.Keys)
				{
					values[key] = Text(json[key]);
				}
			}
		}

		public string GetString(string key, string defaultValue)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public int GetInt(string key, int defaultValue)
		{
			string value;
			int result;
			return values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		private static string Text(JsonData value)
		{
			if (value == null)
			{
				return null;
			}
			if (value.IsString)
			{
				return (string)value;
			}
			return value.ToJson();
		}
	}
}
