/*
 * Holds one collision outcome: whether it hit, the other collider's parent, the contact point and
 * the vector that pushes the first collider out.
 */
using UnityEngine;

namespace Client.Framework.Colliders
{
    public class CollisionResult
    {

        public bool isHit;
        public object parent;
        public Vector3 contactPosision;
        public Vector3 pushVector;

        public void DebugPrintf()
        {
            Debug.Log(string.Format("contactPos:{0} PushVec:{1}",contactPosision.ToString(),pushVector.ToString()));
        }
       
    }
}
