using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A zombie runs at the human it locked on to and bites it on touch; it goes back to the trail
	/// when the human is gone, changed, or further than LoseRange.
	/// </summary>
	public class HumanTargetActorMove : BaseFSM
	{
		private const float LoseRange = 3f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(HumanActor.AnimationScaleZombieRun);
			actor.PlayAnimation(HumanActor.AnimationKey.BlackWalk);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			var target = actor.lockonedActor;
			if (target == null || target.color != HumanActor.Color.White || target.invincible
				|| (target.currentDataPosition - actor.currentDataPosition).magnitude > LoseRange)
			{
				actor.lockonedActor = null;
				actor.ChangeState(HumanActor.State.FollowMove);
				return;
			}
			CrowdMove.Toward(actor, target.currentDataPosition, CrowdMove.Step(actor, CrowdMove.RunSpeed));
			if (!CrowdMove.Walk(actor))
			{
				return;
			}
			if (CrowdMove.Bite(actor))
			{
				actor.lockonedActor = null;
			}
		}
	}
}
