using System.Collections.Generic;
using Client.Game.Model.Master;

namespace Client.Game.Model
{
	/// <summary>
	/// A product: the items and counts of its ProductMaster rows, named after the first row.
	/// </summary>
	public class ItemProduct
	{
		public class ItemData
		{
			public int itemId;
			public int count;
		}

		public int productId;
		public string name;
		public string comment;
		public string thumbnail;
		public List<ItemData> itemDataList = new List<ItemData>();

		public ItemProduct(ProductModel model)
		{
			productId = model.productId;
			name = model.name;
			comment = model.comment;
			thumbnail = model.thumbnail;
			Add(model);
		}

		public void Add(ProductModel model)
		{
			itemDataList.Add(new ItemData { itemId = model.itemId, count = model.count });
		}
	}
}
