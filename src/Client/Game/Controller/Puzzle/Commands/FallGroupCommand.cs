using System;
using System.Collections.Generic;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary>
    /// The falls of one ExecuteFall. falledCellList gathers the cells that received a piece;
    /// onCompleted gets it once every fall has been shown.
    /// </summary>
    public class FallGroupCommand : PuzzleCommand
    {
        public List<Cell> falledCellList = new List<Cell>();

        public Action<List<Cell>> onCompleted;

        public FallGroupCommand(RootCommand parent, int groupId, Action<List<Cell>> onCompleted)
            : base(parent, groupId)
        {
            this.onCompleted = onCompleted;
        }
    }
}
