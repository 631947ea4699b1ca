using System;
using System.Globalization;

namespace Client.Game.Model.Master
{
	/// <summary>
	/// A gacha, open from startAt to endAt ("yyyy/MM/dd HH:mm:ss"; empty means no bound).
	/// </summary>
	public class GachaModel
	{
		public int id;
		public string name;
		public int dispOrder;
		public string startAt;
		public string endAt;

		public bool IsOpen(DateTime now)
		{
			if (!string.IsNullOrEmpty(startAt) && now < DateTime.Parse(startAt, CultureInfo.InvariantCulture))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(endAt) && now > DateTime.Parse(endAt, CultureInfo.InvariantCulture))
			{
				return false;
			}
			return true;
		}
	}
}
