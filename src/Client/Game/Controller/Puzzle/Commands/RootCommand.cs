namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary>
    /// The top of one command tree (interval, slide, erase, fall). It stays for the whole stage;
    /// only its children come and go.
    /// </summary>
    public class RootCommand : PuzzleCommand
    {
        public RootCommand()
            : base(null, 0)
        {
        }
    }
}
