/*
 * Lists the script variable keys and finds a row by key.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class ScriptVarMaster : MasterBase<ScriptVarModel>
	{
		public IEnumerable<string> Keys()
		{
			return allList.Select(model => model.key);
		}

		public ScriptVarModel Get(string key)
		{
			// The first row wins on a duplicate key; null when none matches.
			return allList.FirstOrDefault(model => model.key == key);
		}
	}
}
