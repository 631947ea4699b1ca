using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A robot walks at the zombie it saw and strikes it within reach; it goes back to guarding when
	/// the zombie is gone or got away.
	/// </summary>
	public class RobotMove : BaseFSM
	{
		private const float Speed = 1.2f;
		private const float Reach = 0.5f;
		private const float LoseRange = 4f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.PlayAnimation(HumanActor.AnimationKey.RobotMove);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			var target = actor.targetActor;
			if (target == null || !target.active || target.color != HumanActor.Color.Black
				|| (target.currentDataPosition - actor.currentDataPosition).magnitude > LoseRange)
			{
				actor.ChangeState(HumanActor.State.RobotIdle);
				return;
			}
			CrowdMove.Toward(actor, target.currentDataPosition, CrowdMove.Step(actor, Speed));
			actor.UpdatePosition();
			if ((target.currentDataPosition - actor.currentDataPosition).magnitude <= Reach)
			{
				actor.ChangeState(HumanActor.State.RobotAttack);
			}
		}
	}
}
