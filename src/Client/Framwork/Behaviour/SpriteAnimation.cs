namespace Client.Framwork.Behaviour
{
	/// <summary>
	/// The sprite animations take their frames from ResourceManager's sheets, so no frames are cached
	/// here to clear.
	/// </summary>
	public static class SpriteAnimation
	{
		public static void ClearSpriteCache()
		{
		}
	}
}
