using System.Collections.Generic;
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class LoginBonusMaster : MasterBase<LoginBonusModel>
	{
		/// <summary>
		/// The days of a bonus set, in day order.
		/// </summary>
		public List<LoginBonusModel> GetList(int bonusId)
		{
			return allList.Where(model => model.bonusId == bonusId).OrderBy(model => model.day).ToList();
		}

		/// <summary>
		/// The dayIndex-th day of a bonus set, or null.
		/// </summary>
		public LoginBonusModel Get(int bonusId, int dayIndex)
		{
			return GetList(bonusId).ElementAtOrDefault(dayIndex);
		}
	}
}
