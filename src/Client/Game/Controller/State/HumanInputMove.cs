using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using Client.Game.View.Common;
using UnityEngine;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// The player's zombie walks where the slide points, faster the longer the slide up to
	/// InputLength. Each new tile goes into the route log that the others follow; passing a door
	/// leaves its stop points held, and stepping into a room with humans sends the crowd in.
	/// </summary>
	public class HumanInputMove : BaseFSM
	{
		private const float StopHoldTime = 5f;
		private const float RoomAttackTime = 1.5f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.SetAnimationSpeed(HumanActor.AnimationScaleZombieRun);
			actor.PlayAnimation(HumanActor.AnimationKey.BlackWalk);
			actor.inputArrow.SetActive(true);
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			Vector2 slide = SceneSingleton<SlideArrowContainer>.Instance.slideVector;
			if (slide == Vector2.zero)
			{
				actor.ChangeState(HumanActor.State.Idle);
				return;
			}
			// The slide is on screen, where a grid step in x goes right and down and one in y goes
			// left and down, half as far down as across.
			var direction = new Vector3(slide.x * 0.5f - slide.y, -slide.x * 0.5f - slide.y, 0f);
			int before = actor.currentAnimationDir;
			CrowdMove.Face(actor, direction);
			if (before != actor.currentAnimationDir)
			{
				actor.PlayAnimation(HumanActor.AnimationKey.BlackWalk);
			}
			actor.inputArrow.SetDirection(slide);
			float strength = Mathf.Min(slide.magnitude / HumanActor.InputLength, 1f);
			actor.currentDataPosition += actor.direction * CrowdMove.Step(actor, actor.moveSpeed * strength);

			var from = actor.currentTile;
			if (!CrowdMove.Walk(actor))
			{
				return;
			}
			if (actor.currentTile != from)
			{
				_Enter(actor, from);
			}

			CrowdMove.Bite(actor);
		}

		public override void OnDestroy(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.inputArrow.SetActive(false);
		}

		private void _Enter(HumanActor actor, Tile from)
		{
			var route = actor.routeController;
			var tile = actor.currentTile;
			route.AddRouteLog(tile.position, tile);
			actor.UpdateInDoor(actor);

			if (Utility.IsBit(from.flag, (int)Tile.FLAG.DOOR) && !Utility.IsBit(tile.flag, (int)Tile.FLAG.DOOR))
			{
				foreach (var stopPoint in from.stopPointList)
				{
					stopPoint.stopPoint = true;
				}
				from.time = StopHoldTime;
				route.AddStopTile(from);
			}

			if (Utility.IsBit(tile.flag, (int)Tile.FLAG.ROOM) && route.attackRoom == null)
			{
				var room = route.GetRoom(tile.RoomIndex);
				if (room != null && room.tiles.Exists(t => t.charaWhiteList.Count > 0))
				{
					route.attackRoom = room;
					route.roomAttackTime = RoomAttackTime;
				}
			}
		}
	}
}
