/*
 * Each frame the robot scans the manager's zombie list for the nearest one within SightRange,
 * stores it in targetActor and switches to RobotMove, which chases that field.
 */
using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A robot guards its place until a zombie comes within SightRange, then goes for it.
	/// </summary>
	public class RobotIdle : BaseFSM
	{
		private const float SightRange = 3f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(1f);
			actor.PlayAnimation(HumanActor.AnimationKey.RobotIdle);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			HumanActor nearest = null;
			// Squared distances are compared, so the bound is 3*3 = 9; since ties use <=, a later
			// zombie at an equal distance wins.
			float best = SightRange * SightRange;
			foreach (var black in SceneSingleton<HumanActorManager>.Instance.blackActorList)
			{
				float distance = (black.currentDataPosition - actor.currentDataPosition).sqrMagnitude;
				if (distance <= best)
				{
					best = distance;
					nearest = black;
				}
			}
			if (nearest != null)
			{
				actor.targetActor = nearest;
				actor.ChangeState(HumanActor.State.RobotMove);
			}
		}
	}
}
