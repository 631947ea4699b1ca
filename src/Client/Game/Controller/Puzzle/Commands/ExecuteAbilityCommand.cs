/*
 * Records a special piece's ability firing: its cell, ability, colour and id, copied from the
 * arguments. CommandController.ExecuteAbility builds it and lists it under that one cell, which
 * stays locked until the view removes the command.
 */
using UnityEngine;

namespace Client.Game.Controller.Puzzle.Commands
{
    /// <summary> A special piece firing its ability; what it clears hangs under it. </summary>
    public class ExecuteAbilityCommand : PuzzleCommand
    {
        public Vector2 position { get; private set; }
        public Drops.Ability ability { get; private set; }
        public Drops.Color color { get; private set; }
        public int uniqId { get; private set; }

        public ExecuteAbilityCommand(PuzzleCommand parent, int groupId, Vector2 position, Drops.Ability ability, Drops.Color color, int uniqId)
            : base(parent, groupId)
        {
            this.position = position;
            this.ability = ability;
            this.color = color;
            this.uniqId = uniqId;
        }
    }
}
