using System.Collections.Generic;
using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;

namespace Client.Game.Controller.State
{
	/// <summary>
	/// A panicked human runs the shortest way to an exit and gets out there. With no way out, or a
	/// zombie in the way, it cowers (Cornered).
	/// </summary>
	public abstract class RunToExit : BaseFSM
	{
		protected abstract HumanActor.State Cornered { get; }

		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.step = AMath.Rand(0, 2);
			actor.SetAnimationSpeed(1f);
			actor.doorRouteList = _ShortestRouteToExit(actor);
			if (actor.doorRouteList.Count > 0)
			{
				CrowdMove.Face(actor, actor.doorRouteList[0].position - actor.currentDataPosition);
			}
			actor.PlayAnimation(Escape(actor.step));
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			if (Utility.IsBit(actor.currentTile.flag, (int)Tile.FLAG.EXIT))
			{
				actor.ChangeState(HumanActor.State.Exit);
				return;
			}
			if (actor.doorRouteList.Count == 0 || actor.doorRouteList[0].charaBlackList.Count > 0 || !actor.doorRouteList[0].isMove)
			{
				actor.ChangeState(Cornered);
				return;
			}
			var next = actor.doorRouteList[0];
			if (CrowdMove.Toward(actor, next.position, CrowdMove.Step(actor, CrowdMove.RunSpeed)))
			{
				actor.doorRouteList.RemoveAt(0);
			}
			CrowdMove.Walk(actor);
		}

		private static HumanActor.AnimationKey Escape(int variant)
		{
			return HumanActor.AnimationKey.Escape0 + variant;
		}

		/// <summary>
		/// The tiles after the current one on the shortest way to an exit; empty when none is reachable.
		/// </summary>
		private static List<Tile> _ShortestRouteToExit(HumanActor actor)
		{
			List<Tile> best = null;
			foreach (var tile in actor.routeController.tiles)
			{
				if (tile == null || !tile.isMove || !Utility.IsBit(tile.flag, (int)Tile.FLAG.EXIT))
				{
					continue;
				}
				var route = new List<Tile>();
				if (actor.routeController.SerchRoute(actor.currentTile, tile, ref route) && (best == null || route.Count < best.Count))
				{
					best = route;
				}
			}
			if (best == null)
			{
				return new List<Tile>();
			}
			best.RemoveAt(0);
			return best;
		}
	}
}
