/*
 * Circle collider: stores the radius in size.x, flags itself for tree registration and links its
 * tree node back to itself.
 */
using UnityEngine;

namespace Client.Framework.Colliders
{
    public class ColliderCircle : ColliderBase
    {
        public ColliderCircle(Vector2 position, float radius)
        {
            shapeType = (int)CollisionConfig.ShapeType.Circle;
            this.position = position;
            size = new Vector3(radius, 0, 0);
            updatePosition = true;
            treeList.registObjHit(this);
        }
    }
}
