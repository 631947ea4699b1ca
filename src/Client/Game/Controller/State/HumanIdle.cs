using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Framework.Sounds;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using Client.Game.View.Common;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// Standing. A human panics and runs once it sees a zombie (from the escape zone, ExitEscapeZone). The player's zombie waits for the
	/// slide; the other zombies wait on a door's stop point while it holds, else follow the trail.
	/// Every zombie bites a human it touches.
	/// </summary>
	public class HumanIdle : BaseFSM
	{
		private const float SightRange = 3f;
		private const float SlideDeadZone = 10f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(1f);
			actor.PlayAnimation(actor.color == HumanActor.Color.White ? HumanActor.AnimationKey.WhiteIdle : HumanActor.AnimationKey.BlackIdle);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			if (!CrowdMove.Walk(actor))
			{
				return;
			}
			if (actor.color == HumanActor.Color.White)
			{
				if (CrowdMove.FindVisible(actor, HumanActor.Color.Black, SightRange) != null)
				{
					actor.isPanic = true;
					GameSingleton<SoundManager>.Instance.PlaySE("se3_panic");
					bool inEscapeZone = Utility.IsBit(actor.currentTile.flag, (int)Tile.FLAG.DELETE);
					actor.ChangeState(inEscapeZone ? HumanActor.State.ExitEscapeZone : HumanActor.State.Escape);
				}
				return;
			}
			if (actor.requestState != HumanActor.State.None)
			{
				actor.ChangeState(actor.requestState);
				return;
			}
			if (CrowdMove.Bite(actor))
			{
				return;
			}
			if (actor.inputUser)
			{
				if (SceneSingleton<SlideArrowContainer>.Instance.slideVector.magnitude > SlideDeadZone)
				{
					actor.ChangeState(HumanActor.State.InputMove);
				}
				return;
			}
			if (actor.currentTile.stopPoint)
			{
				return;
			}
			var trail = actor.routeController.GetRouteTileLog(actor.blackIndex);
			if (trail != null && trail != actor.currentTile)
			{
				actor.ChangeState(HumanActor.State.FollowMove);
			}
		}
	}
}
