/*
 * Opening state of a zombie stage: it shows the stage's localized scenario text, builds the world
 * and then hands over to the script or telop state. OnStart reads text, colours, a sound effect
 * and a background from keys built on the stage number. OnUpdate then moves through the shared
 * entity.step counter, which this code and the CreateWorld, ResourcesLoaded and Shake callbacks
 * all set. A stage with no scenario text goes straight to building the world and then to step 4.
 * Step 10 sets the counts, life and time that later states read, such as firstWhiteCount and
 * humanTotalCount used by the result state.
 */
using System;
using System.Linq;
using UnityEngine;
using Client.Framwork.Behaviour;
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Native;
using Client.Framework.Server;
using Client.Framework.Sounds;
using Client.Framework.Analitics;
using Client.Framework.Localization;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Actors;
using Client.Game.View.Common;
using Client.Framework.InputDevice;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneScenario : FSMState<ZombieScene>
	{

		public SceneScenario()
		{
		}

		public override void OnStart(object param)
		{
			entity.menuContainer.SetActive(false);

			// A current stage of 0 is treated as stage 1, so the keys below are never built with
			// stage 0.
			if (Singleton<StageInfo>.Instance.GetCurrentStage() == 0)
			{
				Singleton<StageInfo>.Instance.SetCurrentStage(1);
			}

			entity.timerText.gameObject.SetActive(false);
			entity.lastStage = false;

			SceneSingleton<SlideArrowContainer>.Instance.SetType(PlayerPrefsEx.GetInt(GameConfig.SaveKey.InputArrowType.ToString(), 0));

			var stage = Singleton<StageInfo>.Instance.GetCurrentStage();
			var scenarioLine = GameSingleton<LocalizeManager>.Instance.GetText(string.Format("SCENARIO_STAGE{0}", stage));
			entity.scenarioContainer.SetText(scenarioLine);

			// Empty scenario text means no scenario screen: the colour, sound and background keys
			// are not read at all.
			if (!string.IsNullOrEmpty(scenarioLine))
			{
				string textColor = GameSingleton<LocalizeManager>.Instance.GetText(string.Format("SCENARIO_STAGE{0}_TEXT_COLOR", stage));						
				if (!string.IsNullOrEmpty(textColor))
				{
					entity.scenarioContainer.SetTextColor(Utility.ColorTranslator_FromHtml(textColor));
				}
				
				string bgColorKey = string.Format("SCENARIO_STAGE{0}_BACK_COLOR", stage);
				// The background colour is applied only when its key exists, while the text colour
				// is skipped whenever its text comes back empty.
				if (GameSingleton<LocalizeManager>.Instance.IsExist(bgColorKey))
				{
					string bgColor = GameSingleton<LocalizeManager>.Instance.GetText(bgColorKey);					
					entity.scenarioContainer.SetBackColor(Utility.ColorTranslator_FromHtml(bgColor));
				}

					
				var lastSe = GameSingleton<LocalizeManager>.Instance.GetText(string.Format("SCENARIO_STAGE{0}_SE", Singleton<StageInfo>.Instance.GetCurrentStage()));
				// A stage with a sound-effect key counts as the last stage: the sprite cache is
				// cleared, a separate human sprite sheet and the effect are loaded, and step 3
				// later shakes the screen instead of fading out.
				if (!string.IsNullOrEmpty(lastSe))
				{
					entity.lastStage = true;
					entity.menuContainer.lastStage = true;
					SpriteAnimation.ClearSpriteCache();
					GameSingleton<ResourceManager>.Instance.LoadSpriteSheets(new string[] { "Sprites/Actors/humanLastSheet" });
					GameSingleton<SoundManager>.Instance.LoadSE(new string[] { lastSe });
				}

				var bg = GameSingleton<LocalizeManager>.Instance.GetText(string.Format("SCENARIO_STAGE{0}_BG", stage));
				if (!string.IsNullOrEmpty(bg))
				{
					GameSingleton<ResourceManager>.Instance.LoadSpriteSheets(new string[]{"Sprites/Scenarios/Bgs/" + bg});
					// Step 1 and the fade-in are set only after the background sheet has loaded,
					// so OnUpdate cannot leave its current step before then.
					GameSingleton<ResourceManager>.Instance.ResourcesLoaded(()=>{
						entity.scenarioContainer.SetBg(bg);
						entity.step = 1;
				    	GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
					});
				}
				else
				{
					entity.step = 1;
				    GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
				}
			}
			else
			{
				entity.step = 0;
				// Without scenario text the world is built at once, and its callback jumps to step
				// 4, which plays any sound effect and shakes the container.
				entity.CreateWorld(() => {
					entity.step = 4;
				});
			}
		}

		public override void OnUpdate()
		{		
			switch (entity.step)
			{
				case 0:
				{
					// Wait
					break;
				}

				case 1:
				{
					// Waits for the fade-in started in OnStart before building the world.
					if (GameSingleton<SceneManager>.Instance.IsFading())
					{
						return;
					}

					entity.step++;
					// The 2-second scenario display already counts down in step 2 while the world
					// is built, so a build that takes longer than 2 seconds ends step 3 on its
					// first frame.
					entity.time = 2.0f;
		
					entity.CreateWorld(() =>
					{
						entity.step++;
					});

					break;
				}

				case 2:
				{
					// Wait
					entity.time -= Time.deltaTime;
					break;
				}

				case 3:
				{	
					entity.time -= Time.deltaTime;
					// A touch cuts what is left to 0.5 seconds: with 1.4 seconds left it drops to
					// 0.5, and with 0.3 left nothing changes.
					if(GameSingleton<InputManager>.Instance.touchCount > 0 && entity.time > 0.5f)
					{
						entity.time = 0.5f;
					}
					if (entity.time <= 0.0f)
					{
						// The last stage goes to the shake in step 4 and reaches step 10 without a
						// fade-out; other stages fade out, and step 10 waits for that fade to end.
						if (entity.lastStage)
						{
							entity.step = 4;
							entity.lastStage = true;
						}
						else
						{
							GameSingleton<SceneManager>.Instance.FadeOut(0.25f, "ColorFadeTransition");
							entity.step = 10;
						}
					}
					break;
				}
				case 4:
					{
						var lastSe = GameSingleton<LocalizeManager>.Instance.GetText(string.Format("SCENARIO_STAGE{0}_SE", Singleton<StageInfo>.Instance.GetCurrentStage()));
						if (!string.IsNullOrEmpty(lastSe))
						{
							GameSingleton<SoundManager>.Instance.SetSE(new string[] { lastSe });
							GameSingleton<SoundManager>.Instance.PlaySE(lastSe, 0);
						}
						entity.scenarioContainer.Shake(() => {
							entity.step = 10;
						});
					}
				    // Runs after Shake is called and moves to step 5, which waits until the shake
				    // callback sets step 10.
				    entity.step++;
					break;
				case 5: // Wait Shaking
					break;


				case 10:
					{
						// Wait fading out
						if (GameSingleton<SceneManager>.Instance.IsFading())
						{
							return;
						}

						entity.scenarioContainer.Hide();
						entity.timerText.gameObject.SetActive(true);
						GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
						// The last stage starts with the BGM stopped; other stages start the
						// normal BGM.
						if (entity.lastStage)
						{
							GameSingleton<SoundManager>.Instance.StopBGM();
						}
						else
						{
							GameSingleton<SoundManager>.Instance.PlayBGM(ZombieScene.BGMName, false);
						}

						var currentStage = Singleton<StageInfo>.Instance.GetCurrentStage();

						var telopData = new ZombieScene.TelopData();
						telopData.telopType = ZombieScene.TelopData.TelopType.Start;
						telopData.title = string.Format("Infect{0}", currentStage);

						var stageModel = Framework.Core.Singleton<StageInfo>.Instance.GetStageModel(currentStage);

                        entity.firstWhiteCount = SceneSingleton<HumanActorManager>.Instance.actorList.Where(actor => actor.color == HumanActor.Color.White).Count();
                        // Integer math: 20 white actors, a clearPercent of 50 and 1 black actor
                        // give 20 * 50 / 100 + 1 = 11 black actors to clear; 15 whites at 50
                        // percent give 750 / 100 = 7 plus the blacks.
                        entity.clearBlackCount = entity.firstWhiteCount * stageModel.clearPercent / 100 + SceneSingleton<HumanActorManager>.Instance.blackActorList.Count;
                        // A clearPercent of exactly 100 uses the all-infected mission text; any
                        // other value puts the clear count into the text.
                        if (stageModel.clearPercent == 100)
                        {
                            telopData.mission = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_TELOP_MISSION_ALL");
                        }
                        else
                        {
                            telopData.mission = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_TELOP_MISSION_PER", entity.clearBlackCount);
                        }

                        entity.humanTotalCount = (entity.firstWhiteCount+SceneSingleton<HumanActorManager>.Instance.blackActorList.Count);
                        entity.gaugeContainer.SetTotalCount(entity.humanTotalCount);
						entity.gaugeContainer.SetClearCount(entity.clearBlackCount);
						entity.gaugeContainer.SetBlack(SceneSingleton<HumanActorManager>.Instance.blackActorList.Count);
						entity.gaugeContainer.SetWhite(SceneSingleton<HumanActorManager>.Instance.exitActorList.Count);
                        // Life is the actors that may be lost plus one: 21 actors in actorList and
                        // 11 to clear give 21 - 11 + 1 = 11.
                        entity.firstLife =SceneSingleton<HumanActorManager>.Instance.actorList.Count - entity.clearBlackCount+1;
                        entity.currentLife = entity.firstLife;

                        entity.restTime = stageModel.time;

                        var scriptLabel = "GameSceneStage" + entity.currentStage.ToString();
						// A stage with a GameSceneStage script label runs the script state and
						// passes null instead of telop data; otherwise the start telop runs and
						// then changes to Idle.
						if(SceneSingleton<Framework.Scripts.ScriptEngine>.Instance.IsExistLabel(scriptLabel))
						{
                            entity.fsmController.ChangeState(ZombieScene.State.Script.ToString(), null);
						}
						else
						{
							telopData.nextState = ZombieScene.State.Idle.ToString();
							entity.fsmController.ChangeState(ZombieScene.State.Telop.ToString(), telopData);
						}
						break;
					}
			}
		}

		public override void OnDestroy()
		{
		}

		public override void OnTouched(int type, int value)
		{
		}
	}
}
