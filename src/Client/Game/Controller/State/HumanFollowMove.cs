using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A zombie walks the trail of tiles that the route log hands it, goes for a human it sees close
	/// by, bites one it touches, and stops on a door's stop point while that holds. While the crowd
	/// attacks a room, or while the wind-up is held, it runs.
	/// </summary>
	public class HumanFollowMove : BaseFSM
	{
		private const float LockOnRange = 1.5f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(HumanActor.AnimationScaleZombieRun);
			actor.PlayAnimation(HumanActor.AnimationKey.BlackWalk);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			if (actor.requestState != HumanActor.State.None)
			{
				actor.ChangeState(actor.requestState);
				return;
			}
			if (!Follow(actor, Speed(actor)))
			{
				return;
			}
			if (CrowdMove.Bite(actor))
			{
				return;
			}
			var seen = CrowdMove.FindVisible(actor, HumanActor.Color.White, LockOnRange);
			if (seen != null)
			{
				actor.lockonedActor = seen;
				actor.ChangeState(HumanActor.State.TargetActorMove);
				return;
			}
			if (actor.routeController.attackRoom != null && actor.currentState == HumanActor.State.FollowMove)
			{
				actor.ChangeState(HumanActor.State.AssaultMove);
			}
		}

		protected virtual float Speed(HumanActor actor)
		{
			return SceneSingleton<HumanActorManager>.Instance.windUp ? CrowdMove.RunSpeed * 2f : CrowdMove.RunSpeed;
		}

		/// <summary>
		/// One step along the trail; false when the actor left this state (it stopped, fell or warped).
		/// </summary>
		protected bool Follow(HumanActor actor, float speed)
		{
			actor.UpdateFollowTile();
			var target = actor.GetFollowTile();
			if (target == null)
			{
				actor.ChangeState(HumanActor.State.Idle);
				return false;
			}
			CrowdMove.Toward(actor, target.position, CrowdMove.Step(actor, speed));
			if (!CrowdMove.Walk(actor))
			{
				return false;
			}
			actor.UpdateTailFollowTile(false);
			if (actor.currentTile.stopPoint && !actor.currentTile.charaBlackList.Exists(b => b != actor && b.currentState == HumanActor.State.Idle))
			{
				actor.ChangeState(HumanActor.State.Idle);
				return false;
			}
			return true;
		}
	}
}
