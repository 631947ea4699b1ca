namespace Client.Game
{
	/// <summary>
	/// How the player draws the crowd's arrows, saved under SaveKey.InputArrowType (menus show 1 as
	/// the arrow, 0 as the circle).
	/// </summary>
	public enum INPUT_ARROW_TYPE
	{
		CIRCLE,
		SLIDE,
	}
}
