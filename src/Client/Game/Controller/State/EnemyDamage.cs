using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// Hit: shakes one DamageCheck step a frame until the shake has run out, then dies if its HP is
	/// gone, else stands again.
	/// </summary>
	public class EnemyDamage : BaseFSM
	{
		private const int ShakeSteps = 8;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as EnemyActor;
			actor.damageRambleCount = ShakeSteps;
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as EnemyActor;
			actor.damaged = false;
			if (actor.DamageCheck())
			{
				return;
			}
			if (!actor.DeadCheck())
			{
				actor.ChangeState(EnemyActor.State.EnemyIdle);
			}
		}
	}
}
