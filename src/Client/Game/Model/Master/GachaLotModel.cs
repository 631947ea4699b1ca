namespace Client.Game.Model.Master
{
	/// <summary>
	/// An item of a gacha with its draw weight (lot).
	/// </summary>
	public class GachaLotModel
	{
		public int gachaId;
		public int itemId;
		public int lot;
	}
}
