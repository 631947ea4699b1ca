using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class ItemMaster : MasterBase<ItemModel>
	{
		/// <summary>
		/// The item with this id, or null.
		/// </summary>
		public ItemModel Get(int itemId)
		{
			return allList.FirstOrDefault(model => model.id == itemId);
		}
	}
}
