using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A human that reached an exit gets out: it counts as escaped and leaves the map.
	/// </summary>
	public class HumanExit : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.invincible = true;
			CrowdMove.Remove(actor);
			SceneSingleton<HumanActorManager>.Instance.AddExitHuman(actor);
		}
	}
}
