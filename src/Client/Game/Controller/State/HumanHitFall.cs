using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using UnityEngine;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// An actor whose floor fell goes down with it and is out of the stage: a human is gone from the
	/// count, a zombie from the crowd, and the player's zombie falling ends the stage.
	/// </summary>
	public class HumanHitFall : BaseFSM
	{
		private const float FallTime = 1f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.isHitFall = true;
			actor.fallSpeed = 0f;
			actor.waitTime = FallTime;
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.fallSpeed += 0.05f * Time.deltaTime;
			actor.offsetY -= actor.fallSpeed;
			actor.SetPosition(Client.Game.MathUtil.QuarterView.Instance.DataToQuarterPosition(actor.currentDataPosition));
			actor.waitTime -= Time.deltaTime;
			if (actor.waitTime > 0f)
			{
				return;
			}
			var manager = SceneSingleton<HumanActorManager>.Instance;
			if (actor.color == HumanActor.Color.Black)
			{
				manager.RemoveBlackActor(actor);
				if (actor.inputUser)
				{
					actor.routeController.playerDead = true;
				}
			}
			else
			{
				manager.actorList.Remove(actor);
			}
			CrowdMove.Remove(actor);
		}
	}
}
