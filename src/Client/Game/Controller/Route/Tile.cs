using System.Collections.Generic;
using Client.Game.Controller.Actors;
using Client.Game.View;
using Client.Game.View.Map;
using UnityEngine;

namespace Client.Game.Controller.Route
{
	/// <summary>
	/// One cell of the route grid: what it is (id, flags, count), its four neighbours, the actors on
	/// it, and the markers and chip that show it.
	/// </summary>
	public class Tile
	{
		/// <summary>
		/// What RouteController finds a tile to be; the values are bits of flag.
		/// </summary>
		public enum FLAG
		{
			ROOM = 1,
			ROUTE = 2,
			DOOR = 4,
			EXIT = 8,
			EXIT_AROUND = 16,
			COUNT = 32,
			ROUTE_WARP = 64,
			EXIT_DOOR = 128,
			EXIT_DOOR_AROUND = 256,
			DELETE = 512,
			FIELD = 1024,
		}

		/// <summary>
		/// The markers the scene draws, as masks over the same bits: an exit, a counter floor, the
		/// escape zone, an arrow toward an exit, the floors of rooms and doors, a warp.
		/// </summary>
		public enum Flag
		{
			Exit = FLAG.EXIT,
			Counter = FLAG.COUNT,
			Stop = FLAG.DELETE,
			ArrowExit = FLAG.EXIT_AROUND,
			Attack = FLAG.ROOM | FLAG.DOOR,
			WarpStart = FLAG.ROUTE_WARP,
		}

		public Vector3 position;
		public int id;
		public bool isMove;
		public int flag;
		public int moveNum;
		public int count;
		public int RoomIndex;
		public int DoorIndex;

		public Tile warpTargetTile;
		public int depthCount;
		public Tile[] nextTile = new Tile[4];
		private readonly Dictionary<string, int> depths = new Dictionary<string, int>();

		public Dictionary<int, List<Tile>> viewTileDict = new Dictionary<int, List<Tile>>();
		public List<Tile> stopPointList = new List<Tile>();
		public Dictionary<int, List<Tile>> roomCenterRouteDict;

		public bool stopPoint;
		public GameObject stopObject;
		public SpriteRenderer arrowSprite;
		public Tile beforeArrowTile;
		public bool updateArrowColor;
		public EffectCounter counter;
		public GameObject fallObject;
		public float time;
		public bool falling;
		public float height;
		public float fallSpeed;
		public TileChipObject tileView;

		public List<HumanActor> charaBlackList = new List<HumanActor>();
		public List<HumanActor> charaWhiteList = new List<HumanActor>();

		public Tile(int x, int y, int z, int id, bool isMove)
		{
			position = new Vector3(x, y, z);
			this.id = id;
			this.isMove = isMove;
		}

		public Tile GetNextTile(int dir)
		{
			return nextTile[dir];
		}

		public void SetNextTile(int dir, Tile tile)
		{
			nextTile[dir] = tile;
		}

		/// <summary>
		/// The depth stored under key; 0 when none is.
		/// </summary>
		public int GetDepth(string key)
		{
			int depth;
			return depths.TryGetValue(key, out depth) ? depth : 0;
		}

		public void SetDepth(string key, int depth)
		{
			depths[key] = depth;
		}

		public void AddChara(HumanActor actor)
		{
			var list = ListOf(actor);
			if (list != null && !list.Contains(actor))
			{
				list.Add(actor);
			}
		}

		public void RemoveChara(HumanActor actor)
		{
			charaBlackList.Remove(actor);
			charaWhiteList.Remove(actor);
		}

		/// <summary>
		/// Drops the tile out of the route: nothing walks on it again, and RouteController sinks its
		/// chip frame by frame.
		/// </summary>
		public void StartFall()
		{
			falling = true;
			isMove = false;
			height = 0f;
			fallSpeed = 0f;
			if (fallObject != null)
			{
				fallObject.SetActive(false);
			}
			if (counter != null)
			{
				counter.SetActive(false);
			}
		}

		private List<HumanActor> ListOf(HumanActor actor)
		{
			switch (actor.color)
			{
				case HumanActor.Color.Black:
					return charaBlackList;
				case HumanActor.Color.White:
					return charaWhiteList;
				default:
					return null;
			}
		}
	}
}
