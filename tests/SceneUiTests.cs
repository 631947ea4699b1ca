/*
 * Drives the game's scenes through their UI with no screen. Each test loads a scene with
 * SceneTest.Load, then presses buttons either by calling their handlers or through HostInput and
 * Tap, runs frames, and checks the GameObjects it finds, the saved prefs and the active scene.
 * Back sends Escape, so a test can check that each press closes one layer at a time. Restarts and
 * second devices go through Engine.Quit, Engine.Reset and NewRun, and saved data lasts across them
 * unless the persistent-data path is changed.
 */
using System.Collections.Generic;
using Client;
using Client.Framework.Core;
using Client.Framework.Sounds;
using Client.Framework.UI.Dialog;
using Client.Game;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using DG.Tweening;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SceneUiTests : SceneTest
	{
		/// <summary>
		/// Presses Escape, then runs 20 frames so the key handler and any closing step finish
		/// before the caller checks what is still open.
		/// </summary>
		static void Back()
		{
			HostInput.Key(KeyCode.Escape);
			Engine.Frames(20);
		}

		[Fact]
		public void TheBackKeyClosesTheOpenDialogBeforeAnythingElse()
		{
			Load("StageSelectScene");
			var scene = Object.FindObjectOfType<Client.Game.Scene.StageSelectScene>();
			// OnClick is not public, so it is called through reflection; with 1 it opens the
			// dialog that is found below as stageStartDialog.
			typeof(Client.Game.Scene.StageSelectScene).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(scene, new object[] { 1 });
			Engine.Frames(20);
			// An OK dialog is put on top of the start dialog, so the first Back must close this
			// one and leave the start dialog open.
			SceneSingleton<DialogManager>.Instance.ShowOkDialog("", "Hello");
			Engine.Frames(20);
			var startDialog = GameObject.Find("stageStartDialog");
			Back();
			Assert.False(SceneSingleton<DialogManager>.Instance.IsActive(true));
			Assert.True(startDialog.activeSelf);
			Back();
			Assert.False(startDialog.activeSelf);
			// button2 still missing shows that the second Back closed only the start dialog; the
			// third Back, with no dialog left, is the one that makes button2 appear.
			Assert.Null(GameObject.Find("button2"));
			Back();
			Assert.NotNull(GameObject.Find("button2"));
		}

		[Fact]
		public void BuyingTheAdRemovalHidesTheBanner()
		{
			Load("StageSelectScene");
			// The first non-consumable product is given to HostStore.Pay before the shop opens,
			// and the dialog button below then buys that same product.
			var removeAd = Client.Game.Controller.PurchaserController.NonConsumableItemList[0];
			HostStore.Pay(removeAd);
			Object.FindObjectOfType<Client.Game.Scene.StageSelectScene>().OnClickBuy();
			Engine.Frames(5);
			// Empties the log, so the later Contains sees only lines written during the purchase.
			Engine.TakeLog();
			Object.FindObjectOfType<Client.Game.Dialog.PurchaseDialog>().OnClickButtons(removeAd);
			Engine.Frames(20);
			Assert.True(GameAdManager.Instance.IsAdRemoved());
			Assert.Contains("[GameAdManager]Remove Banner ad", Engine.TakeLog());
		}

		[Fact]
		public void InGameMenuButtonsDoWhatTheySay()
		{
			StageInfo.Instance.SetForwordStage(1);
			StageInfo.Instance.SetCurrentStage(1);
			// Stage 1 is set as both reached and current, and its story label is marked read, so
			// the scene goes to play without the script.
			PlayerPrefsEx.SetInt("ScriptEngineReadedLabel_GameSceneStage1", 1);
			Load("ZombieScene");
			MenuContainer menu = null;
			// MenuContainer appears only some frames after the load, so this polls for up to 600
			// frames; if it never appears, the call below throws and the test fails.
			for (int i = 0; i < 600 && menu == null; i++)
			{
				Engine.Frame();
				menu = Object.FindObjectOfType<MenuContainer>();
			}
			menu.OnMenuButton();
			// Buttons are named "button" plus their ButtonType number, so the label of each button
			// is found from its enum value.
			Text Label(MenuContainer.ButtonType type) => GameObject.Find("button" + (int)type).GetComponent<Text>();

			var sound = GameSingleton<SoundManager>.Instance;
			float bgm = sound.volume.BGM;
			menu.OnClick((int)MenuContainer.ButtonType.BGM);
			// The BGM button adds 0.25 and wraps to 0 past 1: 0.75 becomes 1.0, and 1.0 becomes 0.
			Assert.Equal(bgm + 0.25f > 1f ? 0f : bgm + 0.25f, sound.volume.BGM);
			Assert.StartsWith("BGM: ", Label(MenuContainer.ButtonType.BGM).text);

			int vibration = PlayerPrefsEx.GetInt(GameConfig.SaveKey.Vibration.ToString());
			menu.OnClick((int)MenuContainer.ButtonType.Vibration);
			// Vibration and input type are stored as 0 or 1, so 1 minus the old value is the
			// flipped one; a 0 before the click means the manager's flag and the label must now
			// show it on.
			Assert.Equal(1 - vibration, PlayerPrefsEx.GetInt(GameConfig.SaveKey.Vibration.ToString()));
			Assert.Equal(vibration == 0, SceneSingleton<HumanActorManager>.Instance.VibrationActive);
			Assert.Equal(vibration == 0 ? "Vibration: ON" : "Vibration: OFF", Label(MenuContainer.ButtonType.Vibration).text);

			int input = PlayerPrefsEx.GetInt(GameConfig.SaveKey.InputArrowType.ToString());
			menu.OnClick((int)MenuContainer.ButtonType.InputType);
			Assert.Equal(1 - input, PlayerPrefsEx.GetInt(GameConfig.SaveKey.InputArrowType.ToString()));

			menu.OnClick((int)MenuContainer.ButtonType.Retry);
			Engine.Frames(20);
			// Retry asks for confirmation; the answer is no, so the scene must stay ZombieScene
			// with its menu.
			Tap("noButton");
			Engine.Seconds(1f);
			Assert.Equal("ZombieScene", Engine.ActiveScene);
			Assert.NotNull(Object.FindObjectOfType<MenuContainer>());

			menu.OnClick((int)MenuContainer.ButtonType.StageSelect);
			Engine.Frames(20);
			// The stage-select button is confirmed with yes, so the scene must change to
			// StageSelectScene.
			Tap("yesButton");
			Engine.Seconds(1f);
			Assert.Equal("StageSelectScene", Engine.ActiveScene);

			Engine.Quit();
			Engine.Reset();
			// After Quit and Reset the volume is read again; the values must still be the toggled
			// ones, which proves the menu saved them and did not keep them only in memory.
			GameSingleton<SoundManager>.Instance.volume.Initialize();
			Assert.Equal(bgm + 0.25f > 1f ? 0f : bgm + 0.25f, GameSingleton<SoundManager>.Instance.volume.BGM);
			Assert.Equal(1 - vibration, PlayerPrefsEx.GetInt(GameConfig.SaveKey.Vibration.ToString()));
		}

		[Fact]
		public void TheBootSceneGoesOnToTheTitle()
		{
			Load("BootScene");
			// Load already gave the boot one second; this second one lets it hand over to
			// TitleScene.
			Engine.Seconds(1f);
			Assert.Equal("TitleScene", Engine.ActiveScene);
			Assert.Equal("Language : English", GameObject.Find("menuLanguage").GetComponent<Text>().text);
		}

		[Fact]
		public void TheTitleDebugMenuResetsTheProgress()
		{
			StageInfo.Instance.SetForwordStage(12);
			StageInfo.Instance.SetCurrentStage(12);
			Load("TitleScene");
			Object.FindObjectOfType<Client.Game.Scene.TitleScene>().OnClickMenu(0);
			// OnClickMenu(0) opens the title's debug menu, and the button tapped here must set
			// both stage values back to 1 and leave the title showing without the button.
			Tap("進捗Reset");
			Engine.Seconds(2f);
			Assert.Equal("TitleScene", Engine.ActiveScene);
			Assert.Equal(1, StageInfo.Instance.GetForwordStage());
			Assert.Equal(1, StageInfo.Instance.GetCurrentStage());
			Assert.Null(GameObject.Find("進捗Reset"));
		}

		[Fact]
		public void TweensGoOnWhereTheyStoppedWhenTheAppComesBack()
		{
			Load("TitleScene");
			var moved = new GameObject("moved").transform;
			// The tween runs for 2 seconds, so after 1 second x is partway toward 10.
			moved.DOMoveX(10f, 2f);
			Engine.Seconds(1f);
			float x = moved.position.x;
			Engine.SendToAll("OnApplicationPause", true);
			Engine.Seconds(1f);
			// A whole second of frames while paused must not move the tween at all.
			Assert.Equal(x, moved.position.x);
			Engine.SendToAll("OnApplicationPause", false);
			Engine.Frame();
			// One frame after the resume, the tween must pick up from x and not jump back or past
			// its end.
			Assert.InRange(moved.position.x, x, 10f);
		}

		[Fact]
		public void TheBackKeyClosesTheShop()
		{
			Load("StageSelectScene");
			Object.FindObjectOfType<Client.Game.Scene.StageSelectScene>().OnClickBuy();
			Engine.Frames(20);
			Assert.NotNull(GameObject.Find("PurchaseButton1"));
			Back();
			// One Back closes only the shop; the stage select's button2 must not appear from the
			// same press.
			Assert.Null(GameObject.Find("PurchaseButton1"));
			Assert.Null(GameObject.Find("button2"));
		}

		[Fact]
		public void TheMenuMovesTheUserToAnotherDevice()
		{
			Load("BootScene");
			Load("MenuDialog");
			Object.FindObjectOfType<Client.Game.View.Dialog.MenuDialog>().Show();
			string oldId = Client.Framework.Server.UserIdManager.Instance.userId;
			// MenuButton5 asks for a device-change password, which shows up in passwordText after
			// the request returns.
			Tap("MenuButton5");
			Engine.Seconds(1f);
			string password = GameObject.Find("passwordText").GetComponent<Text>().text;

			// The other device: a new run with saved data of its own.
			Engine.Quit();
			// Application.persistentDataPath is read before Reset, so the second device saves into
			// an "other" folder inside the first device's folder.
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", System.IO.Path.Combine(Application.persistentDataPath, "other"));
			Engine.Reset();
			NewRun();
			Load("BootScene");
			Load("MenuDialog");
			// A fresh boot on the new path makes a new user, so its id must differ from the one
			// being moved.
			Assert.NotEqual(oldId, Client.Framework.Server.UserIdManager.Instance.userId);
			Object.FindObjectOfType<Client.Game.View.Dialog.MenuDialog>().Show();
			Tap("MenuButton6");
			Tap("inputField");
			// Type returns true once the text is taken by the focused field that was just tapped.
			Assert.True(HostUI.Type(password));
			Tap("decideButton");
			Engine.Seconds(1f);
			Tap("okButton");
			Engine.Seconds(2f);
			Assert.Equal("TitleScene", Engine.ActiveScene);
			Load("MenuDialog");
			Object.FindObjectOfType<Client.Game.View.Dialog.MenuDialog>().Show();
			// The user id label must end with the moved id, so the switch has reached the UI.
			Assert.Equal("ユーザーID : " + oldId, GameObject.Find("userIdText").GetComponent<Text>().text);
			Restart("BootScene");
			// After a full restart the moved id is still the one in use, so the change was saved.
			Assert.Equal(oldId, Client.Framework.Server.UserIdManager.Instance.userId);
		}
	}
}
