/*
 * Tracks a character's position in flat data coordinates and mirrors it onto its transform through
 * the quarter-view conversion, adding a vertical offset. Each frame OnUpdate lets the current
 * state act on the actor and then refreshes the view, but only while a state is set and the actor
 * is active.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Client
{
    using Framework.Actor;
    using Framework.Colliders;
    using Game.Controller.Dungeon;
    using Game.Controller.Route;
    using Game.View;
    using Game.MathUtil;

    public class CrowdActor : Base3DActor
    {
        [SerializeField] public CharaView charaView;
        [HideInInspector] public RouteController routeController;
        public ColliderCircle collider;

        public
            Vector3 currentDataPosition;

        public Vector3 beforeDataPosition;
        public Tile beforeTile = null;
        public Tile currentTile = null;
        public List<CollisionResult> resultList = new List<CollisionResult>();
        public Vector3 direction = new Vector3();
        public int moveDir = 0;
        public Vector3 moveVector = new Vector3();
        public int step = 0;
        public float attackInterval = 0;

        public float offsetY = 0;

        public virtual void OnUpdate()
        {
            if (state == null) { return; }
            if (active == false) { return; }

            // The state acts before the view refreshes, so the view shows what the state just
            // changed this frame.
            state.OnUpdate(this);
            charaView.OnUpdate();
        }
        
        public void SetDataPosition(Vector3 position)
        {
            // Z is forced to 0 so data positions stay on a plane. Copying the value into
            // beforeDataPosition means a placement leaves no step between the previous and current
            // position.
            currentDataPosition = new Vector3(position.x, position.y, 0);
            beforeDataPosition = currentDataPosition;
            // A collider is optional; when one is attached it follows the data position rather
            // than the drawn one.
            if (collider != null)
            {
                collider.SetPosition(currentDataPosition);
            }
            var p = QuarterView.Instance.DataToQuarterPosition(currentDataPosition, 0);
            SetPosition(p);
        }

        public void SetPosition(Vector3 position)
        {
            // offsetY lifts only the drawn position. For example, a quarter position (2, 3, 1)
            // with offsetY 0.5 lands at (2, 3.5, 1), and the data position is left unchanged.
            cachedTransform.localPosition = new Vector3(position.x, position.y + offsetY, position.z);
        }

        public override void SetActive(bool sw)
        {
            // The actor's own flag and the view are switched before the base call, so OnUpdate
            // stops as soon as this runs.
            active = sw;
            charaView.SetActive(sw);
            base.SetActive(sw);
        }
    }
}
