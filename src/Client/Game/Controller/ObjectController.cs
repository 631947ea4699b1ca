/*
 * Holds the scene's character and enemy actors in two lists and drives their per-frame updates.
 * Characters can be looked up by uniqId or by tile. Each update ranks and ticks characters, ticks
 * enemies, then returns destroyed enemies' game objects to the pool.
 */
using System.Collections.Generic;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Pools;

namespace Client.Game.Controller
{
    public class ObjectController : SystemBehaviour
    {
        public List<EnemyActor> enemyList = new List<EnemyActor>();
        public List<CharaActor> charaList = new List<CharaActor>();

        public void Clear()
        {
            enemyList.Clear();
        }
        
        public void AddChara(CharaActor actor)
        {
            charaList.Add(actor);
        }

        /// <summary>
        /// Returns the first match in list order, or default when no uniqId matches.
        /// </summary>
        public CharaActor GetChara(int uniqId)
        {
            return charaList.FirstOrDefault(chara => chara.uniqId == uniqId);
        }
        
        public void AddEnemy(EnemyActor actor)
        {
            enemyList.Add(actor);
        }

        public void RemoveEnemy(EnemyActor actor)
        {
            enemyList.Remove(actor);
        }

        public bool IsCharaExist(Tile tile)
        {
            foreach (var chara in charaList)
            {
                if (chara.currentTile == tile)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Always returns a new list, empty when nobody stands on the tile.
        /// </summary>
        public List<CharaActor> GetCharaByTile(Tile tile)
        {
            var retList = new List<CharaActor>();
            foreach (var chara in charaList)
            {
                if (chara.currentTile == tile)
                    retList.Add(chara);
            }

            return retList;
        }

        public void OnUpdate()
        {
            var index = 0;
            // Sorts a copy, so charaList keeps its order; progress 0.9, 0.2, 0.5 gets indices 0,
            // 2, 1, and ties keep list order.
            charaList.OrderByDescending(actor => actor.progress).ToList().ForEach(actor => { actor.index = index++; actor.OnUpdate(); });
            
            foreach (var enemy in enemyList)
            {
                enemy.OnUpdate();
            }

            // Walks backwards so RemoveAt never shifts enemies still to be checked.
            for (var i = enemyList.Count - 1; i >= 0; i--)
            {
                if (enemyList[i].IsDestory())
                {
                    ObjectPool.Instance.DestroyPool(enemyList[i].cachedGameObject);
                    enemyList.RemoveAt(i);
                }
            }
        }
    }
}
