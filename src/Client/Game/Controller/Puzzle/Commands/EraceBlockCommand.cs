namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A block broken off its cell, with the points it scored. </summary>
    public class EraceBlockCommand : PuzzleCommand
    {
        public int uniqId { get; private set; }
        public int point { get; private set; }

        public EraceBlockCommand(PuzzleCommand parent, int groupId, Block block, int point)
            : base(parent, groupId)
        {
            this.uniqId = block.uniqId;
            this.point = point;
        }
    }
}
