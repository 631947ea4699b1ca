using UnityEngine;

namespace Client.Game.Controller.Actors
{
    using Dungeon;
    using Model;
    using MathUtil;

    /// <summary>
    /// An actor of the dungeon standing on the route grid with a character model: it shakes by
    /// damagePosition while hit, and once destroyed its owner returns it to the pool.
    /// </summary>
    public class BaseObjectActor : CrowdActor
    {
        public DungeonController dungeonController;
        public CharaActorModel model;

        public int damageRambleCount;
        public bool damaged;
        public Vector3 offsetDamagePosition;
        public Vector3 offsetAttackPosition;
        public Vector3[] damagePosition = new Vector3[]
        {
            new Vector3(0.05f, 0f, 0f),
            new Vector3(-0.05f, 0f, 0f),
            new Vector3(0f, 0.05f, 0f),
            new Vector3(0f, -0.05f, 0f),
        };

        /// <summary>
        /// Set when the actor is finished, for example by its dead state.
        /// </summary>
        public bool destroyed;

        /// <summary>
        /// A pooled actor starts again unhurt and not destroyed, drawn at its data position.
        /// </summary>
        public override void Initialize(Transform parent)
        {
            base.Initialize(parent);
            damageRambleCount = 0;
            damaged = false;
            destroyed = false;
            offsetDamagePosition = Vector3.zero;
            SetPosition(QuarterView.Instance.DataToQuarterPosition(currentDataPosition, 0));
        }

        public bool IsDestory()
        {
            return destroyed;
        }
    }
}
