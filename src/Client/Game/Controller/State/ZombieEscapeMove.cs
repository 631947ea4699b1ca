using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// Once the player's zombie reached the escape zone, the others run the trail into it; inside,
	/// or at the end of the trail, they count as escaped and wait there (EscapeIdle).
	/// </summary>
	public class ZombieEscapeMove : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(HumanActor.AnimationScaleZombieRun);
			actor.PlayAnimation(HumanActor.AnimationKey.BlackWalk);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.UpdateFollowTile();
			var target = actor.GetFollowTile();
			if (target == null || Utility.IsBit(actor.currentTile.flag, (int)Tile.FLAG.DELETE))
			{
				SceneSingleton<HumanActorManager>.Instance.UpdateEscapeActor(actor);
				actor.ChangeState(HumanActor.State.EscapeIdle);
				return;
			}
			CrowdMove.Toward(actor, target.position, CrowdMove.Step(actor, CrowdMove.RunSpeed * 2f));
			if (CrowdMove.Walk(actor))
			{
				actor.UpdateTailFollowTile();
			}
		}
	}
}
