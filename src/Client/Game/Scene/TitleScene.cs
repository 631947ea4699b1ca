/*
 * Runs the title screen. Initialize lays out pooled box tiles and walking dolls, loads sound, and
 * fades in once resources are ready; OnUpdate then drives a step machine. In step 0 the tiles
 * scroll as a looping conveyor via _Move until a start press is accepted. Steps 1 and 2 drop tiles
 * and dolls one by one via _Fall, which also starts the outgoing fade. Steps 4 and 5 show the
 * opening text and load OpeningScene. OnClickMenu and the Android back-key handlers share the
 * pause and closeInterval fields with OnUpdate, so input does not leak between dialogs, the debug
 * menu and the start button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Client.Framwork.Behaviour;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Framework.Core;
using Client.Framework.Behaviours;
using Client.Framework.Native;
using Client.Framework.Sounds;
using Client.Framework.UI.Dialog;
using Client.Framework.Pools;
using Client.Framework.Scene;
using Client.Framework.Scripts;
using Client.Framework.Localization;
using Client.Framework.InputDevice;
using Client.Framework.Vender;
using Client.Game.Scene.Zombie;
using Stores;
using Client.Game.Scene.Zombie.State;
using DG.Tweening;

namespace Client.Game.Scene
{
	public class TitleScene : SceneBase
	{
		[SerializeField]
		private Camera camera;
		[SerializeField]
		private GameObject boxPrefab;
		[SerializeField]
		private GameObject dollPrefab;
		[SerializeField]
		private List<Material> materialList;

		[SerializeField]
		private Transform blockRoot;
		[SerializeField]
		private Transform doolRoot;

		[SerializeField]
		private GameObject debugMenuButton;
		[SerializeField]
		private GameObject debugMenu;
		[SerializeField]
		private GameObject startButton;
		[SerializeField]
		private GameObject titleText;
		[SerializeField]
		private GameObject touchText;

		[SerializeField]
		private GameObject openingBg;
		[SerializeField]
		private Text openingText;

		[SerializeField]
		private Text menuLanguage;
		[SerializeField]
		private Text menuBloodText;
		[SerializeField]
		private GameObject menuPresent;
		[SerializeField]
		private GameObject menuDebugReset;

		private List<GameObject> whiteBoxList = new List<GameObject>();
		private List<GameObject> blackBoxList = new List<GameObject>();
		private List<GameObject> whiteDoolList = new List<GameObject>();
		private List<GameObject> blackDoolList = new List<GameObject>();

		/// <summary>
		/// Per-box fall speed used by _Fall, indexed by position in the z-sorted order; Initialize
		/// adds one zero per box so the counts match.
		/// </summary>
		private List<float> fallHeightList = new List<float>();
		/// <summary>
		/// Parallel to fallDoolList: a doll and its zero starting fall speed are added at the same
		/// index, and the Contains check in _Fall adds each doll only once.
		/// </summary>
		private List<float> fallDollHeightList = new List<float>();
		private List<GameObject> fallDoolList = new List<GameObject>();

		/// <summary>
		/// Step of the OnUpdate machine: 0 is the scrolling title, 1 and 2 are falling, 4 shows the
		/// opening text and 5 waits to load OpeningScene; 5 moves on to 6, which no case handles.
		/// </summary>
		private int step = 0;
		/// <summary>
		/// Reused as the 0.25 s tick in _Fall and as the 3 s wait in step 5; step 4 clears it
		/// before step 5 starts.
		/// </summary>
		private float interval = 0;

		/// <summary>
		/// Index into the z-sorted boxes of the farthest box that is falling; it rises every 0.25 s
		/// and is clamped to the last box.
		/// </summary>
		private int fallIndex = 0;
		private float targetInterval = 0f;
		/// <summary>
		/// Set the first time the box picked by fallIndex reaches z &gt;= 0. It makes the outgoing
		/// fade or load happen only once and lets OnUpdate leave steps 1 and 2.
		/// </summary>
		private bool once = false;

		/// <summary>
		/// True while the quit dialog is open; OnUpdate returns at once, which freezes the conveyor
		/// and ignores the start button.
		/// </summary>
		private bool pause = false;

		/// <summary>
		/// Widens both spawn ranges and moves the _Move wrap line. At 0, Initialize makes 24 boxes
		/// (z 15 down to -8) and 11 dolls (z 5 down to -5).
		/// </summary>
		private int movie = 0;

		/// <summary>
		/// Units per second that boxes move toward negative z, in both _Move and _Fall.
		/// </summary>
		private float addSpeed = 1f;

		private bool clickStartButton = false;

		/// <summary>
		/// Seconds left in the lockout after the quit dialog or the debug menu closes. Step 0
		/// counts it down to 0 and takes a start press only then, so the tap that closed them does
		/// not also start the game.
		/// </summary>
		private float closeInterval = 0f;

		private string[] seList = new string[] { "se2_dead1", "horror_pianochord1" };

		public void OnPlayButtonClick()
		{
			this.clickStartButton = true;
		}

		public override void Initialize()
		{
			Debug.Log("TitleScene.Initalize");

			Screen.fullScreen = true; // フルスクリーン

			SpriteAnimation.ClearSpriteCache();
			int bloodoff = PlayerPrefsEx.GetInt("BloodEffectOff", 0);

			// Builds the key from the upper-cased short language code, so the menu shows the label
			// for the current language.
			string langform = "UI_LANGUAGE_" + LocalizeManager.Instance.GetCurrentShortLang().ToUpper();
			this.menuLanguage.text =  LocalizeManager.Instance.GetText("UI_LANGUAGE") + " : " + LocalizeManager.Instance.GetText(langform);

			// Shows the stored blood setting; 0, the default, reads as ON.
			this._UpdateBlood(PlayerPrefsEx.GetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), 0));

			// 予約特典済み？
			if(PlayerPrefsEx.GetString(GameConfig.SaveKey.YoyakuPresent.ToString()) == GameConfig.SaveKey.YoyakuPresent.ToString())
			{
				// The present entry stays hidden once OnClickMenu(4) has stored the key's own name
				// as its value.
				this.menuPresent.SetActive(false);
			}

			// デバッグリセット
			this.menuDebugReset.SetActive(false);
			// The debug reset entry is hidden first and shown again only in development builds.
			if(Debug.isDebugBuild)
			{
				this.menuDebugReset.SetActive(true);
			}

			// A current stage of 0 is treated as no progress yet, so both the reachable stage and
			// the current stage become 1.
			if(global::Client.Framework.Core.Singleton<StageInfo>.Instance.GetCurrentStage() == 0)
			{
				global::Client.Framework.Core.Singleton<StageInfo>.Instance.SetForwordStage(1);
				global::Client.Framework.Core.Singleton<StageInfo>.Instance.SetCurrentStage(1);
			}

			this._SetAndroidBackKey(0);

			var x = 0;
			// With movie at 0 this runs i from 15 down to -8. That makes 24 boxes one unit apart,
			// added to the list from farthest to nearest.
			for(int i = (15 + this.movie)  ; i >= (-8 - this.movie) ; i--)
			{
				GameObject obj = global::Client.Framework.Core.SceneSingleton<ObjectPool>.Instance.CreateGameObject(this.boxPrefab);
				obj.transform.SetParent(this.blockRoot);
				obj.transform.localPosition = new Vector3(x, 0.1f, i);

				// x stays 0, so this branch is never taken and every box goes to blackBoxList, the
				// list that _Move and _Fall animate.
				if(x < 0f)
				{
					this.whiteBoxList.Add(obj);
				}
				else
				{
					this.blackBoxList.Add(obj);
				}

				this.fallHeightList.Add(0f);
			}

			for(int i = (5 + this.movie)  ; i >= (-5 - this.movie) ; i--)
			{
				GameObject obj = global::Client.Framework.Core.SceneSingleton<ObjectPool>.Instance.CreateGameObject(this.dollPrefab);
				SkinnedMeshRenderer smr = obj.GetComponentInChildren<SkinnedMeshRenderer>();
				// The random value modulo 3 is the index, so materialList needs at least three
				// entries.
				smr.material = this.materialList[AMath.Rand(0, 100) % 3];
				obj.transform.SetParent(this.doolRoot);
				obj.transform.localPosition = new Vector3(x, 0.5f, i);

				this.blackDoolList.Add(obj);
			}

			global::com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowBanner();

			// Sounds are loaded here but only assigned and played inside the ResourcesLoaded
			// callback, after loading completes.
			global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.Initialize();
			global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.LoadSE(this.seList);
			global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.LoadBGM("death_sound1");

			global::Client.Framework.Core.GameSingleton<ResourceManager>.Instance.ResourcesLoaded(() => {
				global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.SetSE(this.seList);
				global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.SetBGM("death_sound1");
				global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.PlayBGM("death_sound1", false);

				foreach(GameObject obj in this.blackDoolList)
				{
					AnimationObserver animator = obj.GetComponentInChildren<AnimationObserver>();
					// Each doll starts walking after its own random delay of 0 to 0.3 s, so the
					// column does not step in lockstep.
					CoroutineCommon.CallWaitForSeconds(
						AMath.FRand( 0f, 0.3f ),
						() =>
						{
	                        animator.Play("walk");
						});
				}

				global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
			});  
		}

		/// <summary>
		/// Treats 0 as blood on and any other value as off, and passes ON or OFF into the localized
		/// format.
		/// </summary>
		private void _UpdateBlood(int bloodoff)
		{
			this.menuBloodText.text = string.Format(LocalizeManager.Instance.GetText("STAGE_SELECT_MENU_BLOOD", bloodoff == 0 ? "ON" : "OFF"));
		}

		private void _SetAndroidBackKey(int type)
		{
			// Type 0 is the normal title handler and type 1 is used while the debug menu is open;
			// any other value registers nothing.
			if(type == 0)
			{
				SceneSingleton<AndroidBackKey>.Instance.Set(() => {
					// ダイアログがあったら消しとく
					if(SceneSingleton<DialogManager>.Instance.IsActive())
					{
						SceneSingleton<DialogManager>.Instance.CurrentDialogClose();
						return;
					}

					this.pause = true;
					SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, "アプリを終了しますか？", (res) => {
						if(res == (int)DialogManager.YesNoResult.Yes)
						{
							Application.Quit();
						}
						// Whatever the answer, the 1 s lockout keeps the closing tap from counting
						// as a start press.
						this.closeInterval = 1f;
						this.pause = false;
					});
				});
			}
			else if(type == 1)
			{
				SceneSingleton<AndroidBackKey>.Instance.Set(() => {
					// Back closes the debug menu the same way its close entry does.
					this.OnClickMenu(7);
				});
			}
		}

		public override void OnUpdate()
		{
			if(this.pause) { return; }

			GameObject touch = global::Client.Framework.Core.GameSingleton<InputManager>.Instance.GetTouchGameObject();

			switch(this.step)
			{
				case 0:
				{
					this._Move(this.blackBoxList);

					this.closeInterval -= Time.deltaTime;
					if(this.closeInterval <= 0f)
					{
						this.closeInterval = 0f;
					}

					// A start needs the press, a closed debug menu, no open dialog and an expired
					// lockout.
					if(this.clickStartButton == true && this.debugMenu.activeSelf == false && SceneSingleton<DialogManager>.Instance.IsActive() == false && this.debugMenu.activeSelf == false && this.closeInterval <= 0f)
					{
						global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.PlaySE("horror_pianochord1");
						this.step = 1;
						global::Client.Framework.Core.PlayerPrefsEx.SetInt(ZombieScene.SaveKey.SelectPlayer.ToString(), 0, true);
					}
					// A press that is not taken now is dropped, not kept for when the lockout ends.
					this.clickStartButton = false;
				}
				break;

				case 1:
				{
					// Steps 1 and 2 behave the same: they keep dropping until _Fall has started
					// the outgoing fade and that fade has finished.
					this._Fall(this.blackBoxList, this.blackDoolList);
					if(this.once && !global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.IsFading())
					{
						this.step = 4;
					}
				}
				break;

				case 2:
				{
					this._Fall(this.blackBoxList, this.blackDoolList);
					if(this.once && !global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.IsFading())
					{
						this.step = 4;
					}
				}
				break;

				case 4:
				{
					// The back key is released once the opening begins, and this scene does not
					// set it again.
					SceneSingleton<AndroidBackKey>.Instance.Reset();

					if(!global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.IsFading())
					{
						this.startButton.SetActive(false);
						this.titleText.SetActive(false);
						this.touchText.SetActive(false);
						this.openingBg.SetActive(true);
						this.openingText.text = LocalizeManager.Instance.GetText("TITLE_OPENING");
						global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
						this.interval = 0f;
						this.step = 5;
					}
				}
				break;

				case 5:
				{
					this.interval += Time.deltaTime;
					// After 3 s the opening scene loads with a 1 s transition. step becomes 6,
					// which no case handles, so the load is requested once.
					if(this.interval >= 3f)
					{
						global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.Load("OpeningScene", 1.0f, "ColorFadeTransition");
						this.step++;
					}
				}
				break;
			}
		}

		private void _Move(List<GameObject> boxList)
		{
			// lastPos tracks the largest z this frame, starting from 0. lastObj is the last box,
			// in list order, that has passed the wrap line.
			float lastPos = 0f;
			GameObject lastObj = null;

			foreach(GameObject obj in boxList)
			{
				obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 0.1f, obj.transform.localPosition.z - this.addSpeed * Time.deltaTime);
				if(obj.transform.localPosition.z > lastPos)
				{
					lastPos = obj.transform.localPosition.z;
				}

				// A box past z = -7 - movie is moved to one unit beyond the farthest box. Example:
				// on the first frame, with a 0.05 step, the box from -8 reaches -8.05 and jumps to
				// 14.95 + 1 = 15.95.
				if(obj.transform.localPosition.z <= (-7f - this.movie))
				{
					lastObj = obj;
				}
			}

			// Only one box wraps per frame; if several pass the line together, the others wrap on
			// later frames.
			if(lastObj != null)
			{
				lastObj.transform.localPosition = new Vector3(lastObj.transform.localPosition.x, 0.1f, lastPos + 1f);
			}
		}

		private void _Fall(List<GameObject> boxList, List<GameObject> dollList)
		{
			// Boxes are sorted by z every frame, nearest first, so fallIndex and fallHeightList
			// count from the nearest box and not from list order.
			List<GameObject> sortedList = boxList.OrderBy(obj => obj.transform.localPosition.z).ToList<GameObject>();

			this.interval += Time.deltaTime;

			// Every 0.25 s one more box starts falling. fallIndex is clamped to the last box so
			// that sortedList[fallIndex] stays in range.
			if(this.interval > 0.25f)
			{
				this.interval = 0f;
				this.fallIndex++;

				if(boxList.Count <= this.fallIndex)
				{
					this.fallIndex = boxList.Count - 1;
				}

				float targetPos = sortedList[this.fallIndex].transform.localPosition.z;
				// The first time the chosen box is at z >= 0, the BGM fades and stops. At stage 1
				// or below the screen only fades out, leaving steps 4 and 5 to show the opening;
				// later stages load StageSelectScene.
				if(targetPos >= 0f && this.once == false)
				{
					this.once = true;
					global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.FadeOutBGM(1f);
					global::Client.Framework.Core.GameSingleton<SoundManager>.Instance.StopBGM();

					if(global::Client.Framework.Core.Singleton<StageInfo>.Instance.GetCurrentStage() <= 1)
					{
						global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.FadeOut(0.5f, "ColorFadeTransition");
					}
					else
					{
						global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
					}
				}

				// Every doll at or nearer than the chosen box's z starts falling, once each, with
				// the animator's fall flag set.
				foreach(GameObject doll in dollList)
				{
					if(doll.transform.localPosition.z <= targetPos && this.fallDoolList.Contains(doll) == false)
					{
						this.fallDollHeightList.Add(0f);
						this.fallDoolList.Add(doll);

						AnimationObserver animator = doll.GetComponentInChildren<AnimationObserver>();
						animator.animator.SetBool("fall", true);
					}
				}
			}

			float lastPos = 0f;
			GameObject lastObj = null;

			for(int i = 0; i < sortedList.Count; i++)
			{
				GameObject obj = sortedList[i];

				// For boxes up to fallIndex the speed drops by 0.1 × deltaTime each frame and is
				// added to y, so they accelerate; boxes beyond fallIndex keep their height.
				var sub = i <= this.fallIndex ? (-0.1f * Time.deltaTime) : 0;
				this.fallHeightList[i] += sub;
				obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y + this.fallHeightList[i], obj.transform.localPosition.z - this.addSpeed * Time.deltaTime);
				if(obj.transform.localPosition.z > lastPos)
				{
					lastPos = obj.transform.localPosition.z;
				}

				// Here the wrap line is fixed at z = -17, and a wrapped box is set back to y = 0.
				if(obj.transform.localPosition.z <= (-7f - 10f))
				{
					lastObj = obj;
				}
			}

			// Dolls fall a little slower than boxes and tilt about x by 1000 degrees per unit of
			// fall speed; for example, a speed of -0.09 gives -90 degrees.
			float dollSub = (-0.075f * Time.deltaTime);

			for(int i = 0 ; i < this.fallDoolList.Count ; i++)
			{
				this.fallDollHeightList[i] += dollSub;

				GameObject doll = this.fallDoolList[i];
				doll.transform.localPosition = doll.transform.localPosition + new Vector3(0f, this.fallDollHeightList[i], 0);
				doll.transform.localRotation = Quaternion.Euler(new Vector3(this.fallDollHeightList[i] * 1000f, 0f, 0f));
			}

			if(lastObj != null)
			{
				lastObj.transform.localPosition = new Vector3(lastObj.transform.localPosition.x, 0f, lastPos + 1f);
			}
		}

		public void OnClickMenu(int index)
		{
			if(index == 0)
			{
				this.debugMenu.SetActive(true);
				this.startButton.SetActive(false);

				this._SetAndroidBackKey(1);
			}
			else if(index == 1)
			{
				// Index 1 flips the blood flag under a literal key, saves it and leaves for
				// StageSelectScene without refreshing the label.
				var bloodoff = PlayerPrefsEx.GetInt("BloodEffectOff", 0);
				if(bloodoff == 0)
				{
					bloodoff = 1;
				}
				else
				{
					bloodoff = 0;
				}

				PlayerPrefsEx.SetInt("BloodEffectOff", bloodoff, true);

				global::Client.Framework.Core.GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
			}
			else if(index == 2)
			{

			}
			else if(index == 3)
			{
				// Index 3 flips 0 and 1 under the SaveKey name, saves the value and updates the
				// label in place.
				var bloodoff = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), 0);
				if(bloodoff == 0)
				{
					bloodoff = 1;
				}
				else
				{
					bloodoff = 0;
				}

				PlayerPrefsEx.SetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), bloodoff, true);

				this._UpdateBlood(bloodoff);
			}
			else if(index == 4)
			{
				// Ignored while another dialog is open, so the input dialog is never stacked.
				if(SceneSingleton<DialogManager>.Instance.IsActive())
				{
					return;
				}

				SceneSingleton<DialogManager>.Instance.ShowInputDialog(LocalizeManager.Instance.GetText("DIALOG_PRESENT_INPUT"), string.Empty, (res, text) => {
					if(res == (int)DialogManager.Result.Yes)
					{
						// The text must match a fixed code exactly. On a match five fast items are
						// added and the marker that Initialize checks is stored, so the entry
						// stays hidden afterwards.
						if(text == "2018")
						{
							PlayerPrefsEx.AddInt(GameConfig.SaveKey.FastItemCount.ToString(), 5, true);
							PlayerPrefsEx.SetString(GameConfig.SaveKey.YoyakuPresent.ToString(), GameConfig.SaveKey.YoyakuPresent.ToString(), true);
							this.menuPresent.SetActive(false);

							SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, LocalizeManager.Instance.GetText("DIALOG_PRESENT_SUCCESS"), () => {
							});
						}
						else
						{
							SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, LocalizeManager.Instance.GetText("DIALOG_PRESENT_FAILED"), () => {
							});
						}
					}
				});
			}
			else if(index == 5)
			{
				// Opens the privacy policy page with the system language name as the ln query
				// parameter.
				string url = System.String.Format("http://games.example/page/privacy_policy.html?ln=" + Application.systemLanguage.ToString());
				Application.OpenURL(url);
			}
			else if(index == 7)
			{
				// Closing the debug menu starts the 1 s start lockout and restores the normal
				// back-key handler.
				this.closeInterval = 1f;
				this.debugMenu.SetActive(false);
				this.startButton.SetActive(true);

				this._SetAndroidBackKey(0);
			}
			else if(index == 100)
			{
				// The debug reset clears stage progress, stores 0 for MaterForceUpdated and
				// reloads this scene.
				global::Client.Framework.Core.Singleton<StageInfo>.Instance.DebugClear();
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.MaterForceUpdated.ToString(), 0, true);
				Application.LoadLevel("TitleScene");
			}
		}
	}
}
