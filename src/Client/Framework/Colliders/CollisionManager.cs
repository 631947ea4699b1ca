/*
 * Scene-wide collision service. Colliders are kept in a list and linked into a linear quadtree.
 * Each OnUpdate re-registers the ones that moved, asks the tree for candidate pairs, filters them
 * through an attribute matrix, tests the shapes and calls the first collider's onCollision for
 * each hit. Initialize must run before colliders are added, because it creates the tree and the
 * result list.
 */
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Colliders
{
    public class CollisionManager : SceneSingleton<CollisionManager>
    {
        /// <summary>
        /// Tree depth 5 gives 1365 cells, with a bottom level of 32 by 32 cells over worldSize.
        /// </summary>
        private const int PARTITION_LEVEL = 5;
        private const float WORLD_LEFT = -10.0f;
        private const float WORLD_RIGHT = 138.0f;
        private const float WORLD_TOP = -10.0f;
        private const float WORLD_BOTTOM = 138.0f;
        
        private List<ColliderBase> colliders = new List<ColliderBase>(); 
        
        /// <summary>
        /// attributes[a][b] set to true means a collider of attribute a is tested against one of
        /// attribute b and is told of hits.
        /// </summary>
        private bool[][] attributes;
        // --------------------------------------
        //  空間分割ツリーマネージャオブジェクト
        // --------------------------------------
        private CLiner4TreeManager  m_pTreeManager;

        /// <summary>
        /// Result objects are reused every frame; a handler that keeps a result must copy it, since
        /// the next frame overwrites it.
        /// </summary>
        private List<CollisionResult> resultList;
        public void Initialize(int attributeCount , Rect worldSize)
        {
            base.Initialize();
            attributes = new bool[attributeCount][];
            for (var i = 0; i < attributeCount; i++)
            {
                attributes[i] = new bool[attributeCount];
            }

            resultList    =  new List<CollisionResult>();
            m_pTreeManager = new CLiner4TreeManager();
            m_pTreeManager.init(PARTITION_LEVEL, worldSize.left, worldSize.top, worldSize.right, worldSize.bottom);
        }

        public void AddCollider(ColliderBase collider)
        {
            colliders.Add(collider);
            resultList.Add(new CollisionResult());
            RegistTree(collider);
        }

        public void RemoveCollider(ColliderBase collider)
        {
            colliders.Remove(collider);
            RemoveTree(collider);
        }

        void RegistTree(ColliderBase collider)
        {
            // The tree gets a square box of half-width size.x around the centre, which holds a
            // circle of that radius.
            m_pTreeManager.regist(
                collider.position.x - collider.size.x, collider.position.y - collider.size.x, 
                collider.position.x + collider.size.x, collider.position.y + collider.size.x,
                collider.treeList);
        }

        void RemoveTree(ColliderBase collider)
        {
            // Clearing the cell reference after unlinking marks the node as not being in any cell.
            collider.treeList.unLink();
            collider.treeList.registCell(null);
        }

        public void SetAttribute(int type1, int type2, bool active)
        {
            attributes[type1][type2] = active;
        }

        public void OnUpdate()
        {
            int resultCount = 0;

            if (resultList == null)
            {
                return;
            }
            
            // Clears the hit flag of every result slot before this frame's tests.
            for(int i = 0;i < resultList.Count;i++)
            {
                resultList[i].isHit = false;
            }

            {
                var count = colliders.Count;
                for (int i = 0; i < count; i++)
                {
                    var collider = colliders[i];
                    // Only colliders flagged by SetPosition or by construction are moved in the
                    // tree; the flag is cleared once that is done.
                    if (!collider.updatePosition)
                    {
                        continue;
                    }
                    //もし、当たり判定が更新されていたら
                    RemoveTree(collider);
                    RegistTree(collider);
                    collider.updatePosition = false;
                }
            }
            var checkListNum = m_pTreeManager.calcAllCollisionList();

            var checkList = m_pTreeManager.m_CheckList;
            // The check list holds two entries per pair, so entries 2i and 2i+1 form pair i.
            for (int i = 0; i < checkListNum / 2; i++)
            {
                var collider1 = checkList[i * 2].m_pObject;
                var collider2 = checkList[i * 2 + 1].m_pObject;
                // If a to b is not enabled, the pair is tried the other way round, and pairs
                // enabled in neither direction are skipped. When a to b is enabled, only collider1
                // is notified, even if b to a is enabled too.
                if (!attributes[collider1.attributeType][collider2.attributeType])
                {
                    var tmp = collider1;
                    collider1 = collider2;
                    collider2 = tmp;
                    if (!attributes[collider1.attributeType][collider2.attributeType])
                    {
                        continue;
                    }
                }
                // A miss leaves the same slot for the next test, so resultCount advances only on
                // hits.
                CollisionCalculater.Calc(resultList[resultCount], collider1, collider2);

                if (!resultList[resultCount].isHit)
                {
                    continue;
                }
                // The result carries the other collider's parent, so the handler can tell what it
                // hit.
                resultList[resultCount].parent = collider2.parent;
                
                collider1.onCollision(resultList[resultCount]);
                resultCount++;
                // Adds a slot whenever all are used, so the next hit always has one.
                if (resultList.Count <= resultCount)
                {
                    for (int j = 0; j < resultCount - resultList.Count + 1; j++)
                    {
                        resultList.Add(new CollisionResult());
                    }
                }
            }
        }
    }
}
