/*
 * Ending state for ZombieScene. It plays the escape sound, fades out, and after three seconds
 * hides the game UI and pages through localized ending texts on a white panel. Keys
 * SCENARIO_ENDING0, SCENARIO_ENDING1 and onward are read in turn. Each page fades in over 2 s and
 * a touch fades it out before the next one. The first key whose text is empty loads TitleScene.
 */
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Networks.Http;
using Client.Framework.Sounds;
using Client.Framework.Localization;
using Client.Framework.Scripts;
using Client.Game.Scene.Zombie.Component;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Turns;
using Client.Game.Controller.Routes;
using Client.Game.Controller.Map;
using Client.Game.Controller.Route.Serialize;
using Client.Game.Controller.Scenario;
using Client.Framework.UI;
using Client.Framework.InputDevice;

using UnityEngine;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneEnding : FSMState<ZombieScene>
	{
		private int scenarioIndex = 0;

		public override void OnStart(object param)
		{
			// Resets the shared step and timer and sets entity.pause, the flag SceneIdle.OnUpdate
			// checks, before the fade-out.
			entity.step = 0;
			entity.pause = true;

			entity.time = 0f;

			GameSingleton<SoundManager>.Instance.PlaySE("se4_escape");

			GameSingleton<SceneManager>.Instance.FadeOut(0.25f, "ColorFadeTransition");
		}

		public override void OnUpdate()
		{
			switch(entity.step)
			{
				case 0:
					entity.time += Time.deltaTime;
					// Holds for 3 s from OnStart before the panel is set up.
					if(entity.time < 3f)
					{
						return;
					}
					entity.step += 1;
					break;

				case 1:
					if(GameSingleton<SceneManager>.Instance.IsFading())
					{
						return;
					}

					// シナリオ表示用コンテナ(テキストボックス非表示)
					entity.menuContainer.SetActive(false);
					entity.timerText.gameObject.SetActive(false);
					entity.scenarioContainer.SetTextColor(Color.black);
					entity.scenarioContainer.SetBackColor(Color.white);
					entity.scenarioContainer.SetBg(null);

					entity.step += 1;
					break;

				case 2:
					if(GameSingleton<SceneManager>.Instance.IsFading())
					{
						return;
					}

					// Post-increment, so the first pass reads SCENARIO_ENDING0.
					string key = string.Format("SCENARIO_ENDING{0}", this.scenarioIndex++);
					string text = LocalizeManager.Instance.GetText(key);

					// An empty or missing text ends the sequence by loading TitleScene.
					if(string.IsNullOrEmpty(text))
					{
						entity.scenarioContainer.SetText(string.Empty);
						GameSingleton<SceneManager>.Instance.Load("TitleScene", 0.25f, "ColorFadeTransition");
					}
					else
					{
						entity.scenarioContainer.SetText(text);
						GameSingleton<SceneManager>.Instance.FadeIn(2f, "ColorFadeTransition");

						entity.step += 1;
					}

					break;

				case 3:
					if(GameSingleton<SceneManager>.Instance.IsFading())
					{
						return;
					}

					if(GameSingleton<InputManager>.Instance.touchCount > 0)
					{
						GameSingleton<SceneManager>.Instance.FadeOut(2f, "ColorFadeTransition");
						// Goes back to step 2, which waits for this fade-out before showing the
						// next page.
						entity.step = 2;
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
