/*
 * Wraps the gacha master tables: it looks up a gacha, lists the open ones sorted by dispOrder, and
 * draws items. Initialize must run first to fetch both masters from MasterManager. Lot builds an
 * itemId-to-lot map from one gacha's lot rows and calls AMath.LotsDictonary on it once per
 * requested draw.
 */
using System.Collections.Generic;
using System.Linq;

using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Pools;
using Client.Game.Model.Master;

namespace Client.Game.Controller.Gachas
{
    public class GachaController : SystemBehaviour
    {
        private GachaMaster master;
        private GachaLotMaster lotMaster;

        public override void Initialize()
        {
            base.Initialize();

            master = GameSingleton<MasterManager>.Instance.Get<GachaMaster>();
            lotMaster = GameSingleton<MasterManager>.Instance.Get<GachaLotMaster>();
        }

        public GachaModel Get(int gachaId)
        {
            return master.Get(gachaId);
        }

        public List<GachaModel> GetOpenGachaList()
        {
            return master.GetOpenGachaList().OrderBy(mdl => mdl.dispOrder).ToList();
        }

        /// <summary>
        /// A count of 0 or less returns an empty list.
        /// </summary>
        public List<int> Lot(int gachaId, int count)
        {
            var result = new List<int>();

            var lotDict = GetLotDict(gachaId);
            for (int i = 0; i < count; i++)
            {
                int itemId = AMath.LotsDictonary<int>(lotDict);
                result.Add(itemId);
            }

            return result;
        }

        private Dictionary<int, int> GetLotDict(int gachaId)
        {
            Dictionary<int, int> lotDict = new Dictionary<int, int>();
            var list = lotMaster.GetList(gachaId);

            foreach (var item in list)
            {
                // If the same itemId appears in several rows, the later row's lot overwrites the
                // earlier one rather than adding to it.
                lotDict[item.itemId] = item.lot;
            }

            return lotDict;
        }
    }
}
