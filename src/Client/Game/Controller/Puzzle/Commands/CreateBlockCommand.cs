using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A block (jelly, glass box) put on a cell when the stage is built. </summary>
    public class CreateBlockCommand : PuzzleCommand
    {
        public Vector2 position { get; private set; }
        public int tiledId { get; private set; }
        public int uniqId { get; private set; }

        public CreateBlockCommand(PuzzleCommand parent, int groupId, Block block)
            : base(parent, groupId)
        {
            this.position = block.position;
            this.tiledId = block.tiledId;
            this.uniqId = block.uniqId;
        }
    }
}
