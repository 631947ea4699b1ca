using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Game.Controller;
using Client.Game.Controller.Actors;
using Client.Game.Controller.CameraPlugin;
using Client.Game.Controller.Dungeon;
using Client.Game.Controller.State;
using Client.Game.MathUtil;
using Client.Game.Model;
using Client.Game.View.Dungeon;
using Client.Game.View.Tiled;
using Headless;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The dungeon prototype driven as its scene would: the map from the route grid, the floor's enemies, the party, the camera.</summary>
	public class DungeonTests : EngineTest
	{
		static readonly List<int> Maze = new List<int>
		{
			0, 0, 0, 0, 0,
			0, 1, 1, 1, 0,
			0, 1, 1, 1, 0,
			0, 0, 0, 0, 0,
		};

		DungeonController dungeon;

		/// <summary>The scene: a map with a "Ground" and an "Object" layer, the enemy states (the first commit has none, so plain ones), the grid of the maze.</summary>
		public DungeonTests()
		{
			dungeon = Engine.BuildSceneObject<DungeonController>();
			var layers = new[] { "Ground", "Object" }.Select(name =>
			{
				var layer = Engine.BuildSceneObject<Map2DLayer>();
				layer.name = name;
				return layer;
			}).ToList();
			Set(dungeon.mapContainer, "mapLayerList", layers);
			foreach (var state in System.Enum.GetNames(typeof(EnemyActor.State)))
				SceneSingleton<FSMManager>.Instance.AddState(state, new BaseFSM());
			dungeon.Initialize();
			dungeon.routeController.CreateWorld(5, 4, 1, 0, 1, 4, 3, 5, 2, 6);
			dungeon.routeController.CreateFloor(Maze, 0, RouteController.RouteType.Right);
			dungeon.CreateData(5, 4, 1, 1);
		}

		EnemyActor PlaceEnemy(CharaActorModel model, int x, int y)
		{
			var enemy = ObjectPool.Instance.CreateGameObject<EnemyActor>(Resources.Load<GameObject>("Prefabs/Enemy"));
			enemy.Initialize(dungeon, model, dungeon.routeController.GetTile(x, y));
			dungeon.objectController.AddEnemy(enemy);
			return enemy;
		}

		CharaActor PlaceChara(int charaId, int x, int y, int progress)
		{
			var chara = Engine.BuildSceneObject<CharaActor>();
			chara.Initialize(dungeon.mapContainer.charaLayer);
			chara.model = GameSingleton<CharaActorManager>.Instance.CreateActorModel(charaId);
			chara.model.FullRecovery();
			chara.currentTile = dungeon.routeController.GetTile(x, y);
			chara.SetDataPosition(chara.currentTile.position);
			chara.progress = progress;
			dungeon.objectController.AddChara(chara);
			return chara;
		}

		[Fact]
		public void CharaActorManagerKeepsCharactersDecksAndTheChosenDeckAcrossARestart()
		{
			var manager = GameSingleton<CharaActorManager>.Instance;
			manager.Initialize();
			int a = manager.AddChara(1001), b = manager.AddChara(1002);
			manager.AddDeck(1, b);
			manager.AddDeck(1, a);
			manager.AddDeck(1, a);
			manager.AddDeck(1, 99);
			manager.AddBaseLevel(a, 2);
			manager.SelectDeck(1);
			manager.Save();

			Engine.Quit();
			Engine.Reset();
			manager = GameSingleton<CharaActorManager>.Instance;
			manager.Initialize();

			Assert.Equal(new[] { b, a }, manager.GetSelectedList().Select(model => model.GetUniqId()));
			var first = manager.GetCharaActor(a);
			first.FullRecovery();
			Assert.Equal(90, first.GetHp());
			Assert.Equal("enemy1001", first.charaModel.spriteName);
			Assert.Equal(3, manager.AddChara(1003));
			manager.RemoveChara(b);
			manager.SelectDeck(1);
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
		public void DungeonBuildsItsMapFromTheRouteGridAndPlacesTheFloorsEnemies()
		{
			dungeon.CreateTiledMap();
			Assert.Equal(6, dungeon.mapContainer.GetLayer("Ground").GetTileChipList().Count);
			Assert.Equal(14, dungeon.mapContainer.GetLayer("Object").GetTileChipList().Count);

			var stage = SceneSingleton<StageInfoManager>.Instance;
			stage.Initialize();
			var info = stage.GetCurrentInfomation();
			var enemies = info.enemyIds.Split(',').Select((id, i) =>
				PlaceEnemy(GameSingleton<CharaActorManager>.Instance.CreateActorModel(int.Parse(id), 0, info.level), 1 + i, 2)).ToList();
			Engine.Frame();

			Assert.Equal(new[] { 30, 50, 40 }, enemies.Select(enemy => enemy.model.GetHp()));
			Assert.All(enemies, enemy =>
			{
				Assert.Same(dungeon.mapContainer.charaLayer, enemy.cachedTransform.parent);
				Assert.Equal(QuarterView.Instance.DataToQuarterPosition(enemy.currentTile.position, 0), enemy.cachedTransform.localPosition);
				Assert.Equal("EnemyInit", enemy.state.key);
			});

			dungeon.Clear();
			Assert.Empty(dungeon.mapContainer.GetLayer("Ground").GetTileChipList());
			Assert.Empty(dungeon.objectController.enemyList);
		}

		[Fact]
		public void EnemyShakesRedAndWhiteWhileHitThenDies()
		{
			var enemy = PlaceEnemy(GameSingleton<CharaActorManager>.Instance.CreateActorModel(1001), 2, 1);
			var home = enemy.cachedTransform.localPosition;
			var sprite = enemy.charaView.GetComponent<SpriteRenderer>();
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
			Assert.Equal(new[] { Color.white, Color.red, Color.white, Color.white }, colors);
			Assert.Equal(home, enemy.cachedTransform.localPosition);

			Assert.False(enemy.DeadCheck());
			enemy.model.hp = 0;
			Assert.True(enemy.DeadCheck());
			Assert.Equal("EnemyDead", enemy.state.key);
		}

		[Fact]
		public void ObjectControllerRanksCharactersByProgressAndPoolsDestroyedEnemies()
		{
			var charas = new[] { PlaceChara(1001, 1, 1, 5), PlaceChara(1002, 2, 1, 9), PlaceChara(1003, 3, 1, 1) };
			var alive = PlaceEnemy(GameSingleton<CharaActorManager>.Instance.CreateActorModel(1001), 1, 2);
			var dead = PlaceEnemy(GameSingleton<CharaActorManager>.Instance.CreateActorModel(1002), 2, 2);
			dead.destroyed = true;

			dungeon.objectController.OnUpdate();
			Engine.Frame();

			Assert.Equal(new[] { 1, 0, 2 }, charas.Select(chara => chara.index));
			Assert.Equal(new[] { alive }, dungeon.objectController.enemyList);
			Assert.False(dead.cachedGameObject.activeSelf);
			Assert.Same(charas[1], dungeon.objectController.GetCharaByTile(dungeon.routeController.GetTile(2, 1)).Single());

			// The pool hands the finished enemy out again, placed afresh.
			Assert.Same(dead, PlaceEnemy(GameSingleton<CharaActorManager>.Instance.CreateActorModel(1003), 3, 2));
			Assert.False(dead.IsDestory());
		}

		[Fact]
		public void CameraFollowsThePartyWeightedTowardTheLeader()
		{
			var leader = PlaceChara(1001, 1, 1, 0);
			var second = PlaceChara(1002, 3, 2, 0);
			var cameraController = Engine.BuildSceneObject<CameraController>();
			var plugin = new CharactorCameraPlugin();
			plugin.SetCharaActorList(dungeon.objectController.charaList);
			cameraController.AddPlugin(plugin);
			cameraController.ChangePlugin(0);

			void Follow(Vector3 target)
			{
				for (int i = 0; i < 120; i++) { cameraController.OnUpdate(); Engine.Frame(); }
				var at = cameraController.GetCameraPosition();
				Assert.Equal(target.x, at.x, 3);
				Assert.Equal(target.y - 1.6f, at.y, 3);
				Assert.Equal(-10f, at.z);
			}

			var p1 = leader.cachedTransform.localPosition;
			var p2 = second.cachedTransform.localPosition;
			Follow((p1 * 2 + p2) / 3);
			leader.model.hp = 0;
			Follow(p2);
		}
	}
}
