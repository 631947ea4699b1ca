using Client.Framework.DebugSystem;

namespace Client.Game.Scene.Zombie
{
	/// <summary>
	/// The base of the game's scene debug menus.
	/// </summary>
	public class CommonSceneDebug : DebugMenuBase
	{
	}
}
