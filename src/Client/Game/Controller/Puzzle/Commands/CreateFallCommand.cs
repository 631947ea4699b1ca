using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A new piece appearing at a fall-in cell and falling into the board. </summary>
    public class CreateFallCommand : FallCommand
    {
        public int tiledId { get; private set; }

        public CreateFallCommand(PuzzleCommand parent, int groupId, Drops drops, Vector2 targetPosition, int depth)
            : base(parent, groupId, drops, targetPosition, depth)
        {
            this.tiledId = drops.tiledId;
        }
    }
}
