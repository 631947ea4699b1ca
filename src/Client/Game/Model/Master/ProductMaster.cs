using System.Collections.Generic;
using System.Linq;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	public class ProductMaster : MasterBase<ProductModel>
	{
		/// <summary>
		/// The item rows of a product, in table order.
		/// </summary>
		public List<ProductModel> GetList(int productId)
		{
			return allList.Where(model => model.productId == productId).ToList();
		}
	}
}
