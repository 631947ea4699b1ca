using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A human that saw a zombie runs for an exit; cornered, it cowers (Afraid).
	/// </summary>
	public class HumanRun : RunToExit
	{
		protected override HumanActor.State Cornered
		{
			get { return HumanActor.State.Afraid; }
		}
	}
}
