/*
 * Tests the collision manager's overlap reports, the scene manager's fades and loads, the tap
 * effect's placement, and the saving of stage progress, coins and gems across a restart. Each test
 * starts from the engine state prepared by EngineTest, and Restart stands for the player quitting
 * and starting again.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Colliders;
using Client.Framework.Core;
using Client.Framework.Server;
using Client.Game.Controller.Infection;
using Headless;
using UnityEngine;
using Xunit;
using SceneManager = Client.Framework.Scene.SceneManager;

namespace Game.Tests
{
	public class CoreTests : EngineTest
	{

		[Fact]
		public void CollisionManagerReportsOverlapsOfAllowedAttributesOnly()
		{
			var manager = SceneSingleton<CollisionManager>.Instance;
			manager.Initialize(4, new Rect(0, 0, 128, 128));
			// Only pairs of attribute 1 against attribute 2 are checked.
			manager.SetAttribute(1, 2, true);
			var hits = new List<(string who, Vector3 push)>();
			ColliderCircle Add(string name, float x, float y, int attribute)
			{
				var c = new ColliderCircle(new Vector2(x, y), 1f) { attributeType = attribute };
				c.parent = name;
				c.onCollision = r => hits.Add((name + "<-" + r.parent, r.pushVector));
				manager.AddCollider(c);
				return c;
			}
			// White at x=10 and black at x=11.5 are 1.5 apart against radii summing to 2, an
			// overlap of 0.5, so white is pushed -0.5 along x. FarBlack touches nothing, and
			// otherWhite shares white's attribute, so it is not checked.
			Add("white", 10f, 10f, 1);
			Add("black", 11.5f, 10f, 2);
			Add("farBlack", 60f, 60f, 2);
			Add("otherWhite", 9f, 10f, 1);
			manager.OnUpdate();
			// Only white's callback is expected to run for this pair.
			var hit = Assert.Single(hits);
			Assert.Equal("white<-black", hit.who);
			Assert.Equal(-0.5f, hit.push.x, 3);
			Assert.Equal(0f, hit.push.y, 3);
		}

		/// <summary>Circles of attribute 1 in a 128-unit world (cells 4 units wide at the finest level); counts the hits.</summary>
		static int HitsAmong(params (float x, float y, float r)[] circles)
		{
			var manager = SceneSingleton<CollisionManager>.Instance;
			manager.Initialize(2, new Rect(0, 0, 128, 128));
			manager.SetAttribute(1, 1, true);
			int hits = 0;
			foreach (var (x, y, r) in circles)
				manager.AddCollider(new ColliderCircle(new Vector2(x, y), r) { attributeType = 1, onCollision = _ => hits++ });
			manager.OnUpdate();
			return hits;
		}

		/// <summary>
		/// The centres lie 2.4 apart against radii summing to 2.7, so the circles overlap, and
		/// exactly one hit is expected for the pair.
		/// </summary>
		[Fact]
		public void CollisionManagerFindsAnOverlapAcrossACellBorder()
		{
			// The first box spans the finest cells x=1 and x=2, whose codes (3 and 6) differ by 3 but in both low bit pairs.
			Assert.Equal(1, HitsAmong((8f, 6f, 1.5f), (5.6f, 6f, 1.2f)));
		}

		[Fact]
		public void CollisionManagerChecksACrowdOfMoreThan30720Pairs()
		{
			// The 250 circles almost coincide, so every pair overlaps: 250 × 249 / 2 = 31125
			// pairs, each counted once.
			var crowd = new (float, float, float)[250];
			for (int i = 0; i < crowd.Length; i++) crowd[i] = (10f + i * 0.001f, 10f, 1f);
			Assert.Equal(250 * 249 / 2, HitsAmong(crowd));
		}

		[Fact]
		public void SceneManagerFadesOutLoadsTheSceneAndFadesIn()
		{
			var manager = GameSingleton<SceneManager>.Instance;
			manager.Load("NextScene", 0.25f);
			var cover = manager.GetTransition("ColorFadeTransition");
			// After 5 frames the fade-out is still running and the old scene is still active.
			Engine.Frames(5);
			Assert.True(manager.IsFading());
			Assert.NotEqual("NextScene", Engine.ActiveScene);
			Engine.Seconds(0.3f);
			Assert.Equal("NextScene", Engine.ActiveScene);
			// The manager outlives the load, and the cover stays up until FadeIn is called.
			Assert.True(manager != null && cover.gameObject.activeSelf);
			manager.FadeIn(0.25f);
			Engine.Seconds(0.3f);
			Assert.False(manager.IsFading());
			Assert.False(cover.gameObject.activeSelf);
		}

		[Fact]
		public void ASecondLoadDuringTheFadeOutLoadsOnce()
		{
			var manager = GameSingleton<SceneManager>.Instance;
			manager.Load("NextScene", 0.25f);
			Engine.Frames(5);
			// A second Load during the fade-out must not start another load.
			manager.Load("NextScene", 0.25f);
			Engine.Frame();
			Assert.Equal("NextScene", Engine.ActiveScene);
			var placed = new GameObject("placed");
			Engine.Seconds(0.3f);
			// An object placed after the load still exists 0.3 seconds later, so no second load
			// has replaced the scene.
			Assert.True(placed != null);
		}

		[Fact]
		public void AFadeOutBeforeAnyLoadOnlyCoversTheScreen()
		{
			var manager = GameSingleton<SceneManager>.Instance;
			manager.FadeOut(0.25f);
			Engine.Seconds(0.3f);
			// A fade-out with no load logs no error and leaves the cover shown.
			Assert.DoesNotContain(Engine.TakeLog(), line => line.StartsWith("[Error]"));
			Assert.True(manager.GetTransition("ColorFadeTransition").gameObject.activeSelf);
		}

		[Fact]
		public void TapEffectOnAScreenSpaceCanvasShowsWhereTheScreenIsTapped()
		{
			// The manager as a scene would hold it: its serialized fields set before it wakes.
			var root = new GameObject("tapEffect");
			// The object stays inactive while its fields are set, so the manager wakes only after
			// they hold their values.
			root.SetActive(false);
			var effects = root.AddComponent<Client.Game.Controller.Effect.TapEffectManager>();
			var camera = new GameObject("uguiCamera").AddComponent<Camera>();
			camera.transform.position = new Vector3(0, 0, -10);
			Set(effects, "effectPrefabName", "Prefabs/TapEffect");
			Set(effects, "uguiCamera", camera);
			Set(effects, "canvasType", Client.Game.Controller.Effect.TapEffectManager.CanvasType.ScreenSpaceOverlay);
			root.SetActive(true);
			Engine.Frames(2);
			HostInput.Touch(100, 200);
			Engine.Frame();
			var shown = root.GetComponentInChildren<Client.Framework.Behaviours.AnimationObserver>().GetComponent<RectTransform>().position;
			// On a screen-space overlay canvas the effect sits at the tapped screen point itself.
			Assert.Equal(100f, shown.x, 2);
			Assert.Equal(200f, shown.y, 2);
		}

		[Fact]
		public void StageInfoKeepsProgressAcrossARestart()
		{
			var info = new StageInfo();
			// The first call returns false, yet after the restart stage 5 is still the farthest
			// one, and the later call with 4 does not lower it.
			Assert.True(info.SetForwordStage(5) == false);
			info.SetCurrentStage(3);
			// The current stage stays 3 after the restart, so setting it to 9 has no lasting
			// effect.
			info.SetCurrentStage(9);
			info.SetScore(3, 120);
			// The lower score 80 does not replace 120.
			info.SetScore(3, 80);
			info.SetResult(3, StageInfo.Result.Clear);
			Assert.False(info.SetForwordStage(4));
			Restart();
			info = new StageInfo();
			Assert.Equal(3, info.GetCurrentStage());
			Assert.Equal(5, info.GetForwordStage());
			Assert.Equal(120, info.GetScore(3));
			Assert.Equal(StageInfo.Result.Clear, info.GetResult(3));
			// Stage 5, the farthest, is Open; stage 6, beyond it, is Close.
			Assert.Equal(StageInfo.Result.Open, info.GetResult(5));
			Assert.Equal(StageInfo.Result.Close, info.GetResult(6));
		}

		[Fact]
		public void CoinsAndGemsAreAddedSpentAndKept()
		{
			var coins = GameSingleton<CoinManager>.Instance;
			coins.Add(50);
			// Before Initialize, Add is ignored.
			Assert.Equal(0, coins.Coins);
			coins.Initialize("bundle");
			coins.Add(50);
			coins.Add(-20);
			var gems = GameSingleton<GemManager>.Instance;
			gems.Initialize("bundle");
			gems.Add(3);
			gems.Add(10, freeGems: false);
			gems.Add(-5);
			// 3 free plus 10 paid minus 5 makes 8.
			Assert.Equal(8, gems.Gems);
			Restart();
			coins = GameSingleton<CoinManager>.Instance;
			coins.Initialize("bundle");
			Assert.Equal(30, coins.Coins);
			gems = GameSingleton<GemManager>.Instance;
			gems.Initialize("bundle");
			gems.Add(-1);
			Assert.Equal(7, gems.Gems);
			gems.Set(4, true);
			// The numbers fit spending taking free gems first: the free 3 go, then 2 paid, leaving
			// 8 paid; the later -1 leaves 7 paid, and Set(4, true) puts 4 free gems beside them,
			// making 11.
			Assert.Equal(11, gems.Gems);
		}

		[Fact]
		public void GemsAddedOrSetBeforeInitializeKeepTheSavedOnes()
		{
			var gems = GameSingleton<GemManager>.Instance;
			gems.Initialize("bundle");
			gems.Add(10, freeGems: false);
			Restart();
			gems = GameSingleton<GemManager>.Instance;
			gems.Add(5);
			// Unlike coins, gems added before Initialize are added to the saved 10: 15.
			Assert.Equal(15, gems.Gems);
			Restart();
			gems = GameSingleton<GemManager>.Instance;
			gems.Set(4, true);
			// After another restart, Set(4, true) gives the 10 paid plus 4: 14.
			Assert.Equal(14, gems.Gems);
		}

		[Fact]
		public void StageProgressCountsResultsPerStageInAReleaseBuild()
		{
			// "0" stands for a release build; the finally block clears the variable for the tests
			// that follow.
			Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "0");
			try
			{
				var progress = GameSingleton<StageProgressManager>.Instance;
				progress.Initialize("bundle");
				progress.AddResult(2, true, 30);
				progress.AddResult(2, false, 0);
				progress.AddResult(2, true, 25);
				progress.AddResult(4, false, 0);
				Restart();
				progress = GameSingleton<StageProgressManager>.Instance;
				// Stage 2 keeps 2 successes and 1 failure, and stage 4 keeps 1 failure; each stage
				// is counted apart from the others.
				Assert.Equal(2, progress.GetSuccessCount(2));
				Assert.Equal(1, progress.GetFailedCount(2));
				Assert.Equal(1, progress.GetFailedCount(4));
				Assert.Equal(0, progress.GetSuccessCount(4));
			}
			finally { Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null); }
		}
	}
}
