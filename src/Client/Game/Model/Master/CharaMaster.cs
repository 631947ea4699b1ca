/*
 * Looks up a character row by id; null when no row matches.
 */
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class CharaMaster : MasterBase<CharaModel>
	{
		public CharaModel Get(int id)
		{
			return allList.FirstOrDefault(model => model.id == id);
		}
	}
}
