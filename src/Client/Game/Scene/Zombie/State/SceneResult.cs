/*
 * Result state of a zombie stage, entered with the TelopData that the telop state passes on.
 * OnStart records the clear or failure and the elapsed time with StageProgressManager, then resets
 * the shared step counter. OnUpdate waits until the player's tile is falling or the telop state
 * has set gameend. When the next scene is the zombie scene again, it fills and plays the result
 * panel. A button click on that panel comes back through OnClickButton and _NextScene, which pick
 * the stage and load the scene. Any other next scene is loaded at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Sounds;
using Client.Framework.Native;
using Client.Framework.Analitics;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Actors;
using Client.Game.View.UI;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneResult : FSMState<ZombieScene>
	{
		/// <summary>
		/// True when the telop type was Infected, meaning the stage was cleared; it gates the
		/// review dialog, the infect total, the exit count and the stage advance.
		/// </summary>
		private bool result;
		/// <summary>
		/// Set only by the Play button, and only together with result does it make _NextScene move
		/// StageInfo to the following stage; Retry does not set it.
		/// </summary>
		private bool nextStage = false;
		private string nextScene = string.Empty;
		/// <summary>
		/// Stages after whose clear the store review dialog is offered, as long as the
		/// AndroidReview key is still 0.
		/// </summary>
		private List<int> reviewDialogStageList = new List<int>(){ 7,18,29 };

		public SceneResult()
		{
		}

		public override void OnStart(object param)
		{
			Debug.Log("SceneResult.OnStart");
			entity.resultContainer.onClick = OnClickButton;
			// The back key first closes an open dialog and then, if the record frame is showing,
			// cancels it; both checks run on the same press.
			SceneSingleton<AndroidBackKey>.Instance.Set(delegate()
			{
				if (SceneSingleton<Client.Framework.UI.Dialog.DialogManager>.Instance.IsActive(true))
				{
					SceneSingleton<Client.Framework.UI.Dialog.DialogManager>.Instance.CurrentDialogClose();
				}
				if (entity.resultContainer.recordFrame.IsActive())
				{
					entity.resultContainer.recordFrame.OnClickCancel();
				}
			});
			entity.menuContainer.SetActive(false);
			var model = (ZombieScene.TelopData)param;
			nextScene = model.nextScene;
			result = model.telopType == ZombieScene.TelopData.TelopType.Infected;
			var stageModel = Framework.Core.Singleton<StageInfo>.Instance.GetStageModel(entity.currentStage);
			// Elapsed seconds: with a stage time of 60 and 22.7 left, (int)22.7 is 22 and 38 is
			// stored; with no stage model 0 is stored.
			var time = stageModel != null ? stageModel.time - (int)entity.restTime : 0;
			Client.Framework.Core.GameSingleton<Client.Framework.Server.StageProgressManager>.Instance.AddResult(entity.currentStage, result, time);
			entity.step = 0;
		}

		public override void OnUpdate()
		{
			SceneSingleton<HumanActorManager>.Instance.OnUpdate();
			
			switch (entity.step)
			{
				case 0:
						{
							// Waits for the fall that the telop state started; this block runs
							// once, because step is incremented at its end and case 1 does
							// nothing.
							if (SceneSingleton<HumanActorManager>.Instance.inputActor.currentTile.falling || entity.gameend)
							{
								if (nextScene == "ZombieScene")
								{
									var reviewDialog = false;
									if(reviewDialogStageList.Contains(entity.currentStage) && result)
									{
										// Accepting sets the key and opens the store page, and the
										// third callback sets it too; the middle callback leaves
										// it at 0, so the dialog can come back on a later clear.
										if(PlayerPrefsEx.GetInt(GameConfig.SaveKey.AndroidReview.ToString(), 0) == 0)
										{
											reviewDialog = true;
											entity.reviewDialog.Show(()=>{
												PlayerPrefsEx.SetInt(GameConfig.SaveKey.AndroidReview.ToString() , 1, true);
												Application.OpenURL(GameConfig.StoreURL);
											}, ()=>{}, ()=>{
												PlayerPrefsEx.SetInt(GameConfig.SaveKey.AndroidReview.ToString() , 1, true);
											});
										}
									}
									var inputUser = SceneSingleton<HumanActorManager>.Instance.inputActor;
									foreach (var time in inputUser.recordTimeList)
									{
										entity.resultContainer.recordFrame.recordTimeList.Add(time);
									}
									entity.resultContainer.recordFrame.stageIndex = entity.currentStage;
									entity.resultContainer.recordFrame.deadCount = SceneSingleton<HumanActorManager>.Instance.GetBlackCount();

									int exitCount = 0;
									if (result)
									{
										// The zombies there at the start are excluded, so a clear with 10
										// black actors, the player's alone at the start, adds 9 to the total.
										PlayerPrefsEx.AddInt(GameConfig.SaveKey.TotalInfectCount.ToString(), SceneSingleton<HumanActorManager>.Instance.GetBlackCount() - (entity.humanTotalCount - entity.firstWhiteCount), true);
										// Exit count from the total humans less one: with 11
										// humans an Open stage gives 10, any other status gives
										// (int)(10 * 0.5) = 5, and 10 humans give (int)4.5 = 4.
										if (entity.stageClearStatus == StageInfo.Result.Open)
										{
											exitCount = entity.humanTotalCount - 1;
										}
										else
										{
											exitCount = (int)((entity.humanTotalCount - 1) * 0.5f);
										}
									}
									
					                entity.uiCanvas.SetActive(false);
									// The third argument tells the panel whether the zombie scene
									// follows; the callback only sets exitCoroutine on the scene.
									entity.resultContainer.Play(result, entity.currentStage, nextScene == "ZombieScene", exitCount, reviewDialog, () =>
                                                                {
									    entity.exitCoroutine = true;
					                });
								}
								else
								{
									// Stages at or above InterstitialMinStage show an interstitial
									// first; both branches then load the same scene with the same
									// fade.
									if(entity.currentStage >= ZombieScene.InterstitialMinStage)
									{
										com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowInterstitial();
										GameSingleton<SceneManager>.Instance.Load(nextScene, 0.25f, "ColorFadeTransition");
									}
									else
									{
										GameSingleton<SceneManager>.Instance.Load(nextScene, 0.25f, "ColorFadeTransition");
									}
								}
							
								entity.step++;
							}
						}
					break;
				case 1:
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// For the zombie scene, advances the stage only after a clear left through Play and counts
		/// MovieInterval down by one while it is above 0; for any other name only the load runs.
		/// </summary>
		private void _NextScene(string nextScene)
        {
            if (nextScene == "ZombieScene")
            {
				if(result && nextStage)
				{
	                Singleton<StageInfo>.Instance.SetCurrentStage(Singleton<StageInfo>.Instance.GetCurrentStage() + 1);
				}
                var movieInterval = PlayerPrefsEx.GetInt(GameConfig.SaveKey.MovieInterval.ToString(), 0);
                if (movieInterval > 0)
				{
					PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(), movieInterval - 1, true);
				}
            }
            GameSingleton<SceneManager>.Instance.Load(nextScene, 0.25f, "ColorFadeTransition");
        }

		/// <summary>
		/// Play and Retry differ only in that Play sets nextStage first; ToStageSelect shows an
		/// interstitial at every stage and loads the stage select scene instead of nextScene.
		/// </summary>
		private void OnClickButton(ResultContainer.Result result)
		{
			switch (result)
			{
				case ResultContainer.Result.Play:
				{
					nextStage = true;
					if(entity.currentStage >= ZombieScene.InterstitialMinStage)
					{
						com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowInterstitial();
						_NextScene(nextScene);
					}
					else
					{
						_NextScene(nextScene);
					}
					break;
				}

				case ResultContainer.Result.Retry:
				{
					if(entity.currentStage >= ZombieScene.InterstitialMinStage)
					{
						com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowInterstitial();
						_NextScene(nextScene);
					}
					else
					{
						_NextScene(nextScene);
					}
					break;
				}

				case ResultContainer.Result.ToStageSelect:
				{
					com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowInterstitial();
					GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
				}
				break;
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
