using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A block losing a layer and turning into tiledId; point is what the hit scored. </summary>
    public class UpdateBlockCommand : PuzzleCommand
    {
        public Vector2 position { get; private set; }
        public int tiledId { get; private set; }
        public int uniqId { get; private set; }
        public int point { get; private set; }

        public UpdateBlockCommand(PuzzleCommand parent, int groupId, Vector2 position, int tiledId, int uniqId, int point)
            : base(parent, groupId)
        {
            this.position = position;
            this.tiledId = tiledId;
            this.uniqId = uniqId;
            this.point = point;
        }
    }
}
