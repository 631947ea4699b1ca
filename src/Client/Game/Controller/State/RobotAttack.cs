/*
 * Destroys the robot's target zombie, then waits out a recovery time before the robot returns to
 * guarding. On entry the robot faces the zombie and switches it to ZombieDead at once; each frame
 * after that counts waitTime down until the robot goes to RobotIdle.
 */
using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Framework.Sounds;
using Client.Game.Controller.Actors;
using UnityEngine;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A robot strikes: the zombie it reached is destroyed, and the robot recovers before it guards again.
	/// </summary>
	public class RobotAttack : BaseFSM
	{
		private const float RecoverTime = 1f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			// Needs a non-null targetActor. RobotMove checks that before it switches to this
			// state.
			CrowdMove.Face(actor, actor.targetActor.currentDataPosition - actor.currentDataPosition);
			actor.PlayAnimation(HumanActor.AnimationKey.RobotAttack);
			GameSingleton<SoundManager>.Instance.PlaySE("se1_attack");
			actor.targetActor.ChangeState(HumanActor.State.ZombieDead);
			actor.targetActor = null;
			actor.waitTime = RecoverTime;
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			// Counts down by frame time. With RecoverTime at 1, the robot goes idle after about
			// one second.
			actor.waitTime -= Time.deltaTime;
			if (actor.waitTime <= 0f)
			{
				actor.ChangeState(HumanActor.State.RobotIdle);
			}
		}
	}
}
