using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class EquipmentMaster : MasterBase<EquipmentModel>
	{
		/// <summary>
		/// The equipment row of this item, or null.
		/// </summary>
		public EquipmentModel Get(int itemId)
		{
			return allList.FirstOrDefault(model => model.id == itemId);
		}
	}
}
