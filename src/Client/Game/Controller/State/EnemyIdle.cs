using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// Standing on its tile: the first living chara standing in its attack area becomes its target,
	/// and it attacks.
	/// </summary>
	public class EnemyIdle : BaseFSM
	{
		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as EnemyActor;
			actor.targetActor = actor.dungeonController.objectController.charaList.Find(chara => chara.IsAlive() && actor.attackAreaList.Contains(chara.currentTile));
			if (actor.targetActor != null && actor.AttackCheck())
			{
				actor.ChangeState(EnemyActor.State.EnemyAttack);
			}
		}
	}
}
