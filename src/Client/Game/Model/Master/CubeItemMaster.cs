/*
 * Looks up a block skin row by id; null when none matches.
 */
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class CubeItemMaster : MasterBase<CubeItemModel>
	{
		public CubeItemModel Get(int id)
		{
			return allList.FirstOrDefault(model => model.id == id);
		}
	}
}
