namespace Client.Game.Model.Master
{
	/// <summary>
	/// A piece tile of a puzzle stage's drops layer. color, ability, moveType and destructType hold
	/// the Drops enum values; spriteName "null" marks a tile that places no piece.
	/// </summary>
	public class TiledDropsModel
	{
		public int id;
		public int color;
		public int ability;
		public int moveType;
		public int destructType;
		public bool slidable;
		public int evolutionId;
		public int param;
		public string spriteName;
	}
}
