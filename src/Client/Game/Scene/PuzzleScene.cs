using UnityEngine;
using Client.Framework.Core;
using Client.Framework.InputDevice;
using Client.Game.MathUtil;
using Client.Game.Puzzle;
using Client.Game.View.Dialog;
using Client.Game.View.Puzzle;

namespace Client.Game.Scene
{
    /// <summary>
    /// One puzzle stage: the board is built and shown, the start dialog shows the stage's goal, and
    /// once it is closed a swipe that starts on a piece swaps it with its neighbour, until the stage
    /// is cleared or out of moves.
    /// </summary>
    public class PuzzleScene : SceneBase
    {
        [SerializeField] private Camera camera;
        [SerializeField] private PuzzleController puzzleController;
        [SerializeField] private PuzzleViewController puzzleViewController;
        [SerializeField] private StartDialog startDialog;
        [SerializeField] private string stageName;

        private bool play = false;
        private bool showBoard = false;
        private DropsContainer touchDrops;
        private Vector3 touchPosition;

        public override void Initialize()
        {
            base.Initialize();

            this.puzzleController.Initialize();
            this.puzzleController.CreateStageData(this.stageName);
            this.puzzleViewController.Initialize(this.puzzleController.board, this.puzzleController.commandController, this.puzzleController.lockController, this.puzzleController.logic, this.puzzleController.puzzleParam);
            this.puzzleViewController.CreateStageView(this.puzzleController.tiled);
            this.puzzleViewController.OnExecutedCommand(PuzzleViewController.Execute.Slide, () => this.puzzleController.ExecuteFall());
            this.puzzleViewController.OnExecutedCommand(PuzzleViewController.Execute.Erace, () => this.puzzleController.ExecuteFall());
            this.puzzleViewController.onTouchDrops = drops => this.touchDrops = drops;

            this.startDialog.SetClearType(this.puzzleController.puzzleParam.clearType);
            this.startDialog.Show(() =>
            {
                this.play = true;
                this.showBoard = true;
            });
        }

        public override void OnUpdate()
        {
            this.puzzleController.OnUpdate();
            this.puzzleViewController.OnUpdate();
            if (!this.play)
            {
                return;
            }
            if (this.puzzleController.IsClear() || this.puzzleController.IsGameOver())
            {
                Debug.Log(this.puzzleController.IsClear() ? "PuzzleScene: clear" : "PuzzleScene: game over");
                this.play = false;
                return;
            }
            _ShowBoard();

            // The piece comes from its pointer-down; the direction from how far the finger has moved since it went down.
            var input = GameSingleton<InputManager>.Instance;
            switch (input.phase)
            {
                case InputManager.Touch.Began:
                    this.touchPosition = input.GetTouchScreenPosition(0, this.camera);
                    break;
                case InputManager.Touch.Moved:
                    var move = input.GetTouchScreenPosition(0, this.camera) - this.touchPosition;
                    if (this.touchDrops != null && move.magnitude >= PuzzleContainer.CellSize * 0.5f)
                    {
                        // Screen y is up, the board's y is down.
                        _Slide(this.touchDrops, Dir.Vector2Dir(new Vector3(move.x, -move.y, 0f)));
                        this.touchDrops = null;
                    }
                    break;
                case InputManager.Touch.Ended:
                    this.touchDrops = null;
                    break;
            }
        }

        /// <summary>
        /// A piece that is gone, a locked cell or a neighbour off the board takes no swipe.
        /// </summary>
        void _Slide(DropsContainer drops, int dir)
        {
            var piece = this.puzzleController.board.dropsList.Find(d => d.uniqId == drops.uniqId);
            if (piece == null || !this.puzzleController.IsSlidable(piece.position, dir))
            {
                return;
            }
            this.puzzleController.ExecuteSlide(piece.position, dir);
            this.showBoard = true;
        }

        /// <summary>
        /// Once the board is at rest: the score, the moves left and the board (colours, then piece ids), for a debug build.
        /// </summary>
        void _ShowBoard()
        {
            var commands = this.puzzleController.commandController;
            if (!this.showBoard || !Debug.isDebugBuild || commands.intervalCommandRoot.ChildCount() + commands.slideCommandRoot.ChildCount()
                + commands.eraceCommandRoot.ChildCount() + commands.fallCommandRoot.ChildCount() > 0 || this.puzzleController.logic.IsFreeSpace())
            {
                return;
            }
            this.showBoard = false;
            Debug.Log("PuzzleScene: score " + this.puzzleController.puzzleParam.totalPoint + ", moves left " + this.puzzleController.puzzleParam.RestMove());
            this.puzzleController.board.DumpDropsColorData();
            this.puzzleController.board.DumpDropsUniqIdData();
        }
    }
}
