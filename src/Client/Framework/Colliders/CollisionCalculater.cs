/*
 * Decides whether two colliders touch and fills a CollisionResult. Calc picks a routine by the
 * first collider's shape and CalcCircle by the second's; only circle against circle is handled, so
 * other shape pairs leave the result as it was.
 */
using UnityEngine;

namespace Client.Framework.Colliders
{
    public static class CollisionCalculater
    {
        public static void Calc(CollisionResult result, ColliderBase collider1, ColliderBase collider2)
        {
            switch ((CollisionConfig.ShapeType)collider1.shapeType)
            {
                case CollisionConfig.ShapeType.Circle:
                {
                    CalcCircle(result, collider1, collider2);
                }
                    break;
            }
        }

        public static void CalcCircle(CollisionResult result, ColliderBase collider1, ColliderBase collider2)
        {
            switch((CollisionConfig.ShapeType)collider2.shapeType)
            {
                case CollisionConfig.ShapeType.Circle:
                {
                    Circle2Circle(result, collider1, collider2);
                }
                    break;
            }
        }

        private static void Circle2Circle(CollisionResult result, ColliderBase collider1, ColliderBase collider2)
        {
            result.isHit = false;

            float dx  = collider1.position.x - collider2.position.x;
            float dy  = collider1.position.y - collider2.position.y;
            float rad = collider1.size.x + collider2.size.x;
            float sqrDist = dx * dx + dy * dy;

            // A hit needs the centre distance to be at most the sum of the radii; both sides are
            // compared squared, so no square root is needed here.
            if (sqrDist > rad * rad)
            {
                return;
            }

            result.isHit = true;

            // Coincident centres give no direction, so a small push of 1% of the radius sum is
            // used, with its x sign taken from the pushVector left in this reused result.
            if (sqrDist == 0)
            {
                result.contactPosision = collider2.position;
                var dir = result.pushVector.x > 0 ? 1 : -1;
                result.pushVector = new Vector3(rad * dir * 0.01f, rad * 0.01f, 0);
            }
            else
            {
                float dist = Mathf.Sqrt(sqrDist);
                // Unit vector from collider2 toward collider1; with radii 1 and 2 and centres 2
                // apart, the push is this vector times 3 - 2 = 1, and the contact lies on
                // collider2's edge.
                var   dir = new Vector3(dx / dist, dy / dist, 0);
                result.contactPosision = collider2.position + dir * collider2.size.x;
                result.pushVector      = dir * (rad - dist);
            }
        }
    }
}
