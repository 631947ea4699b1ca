/*
 * Looks up a background row by id; null when no row matches.
 */
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class BgItemMaster : MasterBase<BgItemModel>
	{
		public BgItemModel Get(int id)
		{
			return allList.FirstOrDefault(model => model.id == id);
		}
	}
}
