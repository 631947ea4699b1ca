namespace Client.Game.Model.Master
{
	/// <summary>
	/// The product given on one day (0 = the first) of a login bonus set.
	/// </summary>
	public class LoginBonusModel
	{
		public int bonusId;
		public int day;
		public int productId;
	}
}
