using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary>
    /// The piece at position turning into tiledId (a special piece, a new colour), or a new piece
    /// there when none is shown. Logic builds it unattached; the caller hangs it under a parent.
    /// </summary>
    public class UpdateOrCreateDropsCommand : PuzzleCommand
    {
        public Vector2 position { get; private set; }
        public int tiledId { get; private set; }
        public int uniqId { get; set; }

        public UpdateOrCreateDropsCommand(Vector2 position, int tiledId)
            : this(null, 0, position, tiledId, 0)
        {
        }

        public UpdateOrCreateDropsCommand(PuzzleCommand parent, int groupId, Vector2 position, int tiledId, int uniqId)
            : base(parent, groupId)
        {
            this.position = position;
            this.tiledId = tiledId;
            this.uniqId = uniqId;
        }
    }
}
