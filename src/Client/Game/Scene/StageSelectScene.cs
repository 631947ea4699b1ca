/*
 * Builds and runs the stage-select screen. Once resources load, it sets up sound, the script
 * engine and the purchase callback, works out how many stages are unlocked, and lays out pooled
 * pages of stage frames that slide sideways. The highest unlocked stage comes from StageInfo and
 * may move up by one when _CheckOpenDialog finds a cleared stage that unlocks the next.
 * currentPage, targetPage and maxPage are shared by the arrow buttons, OnUpdate, _SetPage and
 * _MovePage: the buttons change targetPage and OnUpdate animates toward it. Tapping a frame opens
 * the start dialog, whose choice may spend a fast item or a rewarded video before _StartStage
 * loads ZombieScene.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using System.Linq;
using com.norriria.gameworks;

//======================================================
// StageSelectScene : SceneBase
//======================================================

namespace Client.Game.Scene {

  public class StageSelectScene : SceneBase {

    private enum SaveKey {
      CurrentPageIndex,
    }

    [SerializeField]
    private Transform contentRoot;
    [SerializeField]
    private GameObject stageSheetPrefab;
    [SerializeField]
    private GameObject framePrefab;

    [SerializeField]
    public View.Scripts.StageSelectSceneScriptEngineContainer scriptContainer;

    [SerializeField]
    private List<Transform> pivotList;
    [SerializeField]
    private GameObject leftButton;
    [SerializeField]
    private GameObject rightButton;
    [SerializeField]
    private Client.Framework.Behaviours.UI.ButtonInteractObserver purchaseButton;
    [SerializeField]
    private Client.Framework.Behaviours.UI.ButtonInteractObserver collectionButton;
    [SerializeField]
    private UnityEngine.UI.Text fastItemCountText;
    [SerializeField]
    private UnityEngine.UI.Text infomationText;
    [SerializeField]
    private UnityEngine.UI.Text pointCounttext;

    [SerializeField]
    private View.Dialog.StageStartDialog stageStartDialog;
    [SerializeField]
    private Game.Dialog.PurchaseDialog purchaseDialog;
    [SerializeField]
    private Game.Dialog.CollectionDialog collectionDialog;
    [SerializeField]
    private View.UI.StageSelectMenuContainer stageSelectMenuContainer;

    /// <summary>
    /// One transform per page, indexed by page number and filled in Initialize; _SetPage and
    /// _MovePage both index it from 0 to maxPage-1.
    /// </summary>
    private List<Transform> pageList = new List<Transform>();
    /// <summary>
    /// Frames per page; with the five-column grid used in Initialize this gives six rows.
    /// </summary>
    private const int PageCount = 30;
    /// <summary>
    /// Horizontal and vertical spacing between frame anchors on a sheet, in UI units.
    /// </summary>
    private const int FrameWidth = 125;
    private const int FrameHeight = 105;

    /// <summary>
    /// currentPage is the page shown at rest and targetPage is where the pages are sliding to; they
    /// differ only while an animation is pending, which is what OnUpdate checks.
    /// </summary>
    private int currentPage;
    private int targetPage;
    private int maxPage;

    /// <summary>
    /// Spacing between adjacent pages, taken from the outer pivots in Initialize before any page is
    /// placed.
    /// </summary>
    private float screenWidth;

    /// <summary>
    /// Sound effect names are requested before resources finish loading and registered once they
    /// have.
    /// </summary>
    string[] seList = new string[] {
      "se2_dead1",
      "horror_pianochord1",
      "click",
    };

    public override void Initialize() {
      Debug.Log("TitleScene.Initalize");

      Screen.fullScreen = false;

      // The back key closes the topmost open layer in this fixed order and opens the menu only
      // when nothing else is open.
      Framework.Core.SceneSingleton<Framework.Native.AndroidBackKey>.Instance.Set(() => {
        if (Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.IsActive()) {
          Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.CurrentDialogClose();
          return;
        }
        if (this.stageStartDialog.IsActive()) {
          this.stageStartDialog.Cancel();
          return;
        }
        if (this.purchaseDialog.IsActive()) {
          this.purchaseDialog.Cancel();
          return;
        }
        if (this.collectionDialog.IsActive()) {
          this.collectionDialog.Cancel();
          return;
        }
        if (this.stageSelectMenuContainer.IsActive()) {
          this.stageSelectMenuContainer.OnCancel();
          return;
        }
        this.OnClickMenu();
      });

      // Sounds are only requested here; SetSE, SetBGM and playback wait for the ResourcesLoaded
      // callback.
      Framework.Core.GameSingleton<Framework.Sounds.SoundManager>.Instance.Initialize();
      Framework.Core.GameSingleton<Framework.Sounds.SoundManager>.Instance.LoadSE(seList);
      Framework.Core.GameSingleton<Framework.Sounds.SoundManager>.Instance.LoadBGM(
        "death_sound1");
      // Everything that reads masters, saved data or builds UI runs inside this callback, so the
      // screen stays empty until resources are ready.
      Framework.Core.GameSingleton<Framework.Core.ResourceManager>.Instance.ResourcesLoaded(() => {
        Framework.Core.GameSingleton<Framework.Sounds.SoundManager>.Instance.SetSE(seList);
        Framework.Core.GameSingleton<Framework.Sounds.SoundManager>.Instance.SetBGM("death_sound1");
        Framework.Core.GameSingleton<Framework.Sounds.SoundManager>.Instance.PlayBGM("death_sound1", false);

        // The script engine must be initialized before scriptContainer.Initialize and before the
        // label check and Play at the end of this callback.
        Framework.Core.SceneSingleton<Framework.Scripts.ScriptEngine>.Instance
          .Initialize(this.scriptContainer,
            Framework.Core.GameSingleton<Framework.Dao.MasterManager>.Instance
              .Get<Client.Game.Model.Master.ScriptCommandMaster>(),
            Framework.Core.GameSingleton<Framework.Dao.MasterManager>.Instance
              .Get<Client.Game.Model.Master.ScriptVarMaster>());

        this.scriptContainer.Initialize(this.collectionDialog);
        // Purchase results from the controller are routed to OnBuySuccess while this scene is
        // loaded.
        Framework.Core.SceneSingleton<Client.Game.Controller.PurchaserController>.Instance.onBuySuccess =
          this.OnBuySuccess;

        string userId = Framework.Core.GameSingleton<Framework.Server.UserIdManager>.Instance.userId;
        // With no assigned user id, the literal "none" is shown instead.
        if (string.IsNullOrEmpty(userId)) {
          userId = "none";
        }
        this.infomationText.text = Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance
          .GetText("STAGE_SELECT_MENU_USERID", userId, Framework.Core.GameSingleton<Framework.Native.NativeManager>.Instance.GetVersion());

        // Both counters show 0 when nothing has been saved yet.
        this.fastItemCountText.text = $"x{Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0)}";
        this.pointCounttext.text = $":{Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString(), 0)}";

        // ステージ開放
        int forwardStage = Client.Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.GetForwordStage();
        // A forward stage of 0 means no progress was saved, so it becomes stage 1 and is written
        // back.
        if (forwardStage == 0) {
          forwardStage = 1;
          Client.Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.SetForwordStage(1);
        }
        // ステージ開放できるか確認
        else if (_CheckOpenDialog(forwardStage)) {
          // _CheckOpenDialog has already saved the advanced stage and shown its dialog; this keeps
          // the local value in step.
          forwardStage++;
        }

        // Pages needed to hold forwardStage frames: 30 gives (29/30)+1 = 1 page and 31 gives
        // (30/30)+1 = 2. The last page, index maxPage-1, is shown first.
        this.maxPage = ((forwardStage - 1) / StageSelectScene.PageCount) + 1;
        this.currentPage = this.maxPage - 1;

        // Needs at least three pivots; pivot 1 is the resting centre and the distance between
        // pivots 0 and 2 is used as the page width.
        this.screenWidth = Mathf.Abs(this.pivotList[0].transform.localPosition.x - this.pivotList[2].transform.localPosition.x);
        for (int page = 0; page < this.maxPage; page++) {
          Framework.Core.SystemBehaviour sheet = Framework.Core.SceneSingleton<Framework.Pools.ObjectPool>.Instance
              .CreateGameObject<Framework.Core.SystemBehaviour>(this.stageSheetPrefab);
          sheet.cachedTransform.SetParent(this.contentRoot);
          sheet.InitializeTransform();
          RectTransform sheetRect = sheet.GetComponent<RectTransform>();
          // Each sheet gets a fixed 640x700 size whatever the prefab's own size.
          sheetRect.sizeDelta = new Vector2(640, 700);

          // Page 0 starts at the centre pivot and later pages sit to the right; the _SetPage call
          // after the loop re-centres on currentPage.
          sheet.cachedTransform.localPosition =
            this.pivotList[1].transform.localPosition + Vector3.right * page * this.screenWidth;
          this.pageList.Add(sheet.cachedTransform);

          // Stage range on this page, capped at forwardStage: page index 1 with forwardStage 45
          // covers stages 31 to 45.
          int firstStage = page * StageSelectScene.PageCount + 1;
          int lastStage = Mathf.Min((page + 1) * StageSelectScene.PageCount, forwardStage);
          int frameCount = 0;
          for (int stage = firstStage; stage <= lastStage; stage++) {
            Game.View.UI.StageFrameContainer frame = Framework.Core.SceneSingleton<Framework.Pools.ObjectPool>.Instance
              .CreateGameObject<Game.View.UI.StageFrameContainer>(this.framePrefab);
            frame.transform.SetParent(sheet.cachedTransform);
            frame.InitializeTransform();
            // Five columns, rows going down: frameCount 7 gives column 2 and row 1, so x = 5 + 250
            // = 255 and y = -15 - 105 = -120.
            frame.GetComponent<RectTransform>().anchoredPosition =
              new Vector2(
                5 + StageSelectScene.FrameWidth * (frameCount % 5),
                -15 - StageSelectScene.FrameHeight * (frameCount / 5));
            int score = Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.GetScore(stage);
            Client.Game.Controller.Infection.StageInfo.Result result = Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.GetResult(stage);
            frame.SetData(stage, score, result);
            // Only the very last unlocked stage on the last page is marked as the forward frame.
            if (stage == lastStage && page == this.maxPage - 1) {
              frame.SetForword();
            }
            frame.onClicked = this.OnClick;
            frameCount++;
          }
        }
        // Snaps every page into place for the last page and sets the arrow buttons.
        this._SetPage(this.currentPage);

        Framework.Core.GameSingleton<Framework.Scene.SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");

        // The label is fixed to stage 20, and the collection button is shown once forwardStage
        // reaches 20.
        string labelName = $"StageSelectSceneStage{20}";
        if (forwardStage >= 20) {
          collectionButton.SetActive(true);
          // 図鑑解放演出
          if (Framework.Core.SceneSingleton<Framework.Scripts.ScriptEngine>.Instance.GetClearFlagCount(labelName) == 0
            && Framework.Core.SceneSingleton<Framework.Scripts.ScriptEngine>.Instance.IsExistLabel(labelName) )
          {
            // The unlock script plays only if its label exists and has a clear count of 0; the
            // banner is removed and the back-key handler reset before it starts.
            SingletonMono<GameAdManager>.Instance.RemoveBanner();
            Framework.Core.SceneSingleton<Framework.Native.AndroidBackKey>.Instance.Reset();

            Framework.Core.SceneSingleton<Framework.Scripts.ScriptEngine>.Instance.Play(labelName, () => {
            });
          }
        } else {
          collectionButton.SetActive(false);
        }
      });
    }

    /// <summary>
    /// Returns true only when forwardStage is in UpdateStageList, has a Clear result, and its
    /// OpenInfoDialog flag (key name plus stage number) is still 0; only then does it save
    /// forwardStage+1 and show the new-stage dialog.
    /// </summary>
    private bool _CheckOpenDialog(int forwardStage) {
      // An empty list means no stage ever triggers the unlock notice.
      if(Controller.Infection.StageInfo.UpdateStageList.Count == 0) {
        return false;
      }

      // まだステージ解放が必要ない
      if (!Controller.Infection.StageInfo.UpdateStageList.Contains(forwardStage)) {
        return false;
      }
      // クリアしてない
      if (Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.GetResult(forwardStage) != Client.Game.Controller.Infection.StageInfo.Result.Clear) {
        return false;
      }

      // すでに表示済み
      if (Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.OpenInfoDialog.ToString() + forwardStage.ToString(), 0) > 0) {
        return false;
      }

      forwardStage++;
      Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.SetForwordStage(forwardStage);
      Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance
        .ShowOkDialog(string.Empty,
          Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_OPEN_NEW_STAGE",
            forwardStage),
          () => { });
      // Flags are written under the key name plus the loop index i, for each list position from
      // the new stage's index to the end.
      int index = Controller.Infection.StageInfo.UpdateStageList.IndexOf(forwardStage);
      for(int i = index; i < Controller.Infection.StageInfo.UpdateStageList.Count; i++) {
        Framework.Core.PlayerPrefsEx.SetInt(GameConfig.SaveKey.OpenInfoDialog.ToString() + i.ToString(), 1, true);
      }
      return true;
    }

    // ゲーム開始
    public void _StartStage(int stage) {
      // Stores the chosen stage before loading, and counts MovieInterval down by one per start
      // without going below 0.
      Framework.Core.Singleton<Client.Game.Controller.Infection.StageInfo>.Instance.SetCurrentStage(stage);

      int interval = Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.MovieInterval.ToString(), 0);
      if(interval > 0) {
        Framework.Core.PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(), interval - 1, true);
      }

      Framework.Core.GameSingleton<Framework.Scene.SceneManager>.Instance
        .Load("ZombieScene", 0.25f, "ColorFadeTransition");
    }

    /// <summary>
    /// Taps are ignored while a generic dialog or the menu is open; otherwise the start dialog's
    /// result picks one of three paths.
    /// </summary>
    private void OnClick(int stage) {
      if (Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.IsActive()) {
        return;
      }

      if (this.stageSelectMenuContainer.IsActive()) {
        return;
      }
      // The current fast item count is passed so the dialog can show it.
      this.stageStartDialog.Show(stage, Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0),
        (View.Dialog.StageStartDialog.Result result) => {
        if (result == View.Dialog.StageStartDialog.Result.Normal) {
          this._StartStage(stage);
        } else if (result == View.Dialog.StageStartDialog.Result.ItemFast) {
          Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.ShowYesNoDialog(string.Empty,
            Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("MAIN_DIALOG_ITEM_FAST_START"),
            (int selected) => {
              if (selected == (int)Framework.UI.Dialog.DialogManager.YesNoResult.Yes) {
                // The count is floored at 0, so starting with no items left still saves 0 rather
                // than -1.
                int restCount =
                  UnityEngine.Mathf.Max(0, Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0) - 1);
                Framework.Core.PlayerPrefsEx.SetInt(GameConfig.SaveKey.FastItemCount.ToString(), restCount, true);
                // FastEnable is saved with its own key name as the value and is written before
                // _StartStage loads the next scene.
                Framework.Core.PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(), GameConfig.SaveKey.FastEnable.ToString(), true);
                this._StartStage(stage);
              }
            });
        } else if (result == View.Dialog.StageStartDialog.Result.MovieFast) {
          Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.ShowYesNoDialog(string.Empty,
            Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_MOVIE_ITEM_START"),
            (int selected) => {
              if (selected == (int)Framework.UI.Dialog.DialogManager.YesNoResult.Yes) {
                // The stage starts only from the video success callback, which also sets
                // MovieInterval to 3; on failure an error dialog is shown and the screen stays
                // here.
                SingletonMono<GameAdManager>.Instance
                  .ShowVideo(
                    () => {
                      Framework.Core.PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(), GameConfig.SaveKey.FastEnable.ToString(), true);
                      Framework.Core.PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(), 3, true);
                      this._StartStage(stage);
                    },
                    () => {
                      Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.ShowOkDialog(string.Empty,
                      Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("DIALOG_MOVIE_ERROR"), () => { });
                    }
                  );
              }
            });
        }
      });
    }

    public override void OnUpdate() {
      // The animation runs only while targetPage differs from currentPage; _MovePage ends it by
      // snapping.
      if(this.targetPage != this.currentPage) {
        this._MovePage(this.targetPage);
      }
    }

    /// <summary>
    /// Places page i at (i - page) page widths right of the centre pivot, so page sits centred; for
    /// page 1, page 0 sits one width to the left. The arrows appear only where a neighbouring page
    /// exists.
    /// </summary>
    private void _SetPage(int page) {
      for(int i = 0; i < this.maxPage; i++) {
        this.pageList[i].localPosition =
          this.pivotList[1].transform.localPosition + Vector3.right * (i - page) * this.screenWidth;
      }
      this.targetPage = page;
      this.currentPage = page;

      this.leftButton.SetActive(page > 0);
      this.rightButton.SetActive(page < this.maxPage - 1);
    }

    /// <summary>
    /// Each frame moves every page by 10*deltaTime of its remaining distance, about a sixth at 60
    /// fps, so the motion eases out. Once a page is within one unit, _SetPage snaps all pages to
    /// the target.
    /// </summary>
    private void _MovePage(int page) {
      for(int i = 0; i < this.maxPage; i++) {
        Vector3 arriveP = this.pivotList[1].transform.localPosition + Vector3.right * (i - page) * this.screenWidth;
        Vector3 diff = arriveP - this.pageList[i].localPosition;
        this.pageList[i].localPosition += diff * Time.deltaTime * 10;

        if (diff.magnitude <= 1) {
          this._SetPage(this.targetPage);
          this.currentPage = this.targetPage;
        }
      }
    }

    /// <summary>
    /// True while any of the five overlays is open; every handler in Button Event ignores input
    /// then.
    /// </summary>
    private bool _IsActive() {
      if (Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.IsActive()) {
        return true;
      }

      if (this.stageStartDialog.IsActive()) {
        return true;
      }

      if (this.purchaseDialog.IsActive()) {
        return true;
      }

      if (this.stageSelectMenuContainer.IsActive()) {
        return true;
      }

      if (this.collectionDialog.IsActive()) {
        return true;
      }

      return false;
    }

    private void OnBuySuccess(string key) {
      // The first non-consumable item is treated as ad removal: the flag is saved, ads are turned
      // off and the banner is removed at once.
      if (key == Controller.PurchaserController.NonConsumableItemList[0]) {
        Framework.Core.PlayerPrefsEx.SetString(GameConfig.SaveKey.RemoveAd.ToString(), GameConfig.SaveKey.RemoveAd.ToString(), true);
        SingletonMono<GameAdManager>.Instance.SetAdRemove(true);
        SingletonMono<GameAdManager>.Instance.RemoveBanner();

        Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance
        .ShowOkDialog(string.Empty,
          Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("PURCHASE_DIALOG_SUCCESS_REMOVE_AD"),
          () => { });
        return;
      }else if (key == "com.obvotix.infection.restore.success") {
        return;
      } else if (key == "com.obvotix.infection.restore.failed") {
        Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance
        .ShowOkDialog(string.Empty,
          Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("DIALOG_PURCHASE_RESTORE_FAILED"),
          () => { });
        return;
      }

      // Any other key is looked up as an item; only items with a positive count add to the saved
      // fast item total.
      Client.Game.Controller.PurchaserController.ItemData itemData =
        Framework.Core.SceneSingleton<Controller.PurchaserController>.Instance.GetItemData(key);
      if (itemData.count > 0) {
        Framework.Core.PlayerPrefsEx.AddInt(GameConfig.SaveKey.FastItemCount.ToString(), itemData.count, true);

        Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance
        .ShowOkDialog(string.Empty,
          Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("PURCHASE_DIALOG_SUCCESS_ITEM", itemData.count),
          () => {
            // The labels are refreshed when the dialog closes, so the new item total appears.
            string userId = Framework.Core.GameSingleton<Framework.Server.UserIdManager>.Instance.userId;
            if (string.IsNullOrEmpty(userId)) {
              userId = "none";
            }
            this.infomationText.text = Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance
              .GetText("STAGE_SELECT_MENU_USERID", userId, Framework.Core.GameSingleton<Framework.Native.NativeManager>.Instance.GetVersion());

            this.fastItemCountText.text = $"x{Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0)}";
          });
      }
    }

    #region Button Event

    public void OnClickBuy() {
      if (this._IsActive()) {
        return;
      }
      // PurchaserController owns the item dialog, and its results come back through OnBuySuccess.
      Framework.Core.SceneSingleton<Client.Game.Controller.PurchaserController>.Instance.ShowItemDialog(() => {
      });
    }

    public void OnClickMovie() {
      if (this._IsActive()) {
        return;
      }

      Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.ShowYesNoDialog(string.Empty,
            Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_MOVIE_ITEM"),
            (int result) => {

        if (result == (int)Framework.UI.Dialog.DialogManager.YesNoResult.Yes) {
          SingletonMono<GameAdManager>.Instance
            .ShowVideo(
              () => {
                // Each watched video adds exactly one fast item, and the label is updated at once.
                Framework.Core.PlayerPrefsEx.SetInt(GameConfig.SaveKey.FastItemCount.ToString(), Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0) + 1, true);
                this.fastItemCountText.text = $"x{Framework.Core.PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0)}";

                Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.ShowOkDialog(string.Empty,
                  Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_GETTED_ITEM"),
                  () => { });
              },
              () => {
                Framework.Core.SceneSingleton<Framework.UI.Dialog.DialogManager>.Instance.ShowOkDialog(string.Empty,
                Framework.Core.GameSingleton<Framework.Localization.LocalizeManager>.Instance.GetText("DIALOG_MOVIE_ERROR"),
                () => { });
              }
            );
        }
      });
    }

    public void OnClickCollection() {
      if (this._IsActive()) {
        return;
      }
      this.collectionDialog.Show(() => {

      });
    }

    /// <summary>
    /// Only targetPage changes here and is clamped to 0; OnUpdate then animates the pages.
    /// </summary>
    public void OnClickLeft() {
      if (this._IsActive()) {
        return;
      }
      this.targetPage--;
      if(this.targetPage <= 0) {
        this.targetPage = 0;
      }
    }

    public void OnClickRight() {
      if (this._IsActive()) {
        return;
      }
      // Clamped to maxPage-1, so pressing on the last page does nothing.
      this.targetPage++;
      if (this.targetPage >= this.maxPage) {
        this.targetPage = this.maxPage - 1;
      }
    }

    /// <summary>
    /// The back key also reaches this when no layer is open.
    /// </summary>
    public void OnClickMenu() {
      if (this._IsActive()) {
        return;
      }
      this.stageSelectMenuContainer.SetActive(true);
    }
    #endregion
  }
}
