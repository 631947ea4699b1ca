namespace Client.Game.Model
{
	/// <summary>
	/// One dungeon floor: its enemies (comma-separated chara ids), its boss (0 for none), the enemies'
	/// level and the tile set of its field ("" for the default).
	/// </summary>
	public class StageInfoModel
	{
		public string enemyIds;
		public int bossId;
		public int level;
		public string fieldTileName;
	}
}
