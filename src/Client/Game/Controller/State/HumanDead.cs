using Client.Framework.Actor;
using Client.Framework.Colliders;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using UnityEngine;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A bitten human turns: it becomes a zombie at once (joining the crowd at the end of the
	/// trail), rises for a moment, then follows. A room with no human left becomes the perfect
	/// room for a while.
	/// </summary>
	public class HumanDead : BaseFSM
	{
		private const string ZombieSheet = "Sprites/Actors/human1Sheet";
		private const float RiseTime = 0.5f;
		private const float PerfectRoomTime = 2f;
		private const float PerfectRoomCameraTime = 1f;

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			var route = actor.routeController;
			var position = actor.currentDataPosition;
			actor.currentTile.RemoveChara(actor);
			SceneSingleton<CollisionManager>.Instance.RemoveCollider(actor.collider);

			actor.isPanic = false;
			actor.Initialize(actor.cachedTransform.parent, route, HumanActor.Color.Black, actor.humanColor, ZombieSheet);
			// Initialize clears the state, and the actor is in the middle of entering this one.
			actor.state = this;
			actor.fastSpeed = SceneSingleton<HumanActorManager>.Instance.inputActor.fastSpeed;
			actor.currentTile.AddChara(actor);
			actor.SetDataPosition(position);
			SceneSingleton<HumanActorManager>.Instance.AddBlackActor(actor);
			actor.SetAnimationSpeed(1f);
			actor.PlayAnimation(HumanActor.AnimationKey.BlackIdle);
			actor.waitTime = RiseTime;

			var room = route.GetRoom(actor.currentTile.RoomIndex);
			if (room != null && Utility.IsBit(actor.currentTile.flag, (int)Tile.FLAG.ROOM)
				&& !room.tiles.Exists(t => t.charaWhiteList.Count > 0))
			{
				route.SetParfectAttackRoom(room);
				route.parfectRoomTime = PerfectRoomTime;
				route.parfectRoomCameraTime = PerfectRoomCameraTime;
				foreach (var tile in room.tiles)
				{
					if (tile.stopObject != null)
					{
						tile.stopObject.SetActive(true);
					}
				}
			}
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			if (!CrowdMove.Walk(actor))
			{
				return;
			}
			actor.waitTime -= Time.deltaTime;
			if (actor.waitTime <= 0f)
			{
				actor.ChangeState(HumanActor.State.FollowMove);
			}
		}
	}
}
