namespace Client.Game.Model.Master
{
	/// <summary>
	/// A tile of the cell layer: cellType is a Cell.CellType value, param pairs a warp exit with its
	/// entrance, movable (0/1) whether pieces may be there.
	/// </summary>
	public class TiledCellModel
	{
		public int id;
		public int cellType;
		public int param;
		public int movable;
	}
}
