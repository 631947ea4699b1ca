/*
 * Chooses a slide move for a computer player by working on its own copy of the board. Initialize
 * builds a private BoardController, CommandController, LockController and Logic, and wires them to
 * one another. SetBoard replaces that copy with a deep copy of a given board and rebinds all three
 * helpers to it. Think copies the board and lists the slidable moves. When the PuzzleDebugCalcAI
 * debug setting is 1, it tries each swap, scores the resulting erasures with _PointCalc and swaps
 * back; otherwise it picks a random move.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Controller.Puzzle.Commands;
using Client.Game.Dialog;
using Client.Game.Model.Master;
using Client.Game.MathUtil;
using Client.Game.Puzzle;
using Client.Game.View.Puzzle;
using UnityEngine;

namespace Client.Game.Controller.Puzzle
{
    public class AIController : SystemBehaviour
    {
        /// <summary>
        /// Kept from Initialize; the move search itself runs on the board field, not on mainBoard.
        /// </summary>
        BoardController mainBoard;
        PuzzleContainer puzzleContainer;
        BoardController board;
        Commands.CommandController command;
        LockController lockController;
        Logic logic;
        PuzzleParam param;

        TiledDropsMaster master;

        // ----------------------------------------
        // Method

        /// <summary> 初期化する </summary>
        /// <param name="mainBoard">メインボード</param>
        /// <param name="puzzleContainer">表示用コンテナ</param>
        public void Initialize(BoardController mainBoard, PuzzleContainer puzzleContainer, PuzzleParam param)
        {
            this.mainBoard = mainBoard;
            this.puzzleContainer = puzzleContainer;
            this.param = param;
            // Placeholder board; SetBoard at the end of Initialize replaces it with a copy of
            // mainBoard.
            this.board = new BoardController();

            this.command = new Commands.CommandController();
            lockController = new LockController();
            logic = new Logic();

            // Helpers are wired to each other here; SetBoard later points them at the copied
            // board.
            command.Initialize(board, lockController);
            lockController.Initialize(board, command, puzzleContainer);
            logic.Initialize(board, lockController);

            // マスタ
            master = GameSingleton<MasterManager>.Instance.Get<TiledDropsMaster>();
            Debug.Assert(master != null, "TiledDropsMasterがセットされていません");

            SetBoard(mainBoard);
        }

        /// <summary> 盤面を設定する </summary>
        /// <param name="board">Board.</param>
        public void SetBoard(BoardController board)
        {
            // ディープコピーを行いめっきりくんのIDを同一にする（UNDO判定に使用する）
            this.board = new BoardController(board);
            // Command history is cleared because it refers to pieces of the previous copy.
            this.command.Clear();
            this.command.SetBoardController(this.board);

            lockController.SetBoardController(this.board);
            logic.SetBoardController(this.board);
        }

        /// <summary> 思考する </summary>
        public Logic.SlideInfo Think(BoardController baseBoard)
        {
            // AIも内部でボードをコピーして実行する
            SetBoard(baseBoard);

            // With maxPoint starting at 0, a move wins only with a positive score; if every move
            // scores 0, Think returns null even though moves exist.
            var maxPoint = 0;
            Logic.SlideInfo maxSlideInfo = null;

            // スライド可能なリストを取得する
            var list = logic.GetSlidableList(true);
            // No slidable move means no choice, so null is returned.
            if (list.Count == 0)
            {
                return null;
            }

            // ポイント計算するならば
            if (SceneSingleton<DebugSetting>.Instance.Get(DebugSetting.SaveKey.PuzzleDebugCalcAI) == 1)
            {
                foreach (var info in list)
                {
                    var start = info.cell;
                    // end is the neighbouring cell in the slide direction.
                    var end = board.GetCell(start.position + Dir.Dir2Vector2(info.dir));

                    // Applies the swap on the copy so the erasures can be evaluated; the same call
                    // at the end of the loop swaps back before the next candidate.
                    logic.ExecuteReplace(start, end);

                    //スライド先がめっきりくんか
                    if (logic.IsMixSlide(start.drops, end.drops))
                    {
                        // めっきりくんの生成数とブロック削除数及び縦位置から導出
                        var slideDrops = start.drops;
                        var targetDrops = end.drops;
                        var abilityType = logic.GetSlideAbility(slideDrops, targetDrops);

                        // For a mix slide, only the cells covered by the combined ability are
                        // scored, with ability set to true.
                        var eraceList = logic.GetAbilityRange(targetDrops.position, abilityType, targetDrops.color, Logic.Disable);
                        var point = this._PointCalc(eraceList, null, true);

                        if (point > maxPoint)
                        {
                            maxPoint = point;
                            maxSlideInfo = info;
                        }
                    }
                    else
                    {
                        // 通常の場合は、ブロック削除数及び縦位置から導出
                        var eraceList = new List<Cell>();
                        var abilityCreateList = new List<UpdateOrCreateDropsCommand>();
                        var eraceAbilityDict = new Dictionary<Cell, Drops.Ability>();
                        // Fills eraceList with the cells the swap would erase and
                        // abilityCreateList with the ability drops it would create.
                        logic.CreateEraceList(Logic.Disable, eraceList, null, abilityCreateList, eraceAbilityDict);

                        var point = this._PointCalc(eraceList, abilityCreateList, false);
                        if (point > maxPoint)
                        {
                            maxPoint = point;
                            maxSlideInfo = info;
                        }
                    }

                    // Reverses the trial swap so every candidate is scored from the same layout.
                    logic.ExecuteReplace(start, end);
                }
            }
            else
            {
                // ポイント計算せずランダムで対象を選ぶ
                maxSlideInfo = list[AMath.Rand(0, list.Count - 1)];
            }

            // 一番ポイントの高いものを返却
            return maxSlideInfo;
        }

        /// <summary>
        /// Score is (final erase count × basePoint) + 200 per created ability + 300 per extra
        /// contact erasure + the sum of erased y values. Example: a normal swap erases 3 cells at y
        /// 2 and contact adds one cell at y 3. basePoint is 300 and the count becomes 4, giving
        /// 1200. Adding rensaPoint 300 and 2+2+2+3 = 9 gives 1509. The mix path passes null for
        /// abilityCreateList and so skips the ability term.
        /// </summary>
        private int _PointCalc(List<Cell> eraceList, List<UpdateOrCreateDropsCommand> abilityCreateList, bool ability)
        {
            var basePoint = ability ? 100 : eraceList.Count * 100;
            var rensaPoint = 0;
            var contact = eraceList.Count;
            // Grows the caller's list in place; the count taken just before measures how many
            // cells contact erasure added.
            this.logic.AddAroundContactEraceDrops(eraceList);
            if (eraceList.Count > contact)
            {
                rensaPoint = (eraceList.Count - contact) * 300;
            }

            // Erasures at larger y add more points, which breaks ties between moves that erase the
            // same count.
            var horizontalPoint = (int) eraceList.Select(cell => cell.position.y).Sum();
            if (abilityCreateList == null)
            {
                return (eraceList.Count * basePoint) + rensaPoint + horizontalPoint;
            }
            else
            {
                return (eraceList.Count * basePoint) + (abilityCreateList.Count * 200) + rensaPoint + horizontalPoint;
            }
        }
    }
}
