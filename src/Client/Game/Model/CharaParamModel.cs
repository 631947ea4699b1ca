namespace Client.Game.Model
{
	/// <summary>
	/// A character's values at its current level, worked out from its master row.
	/// </summary>
	public class CharaParamModel
	{
		public int maxHp;
		public int attack;
		public int attackLength;
	}
}
