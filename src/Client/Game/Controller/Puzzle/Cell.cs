/*
 * One square of the board: its type, position, drops, stacked blocks and a param that pairs warp
 * cells, plus a movable flag and a warp partner link. Its predicates build on one another.
 * IsSlidable requires IsExitableDrops, which requires IsExistDrops. A glass box block above level
 * 0 stops a cell both from swapping its drops and from taking new ones. Each cell takes its uniqId
 * from the static sequencialUniqId counter, which every board shares.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.Controller.Puzzle
{
    public class Cell
    {
        // ----------------------------------------
        // Enum

        public enum CellType
        {
            /// <summary> 置けない </summary>
            None,
            /// <summary> 置くことができる </summary>
            Normal,
            /// <summary> 落下の起点 </summary>
            FallIn,
            /// <summary> 落下の開始位置</summary>
            FallOut,
            /// <summary> ワープの終点 </summary>
            WarpIn,
            /// <summary> ワープの開始位置</summary>
            WarpOut,
        }

        // ----------------------------------------
        // Accessor

        /// <summary> チップタイプ </summary>
        public CellType type { get; set; }

        /// <summary> チップオブジェクト </summary>
        public Drops drops { get; set; }

        /// <summary>
        /// Several blocks can share a cell; lookups by kind return the first match.
        /// </summary>
        public List<Block> blocks { get; set; }

        /// <summary> 位置 </summary>
        public Vector2 position { get; set; }

        /// <summary> パラメータ </summary>
        public int param { get; set; }

        /// <summary> 動作可能セルか </summary>
        public bool movableCell { get; set; }

        /// <summary> ユニークID </summary>
        public int uniqId { get; private set; }

        /// <summary> 静的なシーケンス番号、こいつを最終的にIDとして振る </summary>
        public static int sequencialUniqId = 1;

        /// <summary> ワープの接続先セル </summary>
        public Cell warpTargetCell { get; private set; }

        // ----------------------------------------
        // Method

        /// <summary> コンストラクタ </summary>
        public Cell(int x, int y)
        {
            this.position = new Vector2(x, y);
            this.type = CellType.None;
            this.blocks = new List<Block>();
            // Post-increment: the first cell gets 1 and the counter becomes 2. This class never
            // resets it, so IDs keep growing across boards.
            this.uniqId = sequencialUniqId++;
        }

        /// <summary> 種類を設定する </summary>
        public void SetType(CellType type)
        {
            this.type = type;
        }

        /// <summary> 移動可能かを設定する </summary>
        public void SetMovable(bool movable)
        {
            this.movableCell = movable;
        }

        /// <summary> ワープの出口・入口を設定する </summary>
        public void SetWarpTargetCell(Cell cell)
        {
            this.warpTargetCell = cell;
        }

        /// <summary> 空きスペースか </summary>
        public bool IsFreeSpace()
        {
            // True only for a movable cell of type None.
            if (!movableCell)
            {
                return false;
            }

            if (type == CellType.None)
            {
                return true;
            }

            return false;
        }

        /// <summary> ドロップがあるなら </summary>
        public bool IsExistDrops()
        {
            // Only Normal and FallIn cells count as holding drops, and only when movable and
            // occupied.
            if (type != CellType.Normal &&
                type != CellType.FallIn)
            {
                return false;
            }

            if (!movableCell)
            {
                return false;
            }

            if (drops == null)
            {
                return false;
            }

            return true;
        }

        /// <summary> 落下可能でドロップがあるなら </summary>
        public bool IsExistFieldDrops()
        {
            if (!IsExistDrops())
            {
                return false;
            }

            // Like IsExistDrops, but FallIn cells are excluded.
            if (type != CellType.Normal)
            {
                return false;
            }

            return true;
        }

        /// <summary> 入れ替え可能なドロップがあるなら </summary>
        public bool IsExitableDrops()
        {
            if (!IsExistDrops())
            {
                return false;
            }

            // A glass box above level 0 locks the drops in place.
            if (this.GlassBoxLevel() > 0)
            {
                return false;
            }

            // Drops that behave as blocks can't be swapped.
            if (this.drops.moveType == Drops.MoveType.Block)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True for occupied cells whose drops have moveType Block, the case IsExitableDrops
        /// rejects.
        /// </summary>
        public bool IsBlockDrops()
        {
            if (!IsExistDrops())
            {
                return false;
            }

            if (this.drops.moveType != Drops.MoveType.Block)
            {
                return false;
            }

            return true;
        }

        /// <summary> ドロップを入れることが可能か？ </summary>
        public bool IsEntableDrops()
        {
            // Accepts only an empty, movable Normal cell with no glass box.
            if (type != CellType.Normal)
            {
                return false;
            }

            if (!movableCell)
            {
                return false;
            }

            if (drops != null)
            {
                return false;
            }

            if (this.GlassBoxLevel() > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary> 通常セルか </summary>
        public bool IsNormalField()
        {
            return (type == CellType.Normal);
        }

        /// <summary> 落下起点セルか </summary>
        public bool IsFallIn()
        {
            return (type == CellType.FallIn);
        }

        public bool IsWarpIn()
        {
            return (type == CellType.WarpIn);
        }

        public bool IsWarpOut()
        {
            return (type == CellType.WarpOut);
        }

        /// <summary> スライド可能か </summary>
        public bool IsSlidable()
        {
            // もし動作不可なら
            if (!IsExitableDrops())
            {
                // The final answer comes from the drops' own slidable flag.
                return false;
            }

            // ドロップの動作を返す
            return drops.slidable;
        }

        /// <summary> ゼリーのレベルを取得 </summary>
        public int JellyLevel()
        {
            // ここについているゼリーのブロック
            var block = blocks.FirstOrDefault(b => b.blockType == Block.BlockType.Jelly);
            // No jelly gives level 0, the same as a jelly at level 0; with several jellies, only
            // the first counts.
            if (block == null)
            {
                return 0;
            }
            return block.level;
        }

        /// <summary> ガラス強化のレベルを取得 </summary>
        public int GlassBoxLevel()
        {
            // ここについているガラスのブロック
            var block = blocks.FirstOrDefault(b => b.blockType == Block.BlockType.GlassBox);
            if (block == null)
            {
                return 0;
            }

            return block.level;
        }

        public Block GetBlock(Block.BlockType blockType)
        {
            // Returns null when the cell has no block of that kind.
            return this.blocks.FirstOrDefault(block => block.blockType == blockType);
        }
    }

}
