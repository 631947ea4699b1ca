/*
 * Shows a collection of cube and background items that can be bought with saved points, lets the
 * player pick the active one of each, and keeps that state in PlayerPrefsEx. Show reads the point
 * total, then _Initialize loads both sets of sprite sheets once. When ResourceManager reports them
 * loaded, it builds one pooled button per master entry and restores the purchase flags and saved
 * selections. Clicks go to _OnClickCubeButtons or _OnClickBgButtons, which either select an owned
 * item or confirm a purchase, deduct points and refresh every button through _UpdateCost. Update
 * then counts the displayed total down toward targetPoint, one point per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;
using Client.Framework.Scene;
using Client.Framework.Pools;
using Client.Framework.Behaviours.UI;
using Client.Framework.Localization;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Game.Controller.Infection;
using Client.Game.Model.Master;
using Client.Game.View.UI;

namespace Client.Game.Dialog
{
	/// <summary>
	/// コレクションダイアログ
	/// </summary>
	public class CollectionDialog : AnimationDialog
	{
		#region define field

		[SerializeField] ScrollRect scrollCube = default;
		[SerializeField] ScrollRect scrollBg = default;
		[SerializeField] GameObject scrollCubeRoot = default;
		[SerializeField] GameObject scrollBgRoot = default;
		[SerializeField] GameObject scrollCubeView = default;
		[SerializeField] GameObject scrollBgView = default;
		[SerializeField] ToggleObserver cubeButton = default;
		[SerializeField] ToggleObserver bgButton = default;
		[SerializeField] GameObject CubicItemButtonPrefab = default;
		[SerializeField] GameObject BgItemButtonPrefab = default;
		[SerializeField] Sprite defaultSprite = default;
		[SerializeField] Text totalPointText = default;
		#endregion define field

		#region private field

		/// <summary>
		/// Sprite name looked up inside each cube sprite sheet; background sheets use the sheet
		/// name itself as the sprite name instead.
		/// </summary>
		private const string CubeName = "cube4";
		/// <summary>
		/// Idle leaves Update doing nothing; BuyAnimation makes it step the point text toward
		/// targetPoint.
		/// </summary>
		enum Step
		{
			Idle,
			BuyAnimation,
		}
		private Action<string> onSelected = (string id) => { };
		private System.Action onCancel = () => { };
		private bool initalize;
		private List<CubeItemModel> cubeModelList;
		private List<BgItemModel> bgModelList;
		/// <summary>
		/// Each button list is index-aligned with its model list, because _UpdateCost walks a model
		/// list and sets the button at the same position.
		/// </summary>
		private List<CubicItemButton> buttonCubeList = new List<CubicItemButton>();
		private List<CubicItemButton> buttonBgList = new List<CubicItemButton>();
		/// <summary>
		/// Starts at 0, so the first _SelectCubeFrame looks for a button with id 0 and skips the
		/// unframe step if none matches.
		/// </summary>
		private int currentFrameId;
		private int currentBgFrameId;
		/// <summary>
		/// Total that the displayed text animates toward; set in Show and again after each
		/// purchase.
		/// </summary>
		private int targetPoint;
		private Step step;
		#endregion private field
		#region public method

		public override void Show(System.Action onClosed)
		{
			// The displayed and target totals start equal, so Update has nothing to count until a
			// purchase lowers targetPoint.
			targetPoint = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString());
			totalPointText.text = targetPoint.ToString();
			_Initialize();
			base.Show(onClosed);
		}

		//アイテム等々初期化
		private void _Initialize()
		{
			// The flag is set as soon as the load callback is registered, so later Show calls
			// never request the sheets or create the buttons a second time.
			if (initalize)
			{
				return;
			}

			// モデルデータ
			var cubeMaster = GameSingleton<Client.Framework.Dao.MasterManager>.Instance.Get<Client.Game.Model.Master.CubeItemMaster>();
			// The sheet paths built here must match the ones later passed to GetSprite inside the
			// callback.
			var spriteSheetArray = cubeMaster.allList.Select((model) =>
			{
				return "Sprites/Bg/" + model.spriteSheetName;
			}).ToArray();
			cubeModelList = cubeMaster.allList;
			GameSingleton<ResourceManager>.Instance.LoadSpriteSheets(spriteSheetArray);
			var mapMaster = GameSingleton<Client.Framework.Dao.MasterManager>.Instance.Get<Client.Game.Model.Master.BgItemMaster>();
			var mapSheetArray = mapMaster.allList.Select((model) =>
			{
				return "Sprites/BackGrounds/" + model.spriteSheetName;
			}).ToArray();
			bgModelList = mapMaster.allList;
			GameSingleton<ResourceManager>.Instance.LoadSpriteSheets(mapSheetArray);

			// Button creation waits for this callback because GetSprite needs the sheets loaded;
			// the saved selections are also restored only after loading finishes.
			GameSingleton<ResourceManager>.Instance.ResourcesLoaded(() =>
			{
				//コインでゲットできるアイテムボタンを生成			
				for (int i = 0; i < this.cubeModelList.Count; i++)
				{
					var model = this.cubeModelList[i];
					var cubeItemButton = SceneSingleton<ObjectPool>.Instance.CreateGameObject<CubicItemButton>(CubicItemButtonPrefab);
					cubeItemButton.cachedTransform.SetParent(scrollCubeRoot.transform);
					cubeItemButton.InitializeTransform();
					
					var sprite = GameSingleton<ResourceManager>.Instance.GetSprite("Sprites/Bg/" + model.spriteSheetName, CollectionDialog.CubeName);
					cubeItemButton.Set(model.id, sprite, GameSingleton<LocalizeManager>.Instance.GetText(model.name), model.cost, model.color);
					var state = CubicItemButton.State.UnBuy;
					// A purchase is stored under a per-item key, the save key name followed by the
					// id; any value above zero means the item is owned.
					int buyValue = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + model.id.ToString());
					if (buyValue > 0)
					{
						state = CubicItemButton.State.Buied;
					}
					cubeItemButton.SetState(state);
					cubeItemButton.onSelected = this._OnClickCubeButtons;
					buttonCubeList.Add(cubeItemButton);
				}
				//背景でゲットできるアイテムボタンを生成			
				for (int i = 0; i < this.bgModelList.Count; i++)
				{
					var model = this.bgModelList[i];
					var cubeItemButton = SceneSingleton<ObjectPool>.Instance.CreateGameObject<CubicItemButton>(BgItemButtonPrefab);
					cubeItemButton.cachedTransform.SetParent(scrollBgRoot.transform);
					cubeItemButton.InitializeTransform();
					
					var sprite = GameSingleton<ResourceManager>.Instance.GetSprite("Sprites/BackGrounds/" + model.spriteSheetName, model.spriteSheetName);
					cubeItemButton.Set(model.id, sprite, GameSingleton<LocalizeManager>.Instance.GetText(model.name), model.cost, model.color);
					var state = CubicItemButton.State.UnBuy;
					int buyValue = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + model.id.ToString());
					if (buyValue > 0)
					{
						state = CubicItemButton.State.Buied;
					}
					cubeItemButton.SetState(state);
					cubeItemButton.onSelected = this._OnClickBgButtons;
					buttonBgList.Add(cubeItemButton);
				}
				// Replaces the initial Buied/UnBuy states with point-aware ones, so affordable
				// items show as Buiable.
				_UpdateCost();
				// Restores the saved selections; each call also writes the same id back to
				// PlayerPrefsEx.
				_SelectCubeFrame(PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString()));
				_SelectBgFrame(PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentBackGroundIndex.ToString()));
				this._SetToggle(true);
				cubeButton.Toggle(true);
			});
			initalize = true;
		}
		
		/// <summary>
		/// Keeps exactly one scroll view active and clears the other tab's toggle, so the two tabs
		/// stay mutually exclusive.
		/// </summary>
		private void _SetToggle(bool cube)
		{
			scrollCubeView.SetActive(cube);
			scrollBgView.SetActive(!cube);
			if(cube)
			{
				bgButton.Toggle(false);
			}
			else
			{
				cubeButton.Toggle(false);
			}
		}
		
		/// <summary>
		/// An owned flag above zero gives Buied; otherwise a cost no higher than the saved points
		/// gives Buiable, else UnBuy. For example, with 300 points a cost of 300 is Buiable and a
		/// cost of 301 is UnBuy.
		/// </summary>
		private void _UpdateCost()
		{
			var point = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString());
			
			var index = 0;
			foreach(var v in cubeModelList )
			{
				var state = CubicItemButton.State.UnBuy;
				//課金
				int buyValue = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + v.id.ToString());
				if (buyValue > 0)
				{
					state = CubicItemButton.State.Buied;
				}
				//ポイントが足りる
				else if(v.cost <= point)
				{
					state = CubicItemButton.State.Buiable;
				}
				// index++ relies on the buttons having been created in the same order as the
				// models.
				buttonCubeList[index++].SetState(state);
			}
			
			index = 0;
			foreach(var v in bgModelList)
			{
				var state = CubicItemButton.State.UnBuy;

				//課金
				int buyValue = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + v.id.ToString());
				if (buyValue > 0)
				{
					state = CubicItemButton.State.Buied;
				}
				//ポイントが足りる
				else if(v.cost <= point)
				{
					state = CubicItemButton.State.Buiable;
				}
				buttonBgList[index++].SetState(state);
			}
		}

		public void ScrollLock()
		{
		}

		public void ScrollUnLock()
		{
		}
		#endregion public method

		#region private method

		/// <summary>
		/// キューブ切替ボタン押下イベント.
		/// </summary>
		public void OnClickCubeButton()
		{
			_SetToggle(true);
		}

		/// <summary>
		/// 背景切替ボタン押下イベント.
		/// </summary>
		public void OnClickBgButton()
		{
			_SetToggle(false);
		}
		
		/// <summary>
		/// キャンセルボタンクリックイベント.
		/// </summary>
		public void OnClickCancel()
		{
			Close();
		}

		/// <summary>
		/// In BuyAnimation the text is parsed back to an int and lowered by one each frame until it
		/// equals targetPoint, then step returns to Idle. For example, 500 shown after a 120-point
		/// purchase gives a target of 380, reached after 120 frames.
		/// </summary>
		void Update()
		{
			switch(step)
			{
				case Step.Idle:
					break;
				case Step.BuyAnimation:
					int shownPoint = int.Parse (totalPointText.text);
					if (shownPoint != targetPoint)
					{
						shownPoint -= 1;
						totalPointText.text = shownPoint.ToString();
					}
					else
					{
						step = Step.Idle;
					}
					break;
			}
		}
		
		public override void Cancel()
		{
			OnClickCancel();
		}

		/// <summary>
		/// Marks cube item 2 as owned and selects it, without checking or deducting points.
		/// </summary>
		public void TutorialBuy()
		{
			int id = 2;
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + id.ToString(), 1, true);
			
			_SelectCubeFrame(id);
		}

		public void TutorialLoadScene()
		{
			// Moves StageInfo to the stage from GetForwordStage and lowers the saved movie
			// interval by one while it is above zero. It then loads the scene with a 0.25 colour
			// fade.
			var currentStage = Singleton<StageInfo>.Instance.GetForwordStage();
			Singleton<StageInfo>.Instance.SetCurrentStage(currentStage);
			int movieInterval = PlayerPrefsEx.GetInt(GameConfig.SaveKey.MovieInterval.ToString());
			if (movieInterval > 0)
			{
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(), movieInterval - 1, true);
			}

			GameSingleton<SceneManager>.Instance.Load("ZombieScene", 0.25f, "ColorFadeTransition");
		}
		
		private CubicItemButton _GetCubeItemButton(int id)
		{
			// Returns null when no button has the id; both select methods check for that.
			return buttonCubeList.FirstOrDefault((button) =>			
			{
				return button.id == id;
			});
		}
		
		private CubicItemButton _GetBgItemButton(int id)
		{
			return buttonBgList.FirstOrDefault((button) =>			
			{
				return button.id == id;
			});
		}
		
		/// <summary>
		/// Moves the highlight frame from the previously selected cube button to the one with this
		/// id, then saves the id. If no button matches, nothing is framed but the id is still
		/// stored.
		/// </summary>
		private void _SelectCubeFrame(int id)
		{
			var frameOff = this._GetCubeItemButton(currentFrameId);
			if (frameOff != null)
			{
				frameOff.FrameActive(false);
			}

			var frameOn = this._GetCubeItemButton(id);
			Debug.Log("id:" + id + " / buton:" + frameOn);
			if (frameOn != null)
			{
				frameOn.FrameActive(true);
			}
			
			currentFrameId = id;
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), id, true);
		}
		
		/// <summary>
		/// Works like _SelectCubeFrame, but on the background buttons and their own saved key.
		/// </summary>
		private void _SelectBgFrame(int id)
		{
			var frameOff = this._GetBgItemButton(currentBgFrameId);
			if (frameOff != null)
			{
				frameOff.FrameActive(false);
			}

			var frameOn = this._GetBgItemButton(id);
			Debug.Log("id:" + id + " / buton:" + frameOn);
			if (frameOn != null)
			{
				frameOn.FrameActive(true);
			}
			
			currentBgFrameId = id;
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentBackGroundIndex.ToString(), id, true);
		}

		private void _OnClickCubeButtons(int id)
		{
			// Ignores clicks while DialogManager reports an active dialog, so a second
			// confirmation cannot open over one already shown.
			if (SceneSingleton<DialogManager>.Instance.IsActive(true))
			{
				return;
			}
				
			int buyValue = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + id.ToString());
			// Owned items are only selected; this checks for exactly 1, the value a purchase
			// writes.
			if (buyValue == 1)
			{
				_SelectCubeFrame(id);
				return;
			}
			
			// First throws if no cube model has this id; the ids come from buttons built from this
			// same list.
			var model = cubeModelList.First((m)=>
			{
				return m.id == id;
			});
			
			if (model.cost > PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString()))
			{
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_COLLECT_CANNOT"), () =>
				{
				});
				return;
			}
			
			SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_COLLECT_DIALOG_BUY", model.cost), (int result) =>
			{
				if (result != (int)DialogManager.Result.Yes)
				{
					return;
				}
				
				// Order matters here. The flag is written before _UpdateCost so the item reports
				// Buied, and targetPoint is read after AddInt so the animation counts down to the
				// new total.
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + id.ToString(), 1, true);
				_SelectCubeFrame(id);
				
				step = Step.BuyAnimation;
				PlayerPrefsEx.AddInt(GameConfig.SaveKey.CurrentPoint.ToString(), -model.cost, true);
				targetPoint = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString());
				_UpdateCost();						
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_COLLECT_DIALOG_BUY_RESULT"), () =>
				{
				});
			});
		}
		
		/// <summary>
		/// Mirrors _OnClickCubeButtons, using the background models, the BuiedBgItem keys and
		/// _SelectBgFrame.
		/// </summary>
		private void _OnClickBgButtons(int id)
		{
			if (SceneSingleton<DialogManager>.Instance.IsActive(true))
			{
				return;
			}
				
			int buyValue = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + id.ToString());
			if (buyValue == 1)
			{
				_SelectBgFrame(id);
				return;
			}
			
			var model = bgModelList.First((m)=>
			{
				return m.id == id;
			});
			
			if (model.cost > PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString()))
			{
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_COLLECT_CANNOT"), () =>
				{
				});
				return;
			}
			
			SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_COLLECT_DIALOG_BUY", model.cost), (int result) =>
			{
				if (result != (int)DialogManager.Result.Yes)
				{
					return;
				}
				
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + id.ToString(), 1, true);
				
				_SelectBgFrame(id);
				step = Step.BuyAnimation;
			PlayerPrefsEx.AddInt(GameConfig.SaveKey.CurrentPoint.ToString(), -model.cost, true);
			targetPoint = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString());
				_UpdateCost();
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_COLLECT_DIALOG_BUY_RESULT"), () =>
				{
				});
			});
		}
		#endregion private method
	}
}
