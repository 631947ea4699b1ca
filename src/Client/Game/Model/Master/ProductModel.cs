namespace Client.Game.Model.Master
{
	/// <summary>
	/// One item of a product; the rows sharing a productId make up the product, and the first row
	/// gives its name, comment and thumbnail.
	/// </summary>
	public class ProductModel
	{
		public int productId;
		public int itemId;
		public int count;
		public string name;
		public string comment;
		public string thumbnail;
	}
}
