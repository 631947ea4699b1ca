using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// At the end of a stage a zombie falls with the floor: it plays its fall, then stays down.
	/// </summary>
	public class HumanFall : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(1f);
			actor.onAnimationFinished = () => actor.SetActive(false);
			actor.PlayAnimation(HumanActor.AnimationKey.Fall);
		}
	}
}
