using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class TiledObjectMaster : MasterBase<TiledObjectModel>
	{
		/// <summary>
		/// The row of this tile id, or null.
		/// </summary>
		public TiledObjectModel Get(int tiledId)
		{
			return allList.FirstOrDefault(model => model.id == tiledId);
		}
	}
}
