using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A piece moving one cell, from position to targetPosition, at one depth of a fall. </summary>
    public class FallCommand : PuzzleCommand
    {
        public int depth { get; private set; }
        public int uniqId { get; private set; }
        public Vector2 position { get; private set; }
        public Vector2 targetPosition { get; private set; }

        public FallCommand(PuzzleCommand parent, int groupId, Drops drops, Vector2 targetPosition, int depth)
            : base(parent, groupId)
        {
            this.uniqId = drops.uniqId;
            this.position = drops.position;
            this.targetPosition = targetPosition;
            this.depth = depth;
        }
    }
}
