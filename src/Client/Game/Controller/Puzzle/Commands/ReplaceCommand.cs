namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> Two pieces trading places; a swap that is undone carries the swap back as its child. </summary>
    public class ReplaceCommand : PuzzleCommand
    {
        public int uniqId { get; private set; }
        public int targetUniqId { get; private set; }
        /// <summary> 入れ替えを動かして見せるか </summary>
        public bool animation { get; private set; }

        public ReplaceCommand(PuzzleCommand parent, int groupId, Drops drops, Drops targetDrops, bool animation)
            : base(parent, groupId)
        {
            this.uniqId = drops.uniqId;
            this.targetUniqId = targetDrops.uniqId;
            this.animation = animation;
        }
    }
}
