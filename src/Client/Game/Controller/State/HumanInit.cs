using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// Placed on the map: waits for its first frame, then stands.
	/// </summary>
	public class HumanInit : BaseFSM
	{
		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.ChangeState(HumanActor.State.Idle);
		}
	}
}
