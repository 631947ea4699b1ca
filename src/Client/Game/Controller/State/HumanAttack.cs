using Client.Framework.Actor;
using Client.Framework.Behaviours;
using Client.Framework.Core;
using Client.Framework.Native;
using Client.Framework.Sounds;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A zombie bites the human it touched: the human turns (Dead), blood is left where the blood
	/// setting allows, and the zombie stands for the bite before it moves on. The player's bite
	/// also shakes the camera and, where set, the device; in replay mode it starts a clip, labelled
	/// with the stage's second.
	/// </summary>
	public class HumanAttack : BaseFSM
	{
		private const float BiteTime = 0.6f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			var target = actor.targetActor;
			CrowdMove.Face(actor, target.currentDataPosition - actor.currentDataPosition);
			actor.SetAnimationSpeed(1f);
			actor.onAnimationFinished = () => { };
			actor.PlayAnimation(HumanActor.AnimationKey.Attack, target.humanColor);
			actor.waitTime = BiteTime;
			GameSingleton<SoundManager>.Instance.PlaySE("se1_attack");

			var manager = SceneSingleton<HumanActorManager>.Instance;
			if (actor.inputUser)
			{
				manager.inputUserAttack = true;
				manager.cameraShake = true;
				if (manager.VibrationActive)
				{
					GameSingleton<NativeManager>.Instance.Vibration(1);
				}
				if (SceneSingleton<RecordManager>.Instance.StartClip())
				{
					actor.recordTimeList.Add((int)manager.elapsedTime);
				}
			}
			if (actor.routeController.bloodEffect)
			{
				var blood = SceneSingleton<EffectManager>.Instance.CreateBlood(target.currentTile, target.currentDataPosition, 1f);
				if (blood != null)
				{
					actor.routeController.effectBloodList.Add(blood);
				}
			}
			target.ChangeState(HumanActor.State.Dead);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			if (!CrowdMove.Walk(actor))
			{
				return;
			}
			actor.waitTime -= UnityEngine.Time.deltaTime;
			if (actor.waitTime > 0f)
			{
				return;
			}
			actor.targetActor = null;
			if (actor.inputUser)
			{
				SceneSingleton<HumanActorManager>.Instance.inputUserAttack = false;
				actor.ChangeState(HumanActor.State.Idle);
			}
			else
			{
				actor.ChangeState(HumanActor.State.FollowMove);
			}
		}
	}
}
