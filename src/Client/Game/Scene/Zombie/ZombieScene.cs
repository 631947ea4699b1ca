/*
 * Runs one stage of a zombie infection puzzle as a Unity scene. Initialize wires up the back key,
 * native ad, script engine, actor-count callbacks and a finite-state machine, then enters the
 * Scenario state. CreateWorld loads sounds, sprite sheets and the stage's Tiled map, builds the
 * route grid, tile effects and actors, and calls its callback once everything exists. Each frame,
 * OnUpdate tints exit arrows, eases the camera, ticks the route controller, steps the state
 * machine (throttled by slowSpeed) and counts restTime down for the timer text. UI handlers
 * forward touches to the current state as TouchType codes, while the item dialog and menu paths
 * keep the pause flag and RecordManager Pause/Resume in step.
 */
using Client.Framework.Behaviours;
using Client.Framework.Scene;
using Client.Game.Scene.Zombie.State;
using UnityEngine;
using UnityEngine.UI;
using Client.Game.View;
using Client.Game.View.UI;
using Client.Framework.Core;
using Client.Framework.Scripts;
using Client.Framework.Localization;
using Client.Game.Model.Serializable;
using Client.Game.Services;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using Client.Framework.InputDevice;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Game.View.Tiled;
using Client.Framework.Sounds;
using Client.Framework.Dao;
using Client.Game.Model.Master;
using Client.Game.Controller.Dungeon;
using Client.Framework.Tiled;
using Client.Game.Controller.Tiled;
using Client.Framework.Colliders;
using Client.Framework.Pools;
using Client.Game.Controller.Infection;
using Client.Game.View.Scripts;
using DG.Tweening;
using Client.Framework.UI.Dialog;
using Client.Framework.Vender;
using Client.Framework.Behaviours.UI;
using Client.Game.Dialog;
using Client.Game.View.Dialog;

namespace Client.Game.Scene.Zombie
{
	/// <summary>
	/// Zombie scene.
	/// </summary>
	public class ZombieScene : SceneBase
	{
		/// <summary>
		/// The names are used as string keys when states are registered and compared. Init has no
		/// state object registered in Initialize, which starts the machine at Scenario.
		/// </summary>
		public enum State
		{
			Init,
			Scenario,
			Idle,
			Telop,
			Result,
			Script,
			Ending,
		}

		/// <summary>
		/// Passed as the first OnTouched argument. Button handlers send 1 on pointer down and 0 on
		/// pointer up, and the menu sends its selection value instead.
		/// </summary>
		public enum TouchType
		{
			WindUp,
			ViewAll,
			Menu,
		}

		public enum SaveKey
		{
			SelectPlayer,
			WorldButtonPosition,
			WindUpButtonPosition,
		}

		/// <summary>
		/// Payload handed to the Telop state through ChangeState. ScriptMessageReciever fills in
		/// the type, title, mission text and the state to enter afterwards.
		/// </summary>
		public class TelopData
		{
			public enum TelopType
			{
				Start,
				Infected,
				Failed,
			}
			public TelopType telopType;
			public string title;
			public string mission;
			public string nextState;
			public string nextScene;
		}

		/// <summary>
		/// Loaded in CreateWorld and started there as background music unless lastStage is true.
		/// </summary>
		public static string BGMName = "audiostock_148727";	// ZombieWar2

		/// <summary>
		/// FSMコントローラー
		/// </summary>
		[HideInInspector]
		public Client.Framework.Scene.SceneFSMController<ZombieScene> fsmController { get; private set;}

		[SerializeField]
		public GameObject gameCanvas;
		[SerializeField]
		public Transform effectRoot;
		[SerializeField]
		public Transform cameraRoot;
		[SerializeField]
		public MapContainer mapContainer;
		[SerializeField]
		public ScenarioContainer scenarioContainer;
		[SerializeField]
		public ResultContainer resultContainer;
		[SerializeField]
		public Transform backGroundRoot;
		[SerializeField]
		public Transform backGround;
		[SerializeField]
		public StartTelop startTelop;
		[SerializeField]
		public StartTelop failedTelop;
		[SerializeField]
		public StartTelop clearTelop;
		[SerializeField]
		public GameSceneScriptEngineContainer scriptContainer;
		[SerializeField]
		public CounterGaugeContainer gaugeContainer;
		[SerializeField]
		public Text timerText;
		[SerializeField]
		public TextBlur timerBlur;
		[SerializeField]
		public MenuContainer menuContainer;
		[SerializeField]
		public GameObject uiCanvas;
		[SerializeField]
		public ToggleObserver viewToggle;
		/// <summary>
		/// Its pressed state decides the speed applied at the end of CreateWorld, and
		/// OnSpeedUpButtonPointerDown reads its inverse as the requested mode.
		/// </summary>
		[SerializeField]
		private ToggleObserver speedUpToggle;
		[SerializeField]
		private GameObject pinchObject;
		[SerializeField]
		private Transform pinchButton;
		/// <summary>
		/// Played on each camera shake, but only while the route controller's blood effect flag is
		/// on.
		/// </summary>
		[SerializeField]
		private AnimationObserver damageFrame;
		[SerializeField]
		public ReviewDialog reviewDialog;
		[SerializeField]
		public GameObject worldButton;
		[SerializeField]
		public GameObject groupButton;
		[SerializeField]
		public GameObject speedButton;
		[SerializeField]
		public StageStartDialog itemDialog;
		[SerializeField]
		public GameObject itemButton;

		/// <summary>
		/// Created anew in Initialize and shared with the menu container. CreateWorld builds the
		/// tile grid through it, and _CameraAction reads its draw area every frame.
		/// </summary>
		[HideInInspector]
		public RouteController routeController;
		/// <summary>
		/// Exit portals and warp effects spawned by CreateWorld, kept so _HideObjectForBlackFall
		/// can deactivate them.
		/// </summary>
		[HideInInspector]
		public List<GameObject> exitEffectList = new List<GameObject>();
		/// <summary>
		/// Tiles that carry an arrow sprite. OnUpdate scans them each frame to tint an arrow while
		/// a white actor that came from the arrow's beforeArrowTile stands on it.
		/// </summary>
		[HideInInspector]
		public List<Tile> effectArrowList = new List<Tile>();
		[HideInInspector]
		public List<GameObject> effectStopList = new List<GameObject>();
		[HideInInspector]
		public List<EffectCounter> effectCounterList = new List<EffectCounter>();
		/// <summary>
		/// Read from the "DebugSlowSpeed" preference in Initialize. The state machine updates once
		/// every slowSpeed+1 frames, so 0 means every frame and 2 means every third frame.
		/// </summary>
		[HideInInspector]
		public int slowSpeed;

		/// <summary>
		/// While true, OnUpdate stops counting down restTime and elapsedTime. The item dialog and
		/// an opening menu set it; closing the dialog or any menu selection other than Open and
		/// ZeroReset clears it.
		/// </summary>
		public bool pause = false;
		public int step = 0;
		public float time = 0.0f;
		public float windUpInterval = 0.0f;
		public bool exitCoroutine = false;
		public bool onWindUpPress = false;
		public bool onViewAll = false;

		/// <summary>
		/// Stage number on which CreateWorld enables the exit-arrow tutorial.
		/// </summary>
		public const int TutorialArrowStage = 12;
		/// <summary>
		/// Stages up to and including this number start with the item button hidden.
		/// </summary>
		public const int TutorialItemDisp = 5;
		public const int InterstitialMinStage = 6;
		/// <summary>
		/// Set on TutorialArrowStage. The first walker to pass an arrow then becomes the camera
		/// focus for six seconds, after which this flag is cleared, so the tutorial runs once per
		/// scene.
		/// </summary>
		private bool tutorialArrow = false;
		private bool tutorialStart = false;
		private float tutorialArrowTime = 0.0f;

		[SerializeField]
		public Transform charaRoot;
		[SerializeField]
		public GameObject zombiePrefab;
		[SerializeField]
		public GameObject effectExitPrefab;
		[SerializeField]
		public GameObject effectWarpPrefab;
		[SerializeField]
		public GameObject effectArrowPrefab;
		[SerializeField]
		public GameObject effectStopPrefab;
		[SerializeField]
		public GameObject effectCounterPrefab;
		[SerializeField]
		public GameObject inputHumanArrowPrefab;
		[SerializeField]
		public GameObject humanInputArrowPrefab;
		[SerializeField]
		public Camera camera;
		[HideInInspector]
		public HumanActor cameraTargetActor;
		public int humanTotalCount;
		public int firstWhiteCount;
		public int clearBlackCount;
		/// <summary>
		/// Seconds left on the stage timer. It drops in OnUpdate only while Idle and not paused, is
		/// floored at zero, and is zeroed outright by the menu's ZeroReset selection.
		/// </summary>
		public float restTime;
		public string bgSheetName;
		public Color bgSheetColor;
		public int startTime;
		/// <summary>
		/// When 1, _CameraAction ignores every other mode and frames cameraTargetActor at size 2.
		/// </summary>
		public int clearFlag = 0;
		public StageInfo.Result stageClearStatus;
		/// <summary>
		/// Speed multiplier written to every actor's fastSpeed while fast mode is on; 1.0 is used
		/// when it is off.
		/// </summary>
		private const float FastSpeed = 1.5f;
		private bool fastMode = false;
		/// <summary>
		/// Until this is set true, _CameraAction keeps the whole map area in view.
		/// </summary>
		public bool initCamera = false;
		public int currentStage = 0;
		public bool gameend = false;
		public bool lastStage = false;
		public int firstLife;
		public int currentLife;
		/// <summary>
		/// Width and height used for the collision area, the map container and the tile loops in
		/// CreateWorld. _CharaState also treats tile values up to this number as standing
		/// characters.
		/// </summary>
		public const int MapMaxSize = 32;
		public int debugResult = 0;
		private int skipCount = 0;
		/// <summary>
		/// Sound effect names queued for loading before the resource wait in CreateWorld and
		/// registered with the sound manager after it.
		/// </summary>
		private string[] seList = new string[]{
			"se1_attack",
			"se2_dead1",
			"se3_panic",
			"se4_escape",
			"se5_clear",
			"se6_failed",
			"se_etc_zombie",
			"decision18",
			"zombie-voice3",
			"click",
			"warp",
			"cancel5",
		};
		/// <summary>
		/// Orthographic size the camera eases toward. Each _CameraAction branch overwrites it,
		/// except the default branch when no input actor exists, which keeps the previous value.
		/// </summary>
		private float targetScale = 5.0f;
		/// <summary>
		/// Extra zoom from pinching, kept between -3 and 3 and added to the scale derived from the
		/// zombie count.
		/// </summary>
		private float pinchAddScale = 0;
		/// <summary>
		/// Seconds of lingering half-size zoom after an attack. It is reset to 0.4 on every frame
		/// the input actor is attacking.
		/// </summary>
		private float cameraZoomInterval = 0;
		/// <summary>
		/// Latch so the group button is shown once, after which the zombie count is no longer
		/// tested.
		/// </summary>
		private bool groupButtonDisp = false;
		private int beforeWhiteCount = 0;
		public int shakeTime = 3;
		public int shakeLength = 2;

		/// <summary>
		/// Initialize.
		/// </summary>
		public override void Initialize()
		{
			Debug.Log("DungeonScene.Initalize");
			currentStage = StageInfo.Instance.GetCurrentStage();
			Screen.fullScreen = true;

			Time.timeScale = 1.0f;

			// 戻るキー処理を設定
			menuContainer.gameCanvas = gameCanvas;
			// The back key follows a fixed priority. It is ignored while the menu object is
			// inactive. Otherwise it closes the top managed dialog, then the item dialog, then the
			// review dialog; if none is open it opens a shut menu, and as a last resort it sends
			// Cancel to an open menu.
			SceneSingleton<Framework.Native.AndroidBackKey>.Instance.Set(() => {
				// メニューが閉じていれば何もしない
				if (!menuContainer.gameObject.activeSelf)
				{
					return;
				}
				// ダイアログが開いていたらダイアログの処理と同じ
				if (SceneSingleton<DialogManager>.Instance.IsActive(true))
				{
					SceneSingleton<DialogManager>.Instance.CurrentDialogClose();
				}
				else if (itemDialog.IsActive())
				{
					_OnClickCloseDialog();
				}
				else if (reviewDialog.IsActive())
				{
					reviewDialog.Cancel();
				}
				else if (!menuContainer.IsActive())
				{
					// メニューを開く
					menuContainer.OnMenuButton();
				}
				else
				{
					// 前回を閉じたり、閉じたのを開いたりしない
					menuContainer.OnClick((int)MenuContainer.ButtonType.Cancel);
				}
			});
			slowSpeed = PlayerPrefsEx.GetInt("DebugSlowSpeed", 0);
			GameAdManager.Instance.RemoveBanner();
			// ネイティブ広告をロード
			resultContainer.LoadNativeAd();

			// ステージ情報
			Singleton<StageInfo>.Instance.Initialize();

			// A new route controller is created for each scene. Its blood effect flag is on unless
			// the BloodEffectOff setting is non-zero.
			routeController = new RouteController();
			// 血の表示設定
			routeController.SetBloodEffect(PlayerPrefsEx.GetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), 0) == 0 ? true : false);
			menuContainer.onClicked = OnClickMenu;
			menuContainer.routeController = routeController;
			groupButton.SetActive(false);
			menuContainer.SetActive(false);

			// 速攻
			_FastItemInitialize();

			// アイテムボタン
			if (currentStage <= TutorialItemDisp)
			{
				// Runs after _FastItemInitialize, which may just have shown the button, so early
				// stages keep it hidden either way.
				itemButton.SetActive(false);
			}

			// シナリオ初期化
			SceneSingleton<ScriptEngine>.Instance.Initialize(
				scriptContainer,
				GameSingleton<MasterManager>.Instance.Get<ScriptCommandMaster>(),
				GameSingleton<MasterManager>.Instance.Get<ScriptVarMaster>());
			// The script container receives the item dialog only after the engine has been
			// initialized with the command and variable masters.
			scriptContainer.Initialize(itemDialog);

			// ヒト通知
			SceneSingleton<HumanActorManager>.Instance.onExitActor = (count) => {
				// Remaining life falls by one per exited walker and is floored at zero. For
				// example, firstLife 5 with count 7 gives 0.
				currentLife = Mathf.Max(firstLife - count, 0);
				gaugeContainer.SetWhite(count);
			};
			SceneSingleton<HumanActorManager>.Instance.onBlackActor = (count) => {
				gaugeContainer.SetBlack(count);
			};
			// Vibration is on only when the stored setting equals 1; the default of 0 leaves it
			// off.
			SceneSingleton<HumanActorManager>.Instance.VibrationActive = PlayerPrefsEx.GetInt(GameConfig.SaveKey.Vibration.ToString(), 0) == 1 ? true : false;

			// リプレイ管理初期化
			SceneSingleton<RecordManager>.Instance.Initialize(PlayerPrefsEx.GetInt(GameConfig.SaveKey.ReplayMode.ToString(), 0) == 1);

			// FSMコントローラー作成
			fsmController = new Client.Framework.Scene.SceneFSMController<ZombieScene> (this);
			// 各ステートを登録
			// メイン処理
			fsmController.RegisterState( State.Scenario.ToString(), new SceneScenario());
			fsmController.RegisterState( State.Idle.ToString(), new SceneIdle());
			fsmController.RegisterState( State.Telop.ToString(), new SceneTelop());
			fsmController.RegisterState( State.Script.ToString(), new SceneScript());
			fsmController.RegisterState( State.Result.ToString(), new SceneResult());
			fsmController.RegisterState( State.Ending.ToString(), new SceneEnding());

			// Registration must come before this call, because ChangeState looks states up by the
			// same enum-name strings.
			fsmController.ChangeState( State.Scenario.ToString() , null);
		}

		/// <summary>
		/// スクリプト終了時のメッセージレシーバ
		/// </summary>
		public void ScriptMessageReciever()
		{
			// Sets the one-shot fast flag and consumes it at once through _FastItemInitialize. The
			// stage after the script therefore starts in fast mode, with the speed pushed to every
			// existing actor.
			PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(), GameConfig.SaveKey.FastEnable.ToString(), true);
			_FastItemInitialize();
			// 即攻の速度を戻す
			_UpdateFastSpeed(FastSpeed);
			// 遊び方解説終わり
			var data = new TelopData();
			data.telopType = TelopData.TelopType.Start;
			data.title = string.Format("Infect{0}", currentStage);
			StageInfo.StageModel stageModel = Singleton<StageInfo>.Instance.GetStageModel(currentStage);
			// Stages whose clear percentage is 100 get the all-infect mission text; any other
			// stage gets the percentage text formatted with clearBlackCount.
			if (stageModel.clearPercent == 100)
			{
				data.mission = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_TELOP_MISSION_ALL");
			}
			else
			{
				data.mission = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_TELOP_MISSION_PER", clearBlackCount);
			}
			data.nextState = State.Idle.ToString();
			// The Telop state receives the data and is told to move on to Idle.
			fsmController.ChangeState(State.Telop.ToString(), data);
		}

		/// <summary>
		/// 速攻アイテムの状態を反映する
		/// </summary>
		private void _FastItemInitialize()
		{
			// The FastEnable key stores its own name as a one-shot flag. On a match, the flag is
			// cleared, the speed button and toggle are switched on and the item button is hidden.
			// Otherwise the speed button is hidden, the item button is shown and fastMode is left
			// as it was.
			if (PlayerPrefsEx.GetString(GameConfig.SaveKey.FastEnable.ToString()) == GameConfig.SaveKey.FastEnable.ToString())
			{
				PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(), string.Empty, true);
				speedButton.SetActive(true);
				speedUpToggle.Toggle(true);
				fastMode = true;
				itemButton.SetActive(false);
			}
			else
			{
				speedButton.SetActive(false);
				itemButton.SetActive(true);
			}
		}

		/// <summary>
		/// Raises the file saved event.
		/// </summary>
		private void OnFileSaved(int id, string filepath)
		{
			Debug.Log("OnFaileSaved:" + id + " / file:" + filepath);
		}

		/// <summary>
		/// Raises the update event.
		/// </summary>
		public override void OnUpdate()
		{
			// 基本処理
			base.OnUpdate();

			// ゾンビが5体以上になったら、グループボタンを表示する
			if (!groupButtonDisp)
			{
				// A count above 4 means a fifth black actor exists; groupButtonDisp stops this
				// check afterwards.
				if (SceneSingleton<HumanActorManager>.Instance.blackActorList.Count > 4)
				{
					groupButtonDisp = true;
					groupButton.SetActive(true);
				}
			}

			// 表示カメラ座標の移動
			_CameraAction();

			// An arrow is tinted with TileConfig.ArrowColor when any white actor on its tile has a
			// beforeTile equal to the recorded beforeArrowTile. It returns to white only once no
			// white actors remain on the tile, and updateArrowColor avoids rewriting the colour
			// every frame.
			for (int i = 0; i < effectArrowList.Count; ++i)
			{
				Tile tile = effectArrowList[i];
				if (tile.charaWhiteList.Count > 0)
				{
					for (int j = 0; j < tile.charaWhiteList.Count; j++)
					{
						if (tile.charaWhiteList[j].beforeTile == tile.beforeArrowTile)
						{
							tile.updateArrowColor = true;
							tile.arrowSprite.color = TileConfig.ArrowColor;

							// On the tutorial stage, the first matching walker becomes
							// firstExitActor and the camera follows it for six seconds. The zero
							// check on tutorialArrowTime prevents a second pick while that timer
							// runs.
							if (tutorialArrow && tutorialArrowTime == 0.0f)
							{
								tutorialStart = true;
								tutorialArrowTime = 6;
								SceneSingleton<HumanActorManager>.Instance.firstExitActor = tile.charaWhiteList[j];
							}
							break;
						}
					}
				}
				else
				{
					if(tile.updateArrowColor == true)
					{
						tile.updateArrowColor = false;
						tile.arrowSprite.color = Color.white;
					}
				}
			}

			// Counts the tutorial timer down. When it expires, the tutorial is switched off and
			// firstExitActor is cleared, so the camera returns to its normal mode.
			if (tutorialArrow && SceneSingleton<HumanActorManager>.Instance.firstExitActor != null)
			{
				tutorialArrowTime -= Time.deltaTime;
				if (tutorialArrowTime <= 0 && tutorialStart)
				{
					tutorialStart = false;
					tutorialArrow = false;
					tutorialArrowTime = 0.0f;
					SceneSingleton<HumanActorManager>.Instance.firstExitActor = null;
				}
			}


			if (routeController != null)
			{
				routeController.OnUpdate();
			}

			// Frame-skip counter. With slowSpeed 1 the state machine runs on frames 2, 4, 6 and so
			// on, while the camera, arrows and route controller above still update every frame.
			skipCount++;
			if (skipCount > slowSpeed)
			{
				skipCount = 0;
				fsmController.OnUpdate();
			}

			// Time runs only while Idle and not paused, so telops, scripts, the result and an open
			// menu or item dialog all freeze the countdown.
			if (fsmController.CurrentState.stateName == State.Idle.ToString() && !pause)
			{
				SceneSingleton<HumanActorManager>.Instance.elapsedTime += Time.deltaTime;
				restTime -= Time.deltaTime;
				if (restTime <= 0.0f)
				{
					restTime = 0.0f;
				}
			}
			// Formats the time as minutes, seconds and hundredths. A restTime of 125.5 gives 2, 5
			// and 50, shown as "02:05:50".
			int min = (int)restTime / 60;
			int second = (int)restTime % 60;
			int msec = (int)((restTime - (int)restTime) * 100) % 100;
			timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", min, second, msec);
		}

		/// <summary>
		/// レジューム通知
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
		}

		/// <summary>
		/// Cameraの移動
		/// </summary>
		private void _CameraAction()
		{
			// Takes a target position and size from the first matching mode, in this priority:
			// stage clear, initial overview, tutorial walker, a just-filled room, the view-all
			// button, then following the input actor. The camera then eases toward that target
			// instead of jumping to it.
			Vector3 dst = Vector3.zero;
			bool allView = false;
			float interval = 1;

			if (clearFlag == 1)
			{
				// クリアしていたら通常表示
				dst = new Vector3(cameraTargetActor.cachedTransform.position.x,
					cameraTargetActor.cachedTransform.position.y - cameraTargetActor.offsetY,
					-10);
				// This branch needs cameraTargetActor to be set, since it reads the actor's
				// transform without a check.
				targetScale = 2.0f;
			}
			else if (!initCamera)
			{
				// 一望
				dst = routeController.areaDrawCenterPosition;
				targetScale = routeController.areaDrawMaxSize;
			}
			else if (SceneSingleton<HumanActorManager>.Instance.firstExitActor != null)
			{
				// チュートリアル
				var actor = SceneSingleton<HumanActorManager>.Instance.firstExitActor;
				dst = new Vector3(actor.cachedTransform.position.x, actor.cachedTransform.position.y, -10);
				targetScale = 2.0f;
				// An interval of 5 makes the easing five times faster; see the moveValue step
				// below.
				interval = 5.0f;
			}
			else if (routeController.parfectRoomCameraTime > 0 && routeController.parfectRoom != null)
			{
				// 一人以上の人を中央に集めたら、一瞬滞在
				float x = routeController.parfectRoom.rect.position.x + routeController.parfectRoom.rect.width * 0.5f;
				float y = routeController.parfectRoom.rect.position.y + routeController.parfectRoom.rect.height * 0.5f;
				dst = MathUtil.QuarterView.Instance.DataToQuarterPosition(new Vector3(x, y, 0), 0.0f);
				// The padded room size is rotated by -45 degrees to match the diamond view. A 2 by
				// 2 room becomes 2.5 by 2.5, rotates to an x of about 3.54, and gives a target
				// size of about 1.77.
				Vector3 size = new Vector3(routeController.parfectRoom.rect.width + 0.5f, routeController.parfectRoom.rect.height + 0.5f, 0);
				size = Quaternion.Euler(new Vector3(0.0f, 0.0f, -45.0f)) * size;
				targetScale = Mathf.Abs(size.x) * 0.5f;

				// Pinching cuts the room linger to 0.01 seconds. In this method the time drops
				// only while onViewAll is set.
				if (PinchPhase.None != GameSingleton<InputManager>.Instance.pinchPhase)
				{
					routeController.parfectRoomCameraTime = 0.01f;
				}

				if (onViewAll)
				{
					routeController.parfectRoomCameraTime -= Time.deltaTime;
				}
			}
			else if(onViewAll)
			{
				// 全体表示中なら
				dst = routeController.areaDrawCenterPosition;
				targetScale = routeController.areaDrawMaxSize;
				// allView is copied to the input actor's isAllView at the end of this method.
				allView = true;
			}
			else
			{
				// カメラターゲット座標
				if(cameraTargetActor == null)
				{
					// Without a camera target, the method returns before the background, shake and
					// easing steps. When a target exists but no input actor does, dst stays
					// Vector3.zero and targetScale keeps its last value.
					return;
				}
				// 操作時のズーム処理
				if (SceneSingleton<HumanActorManager>.Instance.inputActor != null)
				{
					// ピンチ中拡縮（見落としがち）
					if (PinchPhase.None != GameSingleton<InputManager>.Instance.pinchPhase)
					{
						// The pinch delta accumulates at 0.0075 per unit and is kept within ±3.
						// The slider knob moves 250/3, about 83.3, per unit, so +3 puts it at
						// -250.
						pinchObject.SetActive(true);
						float maxPinchScale = 3.0f;
						pinchAddScale += GameSingleton<InputManager>.Instance.pinchDeltaDistance * 0.0075f;
						pinchAddScale = AMath.Range(-maxPinchScale, pinchAddScale, maxPinchScale);
						float diff = 250 / maxPinchScale;
						pinchButton.localPosition = new Vector3(0, diff * -pinchAddScale, 0);
					}
					else
					{
						pinchObject.SetActive(false);
					}
					// The black actor count is capped at 30 and passed to AMath.Liner with the
					// ranges 1–30 and 2–maxSize. maxSize is 5 or the area size, whichever is
					// smaller, and the pinch offset is added afterwards.
					int actorCount = Mathf.Min(SceneSingleton<HumanActorManager>.Instance.blackActorList.Count, 30);
					float maxSize = Mathf.Min(5, routeController.areaDrawMaxSize);
					targetScale = AMath.Liner(actorCount, 1, 30, 2, maxSize) + pinchAddScale;
					// Attacking halves the target size and starts a 0.4-second window. After the
					// attack ends, the halving continues until cameraZoomInterval runs out.
					if (SceneSingleton<HumanActorManager>.Instance.inputActor.currentState == HumanActor.State.Attack)
					{
						// 攻撃中に拡大
						targetScale *= 0.5f;
						cameraZoomInterval = 0.4f;
					}
					else
					{
						cameraZoomInterval -= Time.deltaTime;
						if (cameraZoomInterval > 0.0f)
						{
							targetScale *= 0.5f;
						}
					}
					// Kept between 1 and the whole area size, so zooming out never goes past the
					// overview.
					targetScale = AMath.Range(1.0f, targetScale, routeController.areaDrawMaxSize);

					// 表示サイズとフィールドサイズから移動範囲を指定する
					float moveRange = (routeController.areaDrawMaxSize - targetScale) * 0.5f;
					float x = routeController.areaDrawCenterPosition.x;
					float y = routeController.areaDrawCenterPosition.y;
					dst = new Vector3(
						AMath.Range(x - moveRange, SceneSingleton<HumanActorManager>.Instance.inputActor.cachedTransform.position.x, x + moveRange),
						AMath.Range(y - moveRange, SceneSingleton<HumanActorManager>.Instance.inputActor.cachedTransform.position.y, y + moveRange),
						0);
				}
			}

			// 背景の移動
			float halfSize = routeController.areaDrawMaxSize * 0.5f;			// 先導者に対して最大でその半分だけ移動する
			// Maps the target from the area bounds onto -0.5..0.5 as a parallax offset: a target
			// at the area centre gives 0, and one at the right edge gives an x of 0.5. The check
			// skips the mapping when the area has no size.
			if (halfSize > 0.0f)
			{
				float xmin = routeController.areaDrawCenterPosition.x - halfSize;
				float xmax = routeController.areaDrawCenterPosition.x + halfSize;
				float ymin = routeController.areaDrawCenterPosition.y - halfSize;
				float ymax = routeController.areaDrawCenterPosition.y + halfSize;
				float x = AMath.Liner(dst.x, xmin, xmax, -0.5f, 0.5f);
				float y = AMath.Liner(dst.y, ymin, ymax, -0.5f, 0.5f);
				backGroundRoot.localPosition = new Vector3(x, y, 210);
			}

			// カメラを揺らす
			if (SceneSingleton<HumanActorManager>.Instance.cameraShake)
			{
				// The flag is consumed here, so each shake request produces one tween. The
				// strength comes from the camera size, passed with a 2–5 size range and a
				// 0.10–0.25 strength range.
				SceneSingleton<HumanActorManager>.Instance.cameraShake = false;
				float size = AMath.Liner(camera.orthographicSize, 2.0f, 5.0f, 0.10f, 0.25f);
				cameraRoot.DOShakePosition(0.25f, new Vector3(0, size, 0), 3, 90);
				if (routeController.bloodEffect)
				{
					damageFrame.Play("DamageFrameAnimation");
				}
			}

			// Exponential easing. At 60 frames per second with interval 1, moveValue is about
			// 0.167, so each frame closes about 8.3% of the remaining gap in position and size.
			// With interval 5 it is about 0.83, closing about 42%. The cap at 1 means even a long
			// frame closes at most half the gap.
			float moveValue = Mathf.Min(Time.deltaTime * 10 * interval, 1);
			Vector3 move = (dst - camera.transform.position) * 0.5f * moveValue;
			camera.transform.position += move;

			float scaleValue = (targetScale - camera.orthographicSize) / 2.0f * moveValue;
			camera.orthographicSize += scaleValue;

			if (SceneSingleton<HumanActorManager>.Instance.inputActor != null)
			{
				SceneSingleton<HumanActorManager>.Instance.inputActor.isAllView = allView;
			}
		}

		private void OnTouchedLevelUpButton(int uniqId, int addLevel)
		{
		}

		public void OnSpeedUpButtonPointerDown()
		{
			// Takes the inverse of the toggle's current pressed state as the requested mode and
			// does nothing if that already equals fastMode.
			bool on = !speedUpToggle.pressed;
			Debug.Log("SpeedUp:" + on);

			if (on == fastMode)
			{
				return;
			}
			fastMode = on;
			_UpdateFastSpeed(fastMode ? FastSpeed : 1.0f);
		}

		/// <summary>
		/// Writes the speed to each actor currently in the manager's list, so CreateWorld calls it
		/// again after spawning.
		/// </summary>
		private void _UpdateFastSpeed(float speed)
		{
			var list = SceneSingleton<HumanActorManager>.Instance.actorList;
			for (int i = 0; i < list.Count; ++i)
			{
				list[i].fastSpeed = speed;
			}
		}

		/// <summary>
		/// Raises the wind up button pointer down event.
		/// </summary>
		public void OnWindUpButtonPointerDown()
		{
			// The touch is dropped while the machine has no current state. This pair of handlers,
			// like the view pair, sends 1 on down and 0 on up.
			if (fsmController.CurrentState == null)
			{
				return;
			}
			fsmController.CurrentState.OnTouched((int)TouchType.WindUp, 1);
		}

		/// <summary>
		/// Raises the wind up button pointer up event.
		/// </summary>
		public void OnWindUpButtonPointerUp()
		{
			if (fsmController.CurrentState == null)
			{
				return;
			}
			fsmController.CurrentState.OnTouched((int)TouchType.WindUp, 0);
		}

		/// <summary>
		/// Raises the view button pointer down event.
		/// </summary>
		public void OnViewButtonPointerDown()
		{
			if (fsmController.CurrentState == null)
			{
				return;
			}
			fsmController.CurrentState.OnTouched((int)TouchType.ViewAll, 1);
		}

		/// <summary>
		/// Raises the view button pointer up event.
		/// </summary>
		public void OnViewButtonPointerUp()
		{
			if (fsmController.CurrentState == null)
			{
				return;
			}
			fsmController.CurrentState.OnTouched((int)TouchType.ViewAll, 0);
		}

		/// <summary>
		/// アイテムボタン押下時
		/// </summary>
		/// <param name="index">Index.</param>
		public void OnClickItemDialog(int index)
		{
			// The item dialog reacts only in Idle, and only when no managed dialog and no menu is
			// open.
			if (SceneSingleton<DialogManager>.Instance.IsActive(true))
			{
				return;
			}
			if (menuContainer.IsActive())
			{
				return;
			}
			if (fsmController.CurrentState.stateName != State.Idle.ToString())
			{
				return;
			}

			// Index 0 opens the item dialog, 1 closes it, 2 offers a rewarded video, and 3 spends
			// a stored fast item.
			switch(index)
			{
			case 0:
				if (itemDialog.IsActive())
				{
					return;
				}
				// Pausing first stops the timer and the recording. The UI canvas is hidden and the
				// dialog shown one frame later, and the dialog's result callback does nothing.
				pause = true;
				SceneSingleton<RecordManager>.Instance.Pause();
				// 1フレーム待ってからダイアログを表示する
				CoroutineCommon.CallWaitForOneFrame(() => {
					uiCanvas.SetActive(false);
					itemDialog.Show(currentStage, PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0), (Client.Game.View.Dialog.StageStartDialog.Result result) => {
					});
				});
				break;
			case 1:
				_OnClickCloseDialog();
				break;
			case 2:
				// After Yes and a finished video, the fast flag is set, MovieInterval is set to 3,
				// fast mode is applied and the dialog closes. A failed video shows an error and
				// closes the dialog once it is acknowledged. Choosing No leaves the dialog open.
				SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_MOVIE_ITEM_START"), (int selected) => {
					if (selected == (int)DialogManager.YesNoResult.Yes)
					{
						GameAdManager.Instance.ShowVideo (() => {
							// 報酬
							PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(), GameConfig.SaveKey.FastEnable.ToString(), true);
							PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(), 3, true);
							_FastItemInitialize();
							_UpdateFastSpeed(FastSpeed);
							_OnClickCloseDialog();
						}, () => {
							SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty,
								GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_MOVIE_ERROR"),
								() => {
									_OnClickCloseDialog();
								});
						});
					}
				});
				break;
			case 3:
				SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("MAIN_DIALOG_ITEM_FAST_START"), (int selected) => {
					if (selected == (int)DialogManager.YesNoResult.Yes)
					{
						_OnClickCloseDialog();
						// The stored fast item count drops by one but never below zero, so a count
						// of 0 stays 0 and still enables fast mode.
						int count = Mathf.Max(0, PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0) - 1);
						PlayerPrefsEx.SetInt(GameConfig.SaveKey.FastItemCount.ToString(), count, true);
						PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(), GameConfig.SaveKey.FastEnable.ToString(), true);
						_FastItemInitialize();
						_UpdateFastSpeed(FastSpeed);
					}
				});
				break;
			}
		}

		/// <summary>
		/// ダイアログを閉じる
		/// </summary>
		private void _OnClickCloseDialog()
		{
			// Reverses the opening steps: clears pause, resumes recording and restores the UI
			// canvas before hiding the dialog.
			pause = false;
			SceneSingleton<RecordManager>.Instance.Resume();
			uiCanvas.SetActive(true);
			itemDialog.Hide(() => {
			});
		}

		/// <summary>
		/// Raises the click event.
		/// </summary>
		public void OnClickMenu(int select)
		{
			if (fsmController.CurrentState == null)
			{
				return;
			}
			// ZeroReset ends the timer at once and returns without changing pause or forwarding
			// anything to the state.
			if (select == (int)MenuContainer.State.ZeroReset)
			{
				restTime = 0.0f;
				return;
			}
			else
			{
				// Only the Open selection pauses; any other value resumes. The selection is then
				// forwarded to the current state as a Menu touch.
				pause = select == (int)MenuContainer.State.Open ? true : false;
				if (pause)
				{
					SceneSingleton<RecordManager>.Instance.Pause();
				}
				else
				{
					SceneSingleton<RecordManager>.Instance.Resume();
				}
				fsmController.CurrentState.OnTouched((int)TouchType.Menu, select);
			}
		}

		/// <summary>
		/// 床が落ちる効果
		/// </summary>
		/// <param name="tile">Tile.</param>
		/// <param name="i">The index.</param>
		public void StartFall(Tile tile, int i, float interval)
		{
			// Staggers each tile's fall by its index: index 3 with an interval of 0.2 falls after
			// 0.6 seconds.
			StartCoroutine(_TileFall(tile, i, interval));
		}

		private IEnumerator _TileFall(Tile tile, int i, float interval)
		{
			yield return new WaitForSeconds(i * interval);
			tile.StartFall();
		}

		public void HideObjectForBlackFall()
		{
			// Started by method name, which in Unity allows it to be stopped later with
			// StopCoroutine and the same string.
			StartCoroutine("_HideObjectForBlackFall");
		}

		private IEnumerator _HideObjectForBlackFall()
		{
			// Deactivates, in order: non-white actors that are not invincible (also pausing them),
			// exit and warp effects, arrow sprites, stop effects, counters and blood effects. It
			// yields one frame after each group that had any entry, spreading the work over
			// several frames, while empty groups cost no frame.
			bool erace = false;
			foreach (HumanActor actor in SceneSingleton<HumanActorManager>.Instance.actorList)
			{
				if(actor.color != HumanActor.Color.White)
				{
					if (!actor.invincible)
					{
						actor.pause = true;
						actor.SetActive(false);
						erace = true;
					}
				}
			}
			if (erace)
			{
				yield return null;
			}
			erace = false;
			foreach (GameObject tmp in exitEffectList)
			{
				tmp.SetActive(false);
				erace = true;
			}
			if (erace)
			{
				yield return null;
			}
			erace = false;
			foreach (Tile tmp in effectArrowList)
			{
				tmp.arrowSprite.gameObject.SetActive(false);
				erace = true;
			}
			if (erace)
			{
				yield return null;
			}
			erace = false;
			foreach (GameObject tmp in effectStopList)
			{
				tmp.SetActive(false);
				erace = true;
			}
			if (erace)
			{
				yield return null;
			}
			erace = false;
			foreach (EffectCounter tmp in effectCounterList)
			{
				tmp.SetActive(false);
				erace = true;
			}
			if (erace)
			{
				yield return null;
			}
			erace = false;
			foreach (GameObject tmp in routeController.effectBloodList)
			{
				tmp.SetActive(false);
				erace = true;
			}
			if (erace)
			{
				yield return null;
			}
		}

		/// <summary>
		/// The parameter hides the field of the same name, so only the actors' pause flags change
		/// and the scene's own pause is left untouched.
		/// </summary>
		public void SetPause(bool pause)
		{
			for (int i = 0; i < SceneSingleton<HumanActorManager>.Instance.actorList.Count; ++i)
			{
				SceneSingleton<HumanActorManager>.Instance.actorList[i].pause = pause;
			}
		}

		public void CreateWorld(Action onComplete)
		{
			// Background choices come from saved settings and default to index 0. Stages 100 and
			// 190 are forced to sheet 1 and background 0.
			int bgSheetIndex = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), 0);
			int bgIndex = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentBackGroundIndex.ToString(), 0);
			// エピソード1はずっとスマホ
			if (StageInfo.Instance.GetCurrentStage() == 100 || StageInfo.Instance.GetCurrentStage() == 190)
			{
				bgSheetIndex = 1;
				bgIndex = 0;
			}

			CubeItemMaster masterCube = GameSingleton<MasterManager>.Instance.Get<CubeItemMaster>();
			CubeItemModel cubeModel = masterCube.Get(bgSheetIndex);
			bgSheetName = cubeModel.spriteSheetName;
			Color bgSheetColor = Utility.ColorTranslator_FromHtml(cubeModel.color);
			BgItemMaster masterBg = GameSingleton<MasterManager>.Instance.Get<BgItemMaster>();
			// A missing background master leaves bgModel null, which skips the extra sprite sheet
			// here and hides the backdrop further down.
			BgItemModel bgModel = masterBg != null ? masterBg.Get(bgIndex) : null;
			List<string> loadSpriteList = new List<string>(){
				"Sprites/Bg/" + bgSheetName,
				"Sprites/Effects/effectSheet",
				"Sprites/Actors/robotSheet",
				"Sprites/Actors/human0Sheet",
				"Sprites/Actors/human1Sheet"
			};
			// Only backgrounds with an id above 1 load their own sheet and show the backdrop
			// object.
			if (bgModel != null && bgModel.id > 1)
			{
				loadSpriteList.Add("Sprites/BackGrounds/" + bgModel.spriteSheetName);
			}
			GameSingleton<SoundManager>.Instance.LoadSE(seList);
			GameSingleton<SoundManager>.Instance.LoadBGM(new string[]{BGMName});
			GameSingleton<ResourceManager>.Instance.Loads<GameObject>(new string[]{
				"Prefabs/Objects/TapEffect",
				"Prefabs/RoutePin"
			});
			GameSingleton<ResourceManager>.Instance.LoadSpriteSheets(loadSpriteList.ToArray());
			GameSingleton<ResourceManager>.Instance.LoadTextAssets(new string[]{
				"Texts/Tiled/Stage/stage" + StageInfo.Instance.GetCurrentStage().ToString()
			});
			// Everything in this callback waits until the queued sounds, prefabs, sprite sheets
			// and stage text have loaded, and onComplete runs at its very end.
			GameSingleton<ResourceManager>.Instance.ResourcesLoaded(() => {
				GameSingleton<SoundManager>.Instance.volume.Mute = false;

				// チュートリアルの矢印を出す
				if (StageInfo.Instance.GetCurrentStage() == TutorialArrowStage)
				{
					tutorialArrow = true;
				}
				GameSingleton<SoundManager>.Instance.SetSE(seList);

				// On the last stage the music is loaded but not started here.
				if (!lastStage)
				{
					GameSingleton<SoundManager>.Instance.SetBGM(new string[]{BGMName});
				}

				// The collision space covers the full MapMaxSize square, starting at the origin.
				SceneSingleton<CollisionManager>.Instance.Initialize(4, new Rect(-(0), -(0), MapMaxSize - (0), MapMaxSize - (0)));
				SceneSingleton<CollisionManager>.Instance.SetAttribute(1, 1, true);
				SceneSingleton<CollisionManager>.Instance.SetAttribute(2, 1, true);
				SceneSingleton<CollisionManager>.Instance.SetAttribute(2, 2, true);
				SceneSingleton<CollisionManager>.Instance.SetAttribute(3, 2, true);
				mapContainer.Initialze(MapMaxSize, MapMaxSize, 64f, 32f);
				mapContainer.SetSpriteSheet(0, "Sprites/Bg/" + bgSheetName);
				mapContainer.SetChipPixelSize(Vector2.one);

				int chapter = StageInfo.Instance.GetCurrentStage();
				// Stage 0 is treated as stage 1 and saved, so later stage lookups agree.
				if (chapter == 0)
				{
					chapter = 1;
					StageInfo.Instance.SetCurrentStage(1);
				}
				var stageName = "stage" + chapter.ToString();
				var asset = GameSingleton<ResourceManager>.Instance.Get<TextAsset>("Texts/Tiled/Stage/" + stageName);
				var map = Client.Framework.Tiled.TiledBase.Load<Client.Framework.Tiled.TiledMap>(asset);

				var mapLayer = map.GetLayer("bg");
				// The time limit and clear count come from the bg layer's properties; int.Parse
				// throws if either text is missing or is not an integer.
				StageInfo.Instance.SetParam(chapter, int.Parse(mapLayer.properties.GetString("time", null)), int.Parse(mapLayer.properties.GetString("clear", null)));

				// ビットフィールドの数字が変換されるためマップコンポーネントの制約上の数字を変換しておく
				var bgLayer = map.GetLayer("bg");
				var bgSet = map.GetTileset("bg");
				var routeField = new List<int>();
				// Copies the bg layer into a row-major list of tileset-relative ids for the route
				// grid, before the layer data is rewritten further down.
				for (int y = 0; y < bgLayer.height; ++y)
				{
					string debug = string.Empty;
					for (int x = 0; x < bgLayer.width; ++x)
					{
						int serial = bgLayer.GetSerialtileId(x, y) - bgSet.firstgid + 1;
						routeField.Add(serial);
						debug +=  serial + ",";
					}
					Debug.Log(debug);
				}

				routeController.CreateWorld(bgLayer.width, bgLayer.height,
					1, 0, 1, 4, 3, 5, 2, 6);
				routeController.CreateFloor(
					routeField,
					0,/* tileBitStart*/
					RouteController.RouteType.Right);

				// Copies the bg tileset and names its sprites 1 to 16. The map renders from these
				// names once the bg tileset is replaced below.
				var bgSet2 = new Tileset(bgSet);
				bgSet2.SetSpriteName(1, "cube0URDL");
				bgSet2.SetSpriteName(2, "cube1RDL");
				bgSet2.SetSpriteName(3, "cube1UDL");
				bgSet2.SetSpriteName(4, "cube1URD");
				bgSet2.SetSpriteName(5, "cube1URL");
				bgSet2.SetSpriteName(6, "cube2DL");
				bgSet2.SetSpriteName(7, "cube2RD");
				bgSet2.SetSpriteName(8, "cube2RL");
				bgSet2.SetSpriteName(9, "cube2UD");
				bgSet2.SetSpriteName(10, "cube2UL");
				bgSet2.SetSpriteName(11, "cube2UR");
				bgSet2.SetSpriteName(12, "cube3D");
				bgSet2.SetSpriteName(13, "cube3L");
				bgSet2.SetSpriteName(14, "cube3R");
				bgSet2.SetSpriteName(15, "cube3U");
				bgSet2.SetSpriteName(16, "cube4");
				// Indexed by the four-bit neighbour mask dir (0 to 15) to get the tile id written
				// into the layer for that shape, so it needs exactly 16 entries.
				int[] transTable = new int[]
				{
					2,	//01
					3,	//02
					4,	//03
					7,	//04
					6,	//05
					9,	//06
					11,	//07
					14,	//08
					5,	//09
					8,	//10
					10,	//11
					13,	//12
					12,	//13
					15,	//14
					16,	//15
					17	//16
				};

				var charaSet = new Tileset(map.GetTileset("chara"));

				map.SetTileset("bg", bgSet2);
				map.SetTileset("chara", charaSet);
				Client.Framework.Tiled.Layer routeLayer = map.GetLayer("bg");
				// For each walkable tile, bit i of dir is set when neighbour i exists and is
				// walkable. For example, walkable neighbours 0, 1 and 2 give 7, and the layer cell
				// takes transTable[7]. Tiles that are not walkable keep their original layer
				// value.
				for (int y = 0; y < MapMaxSize; y++)
				{
					for (int x = 0; x < MapMaxSize; x++)
					{
						// Row-major index with a row width of MapMaxSize.
						int idx = y * MapMaxSize + x;

						// 隙間の周り
						Tile tile = routeController.GetTile(x, y, 0);
						if (!tile.isMove)
						{
							continue;
						}
						// マップ描画データ取得
						int dir = 0;
						for (int i = 0; i < 4; i++)
						{
							Tile nextTile = tile.GetNextTile(i);
							if (nextTile == null)
							{
								continue;
							}
							if (!nextTile.isMove)
							{
								continue;
							}
							dir |= (1 << i);
						}
						// マップにビット情報を反映
						routeLayer.data[idx] = transTable[dir];

						// ポータル生成
						if (Utility.IsBit(tile.flag, (uint)Tile.Flag.Exit))	// 脱出地点
						{
							// Exit tiles get a pooled portal effect, scaled by 1.25 and registered
							// in exitEffectList.
							EffectExit exit = SceneSingleton<ObjectPool>.Instance.CreateGameObject<EffectExit>(effectExitPrefab);
							exit.cachedTransform.SetParent(effectRoot);
							exit.InitializeTransform();
							exit.SetPosition(tile.position);
							exit.cachedTransform.localScale = Vector3.one * 1.25f;
							exitEffectList.Add(exit.gameObject);
						}
						if (Utility.IsBit(tile.flag, (uint)Tile.Flag.Counter))// カウンタ地点
						{
							// Counter tiles get a counter showing tile.count, linked back to the
							// tile, plus a fall marker if the tile has none yet.
							EffectCounter counter = SceneSingleton<ObjectPool>.Instance.CreateGameObject<EffectCounter>(effectCounterPrefab);
							counter.cachedTransform.SetParent(effectRoot);
							counter.InitializeTransform();
							counter.SetPosition(tile.position);
							tile.counter = counter;
							counter.SetCount(tile.count);
							effectCounterList.Add(counter);

							if (tile.fallObject == null)
							{
								GameObject obj = SceneSingleton<ObjectPool>.Instance.CreateGameObject(effectStopPrefab);
								obj.GetComponent<SpriteRenderer>().sprite = GameSingleton<ResourceManager>.Instance.GetSprite("Sprites/Effects/effectSheet", "tileFall");
								obj.transform.SetParent(effectRoot);
								obj.transform.localPosition = MathUtil.QuarterView.Instance.DataToQuarterPosition(tile.position + new Vector3(-0.025f, -0.025f, 0), 0.0f) + Vector3.forward * -0.01f;
								obj.transform.localScale = Vector3.one * 0.5f;
								tile.fallObject = obj;
							}
						}
						if (Utility.IsBit(tile.flag, (uint)Tile.Flag.Stop))	// 停止タイル
						{
							// Stop tiles use _CreateFloorColor and then show the effect it created
							// hidden. Because that helper returns early when a stop object already
							// exists, a tile flagged both Stop and Attack keeps the escape colour.
							_CreateFloorColor(tile, TileConfig.EscapeColor);
							tile.stopObject.SetActive(true);
						}
						if (Utility.IsBit(tile.flag, (uint)Tile.Flag.ArrowExit))	// 矢印地点（脱出）
						{
							// Only a tile with exactly three walkable neighbours gives dir 7, 11,
							// 13 or 14, so at most one of these branches matches. That branch
							// picks a direction unless the neighbour it checks is an exit. Any
							// other shape sets no sprite and places no arrow.
							int target = -1;
							string spriteName = string.Empty;
							if (dir == 0x7 && !Utility.IsBit(tile.GetNextTile(1).flag, (uint)Tile.Flag.Exit))
							{
								target = 3;
								spriteName = "tileArrowRU";
							}
							if (dir == 11 && !Utility.IsBit(tile.GetNextTile(0).flag, (uint)Tile.Flag.Exit))
							{
								target = 2;
								spriteName = "tileArrowUL";
							}
							if (dir == 13 && !Utility.IsBit(tile.GetNextTile(3).flag, (uint)Tile.Flag.Exit))
							{
								target = 1;
								spriteName = "tileArrowLD";
							}
							if (dir == 14 && !Utility.IsBit(tile.GetNextTile(2).flag, (uint)Tile.Flag.Exit))
							{
								target = 0;
								spriteName = "tileArrowDR";
							}
							if (!string.IsNullOrEmpty(spriteName))
							{
								// The arrow goes on the neighbour given by the fourth entry of
								// GetDirs(target). If that tile already has an arrow, its sprite
								// is swapped for a straight DU or LR arrow rather than adding a
								// second one. Otherwise a new arrow is pooled, tracked in
								// effectArrowList and given the beforeArrowTile that OnUpdate
								// tests.
								List<int> dirs = MathUtil.Dir.GetDirs(target);
								Tile next = tile.GetNextTile(dirs[3]);
								if (next.arrowSprite != null)
								{
									// 既にある場合は上書き
									string sprite = "tileArrow";
									if (target == 0 || target == 2)
									{
										sprite += "DU";
									}
									else
									{
										sprite += "LR";
									}
									next.arrowSprite.sprite = GameSingleton<ResourceManager>.Instance.GetSprite("Sprites/Effects/effectSheet", sprite);
								}
								else
								{
									GameObject arrow = SceneSingleton<ObjectPool>.Instance.CreateGameObject(effectArrowPrefab);
									arrow.transform.SetParent(effectRoot);
									arrow.transform.localScale = Vector3.one * 0.5f;
									arrow.transform.localPosition = MathUtil.QuarterView.Instance.DataToQuarterPosition(next.position, 0.0f) + Vector3.forward * -0.02f;
									arrow.GetComponent<SpriteRenderer>().sprite = GameSingleton<ResourceManager>.Instance.GetSprite("Sprites/Effects/effectSheet", spriteName);
									effectArrowList.Add(next);
									next.arrowSprite = arrow.GetComponent<SpriteRenderer>();
									next.beforeArrowTile = next.GetNextTile(dirs[3]);
								}
							}
						}
						if (Utility.IsBit(tile.flag, (uint)Tile.Flag.Attack))	// 武器
						{
							_CreateFloorColor(tile, TileConfig.AttackColor);
						}
						if (Utility.IsBit(tile.flag, (uint)Tile.Flag.WarpStart))	// ワープ
						{
							// Warp starts are added to exitEffectList, so the black-fall hiding
							// covers them too.
							GameObject warp = SceneSingleton<ObjectPool>.Instance.CreateGameObject(effectWarpPrefab);
							warp.transform.SetParent(effectRoot);
							warp.transform.localPosition = MathUtil.QuarterView.Instance.DataToQuarterPosition(tile.position, 0.0f);
							exitEffectList.Add(warp.gameObject);
						}
					}
				}

				mapContainer.CreateWorldFromTiledMap(map, bgSheetColor);
				// Each walkable route tile is linked to the chip whose dataPosition equals its
				// position. Every chip is scanned for each tile, and if several match, the last
				// one wins.
				var layer = mapContainer.GetLayer("bg");
				// TileChipObject の位置を、マップデータの移動可能なセルに登録する.
				// （マウス座標からクリックされたタイルの平面座標を算出する際に用いる）
				foreach (var tile in routeController.tiles)
				{
					if (tile == null)
					{
						continue;
					}
					if (!tile.isMove)
					{
						continue;
					}
					foreach (var chip in layer.GetTileChipList())
					{
						if (chip == null)
						{
							continue;
						}
						if (tile.position == chip.dataPosition)
						{
							tile.tileView = chip;
						}
					}
				}

				// 背景
				if (bgModel != null && bgModel.id > 1)
				{
					backGround.gameObject.SetActive(true);
					string sheet = "Sprites/BackGrounds/" + bgModel.spriteSheetName;
					backGround.GetComponent<SpriteRenderer>().sprite = GameSingleton<ResourceManager>.Instance.GetSprite(sheet, bgModel.spriteSheetName);
					backGround.GetComponent<SpriteRenderer>().color = Utility.ColorTranslator_FromHtml(bgModel.color);
					// The backdrop scale follows the draw area size, passed with the ranges 3–4
					// and 1.2–1.6.
					float scale = AMath.Liner(routeController.areaDrawMaxSize, 3, 4, 1.2f, 1.6f);
					backGround.localScale = new Vector3(scale, scale, 1);
				}
				else
				{
					backGround.gameObject.SetActive(false);
				}

				// The actor manager is reset before any actors are created below.
				SceneSingleton<HumanActorManager>.Instance.Initialize();
				SceneSingleton<HumanActorManager>.Instance.objectRoot = charaRoot;

				var charaLayer = map.GetLayer("chara");
				var charaTileSet = map.GetTileset("chara");

				// Corner offsets for walkers sharing a tile. Each new walker takes the entry at
				// the current count of white actors already on that tile.
				Vector3[] posArray = new Vector3[]{
					new Vector3(0.25f, 0.25f, 0),
					new Vector3(0.25f, -0.25f, 0),
					new Vector3(-0.25f, 0.25f, 0),
					new Vector3(-0.25f, -0.25f, 0)
				};

				for (int y = 0; y < charaLayer.height; y++)
				{
					for (int x = 0; x < charaLayer.width; x++)
					{
						// Tile values are made relative to the chara tileset, and negative values
						// are empty cells.
						int serial = charaLayer.GetSerialtileId(x, y) - charaTileSet.firstgid + 1;
						// マイナスは空きマス
						if (serial < 0)
						{
							continue;
						}
						// 97 is checked before the generic decoding, where _CharaType would
						// otherwise class it as a robot because it is at least 65.
						if (serial == 97)
						{
							// 操作キャラクター
							var actor = SceneSingleton<ObjectPool>.Instance.CreateGameObject<HumanActor>(zombiePrefab);
							// The input actor is black, starts paused, and gets a pointer arrow
							// plus a hidden input arrow. It is registered only through
							// AddInputActor and becomes the camera target.
							actor.currentAnimationDir = 0;
							actor.direction = MathUtil.Dir.Dir2Vector(actor.currentAnimationDir);
							actor.SetActive(true);
							Vector3 pos = routeController.GetTile(x, y, 0).position;
							actor.Initialize(charaRoot, routeController, HumanActor.Color.Black, -1, "Sprites/Actors/humanLastSheet");
							actor.ChangeState(HumanActor.State.Init);
							actor.currentTile = routeController.GetTile(pos);
							actor.currentTile.AddChara(actor);
							actor.SetDataPosition(pos);
							actor.inputUser = true;
							SceneSingleton<HumanActorManager>.Instance.AddInputActor(actor);
							actor.blackIndex = 0;
							cameraTargetActor = actor;
							
							GameObject arrow = SceneSingleton<ObjectPool>.Instance.CreateGameObject(inputHumanArrowPrefab);
							arrow.transform.SetParent(actor.cachedTransform);
							arrow.transform.localScale = Vector3.one;
							arrow.transform.localPosition = Vector3.zero;
							actor.arrowObject = arrow;
							actor.arrowTime = 0.0f;
							actor.arrowObject.SetActive(true);
							actor.pause = true;

							HumanInputArrow inputArrow = SceneSingleton<ObjectPool>.Instance.CreateGameObject<HumanInputArrow>(humanInputArrowPrefab);
							inputArrow.cachedTransform.SetParent(actor.cachedTransform);
							inputArrow.InitializeTransform();
							inputArrow.cachedTransform.localScale = new Vector3(0.4f, 0.2f, 1.0f);
							inputArrow.cachedTransform.localPosition = new Vector3(0, 0, 0.01f);
							inputArrow.SetActive(false);
							actor.inputArrow = inputArrow;
							actor.recordTimeList = new List<int>();
							actor.arrowSprite = arrow.transform.Find("Position").Find("ArrowSprite").gameObject;
						}
						else
						{
							// 描かれているキャラ分ループ
							for(int i = 0; i < _CharaCount(serial); ++i)
							{
								// Value 3 makes three walkers here. Value 22 (22 mod 8 is 6) makes
								// four black actors facing direction 2. Value 13 (mod 8 is 5)
								// makes one input actor.
								var actor = SceneSingleton<ObjectPool>.Instance.CreateGameObject<HumanActor>(zombiePrefab);
								actor.currentAnimationDir = _CharaDir(serial);
								actor.direction = MathUtil.Dir.Dir2Vector(actor.currentAnimationDir);
								actor.SetActive(true);
								Tile tile = routeController.GetTile(x, y, 0);
								Vector3 pos = routeController.GetTile(x, y, 0).position;
								if (_CharaType(serial) == 1)
								{
									// kind is 0, 1 or 2: kinds 0 and 1 use human0Sheet, and kind 2
									// uses human1Sheet.
									int kind = AMath.Rand(0, 1000) % 3;
									string sheet = string.Format("Sprites/Actors/human{0}Sheet", kind / 2);
									actor.pause = false;
									actor.Initialize(charaRoot, routeController, HumanActor.Color.White, kind, sheet);
									actor.ChangeState(HumanActor.State.Init);
									if (_CharaCount(serial) == 4)
									{
										// When the roll is above 30, the walker takes the next
										// corner offset; otherwise it takes a random offset within
										// ±0.25 on each axis. A lone walker stays at the tile's
										// position.
										if (AMath.Rand(0, 100) > 30)
										{
											pos += posArray[tile.charaWhiteList.Count];
										}
										else
										{
											pos += new Vector3(AMath.FRand(-0.25f, 0.25f, 1000), AMath.FRand(-0.25f, 0.25f, 1000));
										}
									}
									else if (_CharaCount(serial) > 1)
									{
										if (AMath.Rand(0, 100) > 30)
										{
											pos += posArray[tile.charaWhiteList.Count];
										}
										else
										{
											pos += new Vector3(AMath.FRand(-0.25f, 0.25f, 1000), AMath.FRand(-0.25f, 0.25f, 1000));
										}
									}
									actor.startPosition = pos;
									actor.currentTile = routeController.GetTile(pos);
									actor.currentTile.AddChara(actor);
									actor.SetDataPosition(pos);
									SceneSingleton<HumanActorManager>.Instance.AddActor(actor);
								}
								else if (_CharaType(serial) == 4)
								{
									// Robots start paused in RobotIdle and are registered through
									// AddRobot.
									actor.InitializeRobot(charaRoot, routeController, "Sprites/Actors/robotSheet");
									actor.currentTile = routeController.GetTile(pos);
									actor.SetDataPosition(pos);
									actor.ChangeState(HumanActor.State.RobotIdle);
									SceneSingleton<HumanActorManager>.Instance.AddRobot(actor);
									actor.pause = true;
								}
								else
								{
									// The remaining types are black. Type 2 becomes an input actor
									// set up like value 97 but using human1Sheet, and type 3 joins
									// both the actor list and the black list.
									actor.Initialize(charaRoot, routeController, HumanActor.Color.Black, -1, "Sprites/Actors/human1Sheet");
									actor.ChangeState(HumanActor.State.Init);
									actor.currentTile = routeController.GetTile(pos);
									actor.currentTile.AddChara(actor);
									actor.SetDataPosition(pos);
									if (_CharaType(serial) == 2)
									{
										actor.inputUser = true;
										SceneSingleton<HumanActorManager>.Instance.AddInputActor(actor);
										actor.blackIndex = 0;
										cameraTargetActor = actor;
										
										GameObject arrow = SceneSingleton<ObjectPool>.Instance.CreateGameObject(inputHumanArrowPrefab);
										arrow.transform.SetParent(actor.cachedTransform);
										arrow.transform.localScale = Vector3.one;
										arrow.transform.localPosition = Vector3.zero;
										actor.arrowObject = arrow;
										actor.arrowTime = 0.0f;
										actor.arrowObject.SetActive(true);
										actor.pause = true;

										HumanInputArrow inputArrow = SceneSingleton<ObjectPool>.Instance.CreateGameObject<HumanInputArrow>(humanInputArrowPrefab);
										inputArrow.cachedTransform.SetParent(actor.cachedTransform);
										inputArrow.InitializeTransform();
										inputArrow.cachedTransform.localScale = new Vector3(0.4f, 0.2f, 1.0f);
										inputArrow.cachedTransform.localPosition = new Vector3(0, 0, 0.01f);
										inputArrow.SetActive(false);
										actor.inputArrow = inputArrow;
										actor.recordTimeList = new List<int>();
										actor.arrowSprite = arrow.transform.Find("Position").Find("ArrowSprite").gameObject;
									}
									else
									{
										SceneSingleton<HumanActorManager>.Instance.AddActor(actor);
										SceneSingleton<HumanActorManager>.Instance.AddBlackActor(actor);
									}
								}
							}
						}
					}
				}
				// Applies the current toggle state to all spawned actors before reporting
				// completion.
				_UpdateFastSpeed(speedUpToggle.pressed ? FastSpeed : 1.0f);
				onComplete.Invoke();
			});
		}

		/// <summary>
		/// 床の色指定
		/// </summary>
		/// <param name="tile">Tile.</param>
		/// <param name="color">Color.</param>
		private void _CreateFloorColor (Tile tile, UnityEngine.Color color)
		{
			// Does nothing when the tile already has a stop object, so the first colour assigned
			// wins. The new effect starts hidden, stopPoint is cleared, and the effect is tracked
			// in effectStopList.
			if (tile.stopObject != null)
			{
				return;
			}
			var eff = SceneSingleton<ObjectPool>.Instance.CreateGameObject(effectStopPrefab);
			eff.transform.SetParent(effectRoot);
			eff.transform.localPosition = MathUtil.QuarterView.Instance.DataToQuarterPosition(tile.position, 0.0f) + Vector3.forward * -0.01f;
			eff.GetComponent<SpriteRenderer>().color = color;
			tile.stopPoint = false;
			tile.stopObject = eff;
			tile.stopObject.SetActive(false);
			effectStopList.Add(eff);
		}

		/// <summary>
		/// データの値から、キャラクターの種類
		/// 歩いている人 || 止まっているひと || 静止中の先導者 || 歩いている先導者
		/// </summary>
		/// <returns>The count.</returns>
		/// <param name="data">Data.</param>
		private int _CharaType(int data)
		{
			// Values of 65 and above are robots. Otherwise the value mod 8 decides: 0 to 4 gives
			// type 1, 5 gives type 2, and 6 or 7 gives type 3. For example, 13 gives 2 and 30
			// gives 3.
			if (data >= 65)
			{
				return 4;
			}
			if (data % 8 <= 4)
			{
				return 1;
			}
			if (data % 8 == 5)
			{
				return 2;
			}
			return 3;
		}

		/// <summary>
		/// データの値から、キャラクターの数を取得する.
		/// </summary>
		/// <returns>The count.</returns>
		/// <param name="data">Data.</param>
		private int _CharaCount(int data)
		{
			// Type 1 uses the value mod 8 as its count, so 3 gives three walkers and 8 gives none.
			// Types 2 and 4 give one. Type 3 gives 4 for remainder 6 and 3 for remainder 7.
			if (_CharaType(data) == 1)
			{
				return data % 8;
			}
			if (_CharaType(data) == 2)
			{
				return 1;
			}
			if (_CharaType(data) == 4)
			{
				return 1;
			}
			switch (data % 8)
			{
			case 6:
				return 4;
			case 7:
				return 3;
			case 0:
				return 2;
			}
			return 1;
		}

		/// <summary>
		/// データの値から、キャラクターの状態
		/// 待機 || 移動中
		/// </summary>
		/// <returns>The state.</returns>
		/// <param name="data">Data.</param>
		private int _CharaState(int data)
		{
			// Values up to MapMaxSize (32) count as standing, and larger values as moving.
			if (data <= MapMaxSize)
			{
				//　待機
				return 0;
			}
			if (data >= 65)
			{
				return 1;
			}
			return 1;
		}

		/// <summary>
		/// データの値から、キャラクターの向き
		/// </summary>
		/// <returns>The dir.</returns>
		/// <param name="data">Data.</param>
		private int _CharaDir(int data)
		{
			// Robots use (value - 64) / 8, so 72 faces 1. Standing characters use value / 8 and
			// moving ones value / 8 - 5, so 22 faces 2 and 46 faces 0.
			if (_CharaType(data) == 4)
			{
				return (data - 64) / 8;
			}
			if (_CharaState(data) == 0)
			{
				return data / 8;
			}
			return data / 8 - 5;
		}
	}
}
