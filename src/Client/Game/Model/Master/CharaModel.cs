namespace Client.Game.Model.Master
{
	/// <summary>
	/// A dungeon character (party member or enemy): its sprite under Sprites/Enemys, its hit points and
	/// attack at level 1, and the square radius in tiles that it attacks.
	/// </summary>
	public class CharaModel
	{
		public int id;
		public string spriteName;
		public int hp;
		public int attack;
		public int attackLength;
	}
}
