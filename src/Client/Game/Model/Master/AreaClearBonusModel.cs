namespace Client.Game.Model.Master
{
	/// <summary>
	/// The product given for an area's level-th star bonus (level 0, 1, 2 at 20, 40, 60 stars).
	/// </summary>
	public class AreaClearBonusModel
	{
		public int areaId;
		public int level;
		public int productId;
	}
}
