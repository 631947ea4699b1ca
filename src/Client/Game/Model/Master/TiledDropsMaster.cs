using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class TiledDropsMaster : MasterBase<TiledDropsModel>
	{
		/// <summary>
		/// The row of this tile id, or null.
		/// </summary>
		public TiledDropsModel Get(int tiledId)
		{
			return allList.FirstOrDefault(model => model.id == tiledId);
		}
	}
}
