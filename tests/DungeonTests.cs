/*
 * Plays the dungeon prototype through DungeonScene and checks the character manager's saved decks,
 * the floor build, enemy combat, ranking, pooling, route visibility, big-number formatting and the
 * camera. Most tests call LoadDungeon first, which fills the shared dungeon field from the loaded
 * scene. Time is advanced with engine frames or seconds so scene logic such as enemy attacks and
 * camera easing actually runs. Restarts are simulated by quitting and resetting the engine, then
 * reinitializing the singleton manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Game.Controller.Actors;
using Client.Game.Controller.CameraPlugin;
using Client.Game.Controller.Dungeon;
using Client.Game.MathUtil;
using Client.Game.View.Dungeon;
using Client.Game.Scene;
using Headless;
using UnityEngine;
using Xunit;
using Tile = Client.Game.Controller.Route.Tile;

namespace Game.Tests
{
	/// <summary>The dungeon prototype as DungeonScene starts it: stage 1's route grid, the first deck on the start tile, the floor's enemies nearest to it, the camera.</summary>
	public class DungeonTests : SceneTest
	{
		/// <summary>
		/// Set only by LoadDungeon; tests that never load the scene leave it null.
		/// </summary>
		DungeonController dungeon;

		void LoadDungeon()
		{
			Load("DungeonScene");
			dungeon = Object.FindObjectOfType<DungeonController>();
		}

		/// <summary>
		/// Single throws if no enemy or several share the name, so every lookup also asserts the
		/// name is unique.
		/// </summary>
		EnemyActor Enemy(string name) => dungeon.objectController.enemyList.Single(enemy => enemy.name == name);

		[Fact]
		public void CharaActorManagerKeepsCharactersDecksAndTheChosenDeckAcrossARestart()
		{
			var manager = GameSingleton<CharaActorManager>.Instance;
			manager.Initialize();
			// AddChara returns the new character's unique id, which deck and level calls take.
			int a = manager.AddChara(1001), b = manager.AddChara(1002);
			manager.AddDeck(1, b);
			manager.AddDeck(1, a);
			manager.AddDeck(1, a);
			// Deck 1 gets b, a, a duplicate a, and id 99; the expected selection after restart is
			// just b then a.
			manager.AddDeck(1, 99);
			manager.AddBaseLevel(a, 2);
			manager.SelectDeck(1);
			manager.Save();

			// Quit followed by Reset stands for a player restart, so the assertions below read
			// only what Save persisted.
			Engine.Quit();
			Engine.Reset();
			manager = GameSingleton<CharaActorManager>.Instance;
			manager.Initialize();

			Assert.Equal(new[] { b, a }, manager.GetSelectedList().Select(model => model.GetUniqId()));
			var first = manager.GetCharaActor(a);
			first.FullRecovery();
			Assert.Equal(90, first.GetHp());
			Assert.Equal("enemy1001", first.charaModel.spriteName);
			// A new character gets id 3 after the restart, so the id counter was saved past the
			// first two.
			Assert.Equal(3, manager.AddChara(1003));
			manager.RemoveChara(b);
			manager.SelectDeck(1);
			// Removing b leaves its deck slot as null instead of closing the gap.
			Assert.Equal(new[] { null, first }, manager.GetSelectedList());
		}

		[Fact]
		public void CharaListLevelUpTouchReachesTheSubscriber()
		{
			var manager = GameSingleton<CharaActorManager>.Instance;
			manager.Initialize();
			int id = manager.AddChara(1002);
			var list = Engine.BuildSceneObject<CharaScrollController>();
			list.Initialize(manager.GetAllList());
			list.onTouchedLevelUp = (uniqId, addLevel) =>
			{
				manager.AddBaseLevel(uniqId, addLevel);
				list.UpdateParam(uniqId, manager.GetCharaActor(uniqId));
			};

			// The entry's level-up button, as the scene wires it.
			list.GetComponentInChildren<CharaScrollContainer>().onTouchedLevelUp(id, 2);

			var model = manager.GetCharaActor(id);
			model.FullRecovery();
			Assert.Equal(2, model.baseLevel);
			Assert.Equal(150, model.GetHp());
		}

		[Fact]
		public void DungeonSceneBuildsTheFloorFromTheStageMapAndPlacesThePartyAndTheFloorsEnemies()
		{
			LoadDungeon();
			// Stage 1 has 61 floor tiles; the rest of its 32x32 grid is the Object layer's ground.
			Assert.Equal(61, dungeon.mapContainer.GetLayer("Ground").GetTileChipList().Count);
			Assert.Equal(1024 - 61, dungeon.mapContainer.GetLayer("Object").GetTileChipList().Count);

			// (7, 1) is the start tile, where every party member is placed.
			var start = dungeon.routeController.GetTile(7, 1);
			Assert.Equal(new[] { 1001, 1002, 1003 }, GameSingleton<CharaActorManager>.Instance.GetSelectedList().Select(model => model.charaId));
			Assert.All(dungeon.objectController.charaList, chara => Assert.Same(start, chara.currentTile));

			var enemies = dungeon.objectController.enemyList;
			Assert.Equal(new[] { "enemy1001", "enemy1002", "enemy1003" }, enemies.Select(enemy => enemy.name));
			Assert.Equal(new[] { 30, 50, 40 }, enemies.Select(enemy => enemy.model.GetHp()));
			Assert.Equal(new[] { new Vector3(8, 1, 0), new Vector3(9, 1, 0), new Vector3(8, 2, 0) }, enemies.Select(enemy => enemy.currentTile.position));
			Assert.All(enemies, enemy =>
			{
				Assert.Same(dungeon.mapContainer.charaLayer, enemy.cachedTransform.parent);
				// The view position is derived from the tile's data position through the
				// quarter-view projection at height 0.
				Assert.Equal(QuarterView.Instance.DataToQuarterPosition(enemy.currentTile.position, 0), enemy.cachedTransform.localPosition);
			});

			// Clear empties both the ground layer's chips and the enemy list.
			dungeon.Clear();
			Assert.Empty(dungeon.mapContainer.GetLayer("Ground").GetTileChipList());
			Assert.Empty(dungeon.objectController.enemyList);
		}

		[Fact]
		public void AnEnemyAttacksTheCharaInItsAreaAndDiesToTaps()
		{
			LoadDungeon();
			var party = dungeon.objectController.charaList;
			var leader = party[0];
			var enemy = Enemy("enemy1001");
			// The leader's tile lies in enemy1001's attack area, so damage is already dealt during
			// the frames the load runs.
			Assert.Contains(leader.currentTile, enemy.attackAreaList);
			// The enemies in reach attack the first living chara of the tile; the others are not targeted.
			Assert.True(leader.model.GetHp() < leader.model.paramModel.maxHp);
			Assert.All(party.Skip(1), chara => Assert.Equal(chara.model.paramModel.maxHp, chara.model.GetHp()));
			// Full recovery resets the party so the later HP checks start from maximum.
			party.ForEach(chara => chara.model.FullRecovery());

			// Each tap takes the party's attack (5 + 8 + 6) off its 30 HP and shakes it; the second kills it.
			var home = enemy.cachedTransform.localPosition;
			Tap("enemy1001");
			Assert.Equal(11, enemy.model.GetHp());
			Engine.Frame();
			Assert.NotEqual(home, enemy.cachedTransform.localPosition);
			Tap("enemy1001");
			// 11 - 19 = -8: HP is not clamped at zero.
			Assert.Equal(-8, enemy.model.GetHp());
			// One second lets the death handling run; the enemy then leaves the list and is
			// deactivated.
			Engine.Seconds(1f);
			Assert.DoesNotContain(enemy, dungeon.objectController.enemyList);
			Assert.False(enemy.cachedGameObject.activeSelf);

			// enemy1003 (reach 2) still strikes the leader, its attack (6) at a time; enemy1002 cannot reach.
			int hp = leader.model.GetHp();
			// Waits at most 120 frames for the leader's HP to change, then expects exactly one hit
			// of 6.
			for (int i = 0; i < 120 && leader.model.GetHp() == hp; i++) Engine.Frame();
			Assert.Equal(hp - 6, leader.model.GetHp());
		}

		[Fact]
		public void EnemyShakesRedAndWhiteWhileHitThenDies()
		{
			LoadDungeon();
			var enemy = Enemy("enemy1002");
			var home = enemy.cachedTransform.localPosition;
			var sprite = enemy.charaView.GetComponent<SpriteRenderer>();
			// Three shakes: DamageCheck returns true for each while damaged is re-armed, and a
			// second call in a row returns false.
			enemy.damageRambleCount = 3;

			var colors = new List<Color>();
			for (int i = 0; i < 4; i++)
			{
				Assert.Equal(i < 3, enemy.DamageCheck());
				Assert.False(enemy.DamageCheck());
				colors.Add(sprite.color);
				if (i < 2) Assert.NotEqual(home, enemy.cachedTransform.localPosition);
				enemy.damaged = false;
			}
			// The sprite alternates white and red while shaking, ends white, and the position
			// returns home once the count is spent.
			Assert.Equal(new[] { Color.white, Color.red, Color.white, Color.white }, colors);
			Assert.Equal(home, enemy.cachedTransform.localPosition);

			Assert.False(enemy.DeadCheck());
			enemy.model.hp = 0;
			// DeadCheck turns true only once HP reaches 0, and it moves the state machine to
			// EnemyDead.
			Assert.True(enemy.DeadCheck());
			Assert.Equal("EnemyDead", enemy.state.key);
		}

		[Fact]
		public void ObjectControllerRanksCharactersByProgressAndPoolsDestroyedEnemies()
		{
			LoadDungeon();
			var charas = dungeon.objectController.charaList.ToArray();
			charas[0].progress = 5;
			charas[1].progress = 9;
			charas[2].progress = 1;
			var dead = Enemy("enemy1002");
			dead.destroyed = true;

			Engine.Frame();

			// Progress 5, 9 and 1 rank as indices 1, 0 and 2: the highest progress gets index 0.
			Assert.Equal(new[] { 1, 0, 2 }, charas.Select(chara => chara.index));
			Assert.Equal(new[] { "enemy1001", "enemy1003" }, dungeon.objectController.enemyList.Select(enemy => enemy.name));
			// Marking destroyed is enough; after one frame the enemy is out of the list and its
			// object is inactive.
			Assert.False(dead.cachedGameObject.activeSelf);
			Assert.Equal(charas, dungeon.objectController.GetCharaByTile(dungeon.routeController.GetTile(7, 1)));

			// The pool hands the finished enemy out again, placed afresh.
			var prefab = (GameObject)typeof(DungeonScene).GetField("enemyPrefab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<DungeonScene>());
			var again = ObjectPool.Instance.CreateGameObject<EnemyActor>(prefab);
			// The pool returns the very instance that was retired, not a new one.
			Assert.Same(dead, again);
			again.Initialize(dungeon, GameSingleton<CharaActorManager>.Instance.CreateActorModel(1003), dungeon.routeController.GetTile(3, 5));
			// Initialize clears the destroyed state, so the reused enemy counts as alive again.
			Assert.False(again.IsDestory());
		}

		[Fact]
		public void ACorridorTileSeesEveryWalkableTileAroundIt()
		{
			LoadDungeon();
			var route = dungeon.routeController;
			// Corridor tiles are the walkable ones without the ROOM flag bit.
			var corridor = route.tiles.Where(t => t != null && t.isMove && !Utility.IsBit(t.flag, (int)Tile.FLAG.ROOM)).ToList();
			Assert.NotEmpty(corridor);
			foreach (var tile in corridor)
			{
				var around = new List<Tile>();
				for (int x = -1; x <= 1; x++)
					for (int y = -1; y <= 1; y++)
						if (x != 0 || y != 0) around.Add(route.GetTile((int)tile.position.x + x, (int)tile.position.y + y));
				// View range 1 of a corridor tile must equal its walkable eight neighbours;
				// Distinct and the y-then-x ordering make the comparison ignore repeats and order.
				Assert.Equal(around.Where(t => t != null && t.isMove).Select(t => t.position).OrderBy(p => p.y).ThenBy(p => p.x),
					tile.viewTileDict[1].Select(t => t.position).Distinct().OrderBy(p => p.y).ThenBy(p => p.x));
			}
		}

		[Fact]
		public void ARouteSearchPassesAWarpTileThatHasNoPartner()
		{
			// Three rows of floor with one warp tile (id 57), its id used once.
			var maze = Enumerable.Repeat(1, 15).ToList();
			maze[6] = 57;
			var route = new RouteController();
			route.CreateWorld(5, 3, 1, 0, 1, 4, 3, 5, 2, 6);
			route.CreateFloor(maze, 0, RouteController.RouteType.Right);
			var found = new List<Tile>();
			// The search must still find a route from (0, 1) to (4, 1) across the unpaired warp
			// tile.
			Assert.True(route.SerchRoute(route.GetTile(0, 1), route.GetTile(4, 1), ref found));
		}

		[Fact]
		public void BigValuesPastZDoubleTheLetter()
		{
			// Each letter stands for three more digits: 10^3 is a, so 10^78 is the 26th step, z,
			// and 10^81, the 27th, doubles to aa.
			Assert.Equal("1.2a", Calc.Int2String(1234));
			Assert.Equal("1z", Calc.Int2String(System.Numerics.BigInteger.Pow(10, 78)));
			Assert.Equal("1aa", Calc.Int2String(System.Numerics.BigInteger.Pow(10, 81)));
			Assert.Equal("1bb", Calc.Int2String(System.Numerics.BigInteger.Pow(10, 84)));
		}

		[Fact]
		public void CameraFollowsThePartyWeightedTowardTheLeader()
		{
			LoadDungeon();
			var camera = Object.FindObjectOfType<CameraController>();
			var charas = dungeon.objectController.charaList;
			// Two charas away from the enemies' reach, the third dead.
			void Move(CharaActor chara, int x, int y)
			{
				chara.currentTile = dungeon.routeController.GetTile(x, y);
				chara.SetDataPosition(chara.currentTile.position);
			}
			Move(charas[0], 3, 6);
			Move(charas[1], 11, 6);
			// A dead chara with 0 HP is left out of the camera's follow target.
			charas[2].model.hp = 0;

			void Follow(Vector3 target)
			{
				Engine.Seconds(2f);
				var at = camera.GetCameraPosition();
				Assert.Equal(target.x, at.x, 3);
				// After two seconds of easing, the camera sits 1.6 below the target in y, at a
				// fixed z of -10.
				Assert.Equal(target.y - 1.6f, at.y, 3);
				Assert.Equal(-10f, at.z);
			}

			var p1 = charas[0].cachedTransform.localPosition;
			var p2 = charas[1].cachedTransform.localPosition;
			// With two living charas the target weighs the leader 3 to 2; with the leader dead it
			// is the other chara alone.
			Follow((p1 * 3 + p2 * 2) / 5);
			charas[0].model.hp = 0;
			Follow(p2);
		}
	}
}
