using UnityEngine;

namespace Client.Game.Controller.Puzzle
{
    /// <summary>
    /// A piece on the board: a colour, an optional special ability, and how it moves, breaks and
    /// swaps. The enum values are the numbers the TiledDropsMaster rows hold.
    /// </summary>
    public class Drops : Piece
    {
        // ----------------------------------------
        // Enum

        public enum Color
        {
            None = 0,
            Red,
            Green,
            Blue,
            Yellow,
            Orange,
            Purple,
            Max,
        }

        public enum Ability
        {
            None,
            HorizonErase,
            VerticalErase,
            AroundErase,
            ColorErace,
            AllErase,
            AroundColorErace,
            StripeColorErase,
            GroundCrossErace,
            CrossErace,
            GroundAroundErase,
            DropOut,
        }

        public enum MoveType
        {
            /// <summary> 落下する </summary>
            Fall,
            /// <summary> その場から動かない </summary>
            Block,
        }

        public enum DestructType
        {
            /// <summary> 同色が並ぶと消える </summary>
            Chain,
            /// <summary> 隣で消えると消える </summary>
            Contact,
            /// <summary> 落下出口で消える </summary>
            FallOut,
        }

        // ----------------------------------------
        // Member

        public Color color { get; private set; }
        public Ability ability { get; private set; }
        public MoveType moveType { get; private set; }
        public DestructType destructType { get; private set; }
        public bool slidable { get; private set; }
        public int evolutionId { get; private set; }

        // ----------------------------------------
        // Method

        /// <summary> コンストラクタ </summary>
        public Drops(int tiledId, Color color, Ability ability, MoveType moveType, DestructType destructType, bool slidable, int evolutionId, int param, int uniqId = 0)
            : base(tiledId, uniqId)
        {
            this.color = color;
            this.ability = ability;
            this.moveType = moveType;
            this.destructType = destructType;
            this.slidable = slidable;
            this.evolutionId = evolutionId;
        }

        /// <summary> 能力も無く、色で消える通常のドロップか </summary>
        public bool IsNormalDrops()
        {
            return this.color != Color.None
                && this.ability == Ability.None
                && this.moveType == MoveType.Fall
                && this.destructType == DestructType.Chain;
        }

        public bool IsBlock()
        {
            return this.moveType == MoveType.Block;
        }

        public void ChangeAbility(Ability ability)
        {
            this.ability = ability;
        }

        /// <summary> 落下先へ位置を移す </summary>
        public void Fall(Vector2 to)
        {
            this.position = to;
        }
    }
}
