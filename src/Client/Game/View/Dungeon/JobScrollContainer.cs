using Client.Framework.Core;

namespace Client.Game.View.Dungeon
{
	/// <summary>
	/// The scrolling list of jobs.
	/// </summary>
	public class JobScrollContainer : SystemBehaviour
	{
	}
}
