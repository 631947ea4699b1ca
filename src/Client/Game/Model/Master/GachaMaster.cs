/*
 * Looks up gacha rows by id and filters them by their open period.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class GachaMaster : MasterBase<GachaModel>
	{
		public GachaModel Get(int gachaId)
		{
			return allList.FirstOrDefault(model => model.id == gachaId);
		}

		/// <summary>
		/// The gachas open now, in table order.
		/// </summary>
		public IEnumerable<GachaModel> GetOpenGachaList()
		{
			// Taken when this is called, not when the lazy result is enumerated, so every row is
			// tested against that one moment.
			var now = DateTimeEx.Now;
			return allList.Where(model => model.IsOpen(now));
		}
	}
}
