/*
 * Picks from the loaded lot table the rows of one gacha, in table order.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class GachaLotMaster : MasterBase<GachaLotModel>
	{
		public List<GachaLotModel> GetList(int gachaId)
		{
			return allList.Where(model => model.gachaId == gachaId).ToList();
		}
	}
}
