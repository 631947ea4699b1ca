using System.Collections.Generic;
using Client.Framework.Core;
using Client.Game.Model;

namespace Client.Game.View.Dungeon
{
	/// <summary>
	/// The scrolling list of the party's characters, one entry a character in list order; an entry's
	/// level-up button reports its character's unique id and the levels to add.
	/// </summary>
	public class CharaScrollContainer : SystemBehaviour
	{
		public System.Action<int, int> onTouchedLevelUp = (uniqId, addLevel) => {};

		private List<CharaActorModel> modelList = new List<CharaActorModel>();

		public void Initialize(List<CharaActorModel> modelList)
		{
			this.modelList = new List<CharaActorModel>(modelList);
		}

		/// <summary>
		/// Shows the new values of the entry with that unique id; an id not in the list is ignored.
		/// </summary>
		public void UpdateParam(int uniqId, CharaActorModel model)
		{
			int index = modelList.FindIndex(entry => entry != null && entry.GetUniqId() == uniqId);
			if (index < 0) { return; }
			modelList[index] = model;
		}
	}
}
