using System;
using System.Collections;
using Client.Framework.Core;
using Client.Framework.Scripts;
using Client.Game.Controller.Puzzle;
using Client.Game.Model.Master;
using Client.Game.Puzzle;
using Client.Game.View.Puzzle;
using UnityEngine;

namespace Client.Game.View.Scripts
{
	/// <summary>
	/// The puzzle scene's script hooks for a tutorial: pieces hidden or shown, which cells may be
	/// swapped, and waits for the player's swap and for the board to settle.
	/// </summary>
	public class PuzzleSceneScriptEngineContainer : ScriptEngineContainer
	{
		[SerializeField] private PuzzleController puzzleController;
		[SerializeField] private PuzzleContainer puzzleContainer;

		/// <summary>
		/// arg1 "1" hides every piece, anything else shows them.
		/// </summary>
		public void AllHideCell(ScriptCommandModel script)
		{
			bool hide = script.arg1 == "1";
			foreach (var cell in _AllCells())
			{
				_ShowPiece(cell, !hide);
			}
		}

		/// <summary>
		/// The piece at (arg1, arg2) is hidden when arg3 is "1", else shown.
		/// </summary>
		public void HideCell(ScriptCommandModel script)
		{
			_ShowPiece(_Cell(script), script.arg3 != "1");
		}

		/// <summary>
		/// arg1 "1" lets every cell be swapped, anything else none.
		/// </summary>
		public void AllSlidable(ScriptCommandModel script)
		{
			bool slidable = script.arg1 == "1";
			foreach (var cell in _AllCells())
			{
				cell.SetMovable(slidable);
			}
		}

		/// <summary>
		/// The cell at (arg1, arg2) may be swapped.
		/// </summary>
		public void SetSlicableCell(ScriptCommandModel script)
		{
			_Cell(script).SetMovable(true);
		}

		public void WaitSlide(ScriptCommandModel script, Action onSlid)
		{
			StartCoroutine(_WaitSlide(puzzleController.puzzleParam.restMoveCount, onSlid));
		}

		public void WaitErace(ScriptCommandModel script, Action onSettled)
		{
			StartCoroutine(_WaitErace(onSettled));
		}

		private System.Collections.Generic.IEnumerable<Client.Game.Controller.Puzzle.Cell> _AllCells()
		{
			for (int i = 0; i < BoardController.maxIndex; i++)
			{
				var cell = puzzleController.board.GetCell(new Vector2(i % BoardController.maxWidth, i / BoardController.maxWidth));
				if (cell != null)
				{
					yield return cell;
				}
			}
		}

		private Client.Game.Controller.Puzzle.Cell _Cell(ScriptCommandModel script)
		{
			var x = SceneSingleton<ScriptVar>.Instance.IntParse(script.arg1);
			var y = SceneSingleton<ScriptVar>.Instance.IntParse(script.arg2);
			return puzzleController.board.GetCell(new Vector2(x, y));
		}

		private void _ShowPiece(Client.Game.Controller.Puzzle.Cell cell, bool show)
		{
			if (cell == null || cell.drops == null)
			{
				return;
			}
			var piece = puzzleContainer.GetDrops(cell.drops.uniqId);
			if (piece != null)
			{
				piece.cachedGameObject.SetActive(show);
			}
		}

		private IEnumerator _WaitSlide(int movesBefore, Action onSlid)
		{
			while (puzzleController.puzzleParam.restMoveCount >= movesBefore)
			{
				yield return null;
			}
			onSlid();
		}

		private IEnumerator _WaitErace(Action onSettled)
		{
			var commands = puzzleController.commandController;
			while (commands.slideCommandRoot.ChildCount() > 0 || commands.eraceCommandRoot.ChildCount() > 0
				|| commands.fallCommandRoot.ChildCount() > 0 || commands.intervalCommandRoot.ChildCount() > 0)
			{
				yield return null;
			}
			onSettled();
		}
	}
}
