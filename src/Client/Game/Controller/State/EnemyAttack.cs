using Client.Framework.Actor;
using Client.Game.Controller.Actors;
using UnityEngine;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// Strikes its target: the enemy's attack comes off the target's HP, and once the Attack
	/// animation has played it stands again.
	/// </summary>
	public class EnemyAttack : BaseFSM
	{
		public override void OnStart(Base3DActor self)
		{
			var actor = self as EnemyActor;
			var target = actor.targetActor;
			target.model.hp -= actor.model.paramModel.attack;
			Debug.Log(string.Format("{0} attacks chara {1}: HP {2}", actor.name, target.model.charaId, target.model.GetHp()));
			actor.charaView.onAnimationFinished = () => actor.ChangeState(EnemyActor.State.EnemyIdle);
			actor.charaView.Play(EnemyActor.AnimationKey.Attack.ToString());
		}

		/// <summary>
		/// A tap may end the attack before its animation does; the animation's end then no longer
		/// sends it back to idle.
		/// </summary>
		public override void OnDestroy(Base3DActor self)
		{
			var actor = self as EnemyActor;
			actor.charaView.onAnimationFinished = () => { };
			actor.targetActor = null;
		}
	}
}
