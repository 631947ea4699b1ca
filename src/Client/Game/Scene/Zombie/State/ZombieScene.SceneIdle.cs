/*
 * Main play state of ZombieScene. Each unpaused frame it updates the human actors and asks
 * _IsGameState for an outcome. Once there is one, it records the stage score and result in
 * StageInfo and hands a TelopData to the Telop state, or goes straight to Ending when the last
 * stage's goal is reached. While the wind-up button is held, which OnTouched records, it also
 * calls routeController.WindUpRouteLog once per 0.1 s.
 */
using UnityEngine;
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Networks.Http;
using Client.Framework.InputDevice;
using Client.Framework.Sounds;
using Client.Framework.Scripts;
using Client.Framework.Effects;
using Client.Framework.UI.Dialog;
using Client.Framework.Localization;

using Client.Game.Scene.Zombie.Component;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Turns;
using Client.Game.Controller.Routes;
using Client.Game.Controller.Map;
using Client.Game.Controller.Ui;
using Client.Game.View.Common;
using Client.Game.View.Route;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneIdle : FSMState<ZombieScene>
	{
		private bool loaded = false;

		public override void OnStart(object param)
		{
			entity.menuContainer.SetActive(true);
		}

		/// <summary>
		/// Returns 2 for the goal reached on the last stage, 1 for a clear, -1 for a failure and 0
		/// to keep playing. The checks run in order, so on the last stage only the goal tile
		/// counts, and a found exit actor keeps play going before death or life are checked.
		/// </summary>
		private int _IsGameState()
		{
			if(entity.lastStage == true)
			{
				// ゴールフラグ
				if(SceneSingleton<HumanActorManager>.Instance.inputActor.currentTile.flag.IsBit(8))
				{
					return 2;
				}

				return 0;
			}

			// 出口感染者を発見
			if(SceneSingleton<HumanActorManager>.Instance.firstExitActor != null)
			{
				return 0;
			}

			if(entity.routeController.playerDead == true)
			{
				return -1;
			}

			if(entity.currentLife <= 0)
			{
				return -1;
			}

			if(entity.debugResult > 0)
			{
				return 1;
			}

			// When time runs out or no humans are left, the stage is cleared if the black count
			// reaches clearBlackCount, and failed otherwise.
			if(entity.restTime <= 0f || SceneSingleton<HumanActorManager>.Instance.GetRestHumanCount() <= 0)
			{
				return SceneSingleton<HumanActorManager>.Instance.GetBlackCount() >= entity.clearBlackCount ? 1 : -1;
			}

			return 0;
		}

		public override void OnUpdate()
		{
			if(entity.pause == true)
			{
				return;
			}

			SceneSingleton<HumanActorManager>.Instance.OnUpdate();

			int state = this._IsGameState();

			if(state != 0)
			{
				ZombieScene.TelopData data = new ZombieScene.TelopData();
				data.nextState =  ZombieScene.State.Result.ToString();

				entity.currentStage = Singleton<StageInfo>.Instance.GetCurrentStage();

				if(state == 2)
				{
					// A goal on the last stage scores 100, marks the stage clear and unlocks the
					// next one, then skips the telop.
					Singleton<StageInfo>.Instance.SetScore(entity.currentStage, 100);
					Singleton<StageInfo>.Instance.SetResult(entity.currentStage, StageInfo.Result.Clear);

					// 到達できるステージを更新
					Singleton<StageInfo>.Instance.SetForwordStage(Singleton<StageInfo>.Instance.GetCurrentStage() + 1);

					entity.fsmController.ChangeState(ZombieScene.State.Ending.ToString(), null);
					return;
				}
				else if(state == 1)
				{
					entity.clearFlag = 1;

					entity.stageClearStatus = Singleton<StageInfo>.Instance.GetResult(entity.currentStage);

					// 感染者数 (the zombies there at the start, the player's and those the map placed, are not)
					int subtractCount = SceneSingleton<HumanActorManager>.Instance.GetBlackCount() - (entity.humanTotalCount - entity.firstWhiteCount);

					// 感染割合
					int infectionPercent = entity.firstWhiteCount == 0 ? 100 : (100 * subtractCount / entity.firstWhiteCount);

					data.telopType = ZombieScene.TelopData.TelopType.Infected;
					data.title = "Infected.";
					data.mission = LocalizeManager.Instance.GetText("MAIN_TELOP_RESULT_PER", infectionPercent);

					Singleton<StageInfo>.Instance.SetScore(entity.currentStage, infectionPercent);
					Singleton<StageInfo>.Instance.SetResult(entity.currentStage, StageInfo.Result.Clear);

					Debug.Log("SetResult stage:" + entity.currentStage + " / reuslst:" + Singleton<StageInfo>.Instance.GetResult(entity.currentStage).ToString());

					// The next scene is only chosen here when this stage is the furthest reached;
					// replaying an older stage always continues to ZombieScene.
					if(Singleton<StageInfo>.Instance.GetForwordStage() <= Singleton<StageInfo>.Instance.GetCurrentStage())
					{
						// A true return from SetForwordStage leads to EndingScene.
						if(Singleton<StageInfo>.Instance.SetForwordStage(Singleton<StageInfo>.Instance.GetCurrentStage() + 1))
						{
							// 最終ステージ以降はEndingSceneへ
							GameSingleton<SoundManager>.Instance.StopBGM();
							data.nextScene = "EndingScene";
						}
						// (仮)スペシャルステージ解禁判定
						else if(Singleton<StageInfo>.Instance.GetCurrentStage() + 1 == 20 && SceneSingleton<ScriptEngine>.Instance.IsExistLabel("StageSelectSceneStage" + 20) == true &&
							( SceneSingleton<ScriptEngine>.Instance.GetClearFlagCount("StageSelectSceneStage10") == 0 ))
						{
							data.nextScene = "StageSelectScene";
						}
						else
						{
							data.nextScene = "ZombieScene";
						}
					}
					else
					{
						data.nextScene = "ZombieScene";
					}
				}
				else
				{
					// A failure always continues to ZombieScene, whichever stage is furthest.
					entity.clearFlag = 2;
					data.telopType = ZombieScene.TelopData.TelopType.Failed;
					data.title = "Failed.";
					data.mission = string.Empty;

					if(Singleton<StageInfo>.Instance.GetForwordStage() <= Singleton<StageInfo>.Instance.GetCurrentStage())
					{
						data.nextScene = "ZombieScene";
					}
					else
					{
						data.nextScene = "ZombieScene";
					}
				}

				// テロップ→リザルト
				entity.fsmController.ChangeState(ZombieScene.State.Telop.ToString(), data);
			}

			// Runs even on a frame where an outcome was found, unless it was a goal.
			if(entity.onWindUpPress == true)
			{
				entity.windUpInterval += Time.deltaTime;

				if(entity.windUpInterval > 0.1f)
				{
					entity.windUpInterval = 0f;
					entity.routeController.WindUpRouteLog();
				}
			}
		}

		public override void OnDestroy()
		{
		}

		public override void OnTouched(int type, int value)
		{
			if(type == (int)ZombieScene.TouchType.WindUp)
			{
				// A value of 1 means held and anything else means released; the slide arrows are
				// hidden while the button is held.
				entity.onWindUpPress = (value == 1);

				SceneSingleton<HumanActorManager>.Instance.windUp = entity.onWindUpPress;

				SceneSingleton<SlideArrowContainer>.Instance.SetActive(!entity.onWindUpPress);
			}
			else if(type == (int)ZombieScene.TouchType.ViewAll)
			{
				entity.onViewAll = entity.viewToggle.pressed;
			}
			else if(type == (int)ZombieScene.TouchType.Menu)
			{
			}
		}
    }
}
