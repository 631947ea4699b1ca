/*
 * Exercises the mailbox, login bonus, shop, gacha, equipment, collection, area-clear bonus and
 * script systems, each test starting from TitleScene loaded in the constructor. Dialogs are built
 * as scene objects, their unwired fields filled by reflection with bare components from Make, and
 * their buttons tapped by GameObject name. Frames are advanced after each tap so confirm dialogs
 * appear and close. Persistence is checked by restarting and reading the same state back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Client;
using Client.Framework.Core;
using Client.Framework.Scripts;
using Client.Framework.Server;
using Client.Framework.UI.Dialog;
using Client.Game;
using Client.Game.Controller.Gachas;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Items;
using Client.Game.Controller.Timer;
using Client.Game.Dialog;
using Client.Game.Model.Master;
using Client.Game.View.Dialog;
using Client.Game.View.UI;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ItemTests : SceneTest
	{
		public ItemTests() { Load("TitleScene"); }

		/// <summary>
		/// Hides the parameterless Restart so every restart in these tests comes back to
		/// TitleScene.
		/// </summary>
		static new void Restart() => Restart("TitleScene");

		/// <summary>
		/// Objects are named after the type plus an index, such as Image0, which is enough for
		/// dialogs that only need component lists.
		/// </summary>
		static List<T> Make<T>(int count) where T : Component =>
			Enumerable.Range(0, count).Select(i => new GameObject(typeof(T).Name + i).AddComponent<T>()).ToList();

		static List<(int itemId, int count, string comment)> Mailbox() =>
			ItemInventory.Instance.GetItemInventryList().Select(m => (m.itemId, m.count, m.comment)).ToList();

		[Fact]
		public void MailboxReceiveGrantsEachKindAndMovesTheEntryToTheHistory()
		{
			var lives = SceneSingleton<LifeCountController>.Instance.currentLife;
			// Set 100 arrives as four mailbox entries sharing one comment.
			ItemInventory.Instance.Add(100);
			Assert.Equal(new[] { (1, 10, "アイテムセット"), (2, 1000, "アイテムセット"), (101, 3, "アイテムセット"), (300, 1, "アイテムセット") }, Mailbox());
			var dialog = Engine.BuildSceneObject<InventoryDialog>();
			dialog.Show(null);
			Assert.NotNull(GameObject.Find("InventoryButton3"));
			// Button 3 is the fourth entry, item 300; receiving it raises the life count by one.
			dialog.OnClickButtons(3, "ハート");
			// Two frames let the confirm dialog appear before yesButton is tapped; twenty let it
			// close.
			Engine.Frames(2);
			Tap("yesButton");
			Engine.Frames(20);
			Assert.Equal(lives + 1, SceneSingleton<LifeCountController>.Instance.currentLife);
			Assert.Equal(3, Mailbox().Count);
			Assert.Null(GameObject.Find("InventoryButton3"));
			Tap("okButton");
			Engine.Frames(20);
			// Receiving all of the rest grants 10 gems, 1000 coins and three of item 101, and
			// empties the mailbox.
			dialog.OnClickAllRecieve();
			Engine.Frames(2);
			Tap("yesButton");
			Engine.Frames(20);
			Assert.Empty(Mailbox());
			Assert.Equal(10, GameSingleton<GemManager>.Instance.Gems);
			Assert.Equal(1000, GameSingleton<CoinManager>.Instance.Coins);
			Assert.Equal(3, ItemPossession.Instance.GetItemCount(101));
			Restart();
			Assert.Empty(Mailbox());
			// The received history keeps this order across the restart, and no mailbox entry comes
			// back.
			Assert.Equal(new[] { 300, 101, 2, 1 }, ItemInventory.Instance.GetRecievedInventryList().Select(m => m.itemId));
			Assert.Equal(3, ItemPossession.Instance.GetItemCount(101));
			Assert.Equal(lives + 1, SceneSingleton<LifeCountController>.Instance.currentLife);
		}

		[Fact]
		public void LoginBonusGivesTheDaysRewardOnceADay()
		{
			var controller = Engine.BuildSceneObject<LoginBonusController>();
			// The dialog is a private field of the controller, read by reflection.
			var dialog = (LoginBonusDialog)typeof(LoginBonusController).GetField("dialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
			// Seven images are supplied because the dialog expects that list.
			Set(dialog, "loginBonusImageList", Make<Image>(7));
			var done = 0;
			LoginBonusController.Instance.Check(() => done++);
			Assert.Equal(new[] { (2, 300, "ログインボーナス1日目の報酬です") }, Mailbox());
			Assert.True(dialog.IsActive());
			dialog.OnClickClose();
			Engine.Frames(20);
			// The callback runs only after the dialog closes, not when Check is called.
			Assert.Equal(1, done);
			LoginBonusController.Instance.Check(() => done++);
			// A second check on the same day calls back at once and adds no mail.
			Assert.Equal(2, done);
			Assert.Single(Mailbox());
			// Moving the stored day back by one in yyyy/MM/dd form makes the next check grant the
			// day-two reward.
			PlayerPrefsEx.SetString("LastLoginBonusDay", DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd"));
			LoginBonusController.Instance.Check(() => done++);
			Assert.Equal((1, 3, "ログインボーナス2日目の報酬です"), Mailbox()[1]);
		}

		[Fact]
		public void ProductBuyGrantsByKindAndCountsTodaysPurchases()
		{
			var products = ProductController.Instance;
			products.Buy(3);
			products.Buy(10);
			products.Buy(10);
			products.Buy(11);
			Assert.Equal(1000, GameSingleton<CoinManager>.Instance.Coins);
			Assert.Equal(new[] { (300, 1, "ショップで購入したハートです"), (300, 1, "ショップで購入したハートです") }, Mailbox());
			Assert.Equal(3, ItemPossession.Instance.GetItemCount(101));
			// Counts are per product id; an id never bought counts 0, and both counts survive the
			// restart.
			Assert.Equal(2, products.GetTodayBuyCount(10));
			Assert.Equal(0, products.GetTodayBuyCount(12));
			Restart();
			Assert.Equal(2, ProductController.Instance.GetTodayBuyCount(10));
			Assert.Equal(1, ProductController.Instance.GetTodayBuyCount(3));
		}

		[Fact]
		public void TheShopShowsAProductsOwnCommentBeforeItsItemsComment()
		{
			Engine.BuildSceneObject<ShopDialog>().Show(null);
			Text Comment(string row) => GameObject.Find(row).GetComponentsInChildren<Text>().Single(t => t.name == "commentText");
			// Row 1 shows its product's own comment, while row 0 shows its item's comment.
			Assert.Equal("ショップで購入したハートです", Comment("ShopItemButton1").text);
			Assert.Equal("ショップで使えるコイン", Comment("ShopItemButton0").text);
		}

		[Fact]
		public void GachaListsOpenGachasAndDrawsByWeight()
		{
			var gacha = new GameObject("gacha").AddComponent<GachaController>();
			gacha.Initialize();
			// Open gachas are listed as id 2 then id 1.
			Assert.Equal(new[] { 2, 1 }, gacha.GetOpenGachaList().Select(g => g.id));
			var draws = gacha.Lot(1, 4000);
			Assert.Equal(4000, draws.Count);
			// Dividing the count by 40 turns it into a percentage of the 4000 draws; each range
			// brackets one item's expected share.
			var share = draws.GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count() / 40f);
			Assert.InRange(share[1001], 46, 54);
			Assert.InRange(share[2001], 36, 44);
			Assert.InRange(share[2002], 7, 11);
			Assert.InRange(share[1002], 0.2f, 2);
			Assert.Empty(gacha.Lot(1, 0));
		}

		[Fact]
		public void EquipmentLevelsUpAndMergesHatAndNeckEffects()
		{
			var equipment = GameSingleton<EquipmentController>.Instance;
			// A first acquisition returns false; acquiring 1002 again returns true and raises its
			// level to 2.
			Assert.False(equipment.Acquire(1002));
			Assert.True(equipment.Acquire(1002));
			Assert.False(equipment.Acquire(2002));
			Assert.False(equipment.Acquire(1001));
			Assert.Equal(new[] { 1001, 1002 }, equipment.GettedHatList(true));
			Assert.Equal(2, equipment.GetLevel(1002));
			equipment.Equipment(0, 1002, EquipmentModel.EquipmentType.Hat);
			equipment.Equipment(0, 2002, EquipmentModel.EquipmentType.Neck);
			equipment.GetCurrentEffectList(0);
			Assert.Equal("Attack Red +12\nLife All +1", equipment.GetCurrentEffectString(0));
		}

		[Fact]
		public void CollectionBuySpendsPointsMarksTheItemAndSelectsIt()
		{
			// Cube 1 is marked as already bought and 250 points are set before the dialog reads
			// them.
			PlayerPrefsEx.SetInt("BuiedCubeItem1", 1);
			PlayerPrefsEx.SetInt("CurrentPoint", 250);
			var dialog = Engine.BuildSceneObject<CollectionDialog>();
			dialog.Show(null);
			Engine.Frame();
			// The parent check picks the button under scrollCubeRoot when several buttons share an
			// id.
			CubicItemButton Cube(int id) => UnityEngine.Object.FindObjectsOfType<CubicItemButton>().Single(b => b.id == id && b.transform.parent.name == "scrollCubeRoot");
			// Cube 4 costs more than the 250 points, so the buy is refused with a message.
			Cube(4).OnButtonClicked();
			Engine.Frames(2);
			Assert.Equal("You do not have enough points.", GameObject.Find("messageText").GetComponent<Text>().text);
			Tap("okButton");
			Engine.Frames(20);
			Cube(2).OnButtonClicked();
			Engine.Frames(2);
			Tap("yesButton");
			Engine.Frames(120);
			// Buying cube 2 costs 100 points: 250 - 100 = 150, and it becomes the selected sheet.
			Assert.Equal(150, PlayerPrefsEx.GetInt("CurrentPoint"));
			Assert.Equal(1, PlayerPrefsEx.GetInt("BuiedCubeItem2"));
			Assert.Equal(2, PlayerPrefsEx.GetInt("CurrentCubeSheetIndex"));
			Assert.Equal("150", ((Text)typeof(CollectionDialog).GetField("totalPointText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).text);
		}

		[Fact]
		public void AreaClearBonusIsGivenOncePerLevelAfterTheAreaIsCleared()
		{
			var dialog = Engine.BuildSceneObject<AreaClearDialog>();
			Set(dialog, "prezentList", Make<Image>(3));
			Set(dialog, "getStampList", Make<Transform>(3).Select(t => t.gameObject).ToList());
			Set(dialog, "presentNameList", Make<Text>(3));
			var buttons = Make<Button>(3);
			buttons.ForEach(b => { b.gameObject.AddComponent<Image>(); b.gameObject.AddComponent<Text>(); });
			Set(dialog, "buttonList", buttons);
			// Before stage 20 is cleared, showing the dialog grants nothing.
			dialog.Show(0, 45, null);
			Assert.Empty(Mailbox());
			StageInfo.Instance.SetForwordStage(21);
			StageInfo.Instance.SetResult(20, StageInfo.Result.Clear);
			dialog.Show(0, 45, null);
			Engine.Seconds(1.5f);
			// Once the area is cleared, 45 stars grants the 40-star reward as items 2 and 1.
			Assert.Equal(new[] { 2, 1 }, Mailbox().Select(m => m.itemId));
			Assert.Equal("エリア1の星40個を獲得した報酬です", Mailbox()[1].comment);
			Assert.True(SceneSingleton<DialogManager>.Instance.IsActive());
			Restart();
			dialog = Engine.BuildSceneObject<AreaClearDialog>();
			Set(dialog, "prezentList", Make<Image>(3));
			Set(dialog, "getStampList", Make<Transform>(3).Select(t => t.gameObject).ToList());
			Set(dialog, "presentNameList", Make<Text>(3));
			Set(dialog, "buttonList", buttons = Make<Button>(3));
			buttons.ForEach(b => { b.gameObject.AddComponent<Image>(); b.gameObject.AddComponent<Text>(); });
			// After the restart, 60 stars adds only the next rewards; the 40-star items are not
			// granted again.
			dialog.Show(0, 60, null);
			Assert.Equal(new[] { 2, 1, 1001, 300 }, Mailbox().Select(m => m.itemId));
		}

		[Fact]
		public void ScriptVarLoadsDefaultsAndTheSavedValueWins()
		{
			var master = new ScriptVarMaster();
			// Each entry gives a key, type and default value; the saved "Mike" overrides the
			// default for name.
			master.Load("[{\"key\":\"stage\",\"type\":\"Int\",\"value\":\"1\"},{\"key\":\"name\",\"type\":\"String\",\"value\":\"Tama\"},{\"key\":\"speed\",\"type\":\"Float\",\"value\":\"1.5\"}]");
			PlayerPrefsEx.SetString("name", "Mike");
			var vars = SceneSingleton<ScriptVar>.Instance;
			vars.Load(master);
			// ReplaceString substitutes each $key$ with the variable's current value.
			Assert.Equal("Mike stage 1", vars.ReplaceString("$name$ stage $stage$"));
			Assert.Equal(1.5f, vars.GetFloat("speed"));
			vars.SetInt("stage", 4);
			Restart();
			vars = SceneSingleton<ScriptVar>.Instance;
			vars.Load(master);
			// The value set before the restart is saved and wins over the default of 1.
			Assert.Equal(4, vars.IntParse("$stage$"));
		}

		[Fact]
		public void ScriptVarExpandsAFloatVariable()
		{
			var master = new ScriptVarMaster();
			master.Load("[{\"key\":\"delay\",\"type\":\"Float\",\"value\":\"0.5\"}]");
			var vars = SceneSingleton<ScriptVar>.Instance;
			vars.Load(master);
			Assert.Equal(0.5f, vars.FloatParse("$delay$"));
		}

		[Fact]
		public void AScriptRowPlaysAnotherLabelWhoseEndEndsTheSequence()
		{
			var commands = new ScriptCommandMaster();
			commands.Load("[{\"command\":\"Label\",\"arg1\":\"A\"},{\"command\":\"PlayLabel\",\"arg1\":\"B\"},"
				+ "{\"command\":\"Label\",\"arg1\":\"B\"},{\"command\":\"ClearFlag\",\"arg1\":\"B\"},{\"command\":\"End\"}]");
			var engine = SceneSingleton<ScriptEngine>.Instance;
			engine.Initialize(Engine.BuildSceneObject<Client.Game.View.Scripts.ScriptEngineContainer>(), commands, new ScriptVarMaster());
			int ended = 0;
			// Label A plays label B; B's End ends the whole sequence, so the callback runs once
			// and B's clear flag is counted once.
			engine.Play("A", () => ended++);
			Assert.Equal(1, engine.GetClearFlagCount("B"));
			Assert.Equal(1, ended);
		}
	}
}
