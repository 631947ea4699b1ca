/*
 * Plays ZombieScene stages with no screen. Play or Load sets the stage, then the helpers tap
 * through tutorial text or drag to steer the leader toward people, rooms or exits. Directions come
 * from HumanActorManager positions, and routes come from the leader's routeController. Tests poll
 * the stage's state name ("Idle", "Result", "Ending") in loops with fixed limits, then check
 * StageInfo results, actor tiles and saved files. Random.InitState(1) fixes the crowd wherever a
 * test depends on where people stand.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Behaviours;
using Client.Framework.Core;
using Client.Game;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Route;
using Client.Game.Scene.Zombie;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StageTests : SceneTest
	{
		/// <summary>
		/// Looked up on every use, so it finds the current ZombieScene even after a new stage
		/// loads, such as stage 2.
		/// </summary>
		static ZombieScene Stage => Object.FindObjectOfType<ZombieScene>();

		static string StageState => Stage.fsmController.CurrentState.stateName;

		/// <summary>Taps the screen, as the tutorial's texts wait for.</summary>
		static void TapScreen()
		{
			// A tap in the screen's middle, held for 2 frames, then 30 frames so the text can move
			// on.
			HostInput.Touch(320, 568);
			Engine.Frames(2);
			HostInput.Release();
			Engine.Frames(30);
		}

		/// <summary>Slides the finger from the screen's middle toward a map point, as a player leads the zombie.</summary>
		static void Lead(Vector3 toward)
		{
			// d is the unit direction in map coordinates from the leader to the target.
			var d = (toward - SceneSingleton<HumanActorManager>.Instance.inputActor.currentDataPosition).normalized;
			// The drag end is (320 + (x - y) * 60, 568 - (x + y) * 30): with d = (1, 0) it ends at
			// (380, 538), and with d = (0, 1) at (260, 538).
			HostInput.Drag(320, 568, 320 + (d.x - d.y) * 60, 568 - (d.x + d.y) * 30);
			while (HostInput.Pending) Engine.Frame();
			// Waits for the drag to be delivered, then holds it 0.3 seconds so the leader walks
			// before the finger lifts.
			Engine.Seconds(0.3f);
			HostInput.Release();
			Engine.Frames(2);
		}

		static void LeadToNearestPerson()
		{
			var manager = SceneSingleton<HumanActorManager>.Instance;
			var leader = manager.inputActor;
			// Only white, non-invincible actors can be targets; the nearest is picked by squared
			// distance, which orders the same as the true distance.
			var person = manager.actorList.Where(a => a.color == HumanActor.Color.White && !a.invincible)
				.OrderBy(a => (a.currentDataPosition - leader.currentDataPosition).sqrMagnitude).FirstOrDefault();
			if (person == null)
			{
				// When nobody is left, time still runs, so the caller's loop can reach the end of
				// the stage.
				Engine.Seconds(0.3f);
				return;
			}
			Lead(person.currentDataPosition);
		}

		/// <summary>The next tile on the shortest way from the player's tile to an exit.</summary>
		static Tile NextTileToAnExit()
		{
			var leader = SceneSingleton<HumanActorManager>.Instance.inputActor;
			List<Tile> best = null;
			foreach (var tile in leader.routeController.tiles)
			{
				var route = new List<Tile>();
				// Tries each passable exit tile, lets SerchRoute fill the route and keeps the
				// shortest.
				if (tile != null && tile.isMove && Utility.IsBit(tile.flag, (int)Tile.FLAG.EXIT)
					&& leader.routeController.SerchRoute(leader.currentTile, tile, ref route) && (best == null || route.Count < best.Count))
				{
					best = route;
				}
			}
			// Index 1 is the next step; a one-tile route gives that tile. If no exit can be
			// reached, best stays null and this throws.
			return best[best.Count > 1 ? 1 : 0];
		}

		[Fact]
		public void TheFirstStageIsPlayedFromTheTitleAndItsClearOpensTheNext()
		{
			Load("TitleScene");
			Object.FindObjectOfType<Client.Game.Scene.TitleScene>().OnPlayButtonClick();
			// The title takes up to 12 seconds to hand over to the first stage.
			Engine.Seconds(12f);
			Assert.Equal("ZombieScene", Engine.ActiveScene);
			Assert.Equal(1, Stage.currentStage);

			// Taps through the tutorial, at most 20 times, until the stage can be played.
			for (int i = 0; i < 20 && StageState != "Idle"; i++) TapScreen();
			Assert.Equal("Idle", StageState);
			// Leads toward people, at most 200 times, until the stage leaves Idle.
			for (int i = 0; i < 200 && StageState == "Idle"; i++) LeadToNearestPerson();
			Engine.Seconds(3f);
			Assert.Equal("Result", StageState);
			// clearFlag 1 marks a clear, and the black count must meet the stage's target.
			Assert.Equal(1, Stage.clearFlag);
			Assert.True(SceneSingleton<HumanActorManager>.Instance.GetBlackCount() >= Stage.clearBlackCount);
			Assert.Equal(StageInfo.Result.Clear, StageInfo.Instance.GetResult(1));

			Engine.Seconds(6f);
			// After 6 seconds on the result screen, Play loads stage 2.
			Stage.resultContainer.OnClickPlay();
			Engine.Seconds(2f);
			Assert.Equal("ZombieScene", Engine.ActiveScene);
			Assert.Equal(2, Stage.currentStage);
		}

		[Fact]
		public void InReplayModeThePlayersBitesAreRecordedAndAClipIsSavedAsAGif()
		{
			// Replay mode is on, and stage 1's story is marked read.
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.ReplayMode.ToString(), 1);
			PlayerPrefsEx.SetInt("ScriptEngineReadedLabel_GameSceneStage1", 1);
			StageInfo.Instance.SetForwordStage(1);
			StageInfo.Instance.SetCurrentStage(1);
			Load("ZombieScene");
			for (int i = 0; i < 60 && StageState != "Idle"; i++) Engine.Frames(10);
			for (int i = 0; i < 200 && StageState == "Idle"; i++) LeadToNearestPerson();
			Engine.Seconds(6f);
			var records = SceneSingleton<RecordManager>.Instance;
			// The bites made while leading must leave between 1 and 4 records.
			Assert.InRange(records.RecordCount(), 1, 4);

			Stage.resultContainer.OnClickRecord();
			Engine.Frames(10);
			Assert.True(GameObject.Find("thumbnail0").activeSelf);
			// The time label has the form "m:ss - m:ss".
			Assert.Matches(@"^\d:\d\d - \d:\d\d$", GameObject.Find("time0").GetComponent<Text>().text);
			// The thumbnail tap starts the GIF encoding of clip 0.
			Stage.resultContainer.recordFrame.OnClickThumbnail(0);
			// The clip is encoded away from the frames: wait for it, and for its preview, in real time.
			var until = System.DateTime.Now.AddSeconds(60);
			while (!GameObject.Find("preview0").GetComponent<UniGifImageCustom>().loaded && System.DateTime.Now < until) Engine.Frame();
			var gif = System.IO.File.ReadAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "RecordGif0.gif"));
			// The saved file must begin with the GIF89a signature.
			Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(gif, 0, 6));
			// The preview plays the clip's frames in the record frame.
			Engine.Seconds(2f);
			// No exception may be logged while the preview plays.
			Assert.DoesNotContain(Engine.TakeLog(), line => line.StartsWith("[Exception]"));
			Assert.NotNull(GameObject.Find("preview0").GetComponent<RawImage>().texture);
		}

		/// <summary>Starts the stage with its story already read, and runs it until the player can move.</summary>
		static void Play(int stage)
		{
			PlayerPrefsEx.SetInt("ScriptEngineReadedLabel_GameSceneStage" + stage, 1);
			StageInfo.Instance.SetForwordStage(stage);
			StageInfo.Instance.SetCurrentStage(stage);
			Load("ZombieScene");
			// Waits up to 600 frames for Idle but does not assert it; callers' later checks fail
			// if it never comes.
			for (int i = 0; i < 60 && StageState != "Idle"; i++) Engine.Frames(10);
		}

		/// <summary>Leads the player one tile along the shortest way to the tile.</summary>
		static void LeadAlongTheRouteTo(Tile goal)
		{
			var leader = SceneSingleton<HumanActorManager>.Instance.inputActor;
			var route = new List<Tile>();
			// SerchRoute's result is not checked; a route of one tile or fewer makes the lead aim
			// straight at the goal.
			leader.routeController.SerchRoute(leader.currentTile, goal, ref route);
			Lead(route.Count > 1 ? route[1].position : goal.position);
		}

		[Fact]
		public void TheBittenFollowTheLeaderIntoTheNextRoom()
		{
			// Stage 18: off one corridor, an empty room and two rooms of people; the leader bites in the
			// smaller and goes on to the empty one. A fixed seed plays the same crowd each run.
			Random.InitState(1);
			Play(18);
			var manager = SceneSingleton<HumanActorManager>.Instance;
			var leader = manager.inputActor;
			var rooms = leader.routeController.rooms;
			// Picks the room with the fewest people among those that have any.
			var people = rooms.OrderBy(r => r.tiles.Sum(t => t.charaWhiteList.Count)).First(r => r.tiles.Any(t => t.charaWhiteList.Count > 0));
			// Stops once there are two zombies, the leader and one bitten.
			for (int i = 0; i < 100 && manager.blackActorList.Count < 2; i++)
			{
				LeadAlongTheRouteTo(people.tiles.FirstOrDefault(t => t.charaWhiteList.Count > 0) ?? people.centerTile);
			}
			Engine.Seconds(1f);
			// The target is the first room without people other than the one just emptied.
			var next = rooms.First(r => r.tiles.All(t => t.charaWhiteList.Count == 0) && r != people);
			for (int i = 0; i < 100 && leader.currentTile != next.centerTile; i++) LeadAlongTheRouteTo(next.centerTile);
			var followers = manager.blackActorList.Where(a => a != leader).ToList();
			Assert.NotEmpty(followers);
			// Gives the followers up to 600 frames to reach the room, and the stage must still be
			// in play.
			for (int i = 0; i < 600 && !followers.All(a => next.tiles.Contains(a.currentTile)); i++) Engine.Frame();
			Assert.Equal("Idle", StageState);
			Assert.All(followers, a => Assert.Contains(a.currentTile, next.tiles));
		}

		[Fact]
		public void TheZombiesPlacedOnTheMapCountAndFollow()
		{
			// Stage 40 places four zombies beside the player's in the corridor, and an empty room off it.
			Random.InitState(1);
			Play(40);
			var manager = SceneSingleton<HumanActorManager>.Instance;
			var leader = manager.inputActor;
			var placed = manager.blackActorList.Where(a => a != leader).ToList();
			Assert.Equal(4, placed.Count);
			// The count of 5 includes the leader.
			Assert.Equal(5, manager.GetBlackCount());
			var empty = leader.routeController.rooms.First(r => r.tiles.All(t => t.charaWhiteList.Count == 0));
			for (int i = 0; i < 100 && leader.currentTile != empty.centerTile; i++) LeadAlongTheRouteTo(empty.centerTile);
			for (int i = 0; i < 600 && !placed.All(a => empty.tiles.Contains(a.currentTile)); i++) Engine.Frame();
			Assert.All(placed, a => Assert.Contains(a.currentTile, empty.tiles));
		}

		[Fact]
		public void AMapOfOneSharedTilesetFillsTheLayersThatMatchAndIsDeletedWhole()
		{
			var map = new Client.Framework.Tiled.TiledMap();
			map.tilesets.Add(new Client.Framework.Tiled.Tileset { name = "tiles" });
			// The bg layer has no view layer of its name, so it must be skipped.
			map.layers.Add(new Client.Framework.Tiled.Layer { name = "bg", width = 1, height = 1, data = { 1 } });
			// Of the chara layer's two cells, only the one with 2 must make a chip.
			map.layers.Add(new Client.Framework.Tiled.Layer { name = "chara", width = 2, height = 1, data = { 2, 0 } });
			var container = Engine.BuildSceneObject<Client.Game.View.Tiled.MapContainer>();
			var layers = new List<Client.Game.View.Tiled.Map2DLayer>();
			foreach (var name in new[] { "chara", "shadow" })
			{
				layers.Add(Engine.BuildSceneObject<Client.Game.View.Tiled.Map2DLayer>());
				layers[layers.Count - 1].name = name;
			}
			// Puts the two view layers into MapContainer's private list.
			Set(container, "mapLayerList", layers);
			container.CreateWorldFromTiledMap(map, Color.white);
			Assert.Single(layers[0].GetTileChipList());
			// DeleteWorld must remove the chips made for the matching layer.
			container.DeleteWorld();
			Assert.Empty(layers[0].GetTileChipList());
		}

		[Fact]
		public void AnActorOnAFallenTileMovesOverToTheNextTile()
		{
			Random.InitState(1);
			Play(18);
			var leader = SceneSingleton<HumanActorManager>.Instance.inputActor;
			var fallen = leader.currentTile;
			fallen.StartFall();
			// ResetPosition must move the leader off the fallen tile.
			leader.ResetPosition();
			Assert.NotSame(fallen, leader.currentTile);
			for (int i = 0; i < 2; i++)
			{
				// Twice, the leader must be missing from the fallen tile's list and present on its
				// current tile's, even after UpdatePosition.
				Assert.DoesNotContain(leader, fallen.charaBlackList);
				Assert.Contains(leader, leader.currentTile.charaBlackList);
				leader.UpdatePosition();
			}
		}

		[Fact]
		public void TheStageFailsWhenTimeRunsOutWithTooFewInfected()
		{
			// Stage 23 starts with one zombie and asks for three.
			StageInfo.Instance.SetForwordStage(23);
			StageInfo.Instance.SetCurrentStage(23);
			Load("ZombieScene");
			for (int i = 0; i < 60 && StageState != "Idle"; i++) Engine.Frames(10);
			// Half a second left, so 4 seconds pass the limit with too few zombies.
			Stage.restTime = 0.5f;
			Engine.Seconds(4f);
			Assert.Equal("Result", StageState);
			// clearFlag 2 marks the failure, and stage 23 must not be recorded as clear.
			Assert.Equal(2, Stage.clearFlag);
			Assert.NotEqual(StageInfo.Result.Clear, StageInfo.Instance.GetResult(23));
		}

		[Fact]
		public void TheLastStageEndsWhenThePlayerGetsOutAndTheEndingGoesBackToTheTitle()
		{
			StageInfo.Instance.SetForwordStage(StageInfo.MaxStage);
			StageInfo.Instance.SetCurrentStage(StageInfo.MaxStage);
			Load("ZombieScene");
			for (int i = 0; i < 40 && StageState != "Idle"; i++) TapScreen();
			Assert.True(Stage.lastStage);
			// Leads one step toward the nearest exit until the stage leaves Idle, which must lead
			// to Ending.
			for (int i = 0; i < 200 && StageState == "Idle"; i++) Lead(NextTileToAnExit().position);
			Assert.Equal("Ending", StageState);
			Assert.Equal(StageInfo.Result.Clear, StageInfo.Instance.GetResult(StageInfo.MaxStage));

			// Alternates 2 seconds with a tap, at most 40 times, until the ending leaves the stage
			// scene.
			for (int i = 0; i < 40 && Engine.ActiveScene == "ZombieScene"; i++)
			{
				Engine.Seconds(2f);
				TapScreen();
			}
			Assert.Equal("TitleScene", Engine.ActiveScene);
		}
	}
}
