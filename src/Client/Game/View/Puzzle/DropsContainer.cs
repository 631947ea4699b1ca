using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Game.Controller.Puzzle.Commands;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Client.Game.View.Puzzle
{
	/// <summary>
	/// The view of one puzzle piece or block, found by the uniqId of the board's piece; tiledId is
	/// the tile it shows.
	/// </summary>
	public class DropsContainer : SystemBehaviour, IPointerDownHandler
	{
		/// <summary> 1マス落ちる時間 </summary>
		public const float FallTime = 0.08f;

		[HideInInspector] public int uniqId;
		[HideInInspector] public int tiledId;
		[HideInInspector] public Action<DropsContainer> onTouch = (DropsContainer drops) => { };

		/// <summary>
		/// Moves cell by cell along the chain of falls, one link after another; a link that starts
		/// elsewhere (a warp) puts the piece at its start first.
		/// </summary>
		public void Fall(List<FallCommand> fallList, Action onCompleted)
		{
			var sequence = DOTween.Sequence();
			foreach (var command in fallList)
			{
				var from = PuzzleContainer.Cell2Position(command.position);
				var to = PuzzleContainer.Cell2Position(command.targetPosition);
				sequence.AppendCallback(() => cachedTransform.localPosition = from);
				sequence.Append(cachedTransform.DOLocalMove(to, FallTime));
			}
			sequence.OnComplete(() => onCompleted());
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			onTouch(this);
		}
	}
}
