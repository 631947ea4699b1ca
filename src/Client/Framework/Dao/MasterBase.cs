using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Client.Framework.Dao
{
	/// <summary>
	/// The rows of one master table, read from a JSON array of objects whose fields are the model's.
	/// </summary>
	public class MasterBase<TModel> : IMaster
	{
		public List<TModel> allList = new List<TModel>();

		public virtual void Load(string json)
		{
			allList = JsonMapper.ToObject<List<TModel>>(json);
		}

		public List<T> GetAllRecord<T>() where T : TModel
		{
			return allList.Cast<T>().ToList();
		}
	}
}
