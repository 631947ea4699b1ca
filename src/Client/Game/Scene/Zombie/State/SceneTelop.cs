/*
 * Telop state that plays the start, clear or failure banner and then changes to the state named in
 * the TelopData, passing the same data on. For a clear or a failure it resets actor positions,
 * plays the matching sound, and on the next OnUpdate starts the block fall once; the start telop
 * skips the fall. _BlockFall sweeps the 32 by 32 tile grid diagonal by diagonal and delays each
 * tile's fall by its place in the sweep. The player's own tile instead sets gameend, which the
 * result state waits for.
 */
using UnityEngine;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using Client.Framework.Core;
using Client.Framework.Vender;
using Client.Framework.Scene;
using Client.Framework.Sounds;
using Client.Framework.Behaviours;
using Client.Framework.Native;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneTelop : FSMState<ZombieScene>
	{
		/// <summary>
		/// Local phase: 0 and 2 only wait, and 1 runs _BlockFall on the next update and then moves
		/// to 2; a start telop does not set it.
		/// </summary>
		private int step = 0;
		/// <summary>
		/// Tile under the player after a clear; after a failure it is null, so no tile matches it
		/// and every movable tile goes to StartFall.
		/// </summary>
		private Tile inputUserTile = null;

		public SceneTelop()
		{
		}

		public override void OnStart(object param)
		{
			entity.menuContainer.SetActive(false);
			var data = (ZombieScene.TelopData)param;
			StartTelop telop = entity.startTelop;
			if (data.telopType == ZombieScene.TelopData.TelopType.Infected)
			{
				step = 1;
				foreach (var actor in SceneSingleton<HumanActorManager>.Instance.actorList)
				{
					actor.ResetPosition();
				}
				inputUserTile = SceneSingleton<HumanActorManager>.Instance.inputActor.currentTile;
				telop = entity.clearTelop;
				GameSingleton<SoundManager>.Instance.PlaySE("se5_clear", 0);
			}
			else if (data.telopType == ZombieScene.TelopData.TelopType.Failed)
			{
				step = 1;
				foreach (var actor in SceneSingleton<HumanActorManager>.Instance.actorList)
				{
					actor.ResetPosition();
				}
				inputUserTile = null;
				telop = entity.failedTelop;
				GameSingleton<SoundManager>.Instance.StopBGM();
				GameSingleton<SoundManager>.Instance.PlaySE("se6_failed", 0);
				GameSingleton<NativeManager>.Instance.Vibration(1);
			}

			telop.Play(data.title, data.mission, () =>
			{
				if (data.telopType == ZombieScene.TelopData.TelopType.Start)
				{
					// Only the start telop unpauses the game and sets initCamera; every telop
					// stops recording before the state change.
					entity.SetPause(false);
					entity.initCamera = true;
				}
				SceneSingleton<RecordManager>.Instance.Stop();
				entity.fsmController.ChangeState(data.nextState, data);
			});
		}

		public override void OnUpdate()
		{
			SceneSingleton<HumanActorManager>.Instance.OnUpdate();
			switch (step)
			{
				case 1:
					// Block fall
					_BlockFall();
					step = 2;
					break;
				case 0:
				case 2:
					// Wait
					break;
			}
		}

		private void _BlockFall()
		{
			entity.routeController.falling = true;
			entity.HideObjectForBlackFall();
			// Each diagonal that starts a tile falling adds one interval of delay, so the third
			// such diagonal starts at 2/30 of a second.
			var interval = 1.0f / 30.0f;
			var count = 0;
			// First sweep: diagonals with x + y from 62 (i = 0, tile 31,31) down to 31, where j is
			// x and y falls by one as j rises.
			for (var i = 0; i < 32; i++)
			{
				var drop = 32 - (i + 1);
				var isNexted = false;
				var y = 31;
				for (var j = drop; j < 32; j++)
				{
					var tile = entity.routeController.GetTile(j, y, 0);
					y -= 1;
					if (tile == null)
					{
						continue;
					}
					if (tile.isMove == false)
					{
						continue;
					}
					// The player's tile does not fall itself: after its delay the other black
					// actors on it fall and gameend is set, and it does not advance count on its
					// own.
					if (tile == inputUserTile)
					{
						Framework.Vender.CoroutineCommon.CallWaitForSeconds(count * interval, () =>
						{
							foreach (var black in inputUserTile.charaBlackList)
							{
								if (black.inputUser)
								{
									continue;
								}
								black.ChangeState(HumanActor.State.Fall);
							}
							entity.gameend = true;
						});
					}
					else
					{
						entity.StartFall(tile, count, interval);
						isNexted = true;
					}
				}
				if (isNexted)
				{
					count += 1;
				}
			}
			// Second sweep: diagonals with x + y from 30 down to 0 (tile 0,0), so the two loops
			// cover every diagonal once, from the far corner inward.
			for (var i = 1; i < 32; i++)
			{
				var drop = 32 - (i + 1);
				var x = 0;
				var isNexted = false;
				for (var j = drop; j >= 0; j--)
				{
					var tile = entity.routeController.GetTile(x, j, 0);
					x += 1;
					if (tile == null)
					{
						continue;
					}
					if (tile.isMove == false)
					{
						continue;
					}
					if (tile == inputUserTile)
					{
						Framework.Vender.CoroutineCommon.CallWaitForSeconds(count * interval, () =>
						{
							foreach (var black in inputUserTile.charaBlackList)
							{
								if (black.inputUser)
								{
									continue;
								}
								black.ChangeState(HumanActor.State.Fall);
							}
							entity.gameend = true;
						});
					}
					else
					{
						entity.StartFall(tile, count, interval);
						isNexted = true;
					}
				}
				if (isNexted)
				{
					count += 1;
				}
			}
		}

		public override void OnDestroy()
		{
		}

		public override void OnTouched(int type, int value)
		{
		}
	}
}
