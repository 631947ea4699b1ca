using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A zombie a robot destroyed leaves the crowd and the map; if it was the player's, the stage
	/// is lost.
	/// </summary>
	public class ZombieDead : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			SceneSingleton<HumanActorManager>.Instance.RemoveBlackActor(actor);
			CrowdMove.Remove(actor);
			if (actor.inputUser)
			{
				actor.routeController.playerDead = true;
			}
		}
	}
}
