using System.Linq;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Controller.Puzzle;
using Client.Game.Model.Master;

namespace Client
{
    /// <summary>
    /// Names in a puzzle stage's Tiled file (its layers and the cell layer's properties), and the
    /// link between special pieces and their tile ids, read from TiledDropsMaster.
    /// </summary>
    public static class TiledConfig
    {
        public enum LayerName
        {
            cell,
        }

        public enum ParamKey
        {
            score1,
            score2,
            score3,
            move,
            time,
            jelly,
            itemdrop,
            clear_none,
            clear_red,
            clear_green,
            clear_blue,
            clear_yellow,
            clear_orange,
            clear_purple,
            droprot_red,
            droprot_green,
            droprot_blue,
            droprot_yellow,
            droprot_orange,
            droprot_purple,
        }

        /// <summary>
        /// The tile of the special piece of that ability and colour; a colour-erase piece has no
        /// colour of its own, so any colour gives it. 0 when the master has no such piece.
        /// </summary>
        public static int Ability2TiledId(Drops.Ability ability, Drops.Color color)
        {
            var model = GameSingleton<MasterManager>.Instance.Get<TiledDropsMaster>().allList.FirstOrDefault(m =>
                m.ability == (int)ability && (ability == Drops.Ability.ColorErace || m.color == (int)color));
            return model != null ? model.id : 0;
        }

        public static Drops.Ability TiledId2Ability(int tiledId)
        {
            var model = GameSingleton<MasterManager>.Instance.Get<TiledDropsMaster>().Get(tiledId);
            return model != null ? (Drops.Ability)model.ability : Drops.Ability.None;
        }
    }
}
