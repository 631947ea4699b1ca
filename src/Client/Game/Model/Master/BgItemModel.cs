namespace Client.Game.Model.Master
{
	/// <summary>
	/// A background of the collection: its sheet under Sprites/BackGrounds, name (a text key), cost in points and tint (an HTML colour).
	/// </summary>
	public class BgItemModel
	{
		public int id;
		public string name;
		public string spriteSheetName;
		public int cost;
		public string color;
	}
}
