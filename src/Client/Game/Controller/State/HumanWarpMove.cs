using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Framework.Sounds;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// An actor that stepped on a warp comes out on its partner tile and goes on as before: a human
	/// keeps running, a zombie follows (the player's zombie waits for the slide).
	/// </summary>
	public class HumanWarpMove : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			var target = actor.warpTargetTile;
			actor.currentTile.RemoveChara(actor);
			actor.currentTile = target;
			target.AddChara(actor);
			actor.SetDataPosition(target.position);
			GameSingleton<SoundManager>.Instance.PlaySE("warp");
			if (actor.inputUser)
			{
				actor.routeController.AddRouteLog(target.position, target);
			}
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			if (actor.color == HumanActor.Color.White)
			{
				actor.ChangeState(actor.beforeState);
			}
			else
			{
				actor.ChangeState(actor.inputUser ? HumanActor.State.Idle : HumanActor.State.FollowMove);
			}
		}
	}
}
