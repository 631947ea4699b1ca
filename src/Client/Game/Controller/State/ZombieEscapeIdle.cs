using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// An escaped zombie stands in the escape zone, moved only by the crowd's push.
	/// </summary>
	public class ZombieEscapeIdle : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(1f);
			actor.PlayAnimation(HumanActor.AnimationKey.BlackIdle);
		}

		public override void OnUpdate(Base3DActor self)
		{
			CrowdMove.Walk(self as HumanActor);
		}
	}
}
