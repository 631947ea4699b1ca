namespace Client.Game.Model.Master
{
	/// <summary>
	/// A block skin of the collection: its sheet under Sprites/Bg, name (a text key), cost in points and tint (an HTML colour).
	/// </summary>
	public class CubeItemModel
	{
		public int id;
		public string name;
		public string spriteSheetName;
		public int cost;
		public string color;
	}
}
