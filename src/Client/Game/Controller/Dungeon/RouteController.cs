/*
 * Builds and queries a tile grid for a dungeon floor, and keeps a ring buffer of recent positions
 * that actors read back. CreateWorld must run first to store the tile ids and size the flat tile
 * array. CreateFloor then fills one depth layer from maze data, links neighbours, measures the
 * walkable area, and runs passes that mark rooms, in-room distances, tile flags, door stop points
 * with routes to room centres, sight lists and warp pairs. SerchRoute runs a breadth-first search
 * that writes a step count and arrival direction into each tile, then follows those marks back.
 * OnUpdate, called each frame, counts down stop timers and room timers and moves falling tiles.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using DG.Tweening;
using Client.Game.Controller.Route;
using Client.Game.MathUtil;
using Client.Game.Asset;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Objects;
using Client.Framework.Core;

namespace Client.Game.Controller.Dungeon
{
	public class RouteController
	{
		public enum CALC_TYPE
		{
			NONE	= 0,
			AREA	= 1,
			VALUE	= 2,
		}

		/// <summary>
		/// CreateFloor takes a RouteType, but its body does not read it.
		/// </summary>
		public enum RouteType
		{
			Right = 0,
			Left  = 1,
			Depth = 2,
		}

		/// <summary>
		/// Key under which _serchRoute stores each reached tile's packed value (step count in the
		/// upper bits, arrival direction in the low four bits), and under which SerchRoute reads it
		/// back.
		/// </summary>
		const string DEPTH_KEY = "route";

		/// <summary>
		/// Grid size as width, height and depth in x, y and z. It stays zero until CreateWorld
		/// runs, so before then every GetTile call fails its bounds check and returns null.
		/// </summary>
		Vector3 world = Vector3.zero;
		/// <summary>
		/// Bounding box of the walkable tiles in grid units, filled by CreateFloor. areaMaxSize is
		/// the larger of the two sides.
		/// </summary>
		public float areaMaxSize;
		public Vector3 areaSize;
		public Vector3 areaCenterPosition;
		/// <summary>
		/// Walkable width in quarter-view draw space plus 0.1, scaled by screen aspect over
		/// 1.61875, and the draw-space midpoint. Both are set by CreateFloor.
		/// </summary>
		public float areaDrawMaxSize;
		public Vector3 areaDrawCenterPosition;

		public const bool DebugRoute = false;
		/// <summary>
		/// Ring buffer capacity. AddRouteLog wraps its write index back to zero when it reaches
		/// this count.
		/// </summary>
		public const int routeLogNum = 128;
		/// <summary>
		/// GetRouteLog and GetRouteTileLog divide their index by this, so indices 0, 1 and 2 all
		/// read the newest entry, 3 to 5 read the one before it, and so on.
		/// </summary>
		public const int ActorCountNum = 3;
		[HideInInspector]
		public Vector3[] routeLogList = new Vector3[routeLogNum];
		[HideInInspector]
		public Tile[] routeTileLogList = new Tile[routeLogNum];
		/// <summary>
		/// Next slot to write. The newest entry sits one slot before it, wrapping at routeLogNum.
		/// </summary>
		private int currentRouteLogIndex;

		private int wallId;
		private int floorId;
		private int roomId;
		private int routeId;
		private int exitId;
		private int doorId;
		private int exitAroundId;
		private int countFloorMinId;
		/// <summary>
		/// CreateWorld fixes these at 9, 56 and 7 instead of taking them as arguments.
		/// </summary>
		private int countFloorMaxId;
		private int escapeZoneId;

		public Tile startTile;
		public Tile mostDepthTile;
		private Dictionary<string, Tile> mostDepthBlock = new Dictionary<string, Tile>();
		private Dictionary<int, int> routeNum = new Dictionary<int, int>();
		/// <summary>
		/// Search generation counter. Each _serchRoute call increments it and stamps the tiles it
		/// visits, so stamps left by earlier searches count as unvisited and nothing needs
		/// clearing.
		/// </summary>
		private int s_depthCount = 0;

		public Tile[] tiles { get; private set; }
		public List<Tile> routeTileList { get; private set; }
		public Dictionary<int, List<Tile>> routeTileDict { get; private set; }

		/// <summary>
		/// One entry per depth layer, allocated by CreateWorld.
		/// </summary>
		private Tile[] startTiles;

		public bool falling = false;
		public bool playerDead = false;

		/// <summary>
		/// Counted down in OnUpdate. While parfectRoomTime is positive, roomAttackTime is not
		/// counted down.
		/// </summary>
		public float parfectRoomTime = 0;
		public float parfectRoomCameraTime = 0;
		public int parfectRouteCount = 0;
		public float routeLogCounter = 0;
		public Room parfectRoom;
		public float roomAttackTime = 0;
		public Room attackRoom;

		public bool bloodEffect = true;
		public List<GameObject> effectBloodList = new List<GameObject>();

		/// <summary>
		/// Tiles whose time OnUpdate counts down. AddStopTile skips duplicates.
		/// </summary>
		private List<Tile> stopTileList = new List<Tile>();
		/// <summary>
		/// Filled in discovery order by _CreateRoomFlag with index 1, 2, 3 and so on, so
		/// rooms[index - 1] is the room with that index. _CreateSearchView relies on this.
		/// </summary>
		public List<Room> rooms = new List<Room>();

		/// <summary>
		/// Writes the position and the tile into the same slot, then advances. After slot 127 is
		/// written, the index wraps to 0, so the next write overwrites the oldest entry.
		/// </summary>
		public void AddRouteLog(Vector3 position, Tile tile)
		{
			routeLogList[currentRouteLogIndex] = position;
			routeTileLogList[currentRouteLogIndex] = tile;
			currentRouteLogIndex++;
			if(routeLogNum <= currentRouteLogIndex)
			{
				currentRouteLogIndex = 0;
			}
		}
		
		/// <summary>
		/// Counts back index / 3 steps from the newest entry and wraps negative slots once. With
		/// currentRouteLogIndex 1 and index 6, stepsBack is 2 and 1-1-2 = -2 becomes slot 126. One
		/// wrap only covers stepsBack up to 127, which means index up to 383.
		/// </summary>
		public Vector3 GetRouteLog(int index)
		{
			int stepsBack = index / ActorCountNum;
			int frameCheckNum = currentRouteLogIndex - 1 - stepsBack;
			if(frameCheckNum < 0)
			{
				frameCheckNum = routeLogNum + frameCheckNum;
			}
			return routeLogList[frameCheckNum];
		}
		
		/// <summary>
		/// Same arithmetic as GetRouteLog. It returns the matching tile because AddRouteLog writes
		/// both arrays at the same slot.
		/// </summary>
		public Tile GetRouteTileLog(int index)
		{
			int stepsBack = index / ActorCountNum;
			int frameCheckNum = currentRouteLogIndex - 1 - stepsBack;
			if(frameCheckNum < 0)
			{
				frameCheckNum = routeLogNum + frameCheckNum;
			}
			return routeTileLogList[frameCheckNum];
		}
		
		/// <summary>
		/// Re-adds the newest entry. The buffer advances without the head moving, so a reader
		/// looking a fixed number of steps back sees entries one step newer.
		/// </summary>
		public void WindUpRouteLog()
		{
			AddRouteLog(GetRouteLog(0), GetRouteTileLog(0));
		}

		/// <summary>
		/// Fills all 128 slots with the tile, so every look-back returns it. After each write,
		/// every actor in blackActorList gets UpdateFollowTile(null). The actor count is read once
		/// before the loop.
		/// </summary>
		public void CondenseRoute(Tile tile)
		{
			int actorNum = HumanActorManager.Instance.blackActorList.Count;
			List<HumanActor> actors = HumanActorManager.Instance.blackActorList;
			for(int i = 0; i < routeLogNum; i++)
			{
				AddRouteLog(tile.position, tile);
				for(int j = 0; j < actorNum; j++)
				{
					actors[j].UpdateFollowTile(null);
				}
			}
		}

		public Tile GetStartTile(int depth = 0)
		{
			return startTiles[depth];
		}

		/// <summary>
		/// Stores the flag and sets each object in effectBloodList to match it.
		/// </summary>
		public void SetBloodEffect(bool active)
		{
			bloodEffect = active;
			for(int i = 0; i < effectBloodList.Count; i++)
			{
				effectBloodList[i].SetActive(active);
			}
		}

		/// <summary>
		/// Returns null when any axis is out of range. Otherwise the index is x + y*width +
		/// z*width*height; with width 10 and height 8, tile (3,2,1) is at 3+20+80 = 103.
		/// </summary>
		public Tile GetTile(int x, int y, int z = 0)
		{
			if(x < 0 || world.x <= x)
			{
				return null;
			}
			if(y < 0 || world.y <= y)
			{
				return null;
			}
			if(z < 0 || world.z <= z)
			{
				return null;
			}
			return tiles[x + (int)(y*world.x) + (int)(z*world.x*world.y)];
		}

		/// <summary>
		/// Converts each component to an int with AMath.RoundToInt, then uses the bounds-checked
		/// lookup.
		/// </summary>
		public Tile GetTile(Vector3 position)
		{
			int x = AMath.RoundToInt(position.x);
			int y = AMath.RoundToInt(position.y);
			int z = AMath.RoundToInt(position.z);
			return GetTile(x, y, z);
		}

		/// <summary>
		/// Returns 0 for a route with no entry.
		/// </summary>
		public int GetRouteNum(int route)
		{
			if(routeNum.ContainsKey(route))
			{
				return routeNum[route];
			}
			return 0;
		}

		/// <summary>
		/// Same layout as GetTile, but it truncates the position and does no bounds check.
		/// </summary>
		public int GetTileIndex(Tile tile)
		{
			return (int)tile.position.x + (int)(tile.position.y*world.x) + (int)(tile.position.z*world.x*world.y);
		}

		private int _GetFloorIndex(Tile tile)
		{
			return (int)tile.position.x + (int)(tile.position.y*world.x);
		}

		public int GetProgress(Tile tile, int currentProgress)
		{
			return -1;
		}

		public Vector3 WorldSize() { return world; }

		/// <summary>
		/// Per-frame update driven by Time.deltaTime.
		/// </summary>
		public void OnUpdate()
		{
			// Walks the list backwards because expired tiles are removed inside the loop.
			for(int i = this.stopTileList.Count - 1; 0 <= i; i--)
			{
				var tile = this.stopTileList[i];
				tile.time -= UnityEngine.Time.deltaTime;
				if(tile.time > 0)
				{
					continue;
				}
				// When a tile's timer expires, each tile in its stopPointList has stopPoint
				// cleared.
				for(int j = 0; j < tile.stopPointList.Count; j++)
				{
					tile.stopPointList[j].stopPoint = false;
				}
				this.stopTileList.Remove(tile);
			}
			if(this.parfectRoomTime > 0)
			{
				this.parfectRoomTime -= UnityEngine.Time.deltaTime;
				this.parfectRoomCameraTime -= UnityEngine.Time.deltaTime;
				if(this.parfectRoomTime <= 0)
				{
					if(this.parfectRoom != null)
					{
						for(int i = 0; i < this.parfectRoom.tiles.Count; i++)
						{
							this.parfectRoom.tiles[i].stopPoint = false;
							this.parfectRoom.tiles[i].stopObject.SetActive(false);
						}
					}
					this.parfectRoom = null;
					this.parfectRoomTime = 0;
					this.parfectRoomCameraTime = 0;
				}
			}
			else if(this.roomAttackTime > 0)
			{
				this.roomAttackTime -= UnityEngine.Time.deltaTime;
				this.routeLogCounter += UnityEngine.Time.deltaTime;
				// Every 0.05 seconds, logs the room's rect centre as a route step. A rect at (4,6)
				// with width 4 and height 2 gives (6,7).
				if(0.05f <= this.routeLogCounter)
				{
					this.routeLogCounter = 0;
					float x = this.attackRoom.rect.position.x + this.attackRoom.rect.width * 0.5f;
					float y = this.attackRoom.rect.position.y + this.attackRoom.rect.height * 0.5f;
					var position = new Vector3(x, y, 0);
					this.AddRouteLog(position, this.GetTile(position));
				}
				if(this.roomAttackTime <= 0)
				{
					this.attackRoom = null;
					this.roomAttackTime = 0;
				}
			}

			// For each falling tile, speed grows by 0.05*deltaTime, height drops by that speed,
			// and the view is placed at the quarter-view position raised by height + 0.25. Once
			// height is below -20, the tile is no longer updated.
			if(this.tiles != null)
			{
				for(int i = 0, max = this.tiles.Length; i < max; i++)
				{
					Tile tile = this.tiles[i];
					if(tile == null)
					{
						continue;
					}
					if(false == tile.falling)
					{
						continue;
					}
					if( tile.height < -20 )
					{
						continue;
					}
					tile.fallSpeed += 0.05f * UnityEngine.Time.deltaTime;
					tile.height -= tile.fallSpeed;
					var position = Client.Game.MathUtil.QuarterView.Instance.DataToQuarterPosition(tile.position);
					tile.tileView.SetPosition(position.x, position.y + tile.height + 0.25f);
				}
			}
		}

		public void AddStopTile(Tile tile)
		{
			if(stopTileList.Contains(tile))
			{
				return;
			}
			stopTileList.Add(tile);
		}
		public void SetParfectAttackRoom(Room room)
		{
			parfectRoom = room;
		}

		/// <summary>
		/// Must run before CreateFloor. It stores the tile ids and allocates width*height*depth
		/// tiles plus one start slot per layer.
		/// </summary>
		public void CreateWorld(int width, int height, int depth, int wallId, int floorId, int roomId, int routeId, int doorId, int exitId, int exitAroundId)
		{
			this.wallId 		= wallId;
			this.floorId 		= floorId;
			this.roomId 		= roomId;
			this.routeId 		= routeId;
			this.doorId 		= doorId;
			this.exitId 		= exitId;
			this.exitAroundId 	= exitAroundId;
			this.countFloorMinId= 9;
			this.countFloorMaxId= 56;
			this.escapeZoneId	= 7;

			this.world		= new Vector3(width, height, depth);
			this.tiles		= new Tile[height*width*depth];
			this.startTiles	= new Tile[depth];
		}

		/// <summary>
		/// mazeData holds one layer in row-major order and needs at least width*height entries.
		/// Each tile is built from its id and from whether that id is positive.
		/// </summary>
		public void CreateFloor( List<int> mazeData, int mapZ, RouteType routeType )
		{
			for(int y = 0; y < world.y; y++)
			{
				for(int x = 0; x < world.x; x++)
				{
					int mazeIndex = x + y * (int)world.x;
					int index = x + y * (int)world.x + mapZ * (int)world.x * (int)world.y;
					int id = mazeData[mazeIndex];
					Tile tile = new Tile(x, y, mapZ, id, id > 0);
					this.tiles[index] = tile;
				}
			}
			// Links every layer, not just mapZ. Slots of layers not filled yet are null and are
			// skipped.
			_CreateLink();

			// The minimums start at 32 and the maximums at 0. The draw bounds use large sentinels
			// on both sides.
			int startX = 32;
			int maxX = 0;
			int startY = 32;
			int maxY = 0;
			float minDrawX = 100000;
			float maxDrawX = -100000;
			float minDrawY = 10000;
			float maxDrawY = -100000;

			for(int y = 0; y < world.y; y++)
			{
				for(int x = 0; x < world.x; x++)
				{
					Tile tile = GetTile(new Vector3(x, y, mapZ));

					// Counts walkable neighbours for every tile, blocked ones included, before the
					// walkable check.
					tile.moveNum = tile.nextTile.Where((Tile next) => next != null && next.isMove).Count();

					if(!tile.isMove)
					{
						continue;
					}

					if(x < startX) 		{ startX = x; }
					else if(maxX < x)	{ maxX = x; }
					if(y < startY) 		{ startY = y; }
					else if(maxY < y)	{ maxY = y; }

					Vector3 drawPosition = Client.Game.MathUtil.QuarterView.Instance.DataToQuarterPosition(tile.position);

					float drawX = drawPosition.x;
					float drawY = drawPosition.y;

					if(drawX < minDrawX) { minDrawX = drawX; }
					else if(maxDrawX < drawX) { maxDrawX = drawX; }
					
					if(drawY < minDrawY) { minDrawY = drawY; }
					else if(maxDrawY < drawY) { maxDrawY = drawY; }
				}
			}

			// With a draw width of 9.9 and a 1920x1080 portrait screen (ratio about 1.778), the
			// size is (9.9+0.1)*(1.778/1.61875), about 10.98.
			float mapSizeRatio = 1.61875f;
			float screenRatio = (float)UnityEngine.Screen.height / UnityEngine.Screen.width;
			this.areaDrawCenterPosition = new Vector3( (minDrawX+maxDrawX) * 0.5f, (minDrawY+maxDrawY) * 0.5f, 0 );
			this.areaDrawMaxSize = (UnityEngine.Mathf.Abs(maxDrawX-minDrawX) + 0.1f) * (screenRatio / mapSizeRatio);

			this.areaCenterPosition = new Vector3( (startX+maxX) * 0.5f, (startY+maxY) * 0.5f, 0 );
			this.areaSize = new Vector3( maxX-startX, maxY-startY, 0 );
			this.areaMaxSize = this.areaSize.x > this.areaSize.y ? this.areaSize.x : this.areaSize.y;

			// Order matters. Room flags and RoomIndex feed _CreateRoomRoute, _CreateExitDoor and
			// _CreateSearchView. _CreateFlag sets the ROUTE and ROUTE_WARP bits that the later
			// passes read. _CreateWarpRoute runs last, so the searches made by _CreateExitDoor see
			// no partners set by it.
			_CreateRoomFlag();
			_CreateRoomRoute();
			_CreateFlag();
			_CreateExitDoor();
			_CreateSearchView();
			_CreateRoute();
			_CreateWarpRoute();
		}

		/// <summary>
		/// Logs layer 0 ids row by row, asserting that each tile's stored position matches its
		/// slot.
		/// </summary>
		public void Print()
		{
			string print = string.Empty;
			for(int y = 0; y < world.y; y++)
			{
				for(int x = 0; x < world.x; x++)
				{
					Tile tile = GetTile(x, y, 0);
					Debug.Assert((int)tile.position.x == x && (int)tile.position.y == y, "Assert Failed!!");
					print += string.Format( "{0:2d}," , tile.id.ToString());
				}
				print += "\n";
			}
			Debug.Log("=============================");
			Debug.Log(print);
		}


		/// <summary>
		/// Links each tile to its in-grid neighbours in the four directions given by
		/// Dir.Dir2Vector, within the same layer. Off-grid directions stay unset.
		/// </summary>
		void _CreateLink()
		{
			for(int z = 0; z < world.z; z++)
			{
				for(int y = 0; y < world.y; y++)
				{
					for(int x = 0; x < world.x; x++)
					{
						Tile currentTile = GetTile(x, y, z);

						if(currentTile == null)
						{
							continue;
						}

						for(int dir = 0; dir < 4; dir++)
						{
							Vector3 checkDir = Dir.Dir2Vector(dir);
							Tile nextTile = GetTile(x + (int)checkDir.x, y + (int)checkDir.y, z);

							if(nextTile == null)
							{
								continue;
							}
							currentTile.SetNextTile(dir, nextTile);
						}
					}
				}
			}
		}

		void _CreateRoute()
		{
		}

		/// <summary>
		/// Pairs tiles that have the ROUTE_WARP bit and the same count, in both directions. Counts
		/// come from ids 57 to 64 in _CreateFlag, giving 1 to 8. With exactly two such tiles per
		/// count, each ends up pointing at the other.
		/// </summary>
		void _CreateWarpRoute()
		{
			for(int i = 0, max = this.tiles.Length; i < max; i++)
			{
				Tile tile = this.tiles[i];
				if(tile == null)
				{
					continue;
				}
				if(false == Utility.IsBit(tile.flag, (int)Tile.FLAG.ROUTE_WARP))
				{
					continue;
				}
				for(int j = 0; j < max; j++)
				{
					Tile checkTile = this.tiles[j];
					if(checkTile == null)
					{
						continue;
					}
					if(false == Utility.IsBit(checkTile.flag, (int)Tile.FLAG.ROUTE_WARP))
					{
						continue;
					}
					if(i == j)
					{
						continue;
					}
					if(tile.count != checkTile.count)
					{
						continue;
					}
					tile.warpTargetTile = checkTile;
					checkTile.warpTargetTile = tile;
				}
			}
		}

		/// <summary>
		/// For walkable layer-0 tiles, builds viewTileDict. A room tile gets every other tile of
		/// its room, keyed by Manhattan distance: tile (2,3) and room tile (5,1) are 5 apart. Any
		/// other tile gets its walkable surrounding tiles under key 1.
		/// </summary>
		void _CreateSearchView()
		{
			for(int y = 0; y < world.y; y++)
			{
				for(int x = 0; x < world.x; x++)
				{
					Tile tile = GetTile(x, y, 0);

					if(tile == null)
					{
						continue;
					}

					if(!tile.isMove)
					{
						continue;
					}

					if(Utility.IsBit(tile.flag, (int)Tile.FLAG.ROOM))
					{
						Vector3 position = tile.position;

						int roomIndex = tile.RoomIndex;
						foreach(Tile roomTile in this.rooms[roomIndex - 1].tiles)
						{
							if(roomTile == tile)
							{
								continue;
							}

							int length = Mathf.Abs((int)(roomTile.position.x - position.x)) + Mathf.Abs((int)(roomTile.position.y - position.y));
							if(tile.viewTileDict.ContainsKey(length) == false)
							{
								tile.viewTileDict[length] = new List<Tile>();
							}
							tile.viewTileDict[length].Add(roomTile);
						}
					}
					else
					{
						// The two passes cover the columns x±1 and the rows y±1, so each diagonal
						// neighbour is added once in each pass.
						for(int length = 1; length <= 1; length++)
						{
							for(int x_dir = -length; x_dir <= length; x_dir += length*2)
							{
								for(int y_dir = 0; y_dir <= length; y_dir++)
								{
									_RegistTile(tile, length, x_dir, y_dir);
								}
								for(int y_dir = -1; y_dir >= -length; y_dir--)
								{
									_RegistTile(tile, length, x_dir, y_dir);
								}
							}
						}
						for(int length = 1; length <= 1; length++)
						{
							for(int y_dir = -length; y_dir <= length; y_dir += length*2)
							{
								for(int x_dir = 0; x_dir <= length; x_dir++)
								{
									_RegistTile(tile, length, x_dir, y_dir);
								}
								for(int x_dir = -1; x_dir >= -length; x_dir--)
								{
									_RegistTile(tile, length, x_dir, y_dir);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds the tile at the given offset to the list under length, but only if it is in the
		/// grid and walkable. A missing list is created first.
		/// </summary>
		void _RegistTile(Tile tile, int length, int x, int y)
		{
			Tile checkTile = GetTile((int)tile.position.x + x, (int)tile.position.y + y, 0);
			if(checkTile == null)
			{
				return;
			}
			if(!checkTile.isMove)
			{
				return;
			}
			if(tile.viewTileDict.ContainsKey(length) == false)
			{
				int addCount = length - tile.viewTileDict.Count + 1;
				for(int i = 0; i < addCount; i++)
				{
					tile.viewTileDict[length] = new List<Tile>();
				}
			}
			tile.viewTileDict[length].Add(checkTile);
		}

		/// <summary>
		/// Marks any tile that has a wall-id tile among its eight surrounding tiles as FIELD and
		/// not walkable.
		/// </summary>
		void _AddRouteFlag()
		{
			for(int z = 0; z < world.z; z++)
			{
				for(int y = 0; y < world.y; y++)
				{
					for(int x = 0; x < world.x; x++)
					{
						Tile currentTile = GetTile(x, y, z);
						if(currentTile == null)
						{
							continue;
						}
						
						int[] checkArai_x = new int[]{ -1, 0, 1, -1,   1, -1, 0,  1 };
						int[] checkArai_y = new int[]{ -1, -1, -1, 0,  0,  1, 1,  1 };
						for(int i = 0; i < checkArai_x.Length; i++)
						{
							Tile checkTile = GetTile(x + checkArai_x[i], y + checkArai_y[i], z);
							if(checkTile != null && checkTile.id == wallId)
							{
								currentTile.flag |= (int)Tile.FLAG.FIELD;
								currentTile.isMove = false;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first search over walkable neighbours that records each tile with the step count
		/// at which it was reached. length caps that count. With length 2, startBlock's neighbours
		/// are added at depth 2 and their neighbours are cut off.
		/// </summary>
		public void GetNearTiles(Tile startBlock, int length, ref List<Tile> blocks)
		{ 
			List<int> depthList = new List<int>();
			int depth = 0;
			blocks.Add(startBlock);
			depthList.Add(depth);
			aroundSearch(startBlock, length, depth+1, ref blocks, ref depthList);
		}
		void aroundSearch(Tile currentBlock, int length, int depth, ref List<Tile> blocks, ref List<int> depthList)
		{
			if(length < depth)
			{
				return;
			}

			blocks.Add(currentBlock);
			depthList.Add(depth);

			foreach(Tile block in currentBlock.nextTile)
			{
				if(block == null)
				{
					continue;
				}
				
				if(!block.isMove)
				{
					continue;
				}

				// IndexOf finds the first record. A tile is explored again only when that record
				// is deeper than the current step, so blocks can hold repeats.
				int index = blocks.IndexOf(block);
				if(0 <= index)
				{
					if(depthList[index] <= depth)
					{
						continue;
					}
				}
				
				aroundSearch(block, length, depth+1, ref blocks, ref depthList);
			}
		}
		/// <summary>
		/// Adds startBlock, then every cell of the (2*length+1)-wide square around it in layer 0.
		/// Off-grid cells add null, so length 1 always adds 9 entries.
		/// </summary>
		public void GetNearTilesSquare(Tile startBlock, int length, ref List<Tile> blocks)
		{ 
			blocks.Add(startBlock);

			for(int x = (int)startBlock.position.x - length; x <= (int)startBlock.position.x + length; x++)
			{
				for(int y = (int)startBlock.position.y - length; y <= (int)startBlock.position.y + length; y++)
				{
					Vector3 position = new Vector3((float)x, (float)y, 0f);
					if(startBlock.position != position)
					{
						blocks.Add(this.GetTile(position));
					}
				}
			}
		}

		/// <summary>
		/// Searches from endBlock outwards, so each tile's mark points back toward endBlock. It
		/// then walks from startBlock against those marks until it reaches endBlock. moveBlocks
		/// gets start through end inclusive. On failure, the steps already added stay in the list.
		/// When start and end are the same tile, the search never reaches it as a neighbour and the
		/// call returns false.
		/// </summary>
		public bool SerchRoute(Tile startBlock, Tile endBlock, ref List<Tile> moveBlocks)
		{
			if(!_serchRoute(endBlock, startBlock))
			{
				return false;
			}

			moveBlocks.Add(startBlock);
			while(true)
			{
				Tile tile = moveBlocks[moveBlocks.Count - 1];
				if(tile == null)
				{
					break;
				}
				if(tile == endBlock)
				{
					return true;
				}
				// The low four bits hold the direction 0 to 3 that the search arrived by, or 15
				// for a warp. A packed 0x23 means step 2, direction 3, so the walk moves to
				// RevDir(3).
				int revFlag = tile.GetDepth(RouteController.DEPTH_KEY) & 0xf;

				Tile checkTile = null;
				if(0xf == revFlag)
				{
					checkTile = tile.warpTargetTile;
				}
				else if(0 <= revFlag)
				{
					checkTile = tile.GetNextTile(Dir.RevDir(revFlag));
				}

				if(checkTile == null)
				{
					return false;
				}

				moveBlocks.Add(checkTile);
			}
			return false;
		}

		/// <summary>
		/// Breadth-first search in layers, where depth counts the layer being expanded. It returns
		/// true as soon as endBlock gets a mark, and false once the queue empties.
		/// </summary>
		bool _serchRoute(Tile startBlock, Tile endBlock)
		{
			s_depthCount++;
			List<Tile> targetTiles = new List<Tile>();
			targetTiles.Add(startBlock);

			int depth = 1;
			while(true)
			{
				int count = targetTiles.Count;

				if(count == 0)
				{
					break;
				}

				for(int i = 0; i < count; i++)
				{
					Tile target = targetTiles[0];
					targetTiles.RemoveAt(0);

					target.depthCount = s_depthCount;
					// A warp tile leads only to its partner and never to its grid neighbours; one
					// without a partner leads nowhere.
					if(Utility.IsBit(target.flag, (int)Tile.FLAG.ROUTE_WARP) && (target.warpTargetTile == null || target.warpTargetTile.depthCount != s_depthCount))
					{
						Tile next = target.warpTargetTile;
						if(next == null)
						{
							continue;
						}
						if(!next.isMove)
						{
							continue;
						}
						// Direction 15 marks an arrival by warp, which SerchRoute recognises.
						next.SetDepth(DEPTH_KEY, _calcDepth(depth, 15));
						
						if(next == endBlock)
						{	
							return true;
						}

						targetTiles.Add(next);
					}
					else
					{
						for(int dir = 0; dir < 4; dir++)
						{
							Tile next = target.GetNextTile(dir);
							if(next == null)
							{
								continue;
							}
						
							if(!next.isMove)
							{
								continue;
							}

							if(next.depthCount == s_depthCount)
							{
								continue;
							}

							next.SetDepth(DEPTH_KEY, _calcDepth(depth, dir));
							
							if(next == endBlock)
							{	
								return true;
							}

							targetTiles.Add(next);
						}
					}
				}
				depth++;
			}
			return false;
		}

		/// <summary>
		/// Packs the step count above a four-bit direction: depth 3 with dir 2 gives 0x32 = 50.
		/// </summary>
		private int _calcDepth(int depth, int dir)
		{
			return (depth << 4) | dir;
		}

		/// <summary>
		/// Linear search by Room.index. Returns null when no room matches.
		/// </summary>
		public Room GetRoom(int roomIndex)
		{
			for(int i = 0; i < rooms.Count; i++)
			{
				if(rooms[i].index == roomIndex)
				{
					return rooms[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Collects walkable layer-0 tiles whose Entry depth value is non-zero.
		/// </summary>
		public void SerchFloorBlocks(ref List<Tile> blocks)
		{
			for(int y = 0; y < world.y; y++)
			{
				for(int x = 0; x < world.x; x++)
				{
					Tile tile = GetTile(x, y, 0);

					if(tile == null)
					{
						continue;
					}

					if(!tile.isMove)
					{
						continue;
					}

					if(0 == tile.GetDepth(Client.Game.Controller.Tiled.TileConfig.DepthType.Entry.ToString()))
					{
						continue;
					}

					blocks.Add(tile);
				}
			}
		}

		/// <summary>
		/// Collects walkable layer-0 tiles with exactly one walkable neighbour according to
		/// moveNum. That count is set in CreateFloor and refreshed by UpdateMoveNum.
		/// </summary>
		public void SerchDeadBlocks(ref List<Tile> blocks)
		{
			for(int y = 0; y < world.y; y++)
			{
				for(int x = 0; x < world.x; x++)
				{
					Tile tile = GetTile(x, y, 0);

					if(tile == null)
					{
						continue;
					}

					if(!tile.isMove)
					{
						continue;
					}

					if(1 != tile.moveNum)
					{
						continue;
					}

					blocks.Add(tile);
				}
			}
		}

		/// <summary>
		/// Recounts walkable neighbours after isMove changes. With around_update, each walkable
		/// neighbour is recounted as well, one level only.
		/// </summary>
		public void UpdateMoveNum(Tile checkBlock, bool around_update = true)
		{
			if(checkBlock == null)
			{
				return;
			}
			
			checkBlock.moveNum = 0;
			for(int i = 0; i < checkBlock.nextTile.Length; i++)
			{
				Tile block = checkBlock.nextTile[i];
				if(block == null || block.isMove == false)
				{
					continue;
				}

				checkBlock.moveNum++;

				if(around_update)
				{
					UpdateMoveNum(block, false);
				}
			}
		}

		/// <summary>
		/// Logs layer 0 row by row, passing each tile to func and joining the results with commas.
		/// </summary>
		public void DumpTileData(System.Func<Tile, string> func)
		{
			for(int y = 0; y < world.y; y++)
			{
				string line = string.Empty;
				for(int x = 0; x < world.x; x++)
				{
					line = line + func(GetTile(x, y, 0)) + ",";
				}
				Debug.Log(line);
			}
		}

		/// <summary>
		/// rect runs from the minimum to the maximum tile coordinates, so a one-tile room has width
		/// 0. exits holds the door tiles that touch the room.
		/// </summary>
		public class Room
		{
			public int index;
			public Rect rect;
			public Tile centerTile;
			public List<Tile> tiles = new List<Tile>();
			public List<Tile> exits = new List<Tile>();
		}

		/// <summary>
		/// Flood-fills each unclaimed walkable tile with a room or escape-zone id into a new Room,
		/// setting the ROOM bit and RoomIndex. Escape-zone tiles also get DELETE. Adjacent door
		/// tiles become exits with this RoomIndex, so a door touching two rooms keeps the later
		/// room's index. DoorIndex is each exit's position in the list.
		/// </summary>
		private void _CreateRoomFlag()
		{
			int index = 1;
			for(int z = 0; z < world.z; z++)
			{
				for(int y = 0; y < world.y; y++)
				{
					for(int x = 0; x < world.x; x++)
					{
						Tile tile = GetTile(x, y, z);

						if(tile == null)
						{
							continue;
						}

						if(!tile.isMove)
						{
							continue;
						}

						if(tile.id != roomId && tile.id != escapeZoneId)
						{
							continue;
						}

						if(Utility.IsBit(tile.flag, (int)Tile.FLAG.ROOM))
						{
							continue;
						}

						Room room = new Room();
						room.index = index;

						_GetTileListById(tile, tile.id, room.tiles);

						int minX = 50;
						int maxX = 0;
						int minY = 50;
						int maxY = 0;

						foreach(Tile targetTile in room.tiles)
						{
							targetTile.flag |= (int)Tile.FLAG.ROOM;
							targetTile.RoomIndex = index;
							if(tile.id == escapeZoneId)
							{
								targetTile.flag |= (int)Tile.FLAG.DELETE;
							}
							if(targetTile.position.x < minX) { minX = (int)targetTile.position.x; }
							if(targetTile.position.x > maxX) { maxX = (int)targetTile.position.x; }
							if(targetTile.position.y < minY) { minY = (int)targetTile.position.y; }
							if(targetTile.position.y > maxY) { maxY = (int)targetTile.position.y; }

							foreach(Tile nextTile in targetTile.nextTile)
							{
								if(nextTile == null)
								{
									continue;
								}

								if(nextTile.id != doorId)
								{
									continue;
								}
							
								if(room.exits.Contains(nextTile))
								{
								    continue;
								}

								nextTile.RoomIndex = index;
								room.exits.Add(nextTile);
							}
						}

						foreach(Tile t in room.exits)
						{
							t.DoorIndex = room.exits.IndexOf(t);
						}

						room.rect = new Rect(minX, minY, (maxX - minX), (maxY - minY));
						// The midpoint can fall on .5; GetTile's vector overload rounds it to a
						// tile.
						room.centerTile = GetTile(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, 0));

						rooms.Add(room);
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Recursive depth-first collection of connected walkable tiles that share the id. The
		/// Contains check stops revisits, and recursion depth grows with the size of the region.
		/// </summary>
		void _GetTileListById(Tile startTile, int id, List<Tile> tileList)
		{
			tileList.Add(startTile);

			foreach(Tile tile in startTile.nextTile)
			{
				if(tile == null)
				{
					continue;
				}
				
				if(!tile.isMove)
				{
					continue;
				}

				if(tile.id != id)
				{
					continue;
				}

				if(tileList.Contains(tile))
				{
					continue;
				}
				
				_GetTileListById(tile, id, tileList);
			}
		}

		/// <summary>
		/// Numbers each room's exits 0, 1, 2 and so on. Under that number as a key, the exit gets
		/// 1, room tiles next to it get 2, and distances grow from there through ROOM tiles.
		/// </summary>
		void _CreateRoomRoute()
		{
			foreach(Room room in rooms)
			{
				int routeId = 0;
				foreach(Tile exit in room.exits)
				{
					foreach(Tile next in exit.nextTile)
					{
						if(!Utility.IsBit(next.flag, (int)Tile.FLAG.ROOM))
						{
							continue;
						}

						if(room.index != next.RoomIndex)
						{
							continue;
						}

						_RegistDepth(next, 2, routeId, (int)Tile.FLAG.ROOM);
					}
					
					exit.SetDepth(routeId.ToString(), 1);
					routeId++;
				}
			}
		}

		/// <summary>
		/// Stores depth under the id's key, then recurses into walkable neighbours with the flag
		/// bit. It skips neighbours that already hold a value no greater than depth, so the stored
		/// values settle at the shortest step counts.
		/// </summary>
		void _RegistDepth(Tile tile, int depth, int id, int flag)
		{
			tile.SetDepth(id.ToString(), depth);

			foreach(Tile next in tile.nextTile)
			{
				if(next == null)
				{
					continue;
				}
				
				if(!next.isMove)
				{
					continue;
				}

				if(!Utility.IsBit(next.flag, flag))
				{
					continue;
				}

				int targetDepth = next.GetDepth(id.ToString());
				if(0 < targetDepth && targetDepth <= depth)
				{
					continue;
				}

				_RegistDepth(next, depth+1, id, flag);
			}
		}

		/// <summary>
		/// Maps tile ids to flags. Ids 9 to 56 become COUNT route tiles with counts 1 to 48. Ids 57
		/// to 64 become warp tiles with counts 1 to 8; for example, id 60 gives count 4.
		/// </summary>
		void _CreateFlag()
		{
			for(int z = 0; z < world.z; z++)
			{
				for(int y = 0; y < world.y; y++)
				{
					for(int x = 0; x < world.x; x++)
					{
						Tile tile = GetTile(x, y, z);

						if(tile == null)
						{
							continue;
						}

						if(!tile.isMove)
						{
							continue;
						}

						if(tile.id == routeId)
						{
							tile.flag |= (int)Tile.FLAG.ROUTE;
						}

						if(tile.id == doorId)
						{
							tile.flag |= (int)Tile.FLAG.DOOR;
						}

						if(tile.id == exitId)
						{
							tile.flag |= (int)Tile.FLAG.ROUTE;
							tile.flag |= (int)Tile.FLAG.EXIT;
						}

						if(tile.id == exitAroundId)
						{
							tile.flag |= (int)Tile.FLAG.ROUTE;
							tile.flag |= (int)Tile.FLAG.EXIT_AROUND;
						}

						if(countFloorMinId <= tile.id && tile.id <= countFloorMaxId)
						{
							tile.flag |= (int)Tile.FLAG.ROUTE;
							tile.flag |= (int)Tile.FLAG.COUNT;
							tile.count = tile.id - (countFloorMinId - 1);
						}
						else if(57 <= tile.id && tile.id <= 64)
						{
							tile.flag |= (int)Tile.FLAG.ROUTE;
							tile.flag |= (int)Tile.FLAG.ROUTE_WARP;
							tile.count = tile.id - (57 - 1);
						}

					}
				}
			}
		}

		/// <summary>
		/// For each door, adds to its stopPointList the door itself, the adjacent ROUTE tiles
		/// (flagged EXIT_DOOR) and the ROUTE tiles next to those (flagged EXIT_DOOR_AROUND). Each
		/// of them stores a route to the room centre under the door's RoomIndex.
		/// </summary>
		void _CreateExitDoor()
		{
			for(int z = 0; z < world.z; z++)
			{
				for(int y = 0; y < world.y; y++)
				{
					for(int x = 0; x < world.x; x++)
					{
						Tile tile = GetTile(x, y, z);

						if(tile == null)
						{
							continue;
						}

						if(!tile.isMove)
						{
							continue;
						}

						if(tile.id != doorId)
						{
							continue;
						}
						
						tile.stopPointList.Add(tile);

						// Relies on the RoomIndex set by _CreateRoomFlag.
						Room room = GetRoom(tile.RoomIndex);
						List<Tile> blocks = new List<Tile>();
						SerchRoute(tile, room.centerTile, ref blocks);

						if(tile.roomCenterRouteDict == null)
						{
							tile.roomCenterRouteDict = new Dictionary<int, List<Tile>>();
						}
						tile.roomCenterRouteDict[tile.RoomIndex] = new List<Tile>(blocks);

						for(int dir = 0; dir < 4; dir++)
						{
							Tile nextTile = tile.GetNextTile(dir);

							if(nextTile == null)
							{
								continue;
							}

							if(!nextTile.isMove)
							{
								continue;
							}

							if(!Utility.IsBit(nextTile.flag, (int)Tile.FLAG.ROUTE))
							{
								continue;
							}

							tile.stopPointList.Add(nextTile);

							nextTile.flag |= (int)Tile.FLAG.EXIT_DOOR;

							if(nextTile.roomCenterRouteDict == null)
							{
								nextTile.roomCenterRouteDict = new Dictionary<int, List<Tile>>();
							}
							nextTile.roomCenterRouteDict[tile.RoomIndex] = new List<Tile>(blocks);
							// The first-ring tile stores the door's own path. The tiles beyond it
							// get that path with the first-ring tile put in front, and RemoveAt(0)
							// restores the list before the next direction.
							blocks.Insert(0, nextTile);

							for(int nextDir = 0; nextDir < 4; nextDir++)
							{
								Tile nextNextTile = nextTile.GetNextTile(nextDir);

								if(nextNextTile == null)
								{
									continue;
								}
			
								if(!nextNextTile.isMove)
								{
									continue;
								}

								if(!Utility.IsBit(nextNextTile.flag, (int)Tile.FLAG.ROUTE))
								{
									continue;
								}

								tile.stopPointList.Add(nextNextTile);
								nextNextTile.flag |= (int)Tile.FLAG.EXIT_DOOR_AROUND;

								if(nextNextTile.roomCenterRouteDict == null)
								{
									nextNextTile.roomCenterRouteDict = new Dictionary<int, List<Tile>>();
								}
								nextNextTile.roomCenterRouteDict[tile.RoomIndex] = new List<Tile>(blocks);
							}
							blocks.RemoveAt(0);
						}
					}
				}
			}
		}
	}
}
