using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class AreaClearBonusMaster : MasterBase<AreaClearBonusModel>
	{
		/// <summary>
		/// The bonus of this area and level, or null.
		/// </summary>
		public AreaClearBonusModel Get(int areaId, int level)
		{
			return allList.FirstOrDefault(model => model.areaId == areaId && model.level == level);
		}
	}
}
