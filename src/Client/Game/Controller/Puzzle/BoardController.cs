/*
 * Holds the state of an 11 by 11 puzzle board: a flat Cell array indexed as y*11+x, the drops and
 * blocks on it, per-tile spawn weights and a fall-order list. Initialize must run before
 * CreateCell, CreateBlock or CreateDrops, because it creates the cells and loads the drop and
 * object masters. CreateCell applies cell master data and pairs warp cells, then builds
 * fallCellList from the largest y down. Cell segments are then moved in that list around each warp
 * pair. The copy constructor rebuilds a board from another board's data with the same piece IDs;
 * the Dump methods print one value per cell for debugging.
 */
using Client.Game.Controller.Puzzle.Commands;
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using UnityEngine;
using Client.Game.Model.Master;
using Client.Framework.Dao;
using Client.Game.MathUtil;
using Client.Game.Puzzle;

namespace Client.Game.Controller.Puzzle
{

    public class BoardController
    {
        // ----------------------------------------
        // Member

        /// <summary> 盤面の数 </summary>
        public const int maxWidth = 11;

        /// <summary> 盤面の数 </summary>
        public const int maxHeight = 11;

        /// <summary> 盤面の数 </summary>
        public const int maxIndex = maxWidth * maxHeight;

        // セルデータのリスト
        public List<int> cellDataList { get; private set; }

        // チップデータのリスト
        public Dictionary<int, int> dropRotDict { get; private set; }

        // ユニークなIDのシード（重複を無くす為に。）
        public int uniqId { get; private set; }

        // マスタ
        TiledDropsMaster dropsMaster;
        /// <summary>
        /// Looked up in Initialize; CreateBlock reads it to build blocks, so it stays null on a
        /// board that was never initialized.
        /// </summary>
        TiledObjectMaster objectMaster;

        // セル配列
        Cell[] cellList = new Cell[maxIndex];

        // 動作可能セルのリスト
        List<Cell> movableCellList = new List<Cell>();

        /// <summary> 落下計算用のソートずみリスト </summary>
        public List<Cell> fallCellList = new List<Cell>();

        /// <summary>
        /// Only DumpSideUnLockList reads it here; this class never adds to it.
        /// </summary>
        public List<Cell> sideUnLockList = new List<Cell>();

        // ブロックのリスト
        public List<Block> blockList = new List<Block>();

        // ドロップのリスト
        public List<Drops> dropsList = new List<Drops>();

        // ----------------------------------------
        // Method

        /// <summary> 空コンストラクタ </summary>
        public BoardController()
        {
        }

        /// <summary> ディープコピーを生成する </summary>
        public BoardController(BoardController copy)
        {
            // Cells and masters must exist before cell data and pieces can be applied.
            this.Initialize();

            this.CreateCell(copy.cellDataList);
            this.SetDropRot(copy.dropRotDict);

            foreach (var block in copy.blockList)
            {
                // New Block and Drops objects are created with the source's uniqId, so IDs match
                // across copies while changes to the copy leave the source's pieces alone.
                this.CreateBlock(block.position, block.tiledId, block.uniqId);
            }

            foreach (var drops in copy.dropsList)
            {
                this.CreateDrops(drops.position, drops.tiledId, drops.uniqId);
            }

            // The ID seed is set one past the source's value.
            this.uniqId = copy.uniqId + 1;
        }

        /// <summary> Cellを初期化する </summary>
        public void Initialize()
        {
            // Cell群の生成
            for (var y = 0; y < BoardController.maxWidth; y++)
            {
                // Both bounds are 11, so every index from 0 to 120 receives a new Cell.
                for (var x = 0; x < BoardController.maxHeight; x++)
                {
                    var cell = new Cell(x, y);
                    // Each Cell takes a new ID from the static counter, so a copied board has
                    // fresh cell IDs even though its piece IDs match the source.
                    cellList[GetIndex(new Vector2(x, y))] = cell;
                }
            }

            // マスタ関係
            dropsMaster = GameSingleton<MasterManager>.Instance.Get<TiledDropsMaster>();
            Debug.Assert(dropsMaster != null, "TiledDropsMasterがセットされていません");
            objectMaster = GameSingleton<MasterManager>.Instance.Get<TiledObjectMaster>();
            Debug.Assert(objectMaster != null, "TiledObjectMasterがセットされていません");
        }

        /// <summary> Cellを作成する </summary>
        /// <param name="cellDataList">セルのデータ</param>
        public void CreateCell(List<int> cellDataList)
        {
            // インデクサではなくセッターを使用して利用時のチップ情報を初期化を行うこと！
            this.cellDataList = new List<int>(cellDataList);

            // Itemの配置
            var cellMaster = GameSingleton<MasterManager>.Instance.Get<TiledCellMaster>();
            // Without a cell master, only the data list is copied: cells keep type None and
            // fallCellList stays empty.
            if (cellMaster == null)
            {
                return;
            }

            for (var y = 0; y < BoardController.maxWidth; y++)
            {
                for (var x = 0; x < BoardController.maxHeight; x++)
                {
                    var cell = GetCell(new Vector2(x, y));
                    var index = GetIndex(new Vector2(x, y));
                    // cellDataList holds a cell master ID per index; for example, cell (3,2) reads
                    // entry 2*11+3 = 25.
                    var master = cellMaster.Get(cellDataList[index]);
                    if (master == null)
                    {
                        continue;
                    }
                    cell.type = (Cell.CellType) master.cellType;
                    cell.param = master.param;

                    // Any nonzero movable value makes the cell movable, but only a value of
                    // exactly 1 adds it to movableCellList.
                    cell.SetMovable(master.movable == 0 ? false : true);
                    if (master.movable == 1)
                    {
                        movableCellList.Add(cell);
                    }
                }
            }

            // ワープに関する設定
            var enableList = new List<Cell>();
            // Each warp-out is paired with the first warp-in that has the same param. The warp-out
            // and the cell one step Up from that warp-in are linked both ways, and that neighbour
            // is queued in enableList. The search stops at the first param match even if the
            // neighbour is off the board.
            foreach (var pairWarpOut in cellList)
            {
                if (!pairWarpOut.IsWarpOut())
                {
                    continue;
                }

                foreach (var pairWarpIn in cellList)
                {
                    if (!pairWarpIn.IsWarpIn())
                    {
                        continue;
                    }

                    if (pairWarpOut.param != pairWarpIn.param)
                    {
                        continue;
                    }

                    var nextCell = GetCell(pairWarpIn.position + Dir.Dir2Vector2(Dir.Direction.Up));
                    if (nextCell != null)
                    {
                        // 繋ぎこむ
                        pairWarpOut.SetWarpTargetCell(nextCell);
                        nextCell.SetWarpTargetCell(pairWarpOut);
                        enableList.Add(nextCell);
                    }

                    break;
                }
            }

            // Fall order runs from y 10 down to y 1 over Normal cells only, so row 0 is never
            // added.
            for (var y = BoardController.maxWidth - 1; y > 0; y--)
            {
                for (var x = 0; x < BoardController.maxHeight; x++)
                {
                    var cell = GetCell(new Vector2(x, y));
                    if (!cell.IsNormalField())
                    {
                        continue;
                    }
                    fallCellList.Add(cell);
                }
            }

            // Reorders the linked neighbours so that a neighbour whose column, scanned toward y 0,
            // reaches another warp-out comes before that warp-out's own neighbour. The scan
            // restarts after every move until a full pass moves nothing.
            if (enableList.Count > 0)
            {
                var moved = false;
                do
                {
                    moved = false;

                    // ------------------------------
                    // MEMO
                    // Surface To By：下向き：warpの場合、warpの下の方から生成しなければならない
                    // よって下の方へスワップしていく必要がある
                    // ワープ入口から下側に何かがあった場合はそれを検出して入れ替える必要がある

                    // ------------------------------
                    // 入れ替える必要性を突き止める
                    for (var i = 0; i < enableList.Count; i++)
                    {
                        // Scans the column from main's row toward y 0 and stops at a FallIn cell.
                        var main = enableList[i];

                        // 入口より下にいる対象物を検出する
                        for (var index = (int) main.position.y; index >= 0; index--)
                        {
                            var check = GetCell(new Vector2(main.position.x, index));

                            // ワープ入口の場合は検索終了
                            if (check.IsFallIn())
                            {
                                break;
                            }

                            // ワープ入口が下の位置にあるならば入れ替える
                            if (check.IsWarpOut())
                            {
                                // The partner of the warp-out found in main's column.
                                var target = check.warpTargetCell;

                                // ターゲットよりも対象が下にあるなら
                                var targetIndex = enableList.IndexOf(target);
                                var checkIndex = enableList.IndexOf(main);
                                if (targetIndex < checkIndex)
                                {
                                    // リストを入れ替えてやり直す
                                    enableList.Remove(main);
                                    // Inserting at the target's index places main just before the
                                    // target; the do loop then starts over with the new order.
                                    var replaceIndex = enableList.IndexOf(target);
                                    enableList.Insert(replaceIndex, main);

                                    moved = true;
                                    break;
                                }
                            }
                        }

                        if (moved)
                        {
                            break;
                        }
                    }
                } while (moved);

                // ----------------------------------------
                // 順番を入れ替える作業を行う
                foreach (var warpOut in enableList)
                {
                    // For each linked neighbour in order, the Normal cells from its row toward y 0
                    // are collected, stopping at a FallIn or WarpOut. They are removed from
                    // fallCellList and reinserted as one block right after the cell one step Down
                    // from the paired warp-out. If that cell is not in the list, IndexOf gives -1
                    // and the block goes to the front.
                    var start = warpOut.position;
                    var skipList = new List<Cell>();

                    // 進行方向（進行方向に障害がある場合は登録を遡る）
                    // ------------------------------
                    // mainソートリストから除外対象リストを作成する
                    for (var index = (int) start.y; index >= 0; index--)
                    {
                        var check = GetCell(new Vector2(start.x, index));

                        // ワープ入口の場合は検索終了
                        if (check.IsFallIn())
                        {
                            break;
                        }

                        // ワープ出口の場合も検索終了
                        if (check.IsWarpOut())
                        {
                            break;
                        }

                        if (check == null)
                        {
                            continue;
                        }

                        if (!check.IsNormalField())
                        {
                            continue;
                        }

                        skipList.Add(check);
                    }

                    // ------------------------------
                    // スキップリストからソートリストを入れ替える

                    // 除外リストを削除する
                    foreach (var skip in skipList)
                    {
                        fallCellList.Remove(skip);
                    }

                    // 開始位置を探す
                    var target = warpOut.warpTargetCell;
                    var startCell = GetCell(target.position + Dir.Dir2Vector2(Dir.Direction.Down));
                    var startCellIndex = fallCellList.IndexOf(startCell);

                    // 対象の下に挿入する
                    fallCellList.InsertRange(startCellIndex + 1, skipList);
                }
            }
        }

        /// <summary> ドロップ生成リストを設定する </summary>
        public void SetDropRot(Dictionary<int, int> dropRot)
        {
            // Stores a copy, so later AddDropRot calls don't change the caller's dictionary.
            dropRotDict = new Dictionary<int, int>(dropRot);
        }

        /// <summary> ドロップ生成率を設定する </summary>
        public void AddDropRot(int tiledId, int rot)
        {
            // Adds to an existing weight; for example, weight 30 plus rot 20 becomes 50, and an
            // unseen ID starts at rot.
            if (dropRotDict.ContainsKey(tiledId))
            {
                dropRotDict[tiledId] = dropRotDict[tiledId] + rot;
            }
            else
            {
                dropRotDict[tiledId] = rot;
            }
        }

        /// <summary> 特定の確率を取得する </summary>
        public int GetLot(int tiledId)
        {
            // An ID with no entry has weight 0.
            if (!dropRotDict.ContainsKey(tiledId))
            {
                return 0;
            }
            return dropRotDict[tiledId];
        }

        /// <summary> ドロップ生成率を取得 </summary>
        public int GetTiledIdRot()
        {
            // Delegates the weighted choice over dropRotDict to AMath.LotsDictonary.
            return AMath.LotsDictonary(dropRotDict);
        }

        /// <summary> ドロップ生成対象を取得 </summary>
        public List<int> GetTiledIdList()
        {
            return dropRotDict.Keys.ToList();
        }

        /// <summary> 動作可能Cellを取得する </summary>
        public List<Cell> GetMovableCellList()
        {
            // Returns the live list, so callers share it with this board.
            return movableCellList;
        }

        /// <summary> Cellのindexを取得する </summary>
        public int GetIndex(Vector2 position)
        {
            // Fractions are truncated; for example, (3.7, 2.2) gives 2*11+3 = 25.
            return (int) position.y * BoardController.maxWidth + (int) position.x;
        }

        /// <summary> Cellを取得する </summary>
        public Cell GetCell(Vector2 position)
        {
            // Checking the index alone would not catch x out of range: (11,0) gives index 11,
            // which is cell (0,1), and (-1,1) gives 10. That is why x is also checked.
            var index = GetIndex(position);
            // A position off the board, x or y outside 0 to 10, has no cell.
            if (index < 0 || index >= BoardController.maxIndex || (int) position.x < 0 || (int) position.x >= BoardController.maxWidth)
            {
                return null;
            }

            return cellList[index];
        }


        /// <summary> Blockの作成 </summary>
        public Block CreateBlock(Vector2 position, int tiledId, int uniqId = 0)
        {
            // An unknown tiledId returns null and nothing is added.
            var master = this.objectMaster.Get(tiledId);
            if (master == null)
            {
                return null;
            }

            var block = new Block(tiledId, (Block.BlockType) master.blocktype, master.evolutionId, master.level, uniqId);
            block.position = position;
            // A block is listed both on the board and in its cell's blocks list; EracePiece
            // removes it from both.
            blockList.Add(block);

            // Cellへの情報の反映
            var cell = GetCell(position);
            // A cell can stack several blocks; Cell looks them up by kind.
            cell.blocks.Add(block);

            return block;
        }

        public Drops CreateDrops(Vector2 position, int tiledId, int uniqId = 0)
        {
            var master = this.dropsMaster.Get(tiledId);
            if (master == null)
            {
                return null;
            }

            var drops = new Drops(tiledId, (Drops.Color) master.color, (Drops.Ability) master.ability, (Drops.MoveType) master.moveType, (Drops.DestructType) master.destructType, master.slidable, master.evolutionId, master.param, uniqId);
            drops.position = position;
            dropsList.Add(drops);

            // Cellへの情報の反映
            var cell = GetCell(position);
            // A cell holds one drops reference, and this assignment replaces it.
            cell.drops = drops;

            return drops;
        }

        /// <summary> ピースを消去する </summary>
        public void EracePiece(Piece piece)
        {
            // A piece is removed only if it belongs to this board's lists, so a piece from another
            // board copy is ignored.
            var cell = GetCell(piece.position);

            if (piece is Drops)
            {
                if (dropsList.Contains((Drops) piece))
                {
                    cell.drops = null;
                    dropsList.Remove((Drops) piece);
                }
            }
            else if (piece is Block)
            {
                if (blockList.Contains((Block) piece))
                {
                    if (cell.blocks.Contains((Block) piece))
                    {
                        cell.blocks.Remove((Block) piece);
                    }
                    blockList.Remove((Block) piece);
                }
            }
        }

        // 指定情報の出力デバッグ
        public string DumpCellData(System.Func<Cell, string> dataFunction, bool output = true)
        {
            // Builds a header, then one row per y with each cell's text from dataFunction followed
            // by a comma; output also writes it to the log.
            var text = string.Empty;

            // インデックス情報
            text = "-----------------------------------------\n"
            + "Cell: 0, 1, 2, 3, 4, 5, 6, 7, 8, 9,10,11\n";

            // データ情報
            for (var y = 0; y < BoardController.maxWidth; y++)
            {
                // Row label padded to two digits; for example, row 3 prints "03  :".
                text += string.Format("{0:D2}  :", y);
                for (var x = 0; x < BoardController.maxHeight; x++)
                {
                    var cell = GetCell(new Vector2(x, y));
                    text += dataFunction(cell) + ",";
                }
                text += "\n";
            }

            if (output)
            {
                Debug.Log(text);
            }

            return text;
        }

        /// <summary> セル種類のデバッグ情報を出力する </summary>
        public string DumpCellTypeData(bool output = true)
        {
            // "{0,2}" right-aligns each value to width 2 so the columns line up.
            return DumpCellData(cell => string.Format("{0,2}", (int) cell.type), output);
        }

        public string DumpDropsColorData(bool output = true)
        {
            return DumpCellData(cell => (cell.drops != null) ? string.Format("{0,2}", (int) cell.drops.color) : "--", output);
        }

        public string DumpDropsUniqIdData(bool output = true)
        {
            return DumpCellData(cell => (cell.drops != null) ? string.Format("{0,2}", cell.drops.uniqId) : "--", output);
        }

        public string DumpDropsAbilityData(bool output = true)
        {
            return DumpCellData(cell => (cell.drops != null) ? string.Format("{0,2},", (int) cell.drops.ability) : "--", output);
        }

        public string DumpFallIndexData(bool output = true)
        {
            return DumpCellData(cell =>
            {
                // Shows each cell's position in the fall order, or "--" for cells not in it.
                var index = fallCellList.IndexOf(cell);
                return (index >= 0) ? string.Format("{0,2},", index) : "--";
            }, output);
        }

        /// <summary> 横から開けることの出来るセルのデバッグ情報を出力する </summary>
        public string DumpSideUnLockList(bool output = true)
        {
            // Marks cells in sideUnLockList with "o" and all others with "-".
            return DumpCellData(cell => (this.sideUnLockList.Contains(cell)) ? "o" : "-", output);
        }
    }

}
