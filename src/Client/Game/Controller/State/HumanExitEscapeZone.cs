using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A human in the escape zone that saw a zombie runs for an exit; cornered, it cowers where the
	/// crowd pushes it (AfraidEscapeZone).
	/// </summary>
	public class HumanExitEscapeZone : RunToExit
	{
		protected override HumanActor.State Cornered
		{
			get { return HumanActor.State.AfraidEscapeZone; }
		}
	}
}
