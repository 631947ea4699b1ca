using Client.Framework.Actor;
using Client.Framework.Dao.Model;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// Placed on its tile: takes its Attack and Die animations (its one sprite, held for the
	/// animation's time), then stands.
	/// </summary>
	public class EnemyInit : BaseFSM
	{
		private const float AttackTime = 1f;
		private const float DieTime = 0.5f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as EnemyActor;
			var spriteName = actor.model.charaModel.spriteName;
			var attack = EnemyActor.AnimationKey.Attack.ToString();
			var die = EnemyActor.AnimationKey.Die.ToString();
			actor.charaView.SetAnimation(attack, new SpriteAnimationModel(attack, AttackTime, SpriteAnimationModel.PlayType.Once, false, false, spriteName));
			actor.charaView.SetAnimation(die, new SpriteAnimationModel(die, DieTime, SpriteAnimationModel.PlayType.Once, false, false, spriteName));
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as EnemyActor;
			actor.ChangeState(EnemyActor.State.EnemyIdle);
		}
	}
}
