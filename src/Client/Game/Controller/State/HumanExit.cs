using Client.Framework.Actor;
using Client.Framework.Colliders;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using UnityEngine;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A human that reached an exit gets out: it counts as escaped at once and is out of the crowd's
	/// reach, walks into the exit for ExitTime, then leaves the map. While the first one to get out
	/// walks in, the camera watches it and the stage waits.
	/// </summary>
	public class HumanExit : BaseFSM
	{
		private const float ExitTime = 1f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.invincible = true;
			actor.waitTime = ExitTime;
			actor.currentTile.RemoveChara(actor);
			SceneSingleton<CollisionManager>.Instance.RemoveCollider(actor.collider);
			SceneSingleton<HumanActorManager>.Instance.AddExitHuman(actor);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.waitTime -= Time.deltaTime;
			if (actor.waitTime > 0f)
			{
				return;
			}
			var manager = SceneSingleton<HumanActorManager>.Instance;
			if (manager.firstExitActor == actor)
			{
				manager.firstExitActor = null;
			}
			actor.SetActive(false);
		}
	}
}
