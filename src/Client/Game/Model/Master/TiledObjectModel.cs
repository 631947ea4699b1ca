namespace Client.Game.Model.Master
{
	/// <summary>
	/// A block tile of the jelly and present layers: blocktype is a Block.BlockType value, and a
	/// block with an evolutionId turns into that block when hit.
	/// </summary>
	public class TiledObjectModel
	{
		public int id;
		public int blocktype;
		public int evolutionId;
		public int level;
	}
}
