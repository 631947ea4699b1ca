using System.Collections.Generic;
using UnityEngine;
using Client.Game.View.Puzzle;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary>
    /// Tells whether a cell is busy: a cell is locked while a command that touches it waits to be
    /// shown (CommandController.commandDict). The commands of one group do not lock each other, so
    /// a swap or a fall can go on working over its own cells.
    /// </summary>
    public class LockController
    {
        BoardController board;
        CommandController commandController;
        bool enable = true;

        public LockController()
        {
        }

        /// <summary> The container is where the view shows the board; the locks themselves draw nothing. </summary>
        public void Initialize(BoardController board, CommandController commandController, PuzzleContainer puzzleContainer)
        {
            this.board = board;
            this.commandController = commandController;
        }

        public void SetBoardController(BoardController board)
        {
            this.board = board;
        }

        /// <summary> Off, no cell is locked (the shuffle checks the whole board). </summary>
        public void SetEnable(bool enable)
        {
            this.enable = enable;
        }

        /// <summary> groupId -1 (Logic.Disable) counts every lock; otherwise that group's own locks are passed over. </summary>
        public bool IsLock(Vector2 position, int groupId)
        {
            if (!enable)
            {
                return false;
            }
            var cell = board.GetCell(position);
            List<PuzzleCommand> list;
            if (cell == null || !commandController.commandDict.TryGetValue(cell, out list))
            {
                return false;
            }
            return list.Exists(command => groupId == Logic.Disable || command.groupId != groupId);
        }

        /// <summary> Frees both cells of a move that has been shown, before its command goes. </summary>
        public void RemoveMoveLock(Vector2 from, Vector2 to, int groupId)
        {
            foreach (var position in new[] { from, to })
            {
                var cell = board.GetCell(position);
                List<PuzzleCommand> list;
                if (cell == null || !commandController.commandDict.TryGetValue(cell, out list))
                {
                    continue;
                }
                list.RemoveAll(command =>
                {
                    var fall = command as FallCommand;
                    return fall != null && fall.groupId == groupId && fall.position == from && fall.targetPosition == to;
                });
                if (list.Count == 0)
                {
                    commandController.commandDict.Remove(cell);
                }
            }
        }
    }
}
