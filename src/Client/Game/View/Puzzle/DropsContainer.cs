using Client.Framework.Core;

namespace Client.Game.View.Puzzle
{
	/// <summary>
	/// The view of one puzzle piece.
	/// </summary>
	public class DropsContainer : SystemBehaviour
	{
	}
}
