/*
 * Builds and tears down the dungeon's tile map. Initialize runs once, creating the route and
 * object controllers and registering the five enemy states with the shared FSMManager. CreateData
 * must then store the map size before CreateTiledMap sizes the map container and draws two layers
 * from the route's tiles. Each route tile becomes one ground cell and one object cell, with ids
 * picked by AMath.LotsDictonary from fixed tables. Clear deletes the drawn world and replaces the
 * route controller, but keeps the same object controller and only clears it.
 */
using System.Collections.Generic;
using System.Numerics;
using Client.Framework.Core;

namespace Client.Game.Controller.Dungeon
{
    using UnityEngine;
    using Client.Framework.Tiled;
    using Client.Game.Model.Tiled;
    using Client.Game.View.Tiled;
    using Client.Game.Controller.Actors;
    using Client.Game.Controller.State;
    

	/// <summary>
	/// ダンジョン管理
	/// </summary>
	public class DungeonController : SystemBehaviour
    {
        /// <summary>
        /// タイルを表示するオブジェ
        /// </summary>
        [SerializeField]
        public MapContainer mapContainer;


		/// <summary>
		/// ステージ管理
		/// </summary>
		[HideInInspector]
		public RouteController routeController { get; private set; }


		/// <summary>
		/// オブジェクト管理
		/// </summary>
		[HideInInspector]
		public ObjectController objectController { get; private set; }


		// 初期化済みか
		private bool initialized = false;
		
		// マップのサイズ
        private int mapX;
        private int mapY;

        // 開始タイルの座標
        private int startX;
        private int startY;

		// タイルサイズの倍率
		private const int scale = 3;


		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize()
		{
			// The guard lets repeated calls skip re-creating the controllers and re-adding states
			// to the singleton FSMManager.
			if(initialized) return;

			routeController = new RouteController();
			objectController = new ObjectController();

			// 敵の状態遷移の追加
			FSMManager.Instance.AddState(EnemyActor.State.EnemyInit.ToString(), new EnemyInit());
			// Each state is keyed by its enum member's name.
			FSMManager.Instance.AddState(EnemyActor.State.EnemyIdle.ToString(), new EnemyIdle());
			FSMManager.Instance.AddState(EnemyActor.State.EnemyAttack.ToString(), new EnemyAttack());
			FSMManager.Instance.AddState(EnemyActor.State.EnemyDamage.ToString(), new EnemyDamage());
			FSMManager.Instance.AddState(EnemyActor.State.EnemyDead.ToString(), new EnemyDead());
			initialized = true;
		}
		
		
		/// <summary>
		/// クリア
		/// </summary>
		public void Clear()
		{
			routeController = null;

			mapContainer.DeleteWorld();

			// A fresh RouteController replaces the old one, so the previous map's tiles are gone
			// before the next CreateTiledMap.
			routeController = new RouteController();

			// This needs Initialize to have run first, since objectController is only created
			// there.
			objectController.Clear();
		}

		
		/// <summary>
		/// データ生成
		/// </summary>
		/// <param name="mapX">マップのサイズ</param>
		/// <param name="mapY">マップのサイズ</param>
		/// <param name="startX">タイルの開始座標</param>
		/// <param name="startY">タイルの開始座標</param>
		public void CreateData(int mapX, int mapY, int startX, int startY)
		{
			this.mapX = mapX;
			this.mapY = mapY;
			this.startX = startX;
			this.startY = startY;
		}

		/// <summary>
		/// タイルマップ生成
		/// </summary>
		public void CreateTiledMap()
        {
			// mapX and mapY stay 0 until CreateData runs, so CreateData has to be called before
			// this.
			mapContainer.Initialze(mapX, mapY, 64f, 32f);

			// 床を生成する
			_CreateFloor();
        }


		/// <summary>
		/// 床を生成する
		/// </summary>
		private void _CreateFloor()
		{
			// floor and stuff are parallel lists with one entry per cell in row-major order,
			// matching the route tile order.
			List<int> floor = new List<int>();
			List<int> stuff = new List<int>();

			// Keys must be tile ids in the Ground tileset below (1, 4, 5, 6). The keys of
			// objectLotDict must be ids in the Object tileset (1 to 3).
			Dictionary<int, int> groundLotDict = new Dictionary<int, int>
			{
				{1, 100}, // 通常
				{4, 10},
				{5, 10},
				{6, 10},
			};

			Dictionary<int, int> objectLotDict = new Dictionary<int, int>
			{
				{1, 100}, // 通常
				{2, 15}, // 草が生えてる
				{3, 10},
			};

			// ri walks routeController.tiles linearly, so that list must hold at least mapX times
			// mapY tiles in row order.
			int ri = 0;
			for (int y = 0; y < mapY; y++) {
				for (int x = 0; x < mapX; x++) {
					// Tile id 0 gets no ground but a picked object tile; any other id gets a
					// picked ground tile and no object.
					Client.Game.Controller.Route.Tile tile = routeController.tiles[ri++];

					// 地面作成
					if (tile.id == 0) {
						floor.Add(0);
						stuff.Add(AMath.LotsDictonary(objectLotDict));
					} else {
						floor.Add(AMath.LotsDictonary(groundLotDict));
						stuff.Add(0);
					}
				}
			}

			// TiledMapも同じように作っていくが、入れる変数が違うので、それぞれ分けて作る

			// 土台出力用
			Layer layer = new Layer();
			layer.name = "Ground";
			// Width and height come from routeController.WorldSize rather than mapX and mapY, so
			// both must agree with the cells built above.
			layer.width = (int)routeController.WorldSize().x;
			layer.height = (int)routeController.WorldSize().y;
			layer.data = floor;

			TilesetData tilesetData = new TilesetData();

			tilesetData.Initialize(
				new Dictionary<int, string>
				{
					{ 0, "" },
					{ 1, "ISO_Tile_Sand_01" },
					{ 2, "ISO_Tile_Snow_01" },
					{ 3, "ISO_Tile_Water_01" },
					{ 4, "ISO_Tile_Sand_01_ToStone_02" },
					{ 5, "ISO_Tile_Sand_02" },
					{ 6, "ISO_Tile_Sand_02_ToStone_02" },
				});

			// Ground goes in type index 0 and objects in 1, on the same sprite sheet, each with
			// its own tileset names.
			int typeIndex = 0;
			
			mapContainer.SetSpriteSheet(typeIndex, "Sprites/TiledMaps/mapSheet0");
			mapContainer.SetChipPixelSize(new Vector2(1f, 1f));
			mapContainer.CreateWorld(typeIndex, layer, tilesetData, 5.0f);



			// オブジェクト表示用
			Layer layer2 = new Layer();
			layer2.name = "Object";
			layer2.width = (int)routeController.WorldSize().x;
			layer2.height = (int)routeController.WorldSize().y;
			layer2.data = stuff;

			TilesetData tilesetData2 = new TilesetData();

			tilesetData2.Initialize(
				new Dictionary<int, string>
				{
					{ 0, "" },
					{ 1, "ISO_Tile_Dirt_01_Grass_01" },
					{ 2, "ISO_Tile_Dirt_01_GrassPatch_01" },
					{ 3, "ISO_Tile_Dirt_01_GrassPatch_02" },
				});

			int typeIndex2 = 1;

			mapContainer.SetSpriteSheet(typeIndex2, "Sprites/TiledMaps/mapSheet0");
			mapContainer.SetChipPixelSize(new Vector2(1f, 1f));
			mapContainer.CreateWorld(typeIndex2, layer2, tilesetData2, 0f);
		}
	}
}
