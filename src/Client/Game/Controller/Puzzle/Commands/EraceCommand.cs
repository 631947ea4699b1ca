namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A piece cleared from the board, with the points it scored. </summary>
    public class EraceCommand : PuzzleCommand
    {
        public int uniqId { get; private set; }
        public Drops.Color color { get; private set; }
        public int point { get; private set; }

        public EraceCommand(PuzzleCommand parent, int groupId, Drops drops, int point)
            : base(parent, groupId)
        {
            this.uniqId = drops.uniqId;
            this.color = drops.color;
            this.point = point;
        }
    }
}
