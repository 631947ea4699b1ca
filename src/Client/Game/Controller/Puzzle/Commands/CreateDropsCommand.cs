using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A piece put on the board when the stage is built. </summary>
    public class CreateDropsCommand : PuzzleCommand
    {
        public Vector2 position { get; private set; }
        public int tiledId { get; private set; }
        public int uniqId { get; private set; }

        public CreateDropsCommand(PuzzleCommand parent, int groupId, Drops drops)
            : base(parent, groupId)
        {
            this.position = drops.position;
            this.tiledId = drops.tiledId;
            this.uniqId = drops.uniqId;
        }
    }
}
