/*
 * Block is a Piece that also carries a block kind (jelly, glass box or gumi), a level and the ID
 * it evolves to; BoardController.CreateBlock fills these from its object master.
 */
namespace Client.Game.Controller.Puzzle
{

    public class Block : Piece
    {

        // ----------------------------------------
        // Enum

        public enum BlockType
        {
            Jelly,
            GlassBox,
            Gumi,
        }

        // ----------------------------------------
        // Member

        public BlockType blockType { get; private set; }
        /// <summary>
        /// レベル
        /// </summary>
        public int level { get; private set; }

        /// <summary>
        /// 進化先となるブロックのID
        /// </summary>
        public int evolutionId { get; private set; }

        // ----------------------------------------
        // Method

        /// <summary> コンストラクタ </summary>
        public Block(int tiledId, BlockType type, int evolutionId, int level, int uniqId = 0)
            : base(tiledId, uniqId)
        {
            // These values can't change after construction. uniqId defaults to 0, and the board
            // copy constructor passes the source block's ID so copies match.
            this.blockType = type;
            this.evolutionId = evolutionId;
            this.level = level;
        }
    }

}
