using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A piece leaving through a warp and falling out of its exit. </summary>
    public class WarpFallCommand : FallCommand
    {
        public WarpFallCommand(PuzzleCommand parent, int groupId, Drops drops, Vector2 targetPosition, int depth)
            : base(parent, groupId, drops, targetPosition, depth)
        {
        }
    }
}
