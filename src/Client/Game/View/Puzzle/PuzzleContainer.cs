using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Vender;
using Client.Game.Controller.Puzzle;
using Client.Game.Controller.Puzzle.Commands;
using DG.Tweening;
using UnityEngine;

namespace Client.Game.View.Puzzle
{
	/// <summary>
	/// The puzzle board on screen: its cells and a DropsContainer for each piece and block, keyed by
	/// uniqId. Every call that takes a callback calls it once, on a later frame, when its animation
	/// ends. Cell (x, y) sits at ((x - 5), (5 - y)) times CellSize, so y grows downward.
	/// </summary>
	public class PuzzleContainer : SystemBehaviour
	{
		public const float CellSize = 1f;
		const float MoveTime = 0.15f;
		const float EraceTime = 0.2f;
		const float AbilityTime = 0.3f;

		[HideInInspector] public Action<DropsContainer> onTouchDrops = (DropsContainer drops) => { };

		LockController lockController;
		Dictionary<int, DropsContainer> dropsDict = new Dictionary<int, DropsContainer>();
		List<GameObject> cellObjectList = new List<GameObject>();

		public static Vector3 Cell2Position(Vector2 position)
		{
			return new Vector3((position.x - 5f) * CellSize, (5f - position.y) * CellSize, 0f);
		}

		/// <summary> Starts a new stage: whatever the last one showed goes. </summary>
		public void Initialize(CommandController commandController, LockController lockController)
		{
			this.lockController = lockController;
			foreach (var drops in dropsDict.Values)
			{
				Destroy(drops.cachedGameObject);
			}
			dropsDict.Clear();
			foreach (var cellObject in cellObjectList)
			{
				Destroy(cellObject);
			}
			cellObjectList.Clear();
		}

		/// <summary> A cell object for every cell id that is not 0, row by row from the top. </summary>
		public void CreateBoard(List<int> cellIds, int width, int height)
		{
			for (var y = 0; y < height; y++)
			{
				for (var x = 0; x < width; x++)
				{
					var cellId = cellIds[y * width + x];
					if (cellId == 0)
					{
						continue;
					}
					var cellObject = new GameObject("Cell" + cellId);
					cellObject.transform.SetParent(cachedTransform, false);
					cellObject.transform.localPosition = Cell2Position(new Vector2(x, y)) + new Vector3(0f, 0f, 1f);
					cellObjectList.Add(cellObject);
				}
			}
		}

		public DropsContainer GetDrops(int uniqId)
		{
			DropsContainer drops;
			return dropsDict.TryGetValue(uniqId, out drops) ? drops : null;
		}

		/// <summary> With animation the piece grows in; without, it is there on the next frame. </summary>
		public void CreateDrops(Vector2 position, int tiledId, int uniqId, bool animation, Action<DropsContainer> onCompleted)
		{
			var drops = _Create("Drops", position, tiledId, uniqId, 0f);
			_Appear(drops, animation, () => onCompleted(drops));
		}

		public void CreateBlock(Vector2 position, int tiledId, int uniqId, Action<DropsContainer> onCompleted)
		{
			var block = _Create("Block", position, tiledId, uniqId, 0.5f);
			_Appear(block, false, () => onCompleted(block));
		}

		/// <summary> The piece shown for uniqId takes the new tile, or a new piece appears at position. </summary>
		public void UpdateOrCreateDrops(int uniqId, int tiledId, Vector2 position, Action onCompleted)
		{
			var drops = GetDrops(uniqId);
			if (drops == null)
			{
				CreateDrops(position, tiledId, uniqId, true, dropsContainer => onCompleted());
				return;
			}
			_Update(drops, tiledId, position, onCompleted);
		}

		public void UpdateBlock(int uniqId, int tiledId, Vector2 position, Action onCompleted)
		{
			var block = GetDrops(uniqId);
			if (block == null)
			{
				CreateBlock(position, tiledId, uniqId, blockContainer => onCompleted());
				return;
			}
			_Update(block, tiledId, position, onCompleted);
		}

		/// <summary> The two pieces trade places. </summary>
		public void ReplaceDrops(int uniqId, int targetUniqId, bool animation, Action onCompleted)
		{
			var drops = GetDrops(uniqId);
			var target = GetDrops(targetUniqId);
			var position = drops.cachedTransform.localPosition;
			var targetPosition = target.cachedTransform.localPosition;
			if (!animation)
			{
				drops.cachedTransform.localPosition = targetPosition;
				target.cachedTransform.localPosition = position;
				CoroutineCommon.CallWaitForOneFrame(onCompleted);
				return;
			}
			drops.cachedTransform.DOLocalMove(targetPosition, MoveTime);
			target.cachedTransform.DOLocalMove(position, MoveTime).OnComplete(() => onCompleted());
		}

		/// <summary> The piece or block shrinks away (at once when immediate) and its view goes. </summary>
		public void EraceDrops(int uniqId, bool immediate, Drops.Color color, Action onCompleted)
		{
			var drops = GetDrops(uniqId);
			if (drops == null)
			{
				CoroutineCommon.CallWaitForOneFrame(onCompleted);
				return;
			}
			dropsDict.Remove(uniqId);
			if (color != Drops.Color.None)
			{
				SceneSingleton<EffectManager>.Instance.Play(EffectManager.Effect.EraceRed + ((int)color - 1), drops.cachedTransform.localPosition);
			}
			drops.cachedTransform.DOScale(Vector3.zero, immediate ? 0.01f : EraceTime).OnComplete(() =>
			{
				Destroy(drops.cachedGameObject);
				onCompleted();
			});
		}

		/// <summary> The special piece's effect plays; the piece stays until it is erased. </summary>
		public void ExecuteAbility(int uniqId, Drops.Ability ability, Drops.Color color, Action onCompleted)
		{
			var drops = GetDrops(uniqId);
			if (drops != null)
			{
				SceneSingleton<EffectManager>.Instance.Play(_AbilityEffect(ability), drops);
			}
			CoroutineCommon.CallWaitForSeconds(AbilityTime, onCompleted);
		}

		/// <summary> A point pop-up at a UI position, after delay seconds. </summary>
		public void AddPoint(int point, Vector3 position, float delay)
		{
			CoroutineCommon.CallWaitForSeconds(delay, () => SceneSingleton<UIEffectManager>.Instance.Play(UIEffectManager.Effect.Point, position, point));
		}

		DropsContainer _Create(string name, Vector2 position, int tiledId, int uniqId, float z)
		{
			var old = GetDrops(uniqId);
			if (old != null)
			{
				Destroy(old.cachedGameObject);
			}
			var drops = new GameObject(name + uniqId).AddComponent<DropsContainer>();
			drops.cachedTransform.SetParent(cachedTransform, false);
			drops.cachedTransform.localPosition = Cell2Position(position) + new Vector3(0f, 0f, z);
			drops.uniqId = uniqId;
			drops.tiledId = tiledId;
			drops.onTouch = _OnTouch;
			dropsDict[uniqId] = drops;
			return drops;
		}

		void _Appear(DropsContainer drops, bool animation, Action onCompleted)
		{
			if (!animation)
			{
				CoroutineCommon.CallWaitForOneFrame(onCompleted);
				return;
			}
			drops.cachedTransform.localScale = Vector3.zero;
			drops.cachedTransform.DOScale(Vector3.one, MoveTime).OnComplete(() => onCompleted());
		}

		void _Update(DropsContainer drops, int tiledId, Vector2 position, Action onCompleted)
		{
			drops.tiledId = tiledId;
			drops.cachedTransform.localPosition = Cell2Position(position) + new Vector3(0f, 0f, drops.cachedTransform.localPosition.z);
			drops.cachedTransform.localScale = Vector3.one * 1.3f;
			drops.cachedTransform.DOScale(Vector3.one, MoveTime).OnComplete(() => onCompleted());
		}

		EffectManager.Effect _AbilityEffect(Drops.Ability ability)
		{
			switch (ability)
			{
				case Drops.Ability.HorizonErase:
					return EffectManager.Effect.AbilityStripeX;
				case Drops.Ability.VerticalErase:
					return EffectManager.Effect.AbilityStripeY;
				case Drops.Ability.AroundErase:
				case Drops.Ability.GroundAroundErase:
					return EffectManager.Effect.AbilityAround;
				default:
					return EffectManager.Effect.Erace;
			}
		}

		/// <summary> A tap on a piece that is still moving is not passed on. </summary>
		void _OnTouch(DropsContainer drops)
		{
			var local = drops.cachedTransform.localPosition;
			var position = new Vector2(Mathf.Round(local.x / CellSize + 5f), Mathf.Round(5f - local.y / CellSize));
			if (lockController != null && lockController.IsLock(position, Logic.Disable))
			{
				return;
			}
			onTouchDrops(drops);
		}
	}
}
