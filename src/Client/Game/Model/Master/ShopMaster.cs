/*
 * Finds a shop row by id: the first match, or null.
 */
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class ShopMaster : MasterBase<ShopModel>
	{
		public ShopModel Get(int shopId)
		{
			return allList.FirstOrDefault(model => model.id == shopId);
		}
	}
}
