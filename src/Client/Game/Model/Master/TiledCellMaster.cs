using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class TiledCellMaster : MasterBase<TiledCellModel>
	{
		/// <summary>
		/// The row of this tile id, or null.
		/// </summary>
		public TiledCellModel Get(int tiledId)
		{
			return allList.FirstOrDefault(model => model.id == tiledId);
		}
	}
}
