using Client.Framework.Actor;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// While the crowd attacks a room (the route log points at the room's centre), a zombie runs
	/// its trail at double speed; when the attack ends it follows as before.
	/// </summary>
	public class HumanAssaultMove : HumanFollowMove
	{
		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			if (actor.routeController.attackRoom == null)
			{
				actor.ChangeState(HumanActor.State.FollowMove);
				return;
			}
			base.OnUpdate(self);
		}

		protected override float Speed(HumanActor actor)
		{
			return CrowdMove.RunSpeed * 2f;
		}
	}
}
