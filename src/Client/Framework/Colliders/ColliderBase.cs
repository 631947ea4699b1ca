/*
 * Base collider data shared by all shapes: position, size, an attribute index and the tree node
 * that links it into the spatial tree.
 */
using UnityEngine;

namespace Client.Framework.Colliders
{
    public class ColliderBase 
    {
        public int uniqId;

        public object parent;

        public int shapeType;

        public int attributeType;

        public bool updatePosition;

        /// <summary>
        /// Defaults to an empty handler, so the manager can call it without a null check.
        /// </summary>
        public System.Action<CollisionResult> onCollision = a => { };

        public Vector3 position;

        public Vector3 size;

        public CTreeList treeList = new CTreeList();

        public CollisionResult result;

        public virtual void SetPosition(Vector3 position)
        {
            // Raises updatePosition only when the position really changes, so CollisionManager
            // re-registers only colliders that moved.
            if (this.position != position)
            {
                updatePosition = true;
            }
            this.position = position;
        }

        public virtual bool IsHit()
        {
            return false;
        }

    }
}
