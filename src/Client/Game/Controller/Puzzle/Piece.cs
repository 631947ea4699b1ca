/*
 * Piece records a tile id, its runtime class name and a board position, and gives each instance a
 * unique id, taking the next value from a shared static counter when passed 0.
 */
using UnityEngine;

namespace Client.Game.Controller.Puzzle {
    public class Piece {
        static public int sequencialUniqId = 1;
        public Piece(int tiledId, int uniqId) {
            this.tiledId = tiledId;
            this.pieceType = this.GetType().Name;
            if (uniqId == 0) {
                uniqId = Piece.sequencialUniqId++;
            }
            this.uniqId = uniqId;
        }

        public int tiledId { get; protected set; }
        public string pieceType { get; protected set; }

        public Vector2 position { get; set; }

        public int uniqId { get; private set; }
    };
}
