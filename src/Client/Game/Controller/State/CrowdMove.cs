using System.Collections.Generic;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using Client.Game.MathUtil;
using UnityEngine;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// The rules of moving that the crowd's states share: steps toward a point, the crowd's push,
	/// walls, counter floors that fall, warps, and what an actor can see.
	/// </summary>
	public static class CrowdMove
	{
		private const float PushRate = 0.25f;

		/// <summary>
		/// Tiles a second for humans and zombies alike; the leader moves at its own moveSpeed.
		/// </summary>
		public const float RunSpeed = HumanActor.ZombieRunSpeed * 60f;

		public static float Step(HumanActor actor, float tilesPerSecond)
		{
			return tilesPerSecond * actor.fastSpeed * Time.deltaTime;
		}

		/// <summary>
		/// Bites (Attack) the human the actor touched in the last collision pass, unless it has since
		/// got out of reach (an exiting human turns invincible before the next pass); true on a bite.
		/// </summary>
		public static bool Bite(HumanActor actor)
		{
			var white = actor.WhiteHitCheck();
			if (white == null || white.invincible)
			{
				return false;
			}
			actor.targetActor = white;
			actor.ChangeState(HumanActor.State.Attack);
			return true;
		}

		/// <summary>
		/// Moves toward target by at most step and faces it, the playing animation turning with it; true
		/// once it is reached.
		/// </summary>
		public static bool Toward(HumanActor actor, Vector3 target, float step)
		{
			var delta = new Vector3(target.x - actor.currentDataPosition.x, target.y - actor.currentDataPosition.y, 0f);
			float distance = delta.magnitude;
			if (distance > 0.0001f)
			{
				int before = actor.currentAnimationDir;
				Face(actor, delta);
				if (before != actor.currentAnimationDir)
				{
					actor.PlayAnimation(actor.currentAnimationKey);
				}
			}
			if (distance <= step)
			{
				actor.currentDataPosition = new Vector3(target.x, target.y, 0f);
				return true;
			}
			actor.currentDataPosition += actor.direction * step;
			return false;
		}

		public static void Face(HumanActor actor, Vector3 direction)
		{
			actor.direction = direction.normalized;
			actor.currentAnimationDir = Dir.Vector2Dir8(actor.direction);
		}

		/// <summary>
		/// Adds the crowd's push, moves within the walls and runs what the tile stepped on does.
		/// False when that changed the actor's state (it fell or warped).
		/// </summary>
		public static bool Walk(HumanActor actor)
		{
			var state = actor.currentState;
			actor.currentDataPosition += actor.CalcPushVector() * PushRate;
			var before = actor.currentTile;
			actor.UpdatePosition();
			if (actor.currentTile != before)
			{
				StepOn(actor, actor.currentTile, before);
			}
			return actor.currentState == state;
		}

		/// <summary>
		/// A counter floor counts down under each actor that steps on it and falls at zero with
		/// everyone on it; a warp sends an actor that walked onto it to its partner.
		/// </summary>
		private static void StepOn(HumanActor actor, Tile tile, Tile from)
		{
			if (Utility.IsBit(tile.flag, (int)Tile.FLAG.COUNT) && !tile.falling)
			{
				tile.count--;
				if (tile.counter != null)
				{
					tile.counter.SetCount(Mathf.Max(tile.count, 0));
				}
				if (tile.count <= 0)
				{
					tile.StartFall();
					var onTile = new List<HumanActor>(tile.charaBlackList);
					onTile.AddRange(tile.charaWhiteList);
					foreach (var fallen in onTile)
					{
						fallen.ChangeState(HumanActor.State.HitFall);
					}
				}
			}
			else if (Utility.IsBit(tile.flag, (int)Tile.FLAG.ROUTE_WARP) && tile.warpTargetTile != null && tile.warpTargetTile != from)
			{
				actor.warpTargetTile = tile.warpTargetTile;
				actor.ChangeState(HumanActor.State.WarpMove);
			}
		}

		/// <summary>
		/// The nearest actor of that colour on the tiles this actor sees: its own tile, its room, or
		/// the ring around it in a corridor, no further than range tiles.
		/// </summary>
		public static HumanActor FindVisible(HumanActor actor, HumanActor.Color color, float range)
		{
			HumanActor nearest = null;
			float best = range * range;
			var tiles = new List<Tile> { actor.currentTile };
			foreach (var list in actor.currentTile.viewTileDict.Values)
			{
				tiles.AddRange(list);
			}
			foreach (var tile in tiles)
			{
				var actors = color == HumanActor.Color.Black ? tile.charaBlackList : tile.charaWhiteList;
				foreach (var other in actors)
				{
					if (other == actor || other.invincible || other.color != color)
					{
						continue;
					}
					float distance = (other.currentDataPosition - actor.currentDataPosition).sqrMagnitude;
					if (distance <= best)
					{
						best = distance;
						nearest = other;
					}
				}
			}
			return nearest;
		}

		/// <summary>
		/// Takes the actor out of play: off its tile, out of the collisions, hidden.
		/// </summary>
		public static void Remove(HumanActor actor)
		{
			actor.currentTile.RemoveChara(actor);
			SceneSingleton<Client.Framework.Colliders.CollisionManager>.Instance.RemoveCollider(actor.collider);
			actor.SetActive(false);
		}
	}
}
