using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// HP gone: plays its Die animation, then is finished, and its owner returns it to the pool.
	/// </summary>
	public class EnemyDead : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as EnemyActor;
			actor.charaView.onAnimationFinished = () => actor.destroyed = true;
			actor.charaView.Play(EnemyActor.AnimationKey.Die.ToString());
		}
	}
}
