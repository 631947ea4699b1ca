using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Framework.Tiled;
using Client.Game.Controller.Actors;
using Client.Game.Controller.CameraPlugin;
using Client.Game.Controller.Dungeon;

namespace Client.Game.Scene
{
	/// <summary>
	/// Dungeon: the floor is built from a stage map's route grid; the selected deck stands on the
	/// start tile (the map's first floor tile) and the floor's enemies on the floor tiles nearest to
	/// it. A tapped enemy takes the living party's attack.
	/// </summary>
	public class DungeonScene : SceneBase
	{
		private const int FirstDeckId = 1;

		[SerializeField]
		private DungeonController dungeonController;
		[SerializeField]
		private CameraController cameraController;
		[SerializeField]
		private GameObject charaPrefab;
		[SerializeField]
		private GameObject enemyPrefab;
		[SerializeField]
		private TextAsset floorMap;
		/// <summary>
		/// The first deck, made when no deck is selected yet.
		/// </summary>
		[SerializeField]
		private List<int> firstDeckCharaIds;

		public override void Initialize()
		{
			Debug.Log("DungeonScene.Initalize");
			dungeonController.Initialize();

			// 床: マップの"bg"レイヤーを ZombieScene と同じ番号で経路にする
			var map = TiledBase.Load<TiledMap>(floorMap);
			var bgLayer = map.GetLayer("bg");
			var bgSet = map.GetTileset("bg");
			var routeField = new List<int>();
			for (int y = 0; y < bgLayer.height; ++y)
			{
				for (int x = 0; x < bgLayer.width; ++x)
				{
					routeField.Add(bgLayer.GetSerialtileId(x, y) - bgSet.firstgid + 1);
				}
			}
			var routeController = dungeonController.routeController;
			routeController.CreateWorld(bgLayer.width, bgLayer.height, 1, 0, 1, 4, 3, 5, 2, 6);
			routeController.CreateFloor(routeField, 0, RouteController.RouteType.Right);
			var startTile = routeController.tiles.First(tile => tile.isMove);
			dungeonController.CreateData(bgLayer.width, bgLayer.height, (int)startTile.position.x, (int)startTile.position.y);
			dungeonController.CreateTiledMap();

			// 編成
			var charaManager = GameSingleton<CharaActorManager>.Instance;
			charaManager.Initialize();
			if (charaManager.GetSelectedList().Count == 0)
			{
				foreach (var charaId in firstDeckCharaIds)
				{
					charaManager.AddDeck(FirstDeckId, charaManager.AddChara(charaId));
				}
				charaManager.SelectDeck(FirstDeckId);
				charaManager.Save();
			}
			foreach (var model in charaManager.GetSelectedList())
			{
				// A deck keeps the ids of charas no longer owned.
				if (model == null)
				{
					continue;
				}
				var chara = ObjectPool.Instance.CreateGameObject<CharaActor>(charaPrefab);
				chara.Initialize(dungeonController.mapContainer.charaLayer);
				chara.model = model;
				chara.model.FullRecovery();
				chara.charaView.Initialize("Sprites/Enemys/" + model.charaModel.spriteName, 1);
				chara.charaView.SetSprite(model.charaModel.spriteName);
				chara.currentTile = startTile;
				chara.SetDataPosition(startTile.position);
				dungeonController.objectController.AddChara(chara);
			}
			Debug.Log(string.Format("Floor {0}x{1}: party {2} at ({3},{4})", bgLayer.width, bgLayer.height,
				string.Join(",", dungeonController.objectController.charaList.Select(chara => chara.model.charaId)), startTile.position.x, startTile.position.y));

			// 敵: 開始タイルに近い床から順に置く
			var stageInfoManager = SceneSingleton<StageInfoManager>.Instance;
			stageInfoManager.Initialize();
			var info = stageInfoManager.GetCurrentInfomation();
			var floorTiles = routeController.tiles.Where(tile => tile.isMove && tile != startTile)
				.OrderBy(tile => Mathf.Abs(tile.position.x - startTile.position.x) + Mathf.Abs(tile.position.y - startTile.position.y)).ToList();
			var enemyIds = info.enemyIds.Split(',');
			for (int i = 0; i < enemyIds.Length; i++)
			{
				var enemy = ObjectPool.Instance.CreateGameObject<EnemyActor>(enemyPrefab);
				enemy.Initialize(dungeonController, charaManager.CreateActorModel(int.Parse(enemyIds[i]), 0, info.level), floorTiles[i]);
				enemy.name = enemy.model.charaModel.spriteName;
				enemy.onTouched = OnTouchedEnemy;
				// タップを onTouched に渡す
				var entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerClick;
				entry.callback.AddListener(data => enemy.onTouched(enemy));
				enemy.GetComponent<EventTrigger>().triggers = new List<EventTrigger.Entry> { entry };
				dungeonController.objectController.AddEnemy(enemy);
			}

			// カメラはキャラを追う
			var cameraPlugin = new CharactorCameraPlugin();
			cameraPlugin.SetCharaActorList(dungeonController.objectController.charaList);
			cameraController.AddPlugin(cameraPlugin);
			cameraController.ChangePlugin(0);
		}

		public override void OnUpdate()
		{
			dungeonController.objectController.OnUpdate();
			cameraController.OnUpdate();
		}

		/// <summary>
		/// The living party's attack comes off the enemy's HP and it shakes; a dead enemy takes no
		/// more hits.
		/// </summary>
		private void OnTouchedEnemy(EnemyActor enemy)
		{
			if (enemy.model.GetHp() <= 0)
			{
				return;
			}
			enemy.model.hp -= dungeonController.objectController.charaList.Where(chara => chara.IsAlive()).Sum(chara => chara.model.paramModel.attack);
			Debug.Log(string.Format("{0} is hit: HP {1}", enemy.name, enemy.model.GetHp()));
			enemy.ChangeState(EnemyActor.State.EnemyDamage);
		}
	}
}
